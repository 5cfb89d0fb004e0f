/*
 * Drives one card in the skin selection list. Awake reads the skin's saved lock state, and each
 * enable lays the card out as locked, equipped or available and starts a looping pulse on the
 * small skill icon. equipSkin saves the skin's name, then calls unEquipSkin on every other entry
 * in GameManager's skin list, so only the saved skin shows as equipped. unlockSkin clears the
 * saved lock and then equips. A locked card shows the one unlock button chosen by the first set
 * flag in SetButtons, or a progress panel with a kill counter.
 */
using System.Collections;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class SkinController : MonoBehaviour
{
    public enum SkillType
    {
        SPEED = 0,
        HEALTH = 1,
        SPIN = 2,
        RAGE = 3,
        DASH = 4,
        DOUBLE_PUNCH = 5,
        ARMOR = 6,
        MEGA_PUNCH = 7,
        INVISIBLE = 8,
        GROUND_ATTACK = 9
    }

    public bool isDefaultSkin;
    public bool isLocked;
    public bool isLikeFacebookSkin;
    public bool isFollowTwitterSkin;
    public bool isYoutubeSkin;
    public bool isInstagramSkin;
    public bool isWatchAdSkin;
    public string skinName;
    public string header;
    public SkillType skillType;

    public GameObject lockedPanel;
    public GameObject lockedPanelWeb;
    /// <summary>
    /// Falls back to lockedPanel the first time it is read while the backing field is empty; once
    /// set, later reads return the same panel.
    /// </summary>
    GameObject CurrentLockedPanel
    {
        get
        {
            if(_currentLockedPanel == null)
            {
                _currentLockedPanel = lockedPanel;
            }
            return _currentLockedPanel;
        }
    }
    GameObject _currentLockedPanel;
    
    public GameObject equipButton;
    public GameObject equippedArea;
    public GameObject equippedTextImage;
    public GameObject progressPanel;

    public GameObject facebookButton;
    public GameObject twitterButton;
    public GameObject youtubeButton;
    public GameObject instagramButton;
    public GameObject adWatchButton;

    public GameObject chooseColorPanel;

    public Image background;
    public Image circleBackgroundFront;
    public Image circleBackgroundBack;
    public Image miniSkillIcon;

    public Text progressText;
    public Text nameText;
    public SkeletonGraphic bodyAnimation;
    RectTransform miniSkillIconParentRectTransform;
    Sequence skillIconSequence;
    public int killProgressCount;
    public int scoreCount;
    public int oneGameKillCount;
    public int surviveTime;
    public int adWatchCount;
    public int maxComboCount;

    public Color skinColor;
    public Color punchColor;
    public Color backgroundColor;
    public Color glowColor;
    public Sprite skillIcon;
    public Sprite skillGlowIcon;

    SaveState.SkinStatus skinStatus;
    /// <summary>
    /// Scale for the equipped card; every other layout resets the card to Vector3.one.
    /// </summary>
    Vector3 selectedScale = new Vector3(1.1f, 1.1f, 1f);
    /// <summary>
    /// White at half alpha, so the skill icon starts dimmed and the pulse tween fades it up to
    /// full.
    /// </summary>
    Color lowAlpha = new Color(1f, 1f, 1f, 0.5f);

    void Awake()
    {
        if (isDefaultSkin)
        {
            isLocked = false;
        }
        else
        {
            // Looks up this skin's saved entry by name; if names repeat, the first match wins.
            skinStatus = SaveManager.Instance.state.skinsStatus.Find(x => x.name == skinName);

            // With no saved entry, one is added, and isLocked keeps whatever value the inspector
            // gave it.
            if (skinStatus == null)
            {
                SaveManager.Instance.AddSkinStatus(skinName);
            }
            else
            {
                isLocked = skinStatus.isLocked;
            }
        }

        // Cached because OnEnable and the pulse tween scale the icon's parent, not the icon
        // itself.
        miniSkillIconParentRectTransform = miniSkillIcon.transform.parent.GetComponent<RectTransform>();
    }

    private void OnEnable()
    {
        // Run as a coroutine because each layout branch waits for the Spine animation state to
        // exist before setting its time scale.
        StartCoroutine(initializeSkin());
        // The alpha and the parent scale are reset on each enable, so a pulse killed mid-loop in
        // OnDisable does not carry over.
        miniSkillIcon.color = lowAlpha;
        miniSkillIconParentRectTransform.localScale = Vector3.one;
        StartCoroutine(StartSequence());
    }

    IEnumerator StartSequence()
    {
        // Staggers the cards by their place among their siblings: the card at index 2 waits 0.2 ×
        // 3 = 0.6 seconds, so the pulses ripple down the list.
        yield return new WaitForSeconds(0.2f * (this.transform.GetSiblingIndex() + 1));

        // Scales the icon parent to 1.2 and fades the icon to full alpha together over 0.15 s,
        // after a 0.3 s delay, then yoyos forever; the handle is kept so OnDisable can kill it.
        skillIconSequence = DOTween.Sequence()
                                .Append(miniSkillIconParentRectTransform.DOScale(1.2f, 0.15f))
                                .Join(miniSkillIcon.DOFade(1f, 0.15f))
                                .SetDelay(0.3f).SetLoops(-1, LoopType.Yoyo);
    }

    private void OnDisable()
    {
        // The field is still null if the card is disabled before the staggered wait ends, since
        // Unity stops the coroutine on disable and the tween is never built.
        if (skillIconSequence != null)
        {
            skillIconSequence.Kill();
        }
    }

    public IEnumerator initializeSkin()
    {
        // The default skin always takes the unlocked branches, whatever isLocked holds.
        if (isDefaultSkin)
        {
            isLocked = false;
        }

        if (isLocked)
        {
            CurrentLockedPanel.SetActive(true);
            progressPanel.SetActive(true);
            equipButton.SetActive(false);
            equippedArea.SetActive(false);
            equippedTextImage.SetActive(false);
            SetButtons();

            // AnimationState can still be null in the first frames after enable; waiting keeps the
            // TimeScale write below from running against null.
            yield return new WaitWhile(() => bodyAnimation.AnimationState == null);

            // A time scale of 0 freezes the preview; only the equipped card animates, at time
            // scale 1.
            bodyAnimation.AnimationState.TimeScale = 0f;
            gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
        }
        else if (skinName == SaveManager.Instance.state.equippedSkinName)
        {
            //this skin already equipped
            CurrentLockedPanel.SetActive(false);
            equipButton.SetActive(false);
            // Only the default skin has the color picker, and it is shown only while that skin is
            // equipped.
            if (isDefaultSkin)
            {
                chooseColorPanel.SetActive(true);
            }
            equippedArea.SetActive(true);
            equippedTextImage.SetActive(true);

            yield return new WaitWhile(() => bodyAnimation.AnimationState == null);

            bodyAnimation.AnimationState.TimeScale = 1f;
            gameObject.GetComponent<RectTransform>().localScale = selectedScale;
        }
        else
        {
            CurrentLockedPanel.SetActive(false);
            equipButton.SetActive(true);
            if (isDefaultSkin)
            {
                chooseColorPanel.SetActive(false);
            }
            equippedArea.SetActive(false);
            equippedTextImage.SetActive(false);

            yield return new WaitWhile(() => bodyAnimation.AnimationState == null);

            bodyAnimation.AnimationState.TimeScale = 0f;
            gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
        }
    }

    public void equipSkin()
    {
        CurrentLockedPanel.SetActive(false);
        equipButton.SetActive(false);
        if (isDefaultSkin)
        {
            chooseColorPanel.SetActive(true);
        }
        equippedArea.SetActive(true);
        equippedTextImage.SetActive(true);
        // Unlike initializeSkin this does not wait; if the animation state is not ready yet, the
        // time scale is left as it was.
        if (bodyAnimation.AnimationState != null)
        {
            bodyAnimation.AnimationState.TimeScale = 1f;
        }
        gameObject.GetComponent<RectTransform>().localScale = selectedScale;
        // Saved before the loop below, because the loop compares every list entry against the
        // saved name.
        SaveManager.Instance.SetEquippedSkinName(skinName);

        for (int i = 0; i < GameManager.Instance.skinsList.Count; i++)
        {
            // Each other skin is reset through unEquipSkin, which picks the locked or available
            // layout from that skin's own isLocked.
            if (GameManager.Instance.skinsList[i].skinName != SaveManager.Instance.state.equippedSkinName)
            {
                GameManager.Instance.skinsList[i].unEquipSkin();
            }
        }
    }

    public void unEquipSkin()
    {
        if (!isLocked)
        {
            CurrentLockedPanel.SetActive(false);
            equipButton.SetActive(true);
            if (bodyAnimation.AnimationState != null)
            {
                bodyAnimation.AnimationState.TimeScale = 0f;
            }
            if (isDefaultSkin)
            {
                chooseColorPanel.SetActive(false);
            }
            equippedArea.SetActive(false);
            equippedTextImage.SetActive(false);
            gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
        }
        else
        {
            // A locked card goes back to the lock panel and its unlock buttons, the same layout
            // initializeSkin builds.
            CurrentLockedPanel.SetActive(true);
            progressPanel.SetActive(true);
            equipButton.SetActive(false);
            if (isDefaultSkin)
            {
                chooseColorPanel.SetActive(false);
            }
            equippedArea.SetActive(false);
            equippedTextImage.SetActive(false);
            gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
            SetButtons();
        }
    }

    void SetButtons()
    {
        // Only the first set flag in this chain chooses the one visible button; with no flag set,
        // the progress panel shows instead.
        if (isLikeFacebookSkin || isFollowTwitterSkin || isYoutubeSkin || isWatchAdSkin || isInstagramSkin)
        {
            progressPanel.SetActive(false);
            if(isLikeFacebookSkin)
            {
                twitterButton.SetActive(false);
                facebookButton.SetActive(true);
                youtubeButton.SetActive(false);
                adWatchButton.SetActive(false);
                instagramButton.SetActive(false);
            }
            else if(isFollowTwitterSkin)
            {
                facebookButton.SetActive(false);
                twitterButton.SetActive(true);
                youtubeButton.SetActive(false);
                adWatchButton.SetActive(false);
                instagramButton.SetActive(false);
            }
            else if(isYoutubeSkin)
            {
                facebookButton.SetActive(false);
                twitterButton.SetActive(false);
                youtubeButton.SetActive(true);
                adWatchButton.SetActive(false);
                instagramButton.SetActive(false);
            }
            else if(isInstagramSkin)
            {
                facebookButton.SetActive(false);
                twitterButton.SetActive(false);
                youtubeButton.SetActive(false);
                adWatchButton.SetActive(false);
                instagramButton.SetActive(true);
            }
            else if (isWatchAdSkin)
            {
                facebookButton.SetActive(false);
                twitterButton.SetActive(false);
                youtubeButton.SetActive(false);
                adWatchButton.SetActive(true);
                instagramButton.SetActive(false);
            }
        }
        else
        {
            facebookButton.SetActive(false);
            twitterButton.SetActive(false);
            youtubeButton.SetActive(false);
            adWatchButton.SetActive(false);
            instagramButton.SetActive(false);
            progressPanel.SetActive(true);
        }

        // A killProgressCount of 0 means the skin has no kill goal, so the counter is hidden;
        // otherwise it reads total kills over the goal, such as 37/100.
        if (killProgressCount != 0)
        {
            progressText.text = SaveManager.Instance.state.totalKillCount + "/" + killProgressCount;
            progressText.gameObject.SetActive(true);
        }
        else
        {
            progressText.gameObject.SetActive(false);
        }
    }

    public void unlockSkin()
    {
        // The cleared lock is saved first, so the stored state matches the card that equipSkin
        // then shows.
        SaveManager.Instance.SetSkinStatus(skinName, false);
        isLocked = false;
        equipSkin();
    }

    public void doSkinAction()
    {
        AudioManager.instance.PlaySingle("按钮-普通");
        if (isLikeFacebookSkin)
        {
        }
        else if (isFollowTwitterSkin)
        {
        }
        else if (isYoutubeSkin)
        {
        }
        else if (isInstagramSkin)
        {
        }
        else if (isWatchAdSkin)
        {
            // Passes the required watch count and this controller to the ad panel, so the panel
            // can act on this card.
            GameManager.Instance.GetSkinAdPanel(skinName, adWatchCount, this);
        }
    }

    public void doSkinActionWeb()
    {
        // Has no ad branch; each social route passes 0 to its GameManager handler.
        if (isLikeFacebookSkin)
        {
            GameManager.Instance.likeFacebook(0);
        }
        else if (isFollowTwitterSkin)
        {
            GameManager.Instance.followTwitter(0);
        }
        else if (isYoutubeSkin)
        {
            GameManager.Instance.SubscribeToYoutube(0);
        }
        else if (isInstagramSkin)
        {
            GameManager.Instance.FollowInstagram(0);
        }
    }
}
