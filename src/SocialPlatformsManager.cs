/*
 * Wraps Unity's Social API for leaderboards and achievements as a single shared instance; a
 * duplicate component destroys its GameObject. Sign-in is remembered across launches in
 * PlayerPrefs: Start signs in again if the stored flag is set, a successful sign-in sets the flag,
 * and pausing the app overwrites it with the current state. The score reporters send only while
 * signed in and otherwise answer their callback with false. Opening the leaderboard signs in first
 * when needed, then sends all saved bests before showing it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialPlatformsManager : MonoBehaviour {

    public static SocialPlatformsManager instance;

    [HideInInspector]
    private string scoreLeaderboardID;
    private string surviveTimeLeaderboardID;
    private string killCountboardID;
    private string maxComboboardID;

    private bool IsAuthenticated { get { return Social.localUser.authenticated; } }
    /// <summary>
    /// Stored as 1 or 0 under the "Logedin" key; any other stored value reads as false.
    /// </summary>
    public bool isLogedin { get { return PlayerPrefs.GetInt("Logedin", 0) == 1; } set { PlayerPrefs.SetInt("Logedin", value ? 1 : 0); } }

    private void Awake()
    {
        if (instance == null)
            instance = this;
        else
            Destroy(gameObject);
    }

    private void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            // Writing the flag on pause means a sign-out made during the session stops Start from
            // signing in on the next launch.
            isLogedin = IsAuthenticated;
        }
    }

    private void Start()
    {
        scoreLeaderboardID = "LEADERBOARD_SCORE_ID";
        surviveTimeLeaderboardID = "LEADERBOARD_SURVIVE_TIME_ID";
        killCountboardID = "LEADERBOARD_KILL_COUNT_ID";
        maxComboboardID = "LEADERBOARD_MAX_COMBO_ID";

        // Signs in only for players who signed in before, so a first launch shows no sign-in
        // prompt.
        if (isLogedin)
        {
            Authenticate();
        }
    }

    public void Authenticate(Action<bool> callback = null)
    {
        // When the player is already signed in, the callback is never invoked, so callers must not
        // wait on it in that case.
        if (!IsAuthenticated)
        {
            Social.localUser.Authenticate((success) =>
            {
                if (success)
                {
                    isLogedin = true;
                }

                if (callback != null)
                    callback(success);
            });
        }
    }

    /// <summary>
    /// Nothing is sent unless the player is signed in; the callback gets false then.
    /// </summary>
    public void SendHighscore(int score , Action<bool> callback = null)
    {
        if (IsAuthenticated)
        {
            Social.ReportScore(score, scoreLeaderboardID, (bool success) =>
            {
                if (callback != null)
                    callback(success);
            });
        }
        else if (callback != null)
            callback(false);
    }

    public void SendBestSurviveTime(int surviveTime, Action<bool> callback = null)
    {
        if (IsAuthenticated)
        {
            Social.ReportScore(surviveTime, surviveTimeLeaderboardID, (bool success) =>
            {
                if (callback != null)
                    callback(success);
            });
        }
        else if (callback != null)
            callback(false);
    }

    public void SendKillCount(int killCount, Action<bool> callback = null)
    {
        if (IsAuthenticated)
        {
            Social.ReportScore(killCount, killCountboardID, (bool success) =>
            {
                if (callback != null)
                    callback(success);
            });
        }
        else if (callback != null)
            callback(false);
    }

    public void SendMaxCombo(int maxCombo, Action<bool> callback = null)
    {
        if (IsAuthenticated)
        {
            Social.ReportScore(maxCombo, maxComboboardID, (bool success) =>
            {
                if (callback != null)
                    callback(success);
            });
        }
        else if (callback != null)
            callback(false);
    }

    public void ShowLeaderboard()
    {
        if (IsAuthenticated)
            Social.ShowLeaderboardUI();
        else
        {
            // After a fresh sign-in the saved bests are sent first, because the reporters sent
            // nothing while signed out; if sign-in fails, nothing opens.
            Authenticate((authResult) =>
            {
                if (authResult)
                {
                    SendDatasToStore();
                    Social.ShowLeaderboardUI();
                }
            });
        }
    }

    public void ShowAchievements()
    {
        if (IsAuthenticated)
            Social.ShowAchievementsUI();
        else
        {
            Authenticate((auth) =>
            {
                if (auth)
                {
                    Social.ShowAchievementsUI();
                }
            });
        }
    }

    public void ReportProgress(string achievemetId , float progress)
    {
        if(IsAuthenticated)
        {
            // The result is only logged; callers get no feedback.
            Social.ReportProgress(achievemetId, progress, (sended) =>
            {
                if(sended)
                {
                    Debug.Log("achivement progress : SUCCESS");
                }
                else
                {
                    Debug.Log("achivement progress : FAIL");
                }
            });
        }
    }

    public void SendDatasToStore()
    {
        SendHighscore(SaveManager.Instance.state.bestScore);

        SendBestSurviveTime(SaveManager.Instance.state.bestSurviveTime);
        
        SendKillCount(SaveManager.Instance.state.bestKill);

        SendMaxCombo(SaveManager.Instance.state.bestMaxCombo);
    }

    /// <summary>
    /// Marks as complete every achievement whose threshold is at or below count: with a count of 12
    /// and thresholds 10 and 25, only the first is reported. In Unity's Social API, 100 means full
    /// progress.
    /// </summary>
    void ReportListedAchievements(Dictionary<string , int> dict , int count)
    {
        foreach (KeyValuePair<string, int> item in dict)
        {
            if(item.Value <= count)
            {
                ReportProgress(item.Key, 100);
            }
        }
    }
}
