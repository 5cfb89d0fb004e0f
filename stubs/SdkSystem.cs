// Stand-in for the channel's ad SDK, not its code: no ad network is reached. It answers from the
// settings the scene gives it, as an ad network's test mode does.
using System;
using UnityEngine;

public class SdkSystem : MonoBehaviour
{
	public static SdkSystem Instance;

	public string channelName = "";
	public string moreGameUrl = "https://example.com/more-games";
	/// <summary>Whether a rewarded video is loaded and ready.</summary>
	public bool videoReady = true;
	/// <summary>Whether the player watches a rewarded video to its end; a test video plays through.</summary>
	public bool videoWatchedToEnd = true;

	void Awake()
	{
		Instance = this;
	}

	public string getChannelName() => channelName;

	public void OpenMoreGame() => Application.OpenURL(moreGameUrl);

	public bool getVideoFlag() => videoReady;

	public void ShowReward(Action<bool> callback)
	{
		Debug.Log("SdkSystem: rewarded video " + (videoWatchedToEnd ? "watched to its end" : "closed early"));
		callback(videoWatchedToEnd);
	}
}
