/// <summary>
/// What a rewarded video is shown for; AdManagerASC keeps a success and a failure flag for each.
/// </summary>
public enum VideoEvent
{
    None,
    AddCount,
    ContinueGame,
    NewColorCar
}
