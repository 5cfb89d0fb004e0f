/*
 * Shows the SDK's rewarded video for three game events and reports each outcome through static
 * success and failure flags that other code polls. ShowVideoEvent picks the flag pair, ShowVideo
 * forwards the callback to SdkSystem, and a repeating timer refreshes succeedClock from the SDK
 * while it is false.
 */
using UnityEngine;
using System;
public class AdManagerASC : MonoBehaviour
{
    VideoEvent videoEvent;
    static AdManagerASC instance = null;
    public static AdManagerASC Instance { get { return instance; } }
    public bool succeedClock = true;  //判断是否可以加载广告
    [HideInInspector]
    public static bool SucceedAddCountCall;  //成功广告监听
    [HideInInspector]
    public static bool SucceedContinueGameCall;  //成功广告监听
    [HideInInspector]
    public static bool SucceedNewColorCarCall;  //成功广告监听
    [HideInInspector]
    public static bool FauilAddCountCall;   //失败广告监听
    [HideInInspector]
    public static bool FauilContinueGameCall;  //失败广告监听
    [HideInInspector]
    public static bool FauilNewColorCarCall;  //失败广告监听
    void Awake()
    {
        // A later copy replaces the earlier one: the old instance's whole GameObject is destroyed
        // and this one becomes Instance. When no instance is set yet, the scene is searched, which
        // can find this same component.
        if (instance != null && instance != this)
        {
            Destroy(instance.gameObject);
            instance = this;
        }
        else if (instance == null)
        {
            instance = FindObjectOfType<AdManagerASC>();

            if (instance == null)
            {
                Debug.Log("场景中不存在AdmangerASC");
            }
        }

    }
    void Start()
    {
        // Polls every 10 seconds, starting after a 1 second delay.
        InvokeRepeating("SucceedClockAds", 1, 10);
    }
    public void ShowVideo(Action<bool>action)
    {
        SdkSystem.Instance.ShowReward(action);//视频

    }
    public void ShowVideoEvent(VideoEvent video)
    {
        videoEvent = video;
        // None shows no video. This class never clears the flags, so each pair keeps its last
        // outcome across calls.
        switch (video)
        {
            case VideoEvent.None:
                break;
            case VideoEvent.AddCount:
                ShowVideo((bool complete) =>
                {
                    // On completion the success flag reads true, on failure the failure flag does.
                    SucceedAddCountCall = complete;
                    FauilAddCountCall = !complete;
                });
                break;
            case VideoEvent.ContinueGame:
                ShowVideo((bool complete) =>
                {
                    SucceedContinueGameCall = complete;
                    FauilContinueGameCall = !complete;
                });
                break;
            case VideoEvent.NewColorCar:
                ShowVideo((bool complete) =>
                {
                    SucceedNewColorCarCall = complete;
                    FauilNewColorCarCall = !complete;
                });
                break;
        }

    }
    void SucceedClockAds()
    {
        if (succeedClock == false)
        {
            succeedClock = SdkSystem.Instance.getVideoFlag();
            
        }
    }
}
