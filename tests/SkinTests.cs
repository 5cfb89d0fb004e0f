/*
 * Tests how game progress is saved and how the skin screen behaves. SaveManager's state is stored
 * encrypted in PlayerPrefs through Helper and is read back after an engine reset that keeps the
 * prefs. Skin cards show locked, available and equipped states and are unlocked through
 * social-page and rewarded-video routes. Other tests cover the skill icon pulse, the default-skin
 * colour selector and the pressed colours of the Spine play button. OpenSkinScreen builds the main
 * scene and opens the skin screen, and Card picks a card by skill.
 */
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using Xunit;

public class SkinTests
{
    public SkinTests() => World.Fresh();

    [Fact]
    public void SaveIsEncryptedAndReadBackByTheNextStart()
    {
        // With empty prefs, creating the SaveManager prints that no save exists and starts from a
        // new state.
        string printed = World.Printed(() => Program.Add<SaveManager>("SaveManager"));
        Assert.Contains("No save file found", printed);
        SaveManager save = SaveManager.Instance;
        save.SetBestScore(42);
        save.SetBestKill(7);
        save.AddSkinStatus("spin");
        // The status is added and then marked not locked, so the reload below finds one unlocked
        // skin.
        save.SetSkinStatus("spin", false);
        save.SetEquippedSkinName("spin");
        save.LikeFacebook();
        string stored = PlayerPrefs.GetString("save");
        // The stored string does not contain the serialized type name as plain text, while
        // decrypting it yields the XML holding the score.
        Assert.DoesNotContain("SaveState", stored);
        Assert.Contains("<bestScore>42</bestScore>", Helper.Decrypt(stored));

        // Reset without DeleteAll keeps the prefs file written above, and the new SaveManager
        // loads its state from it.
        Engine.Reset();
        PlayerPrefs.FilePath = PlayerPrefs.FilePath;
        SaveState state = Program.Add<SaveManager>("SaveManager").state;
        Assert.Equal(42, state.bestScore);
        Assert.Equal(7, state.bestKill);
        Assert.Equal("spin", state.equippedSkinName);
        Assert.False(Assert.Single(state.skinsStatus).isLocked);
        Assert.True(state.facebookLiked);
        // LikeFacebook also moves the next social route from 0 to 1, the same step the route test
        // sees for SPIN.
        Assert.Equal(1, state.socialButtonNextId);
    }

    [Fact]
    public void HelperRoundTripsAndRejectsWhatItDidNotWrite()
    {
        // Non-ASCII text, an XML entity and quotes are checked to survive the round trip
        // unchanged.
        string text = "<a>等级 1 &amp; \"x\"</a>";
        string sealedText = Helper.Encrypt(text);
        Assert.Equal(text, Helper.Decrypt(sealedText));
        // Input that Helper did not produce makes Decrypt throw.
        Assert.ThrowsAny<Exception>(() => Helper.Decrypt(Convert.ToBase64String(new byte[12])));

        PlayerPrefs.SetString("save", sealedText);
        // A save that decrypts but does not hold a SaveState leaves state null.
        Assert.Null(Program.Add<SaveManager>("SaveManager").state);
    }

    static List<SkinController> OpenSkinScreen()
    {
        World.MainScene();
        Program.SkinScreen.SetActive(true);
        // A tenth of a second lets the screen build its cards into GameManager.skinsList.
        World.Run(0.1f);
        return GameManager.Instance.skinsList;
    }

    /// <summary>
    /// This relies on skinsList being in the same order as the SkillType values.
    /// </summary>
    static SkinController Card(List<SkinController> cards, SkinController.SkillType skill) => cards[(int)skill];

    [Fact]
    public void SkinScreenShowsLockedAvailableAndEquippedCards()
    {
        PlayerPrefs.DeleteAll();
        World.MainScene();
        // The kill total is set before the screen opens, so the HEALTH card's progress reads 7 out
        // of its target of 10.
        SaveManager.Instance.AddTotalKillCount(7);
        Program.SkinScreen.SetActive(true);
        World.Run(0.1f);
        List<SkinController> cards = GameManager.Instance.skinsList;
        SkinController speed = Card(cards, SkinController.SkillType.SPEED), health = Card(cards, SkinController.SkillType.HEALTH), spin = Card(cards, SkinController.SkillType.SPIN);

        Assert.Equal(9, SaveManager.Instance.state.skinsStatus.Count);
        Assert.True(speed.equipButton.activeSelf && !speed.lockedPanel.activeSelf && !speed.equippedArea.activeSelf);
        Assert.True(health.lockedPanel.activeSelf && health.progressPanel.activeSelf && !health.equipButton.activeSelf);
        Assert.Equal("7/10", health.progressText.text);
        // A locked card's animation is frozen at a time scale of 0.
        Assert.Equal(0f, health.bodyAnimation.AnimationState.TimeScale);
        Assert.True(spin.facebookButton.activeSelf && !spin.twitterButton.activeSelf && !spin.progressPanel.activeSelf);
        Assert.False(spin.progressText.gameObject.activeSelf);
        // SPEED is already available, so every unlock widget on it is hidden.
        Assert.All(new[] { speed.progressPanel, speed.facebookButton, speed.twitterButton, speed.youtubeButton, speed.instagramButton, speed.adWatchButton },
            part => Assert.False(part.activeInHierarchy));

        // Equipping shows the equipped area and the colour panel, enlarges the card to 1.1, starts
        // its animation and saves the name.
        speed.equipSkin();
        Assert.True(speed.equippedArea.activeSelf && speed.equippedTextImage.activeSelf && speed.chooseColorPanel.activeSelf);
        Assert.Equal(1.1f, speed.GetComponent<RectTransform>().localScale.x);
        Assert.Equal(1f, speed.bodyAnimation.AnimationState.TimeScale);
        Assert.Equal("speed", SaveManager.Instance.state.equippedSkinName);

        // Unlocking HEALTH also equips it, and SPEED falls back to available at normal scale, so
        // only one card is equipped at a time.
        health.unlockSkin();
        Assert.False(Assert.Single(SaveManager.Instance.state.skinsStatus, s => s.name == "health").isLocked);
        Assert.True(health.equippedArea.activeSelf && !health.lockedPanel.activeSelf);
        Assert.True(speed.equipButton.activeSelf && !speed.equippedArea.activeSelf && !speed.chooseColorPanel.activeSelf);
        Assert.Equal(1f, speed.GetComponent<RectTransform>().localScale.x);
        Assert.True(spin.lockedPanel.activeSelf && spin.facebookButton.activeSelf);
        // Printed is used here only to swallow the URL output.
        World.Printed(spin.doSkinActionWeb);
        Assert.False(spin.facebookButton.activeInHierarchy);

        // After a restart that keeps the prefs, SPIN is still unlocked and still equipped from its
        // web unlock.
        Engine.Reset();
        PlayerPrefs.FilePath = PlayerPrefs.FilePath;
        Program.BuildMainScene();
        Program.SkinScreen.SetActive(true);
        World.Run(0.1f);
        spin = Card(GameManager.Instance.skinsList, SkinController.SkillType.SPIN);
        Assert.False(spin.isLocked || spin.facebookButton.activeInHierarchy);
        Assert.True(spin.equippedArea.activeSelf);
    }

    [Fact]
    public void SkillIconPulsesAfterItsDelayAndResetsWhenShownAgain()
    {
        SkinController card = OpenSkinScreen()[0];
        Transform icon = card.miniSkillIcon.transform.parent;
        // After 0.4 s on screen the icon is still at rest: scale 1 and alpha 0.5.
        World.Run(0.3f);
        Assert.Equal(1f, icon.localScale.x);
        Assert.Equal(0.5f, card.miniSkillIcon.color.a);
        float top = 0, alpha = 0;
        // Over nine frames, about 0.3 s, the pulse reaches a scale between 1.15 and 1.2 and an
        // alpha close to 1.
        for (int i = 0; i < 9; i++)
        {
            World.Run(World.Frame);
            top = Math.Max(top, icon.localScale.x);
            alpha = Math.Max(alpha, card.miniSkillIcon.color.a);
        }
        Assert.InRange(top, 1.15f, 1.2f);
        Assert.InRange(alpha, 0.9f, 1f);
        World.Run(0.1f);
        Assert.InRange(icon.localScale.x, 1f, 1.15f);

        // Hiding and showing the screen resets the pulse to its resting scale and alpha.
        Program.SkinScreen.SetActive(false);
        Program.SkinScreen.SetActive(true);
        Assert.Equal(1f, icon.localScale.x);
        Assert.Equal(0.5f, card.miniSkillIcon.color.a);
    }

    [Fact]
    public void SocialRoutesOpenThePageRecordItAndUnlockTheirSkin()
    {
        List<SkinController> cards = OpenSkinScreen();
        // Each route records its page and advances socialButtonNextId; after the fourth route it
        // wraps back to 0.
        var routes = new (SkinController.SkillType skill, string page, int next)[]
        {
            (SkinController.SkillType.SPIN, "fb://page", 1), (SkinController.SkillType.RAGE, "twitter://", 2),
            (SkinController.SkillType.DASH, "youtube.com", 3), (SkinController.SkillType.DOUBLE_PUNCH, "instagram://", 0)
        };
        foreach (var route in routes)
        {
            SkinController card = Card(cards, route.skill);
            Assert.Contains(route.page, World.Printed(card.doSkinActionWeb));
            Assert.False(card.isLocked);
            Assert.True(card.equippedArea.activeSelf);
            Assert.Equal(card.skinName, SaveManager.Instance.state.equippedSkinName);
            Assert.Equal(route.next, SaveManager.Instance.state.socialButtonNextId);
        }
        SaveState state = SaveManager.Instance.state;
        Assert.True(state.facebookLiked && state.twitterFollowed && state.youtubeSubscribed && state.instagramFollowed);
    }

    [Fact]
    public void AdRouteUnlocksAfterEnoughWatchedVideos()
    {
        SkinController armor = Card(OpenSkinScreen(), SkinController.SkillType.ARMOR);
        // A video not watched to the end does not count toward the unlock.
        SdkSystem.Instance.videoWatchedToEnd = false;
        armor.doSkinAction();
        SdkSystem.Instance.videoWatchedToEnd = true;
        armor.doSkinAction();
        armor.doSkinAction();
        // Two finished videos still leave the card locked, and the third one unlocks it.
        Assert.True(armor.isLocked);
        Assert.True(armor.adWatchButton.activeSelf);
        armor.doSkinAction();
        Assert.False(armor.isLocked);
        Assert.True(armor.equippedArea.activeSelf);
        Assert.Equal(3, SaveManager.Instance.state.rewardedCount);
        // The count is kept both in the saved state and under a PlayerPrefs key named after the
        // skin.
        Assert.Equal(3, PlayerPrefs.GetInt("armor"));
        Assert.Equal("Music/按钮-普通", AudioManager.instance.efxSource.clip.name);
    }

    static Color SlotColor(SkeletonGraphic skeleton, string slot)
    {
        // Reads the slot's colour channels into a Color so they can be compared with Assert.Equal.
        Spine.Slot s = skeleton.Skeleton.FindSlot(slot);
        return new Color(s.r, s.g, s.b, s.a);
    }

    [Fact]
    public void ColorSelectorWrapsSavesAndTintsTheDefaultSkin()
    {
        SkinController card = OpenSkinScreen()[0];
        // Colour id 3 is saved before equipping, so the default skin is tinted with colors[3] when
        // it is equipped.
        SaveManager.Instance.SetDefaultSkinColor(3);
        card.equipSkin();
        World.Run(0.1f);
        ColorSelector selector = UnityEngine.Object.FindObjectOfType<ColorSelector>();
        List<Color> colors = GameManager.Instance.colorList;
        Assert.All(Program.DefaultSkinSlots, slot => Assert.Equal(colors[3], SlotColor(card.bodyAnimation, slot)));

        selector.getNextColor();
        Assert.Equal(colors[4], SlotColor(card.bodyAnimation, "default_tail"));
        // Stepping forward from index 4 wraps to 0, and the bodyColor swatch follows the change.
        selector.getNextColor();
        Assert.Equal(0, SaveManager.Instance.state.defaultSkinColorId);
        Assert.Equal(colors[0], selector.bodyColor.color);
        // Stepping back from 0 wraps to index 4.
        selector.getPrevColor();
        Assert.Equal(4, SaveManager.Instance.state.defaultSkinColorId);
        Assert.Equal(colors[4], SlotColor(card.bodyAnimation, "hand_top"));
    }

    [Fact]
    public void PlayButtonColoursAndScalesWhilePressed()
    {
        GameObject button = new GameObject("PlayButton");
        button.SetActive(false);
        // The base scale of 2 shows that pressing multiplies the current scale by scaleFactor: 2 ×
        // 0.9 = 1.8.
        button.transform.localScale = new Vector3(2, 2, 1);
        SkeletonGraphic skeleton = Program.Add<SkeletonGraphic>("Skeleton", button.transform);
        skeleton.slotNames = new[] { "play_button_top", "play_button_bside2", "play_button_bside", "play_button_b1", "play_button_b0" };
        ClickedSpineButtonAnim anim = button.AddComponent<ClickedSpineButtonAnim>();
        anim.scaleFactor = 0.9f;
        anim.normalFrontColor = Color.white;
        anim.normalBackColor = Color.gray;
        anim.pressedFrontColor = new Color(1, 0, 0);
        anim.pressedBackColor = Color.black;
        // Activation comes after the fields are set so that the animation's start-up code reads
        // them.
        button.SetActive(true);
        World.Run(0.1f);
        Assert.Equal(Color.white, SlotColor(skeleton, "play_button_top"));
        Assert.Equal(Color.gray, SlotColor(skeleton, "play_button_b0"));

        anim.OnPointerDown(null);
        Assert.Equal(1.8f, button.transform.localScale.x, 3);
        // The scale changes at once, but the slot colours only take effect on the next frame.
        World.Run(World.Frame);
        Assert.Equal(new Color(1, 0, 0), SlotColor(skeleton, "play_button_top"));
        // Pressed colours apply the front colour to the top slot and the back colour to the side
        // and bottom slots.
        Assert.Equal(Color.black, SlotColor(skeleton, "play_button_bside2"));

        // Leaving the button while held restores the scale and the normal colours; entering again
        // while held presses it again.
        anim.OnPointerExit(null);
        World.Run(World.Frame);
        Assert.Equal(2f, button.transform.localScale.x);
        Assert.Equal(Color.gray, SlotColor(skeleton, "play_button_b1"));
        anim.OnPointerEnter(null);
        Assert.Equal(1.8f, button.transform.localScale.x, 3);
        anim.OnPointerUp(null);
        // After release, entering the button leaves it unpressed.
        anim.OnPointerEnter(null);
        World.Run(World.Frame);
        Assert.Equal(2f, button.transform.localScale.x);
        Assert.Equal(Color.white, SlotColor(skeleton, "play_button_top"));
    }
}
