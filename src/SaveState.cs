/*
 * Plain data written and read by XmlSerializer, with each public field becoming an element. A new
 * state starts from the initializers shown, with first play true and an empty skin list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

public class SaveState
{
	public int bestKill = 0;
	public int bestScore = 0;
	public int bestSurviveTime = 0;
	public int bestMaxCombo = 0;

	public int lastKill = 0;
	public int lastScore = 0;
	public int lastSurviveTime = 0;
	public int lastMaxCombo = 0;

	public int totalKillCount = 0;

	public bool facebookLiked = false;
	public bool twitterFollowed = false;
	public bool youtubeSubscribed = false;
	public bool instagramFollowed = false;

	public bool isFirstPlay = true;

	public List<SkinStatus> skinsStatus = new List<SkinStatus>();

	public string equippedSkinName;

	public int defaultSkinColorId;

    public int rewardedCount = 0;
    public int interstitialCount = 0;
    public int unlockedSkinCount = 0;

    public int socialButtonNextId = 0;

    public class SkinStatus
	{
		/// <summary>
		/// The skin name is stored as an XML attribute rather than an element.
		/// </summary>
		[XmlAttribute("name")]
		public string name;
		public bool isLocked = true;
	}

	
}
