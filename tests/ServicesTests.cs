/*
 * Tests game services and UI components against a simulated engine. The constructor calls
 * World.Fresh before each test, and most tests then build the main scene with World.MainScene.
 * Time advances in fixed frames through World.Run, and World.Printed captures console output, so
 * URL opens and SDK logs can be asserted as text. Build creates components on an inactive object
 * so fields can be set before activation code reads them. Static state such as the AdManagerASC
 * flags and PlayerPrefs is shared between tests, which is why each test starts from a reset.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ServicesTests
{
    /// <summary>
    /// xUnit creates a new class instance for every test, so this reset runs before each one and no
    /// engine objects or saved prefs carry over.
    /// </summary>
    public ServicesTests() => World.Fresh();

    // Builds an object inactive, lets the test set its fields, then switches it on.
    static T Build<T>(Action<T> setup = null) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        // Deactivating first means the component's activation callbacks run at the SetActive(true)
        // below, after setup has assigned its fields.
        go.SetActive(false);
        T component = go.AddComponent<T>();
        setup?.Invoke(component);
        go.SetActive(true);
        return component;
    }

    [Fact]
    public void MuteStopsTheSoundAndBlocksEveryPlay()
    {
        World.MainScene();
        AudioManager audio = AudioManager.instance;
        AudioClip song = new AudioClip();
        audio.PlayMusic(song);
        Assert.True(audio.musicSource.isPlaying);

        // The first SetAudio call mutes: it stops the music and shows closeBtn in place of
        // openBtn.
        audio.SetAudio();
        Assert.False(audio.musicSource.isPlaying);
        Assert.True(audio.closeBtn.activeSelf && !audio.openBtn.activeSelf);
        // Every play path is tried while muted; the asserts below show that none of them even
        // assigns a clip to efxSource.
        audio.PlaySingle("打击");
        audio.PlaySingleLoop(song);
        audio.RandomizeSfx(null, song);
        audio.PlaySingle(audio.efxSource, "打击");
        Assert.False(audio.efxSource.isPlaying);
        Assert.Null(audio.efxSource.clip);

        // A second SetAudio call unmutes, and the music that was stopped starts again.
        audio.SetAudio();
        Assert.True(audio.musicSource.isPlaying && audio.openBtn.activeSelf && !audio.closeBtn.activeSelf);
        // A second AudioManager removes itself while one exists; Unity's overloaded == reports the
        // destroyed component as null, and the original instance is kept.
        Assert.True(Build<AudioManager>() == null);
        Assert.Same(audio, AudioManager.instance);
    }

    [Fact]
    public void PlayMethodsClearLoopsAndHonourTheSourceStop()
    {
        World.MainScene();
        AudioManager audio = AudioManager.instance;
        AudioClip clip = new AudioClip();
        audio.PlaySingleLoop(clip);
        Assert.True(audio.efxSource.loop && audio.efxSource.isPlaying);
        // PlaySingle clears the loop flag left by PlaySingleLoop and loads its clip by the name
        // prefixed with "Music/", as the next assert checks.
        audio.PlaySingle("hit");
        Assert.False(audio.efxSource.loop);
        Assert.Equal("Music/hit", audio.efxSource.clip.name);
        audio.PlaySingleLoop(clip);
        audio.StopSingleLoop();
        Assert.False(audio.efxSource.loop || audio.efxSource.isPlaying);

        AudioSource voice = audio.gameObject.AddComponent<AudioSource>();
        // After StopSingleBySoure, PlaySingle on that source is ignored until OpenSingleSoure is
        // called.
        audio.StopSingleBySoure(voice);
        audio.PlaySingle(voice, "meow");
        Assert.False(voice.isPlaying);
        audio.OpenSingleSoure();
        audio.PlaySingle(voice, "meow");
        Assert.True(voice.isPlaying);
        Assert.Equal("Music/meow", voice.clip.name);

        AudioClip effect = new AudioClip();
        // With a single clip the random pick can only be that clip, so efxSource must hold it.
        audio.RandomizeSfx(null, effect);
        Assert.True(audio.efxSource.clip == effect && audio.efxSource.isPlaying);
        // An empty clip list is not guarded against and throws IndexOutOfRangeException.
        Assert.Throws<IndexOutOfRangeException>(() => audio.RandomizeSfx(null));
    }

    [Fact]
    public void RewardedVideoSetsTheSuccessOrTheFailureFlagOfItsEvent()
    {
        World.MainScene();
        AdManagerASC ads = AdManagerASC.Instance;
        // With the SDK reporting a finished video, each event sets its own success flag and leaves
        // its failure flag clear.
        ads.ShowVideoEvent(VideoEvent.AddCount);
        Assert.True(AdManagerASC.SucceedAddCountCall && !AdManagerASC.FauilAddCountCall);
        ads.ShowVideoEvent(VideoEvent.NewColorCar);
        Assert.True(AdManagerASC.SucceedNewColorCarCall && !AdManagerASC.FauilNewColorCarCall);
        // The success flag is preset so the assert can show that a video not watched to the end
        // clears it as well as setting the failure flag.
        AdManagerASC.SucceedContinueGameCall = true;
        SdkSystem.Instance.videoWatchedToEnd = false;
        ads.ShowVideoEvent(VideoEvent.ContinueGame);
        Assert.True(!AdManagerASC.SucceedContinueGameCall && AdManagerASC.FauilContinueGameCall);
        // VideoEvent.None prints nothing at all.
        Assert.Equal("", World.Printed(() => ads.ShowVideoEvent(VideoEvent.None)));
        // Unlike AudioManager, a newly built AdManagerASC takes over Instance.
        Assert.Same(Build<AdManagerASC>(), AdManagerASC.Instance);
    }

    [Fact]
    public void AdClockRefreshesFromTheSdkEveryTenSeconds()
    {
        World.MainScene();
        AdManagerASC.Instance.succeedClock = false;
        SdkSystem.Instance.videoReady = false;
        // The elapsed time reaches 10.6 s after the next Run and 11.2 s after the one below. The
        // readiness set at 1.1 s is expected to be picked up only between those two points, one
        // ten-second period after a refresh that read the SDK while it was not ready.
        World.Run(1.1f);
        SdkSystem.Instance.videoReady = true;
        World.Run(9.5f);
        Assert.False(AdManagerASC.Instance.succeedClock);
        World.Run(0.6f);
        Assert.True(AdManagerASC.Instance.succeedClock);
    }

    [Fact]
    public void MoreGameButtonShowsOnlyOnChannel1007()
    {
        World.MainScene();
        // The Button is added before activation so MoreGame can find it when it starts.
        MoreGame more = Build<MoreGame>(m => m.gameObject.AddComponent<Button>());
        World.Run(World.Frame);
        Assert.True(more.gameObject.activeSelf);
        // The engine prints "OpenURL: " plus the address, so the click is checked through captured
        // output.
        Assert.Contains("OpenURL: " + SdkSystem.Instance.moreGameUrl, World.Printed(more.GetComponent<Button>().onClick.Invoke));

        // The channel is read when the object starts, so only the MoreGame built after this change
        // is hidden.
        SdkSystem.Instance.channelName = "1008";
        MoreGame other = Build<MoreGame>(m => m.gameObject.AddComponent<Button>());
        World.Run(World.Frame);
        Assert.False(other.gameObject.activeSelf);
    }

    [Fact]
    public void LeaderboardSignsInSendsTheBestsThenShows()
    {
        World.MainScene();
        World.Run(World.Frame);
        SocialPlatformsManager social = SocialPlatformsManager.instance;
        Assert.False(Social.localUser.authenticated);
        // SendHighscore does nothing while the user is not signed in.
        Assert.Equal("", World.Printed(() => social.SendHighscore(5)));
        SaveManager.Instance.SetBestScore(42);
        SaveManager.Instance.SetBestMaxCombo(4);

        // ShowLeaderboard signs in first, then posts the best score and max combo taken from
        // SaveManager, and only then shows the board.
        string shown = World.Printed(social.ShowLeaderboard);
        Assert.Contains("leaderboards LEADERBOARD_SCORE_ID=42", shown);
        Assert.Contains("LEADERBOARD_MAX_COMBO_ID=4", shown);
        Assert.True(social.isLogedin);
        Assert.Contains("achivement progress : SUCCESS", World.Printed(() => social.ReportProgress("first_kill", 100)));
        Assert.Contains("achievements first_kill=100", World.Printed(social.ShowAchievements));
    }

    [Fact]
    public void SignInIsRememberedForTheNextStart()
    {
        SocialPlatformsManager social = Build<SocialPlatformsManager>();
        World.Run(World.Frame);
        Assert.False(Social.localUser.authenticated);
        social.Authenticate();
        // The in-memory flag is cleared before the pause, so the sign-in seen after Reset must
        // come from stored state and not from this field.
        social.isLogedin = false;
        Engine.Pause(true);

        // Reset is called without World.Fresh, so PlayerPrefs survive into the new start.
        Engine.Reset();
        Build<SocialPlatformsManager>();
        World.Run(World.Frame);
        Assert.True(Social.localUser.authenticated);
    }

    [Fact]
    public void SessionsCountOnStartAndAfterAMinuteAway()
    {
        DalraVo.Utils utils = Build<DalraVo.Utils>();
        int changes = 0;
        DalraVo.Utils.SessionEvent counted = () => changes++;
        // The event is static, so the handler is removed in finally; otherwise it would stay
        // subscribed for later tests.
        DalraVo.Utils.OnSessionCountChanged += counted;
        try
        {
            Engine.Pause(false);
            Assert.Equal(0, utils.SessionCount);
            // The first frame counts the first session; the resume before it did not count.
            World.Run(World.Frame);
            Assert.Equal(1, utils.SessionCount);
            Assert.Equal("http://play.google.com/store/apps/details?id=" + Application.identifier, DalraVo.Utils.StorePageURL);
            Assert.Equal("market://details?id=" + Application.identifier, DalraVo.Utils.StorePageURLRate);

            // A pause and resume with no time in between does not count a new session.
            Engine.Pause(true);
            Engine.Pause(false);
            Assert.Equal(1, utils.SessionCount);
            Engine.Pause(true);
            // Moving the private pauseTime back 60 seconds through reflection stands for a minute
            // away without waiting in real time.
            typeof(DalraVo.Utils).GetField("pauseTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(utils, DateTime.Now.AddSeconds(-60));
            Engine.Pause(false);
            Assert.Equal(2, utils.SessionCount);
            // The event fired once for each increment, from 0 to 1 and from 1 to 2.
            Assert.Equal(2, changes);
        }
        finally
        {
            DalraVo.Utils.OnSessionCountChanged -= counted;
        }
    }

    [Fact]
    public void PagesFallBackToTheBrowserUnlessTheAppOpened()
    {
        DalraVo.Utils utils = Build<DalraVo.Utils>();
        World.Run(World.Frame);
        string facebook = World.Printed(() => { utils.OpenFacebookPage(); utils.OpenFacebookPage(); World.Run(1.1f); });
        // Splitting on "OpenURL" gives one more piece than there are matches, so two Facebook
        // calls must produce exactly two OpenURL lines.
        Assert.Equal(2, facebook.Split("OpenURL").Length - 1);
        Assert.Contains("https://www.facebook.com/examplestudio/", facebook);

        // Pausing and resuming after the app link counts as the app having opened, so the browser
        // fallback is not opened after 1.1 s.
        string twitter = World.Printed(() => { utils.OpenTwitterPage(); Engine.Pause(true); Engine.Pause(false); World.Run(1.1f); });
        Assert.Contains("twitter://user", twitter);
        Assert.DoesNotContain("https://www.twitter.com", twitter);

        Assert.Contains("https://www.instagram.com/example.studio", World.Printed(() => { utils.OpenInstagramPage(); World.Run(1.1f); }));
        // Carriage returns are stripped so the exact-match check holds with either newline style.
        Assert.Equal("OpenURL: http://www.youtube.com/examplestudio\n", World.Printed(() => { utils.OpenYoutubePage(); World.Run(1.1f); }).Replace("\r", ""));
    }

    [Fact]
    public void ScreenshotGetsTheScaledLogoBlendedAtThePadding()
    {
        Color blue = new Color(0, 0, 1), red = new Color(1, 0, 0), halfWhite = new Color(1, 1, 1, 0.5f);
        // An 8x6 screen over a 4x3 reference resolution gives a scale of 2, which doubles both the
        // 2x1 icon and the one-pixel padding.
        Screen.SetResolution(8, 6, false);
        Engine.ScreenImage = new Texture2D(8, 6);
        Engine.ScreenImage.SetPixels(Array.ConvertAll(new Color[48], c => blue));
        Texture2D icon = new Texture2D(2, 1);
        icon.SetPixels(new[] { red, halfWhite });
        CaptureScreenshot capture = Build<CaptureScreenshot>(c =>
        {
            c.cs = c.gameObject.AddComponent<CanvasScaler>();
            c.cs.referenceResolution = new Vector2(4, 3);
            c.iconTexture = icon;
            c.iconPaddingX = 1;
            c.iconPaddingY = 1;
        });
        // Running 0.2 s lets the start-up scaling finish: the icon becomes 4 pixels wide (2 × 2),
        // and isDone turns true.
        World.Run(0.2f);
        Assert.True(capture.isDone);
        Assert.Equal(4, capture.iconTexture.width);

        // TakeScreenshot clears isDone, and the capture completes on the next frame.
        capture.TakeScreenshot();
        Assert.False(capture.isDone);
        World.Run(World.Frame);
        Assert.True(capture.isDone);
        // Compositing consumes ScreenshotTexture, which is null afterwards.
        capture.CreateScreenshotwithLogo();
        Texture2D shot = capture.ScreenshotWithLogoTexture;
        Assert.True(capture.ScreenshotTexture == null);
        // The scaled icon spans x 2 to 5 and y 2 to 3. Its left half is red and its right half is
        // half-white.
        Assert.Equal(red, shot.GetPixel(2, 2));
        Assert.Equal(red, shot.GetPixel(3, 3));
        // At (5,3) blue is mixed toward half-white by the icon alpha 0.5. The colour channels give
        // (0.5, 0.5, 1), and alpha gives (1 + 0.5) / 2 = 0.75, consistent with interpolating all
        // four channels.
        Assert.Equal(new Color(0.5f, 0.5f, 1, 0.75f), shot.GetPixel(5, 3));
        // These pixels lie just left of, just right of and just above the icon rectangle, so they
        // keep the screen's blue.
        Assert.Equal(blue, shot.GetPixel(1, 2));
        Assert.Equal(blue, shot.GetPixel(6, 2));
        Assert.Equal(blue, shot.GetPixel(2, 4));
        Screen.SetResolution(1280, 720, false);
    }

    [Fact]
    public void ButtonAnimPulsesBetweenItsScalesWhileEnabled()
    {
        ButtonAnim anim = Build<ButtonAnim>(a => { a.speed = 1; a.maxScale = 1.2f; });
        float top = 0, bottom = 2;
        for (int i = 0; i < 30; i++)
        {
            // There are 30 steps of 0.02 s, or 0.6 s in total. The lower bound is only tracked
            // after the scale has neared its 1.2 peak, so it measures the fall back toward 1.
            World.Run(0.02f, 0.02f);
            top = Math.Max(top, anim.transform.localScale.x);
            if (top > 1.19f) bottom = Math.Min(bottom, anim.transform.localScale.x);
        }
        // The upper bound allows for one frame of overshoot past maxScale.
        Assert.InRange(top, 1.2f, 1.23f);
        Assert.InRange(bottom, 0.97f, 1f);
        Assert.Equal(1f, anim.transform.localScale.z);
        anim.gameObject.SetActive(false);
        // Deactivating the object resets the scale to one.
        Assert.Equal(Vector3.one, anim.transform.localScale);
    }

    [Fact]
    public void PressScaleHoldsOnlyWhilePressedOnTheButton()
    {
        ChangeScaleForButton button = Build<ChangeScaleForButton>(b => b.scaleFactor = 0.8f);
        button.OnPointerDown(null);
        Assert.Equal(0.8f, button.transform.localScale.x, 3);
        // Leaving the button while held restores full scale; entering again while still held
        // shrinks it again.
        button.OnPointerExit(null);
        Assert.Equal(1f, button.transform.localScale.x);
        button.OnPointerEnter(null);
        Assert.Equal(0.8f, button.transform.localScale.x, 3);
        button.OnPointerUp(null);
        // After release, entering the button no longer shrinks it.
        button.OnPointerEnter(null);
        Assert.Equal(1f, button.transform.localScale.x);
    }

    [Fact]
    public void NewIconShowsOncePerId()
    {
        NewIconScript icon = Build<NewIconScript>(n => n.uniqId = "new_skin_spin");
        Assert.True(icon.gameObject.activeSelf);
        icon.gameObject.SetActive(false);
        // Re-enabling with the same uniqId hides the icon, because it has already been shown once.
        icon.gameObject.SetActive(true);
        Assert.False(icon.gameObject.activeSelf);
        Assert.True(Build<NewIconScript>(n => n.uniqId = "new_skin_rage").gameObject.activeSelf);
    }

    [Fact]
    public void FpsCounterAveragesAndResets()
    {
        // The label is created as a child in setup, so it exists before the counter activates and
        // looks it up.
        FPSCounter counter = Build<FPSCounter>(f => Program.Add<Text>("Label", f.transform));
        Text label = counter.transform.GetChild(0).GetComponent<Text>();
        World.Run(0.2f, 0.02f);
        // Ten frames of 0.02 s average 20 ms, and 1000 / 20 = 50 fps.
        Assert.Equal("Avg: 20.0 ms (50 fps) Frame: 13.0 ms (77 fps)", label.text);
        counter.ResetCounter();
        World.Run(0.04f, 0.04f);
        // After ResetCounter only the new 40 ms frames are averaged: 1000 / 40 = 25 fps.
        Assert.Equal("Avg: 40.0 ms (25 fps) Frame: 4.0 ms (250 fps)", label.text);
    }

    [Fact]
    public void EffectIsDestroyedOrDeactivatedOnceItsParticlesEnd()
    {
        // Both modes are run: false destroys the object, and true only deactivates it.
        foreach (bool onlyDeactivate in new[] { false, true })
        {
            CFX_AutoDestructShuriken effect = Build<CFX_AutoDestructShuriken>(e =>
            {
                e.OnlyDeactivate = onlyDeactivate;
                e.gameObject.AddComponent<ParticleSystem>().Play();
            });
            GameObject go = effect.gameObject;
            World.Run(0.9f);
            Assert.True(go != null && go.activeSelf);
            World.Run(0.7f);
            // Unity's == turns true for a destroyed object, so go != null is false only in the
            // destroy mode.
            Assert.Equal(onlyDeactivate, go != null);
            // The && short-circuits, so activeSelf is read only in deactivate mode, where the
            // object still exists.
            Assert.False(onlyDeactivate && go.activeSelf);
        }
    }

    [Fact]
    public void CrossTestLogsRequestsAndResponses()
    {
        CrossTest cross = Build<CrossTest>(c =>
        {
            c.ResultText = Program.Add<Text>("Result");
            c.SendButton = Program.Add<Button>("Send");
        });
        // One frame lets CrossTest start before requests are added.
        World.Run(World.Frame);
        cross.AddRequest("old");
        cross.AddRequest("GET /ads");
        cross.AddResponse("200", "{}");
        cross.AddResponseParseError("500", "bad json");
        // The expected text holds only the last request, so AddRequest starts a new log and the
        // responses that follow are appended to it.
        Assert.Equal("\nREQUEST\nGET /ads\n\nRESPONSE\ncode : 200\n{}\n\nRESPONSE PARSE ERROR\ncode : 500\nerror : bad json\n", cross.ResultText.text);
        cross.SendButton.onClick.Invoke();
        Assert.Equal("response field", cross.ResultText.text);
    }
}
