/*
 * Posts the email and password typed into two TextMeshPro fields as a login form and reports the
 * result by toggling UI objects. StartSomeoneClickedApiCall reads both texts once and starts the
 * Login coroutine. Login sends the form to apiUrl, waits for the reply, hides the checking object,
 * then shows either the error popup and submit-error button or the success object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;

public class ApiCallSystem : MonoBehaviour
{
    [SerializeField] private string apiUrl = "whatever the url is";

    public void StartSomeoneClickedApiCall(GameObject emailInput, GameObject passwordInput, GameObject errorPopup, GameObject checking, GameObject loginSuccessful, GameObject submitErrorButton)
    {
        // Get email and password from UI inputs
        string email = emailInput.GetComponent<TMP_InputField>().text;
        string password = passwordInput.GetComponent<TMP_InputField>().text;

        // Start the coroutine
        StartCoroutine(Login(email, password, errorPopup, checking, loginSuccessful, submitErrorButton));
    }

    IEnumerator Login(string email, string password, GameObject errorPopup, GameObject checking, GameObject loginSuccessful, GameObject submitErrorButton)
    {
        WWWForm form = new WWWForm();
        form.AddField("email", email);
        form.AddField("password", password);

        using (UnityWebRequest www = UnityWebRequest.Post(apiUrl, form))
        {
            // Execution resumes here only after the request has finished or failed, so checking
            // keeps its state for the whole round trip.
            yield return www.SendWebRequest();

            checking.SetActive(false);

            if (www.result != UnityWebRequest.Result.Success)
            {
                errorPopup.SetActive(true);
                submitErrorButton.SetActive(true);
                Debug.Log(www.error);
            }
            else
            {
                loginSuccessful.SetActive(true);
                Debug.Log("Login successful!");
            }
        }
    }
}
