using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Singleton holding the arena's bounds, the default skin's colours and the skin cards, and the
/// routes that unlock skins by a social page or by rewarded videos.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    public float min_x_position = -20f;
    public float max_x_position = 20f;
    public float min_y_position = -20f;
    public float max_y_position = 20f;

    public List<Color> colorList = new List<Color>();
    public List<SkinController> skinsList = new List<SkinController>();
    public Text playerboardComboText;
    public float playerDieTime;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    public void likeFacebook(int id)
    {
        DalraVo.Utils.instance.OpenFacebookPage();
        SaveManager.Instance.LikeFacebook();
        unlockSkins(skin => skin.isLikeFacebookSkin);
    }

    public void followTwitter(int id)
    {
        DalraVo.Utils.instance.OpenTwitterPage();
        SaveManager.Instance.FollowTwitter();
        unlockSkins(skin => skin.isFollowTwitterSkin);
    }

    public void SubscribeToYoutube(int id)
    {
        DalraVo.Utils.instance.OpenYoutubePage();
        SaveManager.Instance.SubscribeYoutube();
        unlockSkins(skin => skin.isYoutubeSkin);
    }

    public void FollowInstagram(int id)
    {
        DalraVo.Utils.instance.OpenInstagramPage();
        SaveManager.Instance.FollowInstagram();
        unlockSkins(skin => skin.isInstagramSkin);
    }

    void unlockSkins(Predicate<SkinController> route)
    {
        foreach (SkinController skin in skinsList)
        {
            if (route(skin))
            {
                skin.unlockSkin();
            }
        }
    }

    /// <summary>
    /// Each video watched to its end counts one more for the skin, kept in PlayerPrefs under the
    /// skin's name; the skin unlocks once the count reaches adWatchCount.
    /// </summary>
    public void GetSkinAdPanel(string skinName, int adWatchCount, SkinController skin)
    {
        AdManagerASC.Instance.ShowVideo((bool complete) =>
        {
            if (!complete)
            {
                return;
            }
            SaveManager.Instance.AddRewardedCount();
            int watched = PlayerPrefs.GetInt(skinName) + 1;
            PlayerPrefs.SetInt(skinName, watched);
            if (watched >= adWatchCount)
            {
                skin.unlockSkin();
            }
        });
    }
}
