/*
 * A singleton component that counts app sessions in PlayerPrefs and opens social pages. Start
 * builds the store URLs from the app identifier and counts one session. Resuming after a pause of
 * at least 60 seconds counts another, and every change raises OnSessionCountChanged. The Facebook,
 * Twitter and Instagram openers try an app URL scheme first. If the app did not pause within one
 * real-time second, they open the web page instead, and a per-network flag blocks overlapping
 * attempts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DalraVo
{
	public class Utils : MonoBehaviour
	{
		#region Session management

		public delegate void SessionEvent();
		public static event SessionEvent OnSessionCountChanged;

		static string storePageURL;
		static string storePageURLRate;

		public static string StorePageURL
		{
			get
			{
				return storePageURL;
			}
		}

		public static string StorePageURLRate
		{
			get
			{
				return storePageURLRate;
			}
		}

		/// <summary>
		/// Stored under the PlayerPrefs key AppSessionCount with a default of 0. The setter writes
		/// the new value and then notifies any subscribers.
		/// </summary>
		public int SessionCount
		{
			get
			{
				return PlayerPrefs.GetInt("AppSessionCount", 0);
			}

			private set
			{
				PlayerPrefs.SetInt("AppSessionCount", value);
				if (OnSessionCountChanged != null)
				{
					OnSessionCountChanged();
				}
			}
		}

		DateTime pauseTime;
		/// <summary>
		/// Cleared before an app link is tried and set by OnApplicationPause. If it is still true
		/// after the wait, the native app took focus.
		/// </summary>
		bool leftApp = false;
		/// <summary>
		/// Shared by the Twitter and Instagram routines, each of which clears it when it starts.
		/// </summary>
		bool leftApp2 = false;
		#endregion

		#region Social

		public void OpenFacebookPage()
		{
			if (!facebookPageOppening)
			{
				StartCoroutine(OpenFacebookPageRoutine());
			}
		}

		public void OpenTwitterPage()
		{
			if (!twitterOppening)
			{
				StartCoroutine(OpenTwitterPageRoutine());
			}
		}

		public void OpenYoutubePage()
		{
			if (!youtubePageOpening)
			{
				StartCoroutine(OpenYoutubePageRoutine());
			}
		}

		public void OpenInstagramPage()
		{
			if (!instagramPageOpening)
			{
				StartCoroutine(OpenInstagramPageRoutine());
			}
		}

		IEnumerator OpenFacebookPageRoutine()
		{
			facebookPageOppening = true;
			leftApp = false;

			Application.OpenURL("fb://page/000000000000000");

			// Waits in real time, so a zero timeScale cannot stall the fallback check.
			yield return new WaitForSecondsRealtime(1f);

			// A pause during the wait means the app link opened. Otherwise the web page is opened
			// instead.
			if (leftApp)
			{
				leftApp = false;
			}
			else
			{
				Application.OpenURL("https://www.facebook.com/examplestudio/");
			}

			facebookPageOppening = false;
			yield return null;
		}

		IEnumerator OpenTwitterPageRoutine()
		{
			twitterOppening = true;
			leftApp2 = false;

			Application.OpenURL("twitter://user?screen_name=ExampleStudio");

			yield return new WaitForSecondsRealtime(1f);

			if (leftApp2)
			{
				leftApp2 = false;
			}
			else
			{
				Application.OpenURL("https://www.twitter.com/ExampleStudio/");
			}

			twitterOppening = false;
			yield return null;
		}

		IEnumerator OpenYoutubePageRoutine()
		{
			youtubePageOpening = true;
			// No app scheme is tried here; the flag only ignores repeat taps for about a second.
			Application.OpenURL("http://www.youtube.com/examplestudio");

			yield return new WaitForSecondsRealtime(1f);

			yield return null;
			youtubePageOpening = false;
		}

		IEnumerator OpenInstagramPageRoutine()
		{
			instagramPageOpening = true;
			leftApp2 = false;

			Application.OpenURL(instagramAppURL);

			yield return new WaitForSecondsRealtime(1f);

			if (leftApp2)
			{
				leftApp2 = false;
			}
			else
			{
				Application.OpenURL(instagramPageURL);
			}

			instagramPageOpening = false;
			yield return null;
		}

		bool facebookPageOppening = false;
		bool twitterOppening = false;
		bool youtubePageOpening = false;
		bool instagramPageOpening = false;



		string instagramAppURL = "instagram://user?username=example.studio";
		string instagramPageURL = "https://www.instagram.com/example.studio";
		#endregion

		public static Utils instance;


		#region Unity Methods

		void Awake()
		{
			// The first instance is kept, and later copies destroy their whole GameObject.
			if (instance == null)
			{
				instance = this;
			}
			else
			{
				Destroy(gameObject);
			}
		}

		bool started = false;
		void Start()
		{
			storePageURL = "http://play.google.com/store/apps/details?id=" + Application.identifier;
			storePageURLRate = "market://details?id=" + Application.identifier;

			// Resume events are ignored until Start has counted the first session.
			started = true;

			SessionCount += 1;
		}

		void OnApplicationPause(bool paused)
		{
			if (paused)
			{
				pauseTime = System.DateTime.Now;
				leftApp = true;
				leftApp2 = true;
			}
			else
			{
				if (started)
				{
					// For example, a 65-second pause counts a new session, while a 59-second pause
					// does not.
					if ((System.DateTime.Now - pauseTime).TotalSeconds >= 60)
					{
						SessionCount += 1;
					}
				}
			}
		}
        #endregion

    }
}
