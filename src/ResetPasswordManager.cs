using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ResetPasswordManager : MonoBehaviour
{
    public GameObject EmailInput;
    public GameObject SubmitButton;
    // URL of the password reset API (placeholder value)
    [SerializeField] private string resetPasswordApiUrl = "server url";

    void Start()
    {
        SubmitButton.GetComponent<Button>().onClick.AddListener(RequestPasswordReset);
    }

    // Function to send a password reset request to the server
    void RequestPasswordReset()
    {
        // Reads a legacy UI InputField, not a TMP_InputField, so EmailInput must carry that
        // component.
        string email = EmailInput.GetComponent<InputField>().text;
        // Check if any field is empty
        if (string.IsNullOrEmpty(email))
        {
            Debug.Log("Email field is empty.");
            return;
        }
        // Runs as a coroutine so the request does not block the frame while it waits for the
        // server.
        StartCoroutine(ResetPassword(email));
    }

    // Coroutine to send a password reset request to the server
    IEnumerator ResetPassword(string email)
    {
        // Create form data to be sent in the request
        WWWForm form = new WWWForm();
        // The server receives the address as the form field named email in the POST body.
        form.AddField("email", email);

        // Send the POST request with the form data
        using UnityWebRequest www = UnityWebRequest.Post(resetPasswordApiUrl, form);

        // The using declaration disposes of the request when the coroutine finishes.
        yield return www.SendWebRequest();

        if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
        {
            Debug.Log(www.error);
        }
        else
        {
            Debug.Log("Password reset request sent successfully. Please check your email.");
        }
    }
}
