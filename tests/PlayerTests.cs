/*
 * Checks the loading screen, the CnControls joystick and dpad, and the HUD's ultimate button,
 * level bar, combo counter and death text. The constructor calls World.Fresh, and xUnit builds a
 * new instance for each test, so every test starts from a fresh world. The input tests feed
 * PointerEventData built by At straight into the controls' handlers, and read the result either
 * from CnInputManager or from the player's Rigidbody after World.Run.
 */
using System.Collections.Generic;
using CnControls;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class PlayerTests
{
    public PlayerTests() => World.Fresh();

    [Fact]
    public void LoadingScreenRisesThenLoadsMain()
    {
        GameLoad load = Program.StartGame();
        UnityEngine.UI.Slider slider = load.slider;
        List<float> values = new List<float>();
        string lastText = null;
        // Steps up to 10 frames and stops as soon as the main scene's PlayerController exists.
        for (int i = 0; i < 10 && PlayerController.Instance == null; i++)
        {
            Engine.Step(World.Frame);
            values.Add(slider.value);
            lastText = load.progress.text;
        }

        // The slider rises 0, 0.3, 0.6 and then sits at 1 for two frames before the load finishes,
        // five frames in all.
        Assert.Equal(new[] { 0f, 0.3f, 0.6f, 1f, 1f }, values.ConvertAll(v => (float)System.Math.Round(v, 2)));
        // The progress text ends on its prompt.
        Assert.Equal("按任意键继续", lastText);
        Assert.NotNull(PlayerController.Instance);
        Assert.True(load != null, "GameLoad is kept across the load");
    }

    /// <summary>
    /// Builds a pointer event at screen point (x, y); the id defaults to 0.
    /// </summary>
    static PointerEventData At(float x, float y, int id = 0) => new PointerEventData { position = new Vector2(x, y), pointerId = id };

    [Fact]
    public void StickDragMovesAndTurnsThePlayerCat()
    {
        Cat player = World.Still();
        SensitiveJoystick stick = Object.FindObjectOfType<SensitiveJoystick>();
        Vector3 start = player.transform.position;

        stick.OnPointerDown(At(100, 100));
        stick.OnDrag(At(100, 200));
        World.Run(World.Frame);
        // A drag straight up by 100 gives full speed 5 along +y and turns the body up, and the
        // arrow points the other way.
        Assert.Equal(new Vector3(0, 5, 0), player.GetComponent<Rigidbody>().velocity);
        Assert.Equal(Vector3.up, player.body.up);
        Assert.Equal(-Vector3.up, PlayerController.Instance.arrowParent.transform.up);
        World.Run(1f);
        // One second at speed 5 moves the cat about 5.
        Assert.InRange(player.transform.position.y - start.y, 4.5f, 5.5f);

        stick.OnPointerUp(At(100, 200));
        World.Run(World.Frame);
        Assert.Equal(Vector3.zero, player.GetComponent<Rigidbody>().velocity);
        // On release the cat stops but keeps facing the way it last moved.
        Assert.Equal(Vector3.up, player.body.up);

        // Raging eases the turn, but a reversed or released stick still reverses or stops the cat.
        stick.OnPointerDown(At(100, 100));
        stick.OnDrag(At(100, 200));
        World.Run(World.Frame);
        player.isRaging = true;
        stick.OnDrag(At(100, 0));
        World.Run(1f);
        // Reversed while raging, the cat is moving down faster than 4.5 within a second.
        Assert.True(player.GetComponent<Rigidbody>().velocity.y < -4.5f);
        stick.OnPointerUp(At(100, 0));
        World.Run(1f);
        // After release the cat has almost stopped, below 0.5, within a second.
        Assert.True(player.GetComponent<Rigidbody>().velocity.magnitude < 0.5f);
    }

    [Fact]
    public void SensitivityCurveShapesTheAxisAndKeepsItsSign()
    {
        World.MainScene();
        SensitiveJoystick stick = Object.FindObjectOfType<SensitiveJoystick>();
        // This curve gives 0.25 at 0.5: the value term adds 0.5 and the end in-tangent of 2 adds
        // (0.125 - 0.25) * 2 = -0.25. At 1 it gives 1.
        stick.SensitivityCurve = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(1, 1, 2, 2));
        stick.OnPointerDown(At(0, 0));
        stick.OnDrag(At(-25, 80));
        // -0.25 is the curve's 0.25 with the drag's sign put back, so the 25-pixel drag reads as
        // 0.5 of the stick's range before the curve.
        Assert.Equal(-0.25f, CnInputManager.GetAxisRaw("Horizontal"), 3);
        // The 80-pixel drag reaches at least full range and maps to the curve's value 1.
        Assert.Equal(1f, CnInputManager.GetAxisRaw("Vertical"), 3);
    }

    [Fact]
    public void DpadPressesOnlyInsideAnArrowAndReleases()
    {
        Cat player = World.Still();
        GameObject pad = new GameObject("Dpad");
        pad.SetActive(false);
        Dpad dpad = pad.AddComponent<Dpad>();
        dpad.DpadAxis = new DpadAxis[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject button = new GameObject(i == 0 ? "Left" : "Right", typeof(RectTransform));
            button.transform.parent = pad.transform;
            // The buttons' rects span 50 to 150 and 250 to 350 in x, so x = 200 falls in the gap
            // between them.
            button.transform.position = new Vector3(i == 0 ? 100 : 300, 100, 0);
            button.GetComponent<RectTransform>().rect = new Rect(-50, -50, 100, 100);
            dpad.DpadAxis[i] = button.AddComponent<DpadAxis>();
            // Left gives -1 and Right +1 to the horizontal axis.
            dpad.DpadAxis[i].AxisMultiplier = i == 0 ? -1 : 1;
        }
        pad.SetActive(true);

        // A press between the arrows sets no axis.
        dpad.OnPointerDown(At(200, 100, 4));
        Assert.Equal(0f, CnInputManager.GetAxisRaw("Horizontal"));
        dpad.OnPointerDown(At(310, 90, 4));
        World.Run(World.Frame);
        // A press inside Right drives the cat at +5 in x.
        Assert.Equal(new Vector3(5, 0, 0), player.GetComponent<Rigidbody>().velocity);
        dpad.OnPointerUp(At(310, 90, 4));
        // Releasing the same pointer id clears the axis.
        Assert.Equal(0f, CnInputManager.GetAxisRaw("Horizontal"));
    }

    [Fact]
    public void InputDuringAPunchKeepsTheLastDirection()
    {
        Cat player = World.Still();
        SensitiveJoystick stick = Object.FindObjectOfType<SensitiveJoystick>();
        stick.OnPointerDown(At(0, 0));
        stick.OnDrag(At(50, 0));
        World.Run(World.Frame);
        player.Attack();
        stick.OnDrag(At(0, 50));
        World.Run(World.Frame);
        // While the punch lasts, the new upward drag is ignored and the cat keeps moving right.
        Assert.Equal(new Vector3(5, 0, 0), player.GetComponent<Rigidbody>().velocity);
        World.Run(0.4f);
        // Once the punch is over, the cat follows the upward drag.
        Assert.Equal(new Vector3(0, 5, 0), player.GetComponent<Rigidbody>().velocity);
    }

    [Fact]
    public void UltimateButtonFillsTintsAndGlowsWhenCharged()
    {
        Cat player = World.Still();
        PlayerController hud = PlayerController.Instance;
        Assert.Equal(player.equippedSkin.skillIcon, hud.ultimateButtonImage.sprite);
        player.GainUltimateValue();
        World.Run(0.5f);
        // One gain fills a tenth of the button; the button stays grey and the glow stays hidden.
        Assert.Equal(0.1f, hud.ultimateCooldownImage.fillAmount, 3);
        Assert.Equal(Color.gray, hud.ultimateButtonImage.color);
        Assert.Equal(0f, hud.ultimateButtonGlowImage.color.a);

        for (int i = 0; i < 9; i++) player.GainUltimateValue();
        World.Run(0.4f);
        Assert.Equal(1f, hud.ultimateCooldownImage.fillAmount);
        Assert.Equal(Color.white, hud.ultimateButtonImage.color);
        // At full charge the button turns white and the glow's alpha sits between 0.3 and 0.7.
        Assert.InRange(hud.ultimateButtonGlowImage.color.a, 0.3f, 0.7f);

        hud.ultimateButton.onClick.Invoke();
        World.Run(World.Frame);
        // Clicking the button spends the charge, so the fill and the glow drop back to 0.
        Assert.Equal(0f, hud.ultimateCooldownImage.fillAmount);
        Assert.Equal(0f, hud.ultimateButtonGlowImage.color.a);
    }

    [Fact]
    public void HealthSkillKeepsTheButtonGreyWhenCharged()
    {
        Cat player = World.Still();
        player.equippedSkin = GameManager.Instance.skinsList[(int)SkinController.SkillType.HEALTH];
        for (int i = 0; i < 10; i++) player.GainUltimateValue();
        World.Run(0.1f);
        // Even fully charged, the HEALTH skin's button stays grey.
        Assert.Equal(Color.gray, PlayerController.Instance.ultimateButtonImage.color);
    }

    [Fact]
    public void ScoreRaisesTheLevelTextBarBodyAndHealth()
    {
        Cat player = World.Still();
        // Fifteen gains of 0.1 give 1.5 score.
        for (int i = 0; i < 15; i++) player.gainScore(0.1f);
        PlayerController hud = PlayerController.Instance;
        Assert.Equal("等级 2", hud.levelText.text);
        Assert.Equal(0.5f, hud.levelBar.fillAmount, 3);
        Assert.Equal(1.1f, player.transform.localScale.x, 3);
        Assert.Equal(110f, player.maxHealth);
        // Max health grows to 110 while health stays 100, so the bar shows 100 / 110.
        Assert.Equal(100f / 110f, player.healthBar.fillAmount, 3);

        // Afterwards the level text shows the fourth argument, health the third and scale the
        // second.
        hud.getPreviousLevel(5, 1.5f, 150f, 6);
        Assert.Equal("等级 6", hud.levelText.text);
        Assert.Equal(150f, player.health);
        Assert.Equal(1.5f, player.transform.localScale.x);
        Assert.Equal(1f, player.healthBar.fillAmount);
    }

    [Fact]
    public void KillsWithinThreeSecondsMakeACombo()
    {
        Cat player = World.Still();
        PlayerController hud = PlayerController.Instance;
        // The board's combo text starts at 0.
        Assert.Equal("0", GameManager.Instance.playerboardComboText.text);
        World.Rival("Tom").TakeDamage(player, "Player", 4, 1);
        World.Run(2f);
        // Two seconds after a single kill, no combo is shown.
        Assert.False(hud.combo.gameObject.activeSelf);
        World.Rival("Luna").TakeDamage(player, "Player", 4, 1);
        // A second kill within three seconds shows a combo of 2 on both the HUD and the board.
        Assert.True(hud.combo.gameObject.activeSelf && hud.comboText.gameObject.activeSelf);
        Assert.Equal("2", hud.combo.text);
        Assert.Equal("2", GameManager.Instance.playerboardComboText.text);
        Assert.Equal(2, hud.maxComboCount);

        World.Run(3.5f);
        Assert.False(hud.combo.gameObject.activeSelf);
        // After the combo has lapsed, a new kill starts the count over at 1, and the best combo
        // stays 2.
        World.Rival("Simba").TakeDamage(player, "Player", 4, 1);
        Assert.Equal("1", GameManager.Instance.playerboardComboText.text);
        Assert.Equal(2, hud.maxComboCount);
    }

    [Fact]
    public void DeathShowsWhoKnockedThePlayerOut()
    {
        Cat player = World.Still();
        Assert.False(PlayerController.Instance.deadText.gameObject.activeSelf);
        player.TakeDamage(World.Rival(), "Tom", 4, 1);
        Assert.True(PlayerController.Instance.deadText.gameObject.activeSelf);
        // The death text shows the attacker name passed to TakeDamage, and the player is switched
        // off.
        Assert.Equal("Tom", PlayerController.Instance.deadText.text);
        Assert.False(player.gameObject.activeSelf);
    }
}
