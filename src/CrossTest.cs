/*
 * Holds a test screen's input fields and a result text that logs requests and responses as labeled
 * blocks. A static instance lets other code reach the single copy.
 */
using UnityEngine;

public class CrossTest : MonoBehaviour
{
    public UnityEngine.UI.InputField IPInput;
    public UnityEngine.UI.InputField BundleIdInput;
    public UnityEngine.UI.InputField OSInput;
    public UnityEngine.UI.InputField AdvertisementIdInput;
    public UnityEngine.UI.InputField SessionIdInput;
    public UnityEngine.UI.InputField KeyInput;
    public UnityEngine.UI.InputField SecretInput;

    public UnityEngine.UI.Button SendButton;

    public UnityEngine.UI.Text ResultText;

    public static CrossTest instance;

    /// <summary>
    /// Keeps the first instance. Any later copy destroys its whole GameObject, not just this
    /// component.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {
        // The button only writes placeholder text and sends nothing itself.
        SendButton.onClick.AddListener(() =>
        {
            ResultText.text = "response field";
        });
    }

    public void AddRequest(string request)
    {
        // Each new request clears the log, so responses appended afterward show only the latest
        // exchange.
        ResultText.text = string.Empty;
        ResultText.text += string.Format("\nREQUEST\n" +
            "{0}\n", request);
    }

    public void AddResponse(string statusCode, string result)
    {
        ResultText.text += string.Format("\nRESPONSE\ncode : {0}\n" +
            "{1}\n", statusCode, result);
    }

    public void AddResponseParseError(string statusCode, string error)
    {
        ResultText.text += string.Format("\nRESPONSE PARSE ERROR\ncode : {0}\n" +
            "error : {1}\n", statusCode, error);
    }

    public void SetAdvertisementId(string adId)
    {
        AdvertisementIdInput.text = adId;
    }
}
