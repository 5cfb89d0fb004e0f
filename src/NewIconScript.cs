/*
 * Shows the object on the first enable for its uniqId, kept in PlayerPrefs, and hides it on every
 * later enable.
 */
using UnityEngine;


public class NewIconScript : MonoBehaviour
{
    public string uniqId;

    private void OnEnable()
    {
        if (PlayerPrefs.GetInt(uniqId) == 0)
        {
            PlayerPrefs.SetInt(uniqId, 1);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
