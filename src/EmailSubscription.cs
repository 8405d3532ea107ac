/*
 * Subscribes an entered email address to a mailing-list group by posting JSON to a web API, and
 * reports the outcome in a caption. Subscribe validates the input, builds the request and runs it
 * as a coroutine. Any result, success or error, shows a message and locks the input field. The
 * next Subscribe call only clears that message and unlocks the field. AutoSub does nothing while a
 * message is showing.
 */
using System;
using System.Collections;
using System.Net.Mail;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
#pragma warning disable 0649

public class EmailSubscription : MonoBehaviour
{
    [SerializeField]
    private string defaultMessage;
    [SerializeField]
    private Text captionText;
    [SerializeField]
    private InputField inputField;
    [SerializeField]
    private Button submitButton;

    [SerializeField]
    private string apiKey;
    [SerializeField]
    private string groupID;

    private const string URL_FORMAT = "https://api.mailerlite.com/api/v2/groups/{0}/subscribers";
    private const string DATA_FORMAT = "{{\"email\":\"{0}\"}}";

    /// <summary>
    /// True while a result message is shown and input is locked. While it is set, Subscribe clears
    /// the message instead of sending.
    /// </summary>
    private bool isDisplayingMessage;

    private void ToggleBlock(bool active, string message = "")
    {
        // An empty or missing message restores the default caption text.
        captionText.text = string.IsNullOrEmpty(message) ? defaultMessage : message;
        inputField.interactable = !active;
        isDisplayingMessage = active;
    }

    public void AutoSub()
    {
        if (isDisplayingMessage) return;

        Subscribe();
    }

    public void Subscribe()
    {
        if (isDisplayingMessage)
        {
            ToggleBlock(false, "");
            return;
        }

        string email = inputField.text;
        // Validity is decided by MailAddress parsing. A string it accepts, such as "a@b", passes
        // even without a domain suffix.
        if (IsValidEmail(email) != false)
        {
            UnityWebRequest request = BuildWWW(email);
            if (request != null)
            {
                StartCoroutine(SendRequest(request));
            }
            else
            {
                ToggleBlock(true, "Subscribe error");
                Debug.Log("Subscribe error");
            }
        }
        else
        {
            ToggleBlock(true, "Invalid email");
            Debug.Log("Invalid email");
        }
    }

    private bool IsValidEmail(string email)
    {
        if (string.IsNullOrEmpty(email)) return false;
        try
        {
            MailAddress test = new MailAddress(email);
            return true;
        }
        catch (FormatException)
        {
            return false;
        }
    }

    private IEnumerator SendRequest(UnityWebRequest www)
    {
        // Execution resumes here once the request finishes. An empty error string counts as
        // success; otherwise the error text itself becomes the caption.
        yield return www.SendWebRequest();

        if (string.IsNullOrEmpty(www.error))
        {
            ToggleBlock(true, "Done. Thank you!");
            Debug.Log("Subscribe success");
        }
        else
        {
            ToggleBlock(true, www.error);
            Debug.Log("Subscribe error: " + www.error);
        }
        // The request is disposed only after its error has been read.
        www.Dispose();
    }

    private UnityWebRequest BuildWWW(string email)
    {
        string url = string.Format(URL_FORMAT, groupID);
        string data = string.Format(DATA_FORMAT, email);

        UnityWebRequest www = UnityWebRequest.Post(url, UnityWebRequest.kHttpVerbPOST);
        var dataBytes = System.Text.Encoding.UTF8.GetBytes(data);
        // The raw UTF-8 JSON upload handler replaces the body that Post set up, and the API key
        // travels in a request header.
        www.uploadHandler = new UploadHandlerRaw(dataBytes);
        www.downloadHandler = new DownloadHandlerBuffer();

        www.SetRequestHeader("Content-type", "application/json");
        www.SetRequestHeader("X-MailerLite-ApiKey", apiKey);

        return www;
    }
}
