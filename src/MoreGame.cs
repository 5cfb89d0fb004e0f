/*
 * Shows this button and links its click to the SDK's more-games page only on one channel, and
 * hides it on every other channel.
 */
using UnityEngine;
using UnityEngine.UI;
public class MoreGame : MonoBehaviour {

	// Use this for initialization
	void Start () {
		if (SdkSystem.Instance.getChannelName () == "1007") {

			gameObject.SetActive (true);
			Button button = gameObject.GetComponent<Button> ();
			button.onClick.AddListener (SdkSystem.Instance.OpenMoreGame);
		} else {
			gameObject.SetActive (false);
		}
	}

}
