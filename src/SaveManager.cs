/*
 * Keeps one SaveState in memory and stores the whole of it in PlayerPrefs under "save" as XML
 * encrypted by Helper. Awake on the first instance loads it. Each setter changes one field and
 * saves the full state at once. Best-value setters overwrite without comparing, so callers decide
 * what counts as a best.
 */
using UnityEngine;

public class SaveManager : MonoBehaviour
{
	public SaveState state;

	static SaveManager instance;
	
	SaveState.SkinStatus tempSkinStatus;

    public static SaveManager Instance {
		get { return instance; }
		set { instance = value; }
  	}

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			Load();
		}
		else
		{
			// A duplicate removes only its own component and does not load.
			Destroy(this);
		}
	}

	public void Save()
	{
		PlayerPrefs.SetString("save", Helper.Encrypt(Helper.Serialize<SaveState>(state)));
	}

	public void Load()
	{
		if (PlayerPrefs.HasKey("save"))
		{
			// Corrupt or foreign data throws from Decrypt or Deserialize, and nothing here catches
			// it.
			state = Helper.Deserialize<SaveState>(Helper.Decrypt(PlayerPrefs.GetString("save")));
		}
		else
		{
			// On a first run the defaults are written at once, so the key exists on the next
			// start.
			state = new SaveState();
			Save();
			Debug.Log("No save file found, creating a new one!");
		}
	}

    [ContextMenu("DeletePlayerPrefsData")]
    public void DeletePlayerPrefsData()
    {
        // Clears every PlayerPrefs key, including the save and the NewIconScript flags.
        PlayerPrefs.DeleteAll();
    }

	public void ResetSave()
    {
		// Only the stored key goes; the state in memory stays until Load runs, and any later
		// setter writes it back.
		PlayerPrefs.DeleteKey("save");
    }

	public void SetBestScore(int score)
    {
		state.bestScore = score;
		Save();
    }

	public void SetBestKill(int kill)
	{
		state.bestKill = kill;
		Save();
	}

	public void SetBestSurviveTime(int time)
	{
		state.bestSurviveTime = time;
		Save();
	}

	public void SetBestMaxCombo(int maxCombo)
    {
		state.bestMaxCombo = maxCombo;
		Save();
    }

	public void SetLastScore(int score)
	{
		state.lastScore = score;
		Save();
	}

	public void SetLastKill(int kill)
	{
		state.lastKill = kill;
		Save();
	}

	public void SetLastSurviveTime(int time)
	{
		state.lastSurviveTime = time;
		Save();
	}

	public void SetLastMaxCombo(int maxCombo)
	{
		state.lastMaxCombo = maxCombo;
		Save();
	}

	public void AddTotalKillCount(int kill)
    {
		state.totalKillCount = state.totalKillCount + kill;
		Save();
    }

	public void SetFirstPlay(bool setBool)
    {
		state.isFirstPlay = setBool;
		Save();
    }

	public void AddSkinStatus(string skinName)
    {
		tempSkinStatus = new SaveState.SkinStatus();
		tempSkinStatus.name = skinName;
		tempSkinStatus.isLocked = true;
		// Added locked with no check for an existing name, so duplicates can occur and
		// SetSkinStatus changes only the first.
		state.skinsStatus.Add(tempSkinStatus);

		Save();
    }

	public void SetSkinStatus(string skinName, bool isLocked)
    {
		tempSkinStatus = state.skinsStatus.Find( x=>x.name == skinName);
		// An unknown name changes nothing, but the state is still saved.
		if (tempSkinStatus != null)
        {
			tempSkinStatus.isLocked = isLocked;
		}

		Save();
	}

	public void SetEquippedSkinName(string skinName)
	{
		state.equippedSkinName = skinName;
		Save();
	}

	public void SetDefaultSkinColor(int colorId)
	{
		state.defaultSkinColorId = colorId;
        Save();
	}

    public void LikeFacebook()
    {
        state.facebookLiked = true;
        // The social actions set socialButtonNextId in turn: Facebook 1, Twitter 2, YouTube 3,
        // Instagram back to 0.
        state.socialButtonNextId = 1;
        Save();
    }

    public void FollowTwitter()
    {
        state.twitterFollowed = true;
        state.socialButtonNextId = 2;
        Save();
    }

    public void SubscribeYoutube()
    {
        state.youtubeSubscribed = true;
        state.socialButtonNextId = 3;
        Save();
    }

    public void FollowInstagram()
    {
        state.instagramFollowed = true;
        state.socialButtonNextId = 0;
        Save();
    }

    public void AddRewardedCount()
    {
        state.rewardedCount++;
        Save();
    }

    public void AddInterstitialCount()
    {
        state.interstitialCount++;
        Save();
    }

    public void AddUnlockedSkinCount()
    {
        state.unlockedSkinCount++;
        Save();
    }
}
