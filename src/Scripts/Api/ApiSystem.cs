/*
 * Wraps the platform's HTTP API for a Unity app. It signs users in, resets passwords, reads
 * subscription and credit data, checks, downloads and uploads profiler files, and builds the
 * product, project, asset and LOD records that optimization processes hang from. Login fills
 * userID and oneTimeLogin, and GetCompanyCoroutine fills companyID; nearly every later call reads
 * these fields, so login must finish first. Most coroutines hand results back through public
 * fields that callers poll after the coroutine ends, such as turnOnOrOff, hasCreditCard,
 * paymentSuccessful, installed and CheckProjectProgressCoroutineReturn, rather than through return
 * values. MakeProjectAPICalls chains the creation calls in a fixed order, passing each new id to
 * the next step through private fields.
 */
using Newtonsoft.Json;
using SimpleFileBrowser;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using File = System.IO.File;

/// <summary>
/// One MonoBehaviour that holds the signed-in session state and starts every request as a coroutine
/// on itself, so it must stay enabled and active while requests run.
/// </summary>
public class ApiSystem : MonoBehaviour
{
    public GameObject theCanvas;
    public GameObject theManager;
    /// <summary>
    /// Numeric user id taken from the login response. Many methods pass it to int.Parse, so it must
    /// hold only digits once set; GetCompanyCoroutine waits while it is null or empty.
    /// </summary>
    public string userID;
    public string theUserName;
    public string thePassword;
    /// <summary>
    /// Token taken from the login response after the first hyphen; it is sent as one_time_token or
    /// token on every authenticated request.
    /// </summary>
    public string oneTimeLogin;
    public string unrealVersion;
    public string unrealLocation;
    public string systemProjectLocation;
    public string systemProjectMapLocation;
    public string projectLocation;
    public string mapLocation;
    public string theAppDataProfilerDirectory;
    /// <summary>
    /// Id of the first company returned for the user, written by GetCompanyCoroutine.
    /// UserGetCreditCardInfo spins until it is non-empty, and ProjectSuccessClick puts it in the
    /// saved file name.
    /// </summary>
    public string companyID;
    /// <summary>
    /// These four ids hold the raw response text of the latest product, project, asset and LOD
    /// creation calls. MakeProjectAPICalls feeds each one into the next call, and later calls
    /// int.Parse them.
    /// </summary>
    private string thisProductID;
    private string thisProjectID;
    private string thisAssetID;
    private string thisLodID;
    /// <summary>
    /// Result slot for CheckProjectProgressCoroutine: "restart" after any failed request, "true"
    /// when the asset status is "Return", otherwise "false".
    /// </summary>
    public string CheckProjectProgressCoroutineReturn;
    /// <summary>
    /// installed and doneCheckingDownloadProfiler are written by DownloadProfiler; a caller waits
    /// for doneCheckingDownloadProfiler to become true and then reads installed.
    /// </summary>
    public bool installed;
    public bool doneCheckingDownloadProfiler;
    /// <summary>
    /// Set by FindTheAppDataProfilingDirProcess to the first Profiler_ folder found, or to null.
    /// </summary>
    public string theAppDataBaseDirectory;
    public string email;
    public string userName;
    public string password;

    /// <summary>
    /// Raised only by PasswordResetClickedCoRoutine: true on success, false on the blank or
    /// recognised failure bodies. It is not raised when the request itself fails.
    /// </summary>
    public event Action<bool> OnPasswordResetComplete;

    // Start is called before the first frame update
    public string serverURL = "https://platform.example";
    /// <summary>
    /// Base address for DownloadAsset's folder listing and file downloads, kept apart from
    /// serverURL.
    /// </summary>
    public string processingFilesURL = "http://192.168.14.23";
    /// <summary>
    /// Worked out again on every read, so a change to serverURL at runtime moves every versioned
    /// endpoint. Some methods build serverURL + "/applicationapi/" directly and skip this versioned
    /// prefix.
    /// </summary>
    public string apiURL => serverURL + "/applicationapi/v1";
    void Start()
    {
        // Overwrites any inspector value, so later GetComponent<LoadManager>() and
        // GetComponent<ApiSystem>() calls look on this same GameObject, which must carry a
        // LoadManager for login to pick a scene.
        theManager = gameObject;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Copies the text of a TMP_InputField into one of three path fields chosen by locationType.
    /// Any key other than "unreal", "projectLocation" or "mapLocation" changes nothing. filePath
    /// must carry a TMP_InputField or GetComponent returns null and the read throws.
    /// </summary>
    public void GetTextFromInput(GameObject filePath, string locationType)
    {
        if (locationType == "unreal")
        {
            unrealLocation = filePath.GetComponent<TMP_InputField>().text;
        }else if (locationType == "projectLocation"){
            projectLocation = filePath.GetComponent<TMP_InputField>().text;
            Debug.Log("This");
        }else if (locationType == "mapLocation"){
            mapLocation = filePath.GetComponent<TMP_InputField>().text;
        }
    }

    public bool LoginToStageScanner;

    public bool LoginToUEFNScanner;

    //Everything to do with the user log in 

    public void StartSomeoneClickedApiCall(string FixedEmail, string FixedPassword, GameObject errorPopup, GameObject checking, GameObject loginSuccessful, GameObject newButton, bool rememberMe)
    {
        // Plain void entry point so a UI event can start the login coroutine, which UnityEvents
        // cannot start directly.
        StartCoroutine(SomeoneClickedApiCall(FixedEmail, FixedPassword, errorPopup, checking, loginSuccessful, newButton, rememberMe));
    }

    /// <summary>
    /// Posts the email and password as a form to /login/. The checking spinner is hidden whatever
    /// the outcome. On failure the error popup and newButton appear and the saved credentials file
    /// is removed. On success the session fields are filled and a scene is loaded.
    /// </summary>
    public IEnumerator SomeoneClickedApiCall(string FixedEmail, string FixedPassword, GameObject errorPopup, GameObject checking, GameObject loginSuccessful, GameObject newButton, bool rememberMe)
    {

        // Credentials file kept in Application.persistentDataPath; it is written only when
        // rememberMe is set and deleted on every failed login.
        string locationOfTheUserPassSaveData = Application.persistentDataPath + "/SaveData.txt";
        WWWForm form = new WWWForm();
        form.AddField("email", FixedEmail);
        form.AddField("password", FixedPassword);
        using (UnityWebRequest www = UnityWebRequest.Post(apiURL+"/login/", form))
        {
            yield return www.SendWebRequest();
            while (!www.isDone)
            {
                yield return null;
            }

            //Whent the www has finished set the rotation wheel disappear
            checking.SetActive(false);


            if (www.isNetworkError || www.isHttpError)
            {
                if (www.error.Contains("401"))
                {
                    if (File.Exists(locationOfTheUserPassSaveData))
                    {
                        File.Delete(locationOfTheUserPassSaveData);
                    }
                    errorPopup.SetActive(true);
                    newButton.SetActive(true);
                    // The error body is read as an ErrorResponse and its detail field is shown in
                    // the popup text.
                    string message = JsonUtility.FromJson<ErrorResponse>(www.downloadHandler.text).detail;
                    Debug.LogError($"Error: {message}");
                    errorPopup.GetComponent<TMP_Text>().text = message;
                    yield return new WaitForEndOfFrame();
                }
                else if (www.error.Contains("403"))
                {
                    if (File.Exists(locationOfTheUserPassSaveData))
                    {
                        File.Delete(locationOfTheUserPassSaveData);
                    }
                    errorPopup.SetActive(true);
                    newButton.SetActive(true);
                    string message = JsonUtility.FromJson<ErrorResponse>(www.downloadHandler.text).detail;
                    Debug.LogError($"Error: {message}");
                    errorPopup.GetComponent<TMP_Text>().text = message;
                    yield return new WaitForEndOfFrame();
                }
                else
                {
                    if (File.Exists(locationOfTheUserPassSaveData))
                    {
                        File.Delete(locationOfTheUserPassSaveData);
                    }
                    errorPopup.SetActive(true);
                    newButton.SetActive(true);
                    // In this branch the server detail is only logged (the ?. tolerates a null
                    // result), and the user sees the generic message set on the next line.
                    string message = JsonUtility.FromJson<ErrorResponse>(www.downloadHandler.text)?.detail;
                    Debug.LogError($"Error: {message}");
                    errorPopup.GetComponent<TMP_Text>().text = "Unknown Error Occurred: Please Try Again Later.";
                    yield return new WaitForEndOfFrame();
                    if (File.Exists(locationOfTheUserPassSaveData))
                    {
                        File.Delete(locationOfTheUserPassSaveData);
                    }
                }
            }


            else
            {

                Debug.Log(www.downloadHandler.text);


                // A 2xx reply with an empty or whitespace body counts as a failed login: the popup
                // is shown but its text is not changed.
                if (string.IsNullOrWhiteSpace(www.downloadHandler.text))
                {
                    errorPopup.SetActive(true);
                    newButton.SetActive(true);
                }
                else
                {
                    loginSuccessful.SetActive(true);
                    // The half-second pause lets the success indicator show before the scene
                    // changes.
                    yield return new WaitForSeconds(0.5f);

                    //Save it to a json file saved locally
                    Dictionary<string, string> userInfo = new Dictionary<string, string>();
                    userInfo.Add("userName", FixedEmail);
                    userInfo.Add("password", FixedPassword);


                    // The saved file is a JSON object with "userName" and "password" keys holding
                    // the values as submitted.
                    string json = JsonConvert.SerializeObject(userInfo);
                    if(rememberMe){
                        File.WriteAllText(locationOfTheUserPassSaveData, json);
                    }


                    // The body is a quoted string of the form id-token. Trim strips the quotes and
                    // Split with count 2 splits only at the first hyphen, so the token may itself
                    // hold hyphens: "\"42-ab-cd\"" gives userID "42" and oneTimeLogin "ab-cd". The
                    // body must hold at least one hyphen, or index 1 is out of range.
                    string[] newUserData = www.downloadHandler.text.Trim('"').Split("-", 2);
                    userID = newUserData[0];
                    oneTimeLogin = newUserData[1];
                    email = System.Net.WebUtility.UrlDecode(FixedEmail);
                    password = System.Net.WebUtility.UrlDecode(FixedPassword);
                    // LoadManager.whatAreWeDoing picks the next scene: "project", "stage" or
                    // "project_local". Any other value leaves the current scene loaded even though
                    // login succeeded.
                    if (theManager.GetComponent<LoadManager>().whatAreWeDoing == "project")
                    {
                        Debug.Log(www.downloadHandler.text);
                        SceneManager.LoadScene("ProjectScanner");
                    }
                    else if (theManager.GetComponent<LoadManager>().whatAreWeDoing == "stage")
                    {
                        SceneManager.LoadScene("StageScanner");
                    }

                    else if (theManager.GetComponent<LoadManager>().whatAreWeDoing == "project_local"){
                        SceneManager.LoadScene("ProjectScanner_LOCAL");
                    }



                }

            }

        }
        yield return null;
    }

    /// <summary>
    /// Void wrapper so callers without a coroutine host can run the silent login.
    /// </summary>
    public void LoginTesting(string sentEmail, string sentPassword)
    {
        StartCoroutine(LoginTestingCoRoutine(sentEmail, sentPassword));
    }

    /// <summary>
    /// Same login request as SomeoneClickedApiCall but with no UI: failures are only logged. On
    /// success it fills userID and oneTimeLogin, split at the first hyphen as above, and mirrors
    /// the credentials into thePassword and theUserName.
    /// </summary>
    public IEnumerator LoginTestingCoRoutine(string sentEmail, string sentPassword)
    {
        email = sentEmail;
        password = sentPassword;
        // The values are escaped here before WWWForm adds them, and email and password keep the
        // unescaped input for later calls.
        string escapedEmail = UnityWebRequest.EscapeURL(email);
        string escapedPassword = UnityWebRequest.EscapeURL(password);
        Debug.Log($"{apiURL}/login/?email={escapedEmail}");
        WWWForm form = new WWWForm();
        form.AddField("email", escapedEmail);
        form.AddField("password", escapedPassword);
        using (UnityWebRequest www = UnityWebRequest.Post(apiURL+"/login/", form))
        {
            yield return www.SendWebRequest();
            while (!www.isDone)
            {
                yield return null;
            }
            if (www.isNetworkError || www.isHttpError)
            {
                if (www.error.Contains("401"))
                {
                    Debug.LogError($"401 error {www.isNetworkError} {www.isHttpError}");
                }
                else if (www.error.Contains($"403 {www.isNetworkError} {www.isHttpError}"))
                {
                    Debug.LogError($"403 error");
                }

                else
                {
                    Debug.LogError($"Other error {www.error}");
                }
            }
            else
            {


                Debug.Log(www.downloadHandler.text);


                if (string.IsNullOrWhiteSpace(www.downloadHandler.text))
                {
                    Debug.LogError($"Other error {www.downloadHandler.text}");
                }
                else
                {
                    yield return new WaitForSeconds(0.5f);

                    string[] newUserData = www.downloadHandler.text.Trim('"').Split("-", 2);
                    userID = newUserData[0];
                    thePassword = password;
                    theUserName = email;
                    oneTimeLogin = newUserData[1];
                }
            }
        }
        yield return null;
    }

    //And Website Stuff

    public IEnumerator UserPuttingNewPayments(GameObject theWordsToTell)
    {
        string escapedEmail = UnityWebRequest.EscapeURL(email).ToLower();
        string escapedPassword = UnityWebRequest.EscapeURL(password);
        WWWForm form = new WWWForm();
        form.AddField("email", escapedEmail);
        form.AddField("password", escapedPassword);

        string url = $"{apiURL}/web/login";

        using (UnityWebRequest www = UnityWebRequest.Post(url, form))
        {
            yield return www.SendWebRequest();
            while (!www.isDone)
            {
                yield return null;
            }
            if (www.isNetworkError || www.isHttpError)
            {
                if (www.error.Contains("401"))
                {
                    theWordsToTell.SetActive(true);
                    string message = JsonUtility.FromJson<ErrorResponse>(www.downloadHandler.text).detail;
                    Debug.LogError($"Error: {message}");
                    theWordsToTell.GetComponent<TMP_Text>().text = message;
                    yield return new WaitForEndOfFrame();
                }
                else if (www.error.Contains("403"))
                {
                    theWordsToTell.SetActive(true);
                    string message = JsonUtility.FromJson<ErrorResponse>(www.downloadHandler.text).detail;
                    Debug.LogError($"Error: {message}");
                    theWordsToTell.GetComponent<TMP_Text>().text = message;
                    yield return new WaitForEndOfFrame();
                }
                else
                {
                    theWordsToTell.SetActive(true);
                    string message = JsonUtility.FromJson<ErrorResponse>(www.downloadHandler.text).detail;
                    Debug.LogError($"Error: {message}");
                    theWordsToTell.GetComponent<TMP_Text>().text = "Unknown Error Occurred: Please Try Again Later.";
                    yield return new WaitForEndOfFrame();
                }
            }


            else
            {

                Debug.Log(www.downloadHandler.text);


                if (string.IsNullOrWhiteSpace(www.downloadHandler.text))
                {
                    theWordsToTell.SetActive(true);
                }
                else
                {
                    theWordsToTell.SetActive(true);
                    yield return new WaitForSeconds(0.5f);

                    // Same parsing as the app login: for "\"7-xyz\"" webAPIReturn becomes ["7",
                    // "xyz"].
                    webAPIReturn = www.downloadHandler.text.Trim('"').Split("-", 2);


                }

            }

        }
        yield return null;
    }


    /// <summary>
    /// creditApiReturn holds the raw body from GetUserCredits, hasCreditCard is set by
    /// UserCreditCardCheck, and reprofileDataLocation is the folder that ProjectSuccessClick merges
    /// into its report.
    /// </summary>
    public string creditCardReturn;
    public string creditApiReturn;
    public bool hasCreditCard;
    public string reprofileDataLocation;

    /// <summary>
    /// Written only after ChargeUser's request finishes; it keeps its earlier value while a charge
    /// is in flight.
    /// </summary>
    public bool paymentSuccessful;

    /// <summary>
    /// Retry counter for the subscription lookup. Nothing in this class resets it, so the retry
    /// limit applies across the whole life of the component.
    /// </summary>
    public int thisSubscriptionInt;

    public int theTotalNumberOfCameras;

    /// <summary>
    /// Bumps the counter and starts a new lookup only while it stays below 5. Starting from 0, the
    /// values 1 to 4 launch retries, so after the first failure at most four more attempts run.
    /// </summary>
    public void RerunTheCheck(GameObject noCard, GameObject noCardPlaceHolderWords, GameObject hasCard, GameObject hasCardParent)
    {
        thisSubscriptionInt++;
        if (thisSubscriptionInt < 5)
        {
            StartCoroutine(UserGetCreditCardInfo(noCard, noCardPlaceHolderWords, hasCard, hasCardParent));
        }
    }
    /// <summary>
    /// Fetches the user's subscription and shows its plan name. It first calls GetCompany, then
    /// waits a frame at a time until companyID is non-empty; if companyID is already set from
    /// earlier, the wait ends at once while the new fetch still runs.
    /// </summary>
    public IEnumerator UserGetCreditCardInfo(GameObject noCard, GameObject noCardPlaceHolderWords, GameObject hasCard, GameObject hasCardParent)
    {
        GetCompany();
        while (string.IsNullOrEmpty(companyID))
        {
            yield return new WaitForEndOfFrame();
        }

        string baseUrl = serverURL + "/applicationapi/";
        // Built on serverURL's unversioned /applicationapi/ path, with the token as
        // one_time_token.
        var fullUrl = $"{baseUrl}users/{userID}/company/{companyID}/subscription?one_time_token={oneTimeLogin}";

        using (var www = UnityWebRequest.Get(fullUrl))
        {
            yield return www.SendWebRequest();
            while (!www.isDone)
            {
                yield return null;
            }
            if (www.isNetworkError || www.isHttpError)
            {
                if (www.error.Contains("401"))
                {
                    noCard.SetActive(true);
                    string message = JsonUtility.FromJson<ErrorResponse>(www.downloadHandler.text).detail;
                    Debug.LogError($"Error: {message}");
                    noCardPlaceHolderWords.GetComponent<TMP_Text>().text = message;
                    yield return new WaitForEndOfFrame();
                }
                else if (www.error.Contains("403"))
                {
                    noCard.SetActive(true);
                    string message = JsonUtility.FromJson<ErrorResponse>(www.downloadHandler.text).detail;
                    Debug.LogError($"Error: {message}");
                    noCardPlaceHolderWords.GetComponent<TMP_Text>().text = message;
                    yield return new WaitForEndOfFrame();
                }
                else
                {
                    noCard.SetActive(true);
                    string message = JsonUtility.FromJson<ErrorResponse>(www.downloadHandler.text).detail;
                    Debug.LogError($"Error: {message}");
                    noCardPlaceHolderWords.GetComponent<TMP_Text>().text = "Subscription Error";
                    // Only this generic-error branch retries; 401 and 403 show the server detail
                    // and stop.
                    RerunTheCheck(noCard, noCardPlaceHolderWords, hasCard, hasCardParent);
                    yield return new WaitForEndOfFrame();
                }
            }


            else
            {

                Debug.Log(www.downloadHandler.text);


                if (string.IsNullOrWhiteSpace(www.downloadHandler.text))
                {
                    noCard.SetActive(true);
                }
                else
                {
                    yield return new WaitForSeconds(0.5f);
                    string htmlResponse = www.downloadHandler.text;
                    try
                    {
                        noCard.SetActive(false);
                        // Parse JSON response
                        JObject json = JObject.Parse(htmlResponse);
                        // The reply must be a JSON object whose "type" holds the plan name and
                        // whose "data" holds JSON encoded as a string.
                        string planName = json["type"].ToString();

                        // Extract credit card details
                        JObject creditCardDetails = JObject.Parse(json["data"].ToString().Replace("\\\"", "\"").Trim('"'));


                        // The plan name fills the hasCard input, then hasCard and hasCardParent
                        // are shown; noCard was hidden before parsing began.
                        hasCard.GetComponent<TMP_InputField>().text = planName;
                        hasCard.SetActive(true);
                        hasCardParent.SetActive(true);

                    }
                    catch (Newtonsoft.Json.JsonException ex)
                    {
                        Debug.LogError("JSON Exception: " + ex.Message);
                    }

                }

            }

        }
        yield return null;
    }


    /// <summary>
    /// Sets hasCreditCard from the payments endpoint. Any non-blank 2xx body counts as having a
    /// card, whatever it holds: a body of "[]" still gives true. Request errors and blank bodies
    /// give false.
    /// </summary>
    public IEnumerator UserCreditCardCheck()
    {
        string url = $"{apiURL}/users/{userID}/payments?token={oneTimeLogin}";
        using UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();
        while (!www.isDone)
        {
            yield return null;
        }
        if (www.isNetworkError || www.isHttpError)
        {
            hasCreditCard = false;
        }


        else
        {

            Debug.Log(www.downloadHandler.text);


            if (string.IsNullOrWhiteSpace(www.downloadHandler.text))
            {
                hasCreditCard = false;
            }
            else
            {
                hasCreditCard = true;
            }

        }

        yield return null;
    }

    /// <summary>
    /// Outcome of the reset-email request for pollers: "" while pending, "fail" on a request error,
    /// "null" for a blank body or a literal null, "good" otherwise.
    /// </summary>
    public string turnOnOrOff;


    public void StartPasswordResetApiCallClicked(GameObject thisEmail)
    {
        // Cleared before the request starts so a poller cannot read the previous run's result as
        // this run's.
        turnOnOrOff = "";
        StartCoroutine(PasswordResetApiCallClicked(thisEmail));
    }
    /// <summary>
    /// Reads the address from the given TMP_InputField and posts it to the reset_password workflow.
    /// The result goes only to turnOnOrOff and the log.
    /// </summary>
    public IEnumerator PasswordResetApiCallClicked(GameObject thisEmail)
    {

        string sendEmail = thisEmail.GetComponent<TMP_InputField>().text;

        WWWForm form = new WWWForm();
        form.AddField("email", sendEmail);
        using (UnityWebRequest www = UnityWebRequest.Post(apiURL+"/workflows/reset_password/", form))
        {
            yield return www.SendWebRequest();
            while (!www.isDone)
            {
                yield return null;
            }

            Debug.Log("checking");


            if (www.isNetworkError || www.isHttpError)
            {
                turnOnOrOff = "fail";
                if (www.error.Contains("401"))
                {
                    Debug.Log("Error Popup");
                }
                else if (www.error.Contains("403"))
                {
                    Debug.Log("Error Popup");
                }
                else
                {
                    Debug.Log("Error Popup");
                }
            }
            else
            {


                Debug.Log(www.downloadHandler.text);


                if (string.IsNullOrWhiteSpace(www.downloadHandler.text))
                {
                    Debug.Log("Error Popup");
                    turnOnOrOff = "null";
                }
                else if (www.downloadHandler.text == "null")
                {
                    Debug.Log("Error Popup");
                    turnOnOrOff = "null";
                }
                else
                {
                    Debug.Log("Succesful");
                    turnOnOrOff = "good";


                }

            }

        }
        yield return null;
    }

    public void FinishForgotPasswordResetClicked(string thisEmail, string thisOneTimeCode, string thisNewPassword, GameObject wordsGood, GameObject wordsBad, GameObject theUI, GameObject theForgotUI)
    {
        StartCoroutine(FinishForgotPasswordResetClickedCoRoutine(thisEmail, thisOneTimeCode, thisNewPassword, wordsGood, wordsBad, theUI, theForgotUI));
    }

    /// <summary>
    /// Posts email, new password and one_time_code to finish a forgotten-password reset. Errors
    /// show in wordsBad. On success wordsGood shows and both panels close after three seconds.
    /// </summary>
    public IEnumerator FinishForgotPasswordResetClickedCoRoutine(string thisEmail, string thisOneTimeCode, string thisNewPassword, GameObject wordsGood, GameObject wordsBad, GameObject theUI, GameObject theForgotUI)
    {


        WWWForm form = new WWWForm();
        form.AddField("email", thisEmail);
        form.AddField("password", thisNewPassword);
        form.AddField("one_time_code", thisOneTimeCode);
        using (UnityWebRequest www = UnityWebRequest.Post(apiURL+"/workflows/reset_password_finalize/", form))
        {
            yield return www.SendWebRequest();
            while (!www.isDone)
            {
                yield return null;
            }

            Debug.Log("checking");


            if (www.isNetworkError || www.isHttpError)
            {
                // The text after the first colon of the error is shown, so "Request failed:
                // timeout" becomes "timeout". With no colon the whole error text is kept.
                string error = www.error;
                int colonIndex = error.IndexOf(':');
                if (colonIndex != -1)
                {
                    error = error.Substring(colonIndex + 1).Trim();
                }
                if (www.error.Contains("401"))
                {
                    wordsBad.GetComponent<TMP_Text>().text = error;

                    wordsBad.SetActive(true);
                    Debug.Log("Error Popup");
                }
                else if (www.error.Contains("403"))
                {
                    wordsBad.GetComponent<TMP_Text>().text = error;

                    wordsBad.SetActive(true);
                    Debug.Log("Error Popup");
                }
                else
                {
                    Debug.Log("Error Popup");
                    wordsBad.GetComponent<TMP_Text>().text = error;
                    wordsBad.SetActive(true);
                }
            }
            else
            {


                Debug.Log(www.downloadHandler.text);


                if (string.IsNullOrWhiteSpace(www.downloadHandler.text))
                {
                    wordsBad.GetComponent<TMP_Text>().text = "Something Has Happened Please Contact Support";
                    wordsBad.SetActive(true);
                    Debug.Log("Error Popup");
                }
                else if (www.downloadHandler.text == "\"One Time Key is Incorrect\"")
                {
                    wordsBad.GetComponent<TMP_Text>().text = "One Time Key is Incorrect";
                    wordsBad.SetActive(true);
                    Debug.Log("Error Popup");
                }
                else
                {
                    Debug.Log("Reset Succesful");
                    // The frame wait, the message and the three-second delay run in that order so
                    // the success text is on screen before the UI and the forgot-password panel
                    // are hidden.
                    yield return new WaitForEndOfFrame();
                    wordsGood.GetComponent<TMP_Text>().text = "Your Password Has Been Reset";
                    wordsGood.SetActive(true);
                    //If everytthing is good
                    yield return new WaitForSeconds(3);
                    theUI.SetActive(false);
                    theForgotUI.SetActive(false);
                }

            }

        }
        yield return null;
    }

    /// <summary>
    /// Stores the credits endpoint's raw body in creditApiReturn. On failure it only logs, so
    /// creditApiReturn keeps its previous value.
    /// </summary>
    public IEnumerator GetUserCredits()
    {
        using UnityWebRequest www = UnityWebRequest.Get($"{apiURL}/apps/users/{userID}/credits?one_time_token={oneTimeLogin}");
        yield return www.SendWebRequest();
        while (!www.isDone)
        {
            yield return null;
        }
        if (www.isNetworkError || www.isHttpError)
        {

            Debug.Log("Error: " + www.error);

        }

        else
        {

            Debug.Log(www.downloadHandler.text);

            creditApiReturn = www.downloadHandler.text;

            yield return null;

        }

    }

    //And the website stuff

    //Project Success
    public string[] webAPIReturn;

    /// <summary>
    /// Void wrapper so a UI button can send the project-success report.
    /// </summary>
    public void ProjectSuccessClick( GameObject wordHeader, GameObject wordSubtext, GameObject button)
    {
        StartCoroutine(ProjectSuccessClickCoroutine(wordHeader, wordSubtext, button));
    }


    /// <summary>
    /// Bundles the reprofile results into one JSON file under DONE_PROJECTS and uploads it to the
    /// success endpoint. On success it reloads the current scene after three seconds; on failure it
    /// shows the error text.
    /// </summary>
    private IEnumerator ProjectSuccessClickCoroutine(GameObject wordHeader, GameObject wordSubtext, GameObject button)
    {
        // A name is the last path segment with its final extension removed: "C:\\Work\\Demo.proj"
        // gives "Demo", and "maps/a.b.map" gives "b". Each path must end in a segment that holds a
        // dot, or the Length - 2 index is out of range.
        string[] projectFilePath = projectLocation.Replace("\\", "/").Split("/");
        string[] projectNameWithEnd = projectFilePath[projectFilePath.Length - 1].Split(".");
        string projectName = projectNameWithEnd[projectNameWithEnd.Length - 2];
        string[] mapFilePath = mapLocation.Replace("\\", "/").Split("/");
        string[] mapNameWithEnd = mapFilePath[mapFilePath.Length - 1].Split(".");
        string mapName = mapNameWithEnd[mapNameWithEnd.Length - 2];

        string jsonString = "";
        // Waits for a fresh company lookup so companyID is current before it goes into the file
        // name and URL.
        yield return StartCoroutine(GetCompanyCoroutine());
        // With no reprofile folder the upload is {"failMessage":"..."}; the anonymous object's
        // property takes the constant's name.
        if (reprofileDataLocation == null || reprofileDataLocation == "")
        {
            const string failMessage = "Project Was Profiled and Required No Optimization";
            jsonString = JsonConvert.SerializeObject(new { failMessage });
        }
        else
        {
            //Okay here we need to get all the jsons inside the directory and merge them together

            string[] allFiles = Directory.GetFiles(reprofileDataLocation);
            // Each top-level file in the folder (subfolders are not read) is parsed as a
            // name-to-ProjectData map and stored under its bare file name. Two files give
            // {"a.json":{...},"b.json":{...}}.
            Dictionary<string, Dictionary<string, UploadDownloadAssetSystem.ProjectData>> mergedDictionary = new();


            foreach (string path in allFiles)
            {
                var dict = JsonConvert.DeserializeObject<Dictionary<string, UploadDownloadAssetSystem.ProjectData>>(File.ReadAllText(path));
                var key = Path.GetFileName(path);


                mergedDictionary[key] = dict;
            }
            jsonString = JsonConvert.SerializeObject(mergedDictionary);
        }



        string jsonPath = Path.Combine(Application.persistentDataPath, "DONE_PROJECTS");
        // The file name is {userID}_{companyID}_{projectName}_{mapName}.json, so a repeat report
        // for the same project and map overwrites the previous file.
        string fileName = Path.Combine(jsonPath, userID + "_" + companyID + "_" + projectName + "_" + mapName + ".json").Replace("\\", "/");
        if (!Directory.Exists(jsonPath))
        {
            Directory.CreateDirectory(jsonPath);
        }
        File.WriteAllText(fileName, jsonString);
        WWWForm form = new WWWForm();
        // The file just written is read back as bytes and attached as the "jsonData" part with an
        // application/json type.
        byte[] fileData = File.ReadAllBytes(fileName);
        form.AddBinaryData("jsonData", fileData, Path.GetFileName(fileName), "application/json");


        // projectName and mapName go into the query unescaped, so names holding & or spaces change
        // the query.
        string url = $"{apiURL}/apps/users/{userID}/company/{companyID}/success?one_time_token={oneTimeLogin}&projectName={projectName}&mapName={mapName}";

        using (UnityWebRequest www = UnityWebRequest.Post(url, form))
        {
            www.SetRequestHeader("Accept", "application/json");

            yield return www.SendWebRequest();

            // Any result other than Success, whether a connection, protocol or data error, shows
            // "Something Went Wrong" with Unity's error text.
            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.Log("Error: " + www.error);
                wordHeader.GetComponent<TMP_Text>().text = "Something Went Wrong";
                wordSubtext.GetComponent<TMP_Text>().text = www.error;
            }
            else
            {
                Debug.Log("Response: " + www.downloadHandler.text);
                wordHeader.GetComponent<TMP_Text>().text = "Success";
                wordSubtext.GetComponent<TMP_Text>().text = "Project success reported.";
                button.SetActive(false);
                yield return new WaitForSeconds(3);
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            }
        }
    }

    //This will charge the user
    public IEnumerator ChargeUser(string projectName, string projectType, string mapName)
    {
        string url =
            $"{apiURL}/users/{userID}/process_user_workflow?one_time_token={oneTimeLogin}&project_name={projectName}_{projectType}&process_name=MAP_{mapName}&process_cost=99";

        UnityWebRequest request = new UnityWebRequest(url, "POST")
        {
            downloadHandler = new DownloadHandlerBuffer(),
           
        };
        request.SetRequestHeader("accept", "application/json");
        request.timeout = 5;
        Debug.Log("Deducting credits for user: " + userID);
        yield return request.SendWebRequest();

        if (request.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError($"Failed to deduct credits: {request.error}");
            paymentSuccessful = false;
            yield break;
        }

        Debug.Log("Response: " + request.downloadHandler.text);

        // Only status 200 counts as paid. Another 2xx such as 201 still sets paymentSuccessful to
        // false.
        if (request.responseCode != 200)
        {
            Debug.LogError($"Failed to deduct credits: {request.downloadHandler.text}");
            paymentSuccessful = false;
            yield break;
        }
        paymentSuccessful = true;
    }

    //Password reset

    //This is when the uesr has clicked away from the text box
    public void PasswordResetClicked(string thisEmail, string thisOneTimeCode, string thisNewPassword, GameObject newPasswordGood, GameObject newPasswordBad)
    {
        StartCoroutine(PasswordResetClickedCoRoutine(thisEmail, thisOneTimeCode, thisNewPassword, newPasswordGood, newPasswordBad));
    }


    /// <summary>
    /// Sends the email, one-time code and new password as escaped query values in a GET to
    /// /change_password/. The body text decides the result: a blank body or one of two known server
    /// messages is a failure, anything else is success. Each case shows the matching TMP_Text and
    /// raises OnPasswordResetComplete.
    /// </summary>
    private IEnumerator PasswordResetClickedCoRoutine(string email, string oneTimeCode, string newPassword, GameObject newPasswordGood, GameObject newPasswordBad)
    {
        using UnityWebRequest www = UnityWebRequest.Get($"{apiURL}/change_password/?email={UnityWebRequest.EscapeURL(email)}&one_time_code={UnityWebRequest.EscapeURL(oneTimeCode)}&new_password={UnityWebRequest.EscapeURL(newPassword)}");
        yield return www.SendWebRequest();
        while (!www.isDone)
        {
            yield return null;
        }

        if (www.isNetworkError || www.isHttpError)
        {
            // The error text after the first colon goes into newPasswordBad, as in the
            // forgot-password finalize flow.
            string error = www.error;
            int colonIndex = error.IndexOf(':');
            if (colonIndex != -1)
            {
                error = error.Substring(colonIndex + 1).Trim();
            }
            Debug.Log("Error: " + www.error);
            newPasswordBad.GetComponent<TMP_Text>().text = error;
            newPasswordBad.SetActive(true);
        }
        else
        {
            Debug.Log(www.downloadHandler.text);

            if (string.IsNullOrWhiteSpace(www.downloadHandler.text))
            {
                newPasswordBad.GetComponent<TMP_Text>().text = "Error: Password reset failed";
                Debug.Log("Error: Password reset failed");
                newPasswordBad.SetActive(true);
                OnPasswordResetComplete?.Invoke(false); // Notify failure
            }
            else if (www.downloadHandler.text.Contains("There is no user of that email address"))
            {
                newPasswordBad.GetComponent<TMP_Text>().text = "Server gives error: There is no user of that email address";
                newPasswordBad.SetActive(true);
                OnPasswordResetComplete?.Invoke(false); // Notify failure
            }
            else if (www.downloadHandler.text.Contains("One Time Key is Incorrect"))
            {
                newPasswordBad.GetComponent<TMP_Text>().text = "Server gives error: One Time Key is Incorrect";
                newPasswordBad.SetActive(true);
                OnPasswordResetComplete?.Invoke(false); // Notify failure
            }
            else
            {
                newPasswordGood.GetComponent<TMP_Text>().text = "Password reset successful";
                newPasswordGood.SetActive(true);
                OnPasswordResetComplete?.Invoke(true); // Notify success
            }
        }
    }

    //Profiler Downloading Stuff

    public IEnumerator DownloadProfiler(string thefilePath)
    {

        doneCheckingDownloadProfiler = false;

        // The path is split on the platform's directory separator, so a path written with the
        // other slash stays one segment, and the prefix checks below then fall back to version 5.
        string[] splitFilePath = thefilePath.Split(Path.DirectorySeparatorChar);
        string stringTheUnrealVersion = splitFilePath[^1];

        int theUnrealVersion = 5;
        string theProfilerDirectory = Path.Join(Application.persistentDataPath, "Profiler");

        // Passing the Profiler folder itself ends the check at once with installed false and no
        // request sent.
        if (thefilePath == theProfilerDirectory)
        {
            doneCheckingDownloadProfiler = true;
            installed = false;
            yield break;
        }
        string theDownloadedVersionString = "0";
        try
        {
            // The installed version is the text after the last underscore of the last entry: a
            // folder "Profiler_1.4" gives "1.4". Failing that, a zip "Profiler_1.4.zip" also gives
            // "1.4". A missing folder or empty listing throws and falls back to "0", which the
            // server receives as the version.
            string[] fullDownloadFolder = Directory.GetDirectories(theProfilerDirectory);
            theDownloadedVersionString = fullDownloadFolder[^1].Split("_")[^1];
        }
        catch
        {
            try
            {

                string[] versionOnly = Directory.GetFiles(theProfilerDirectory, "*.zip");
                theDownloadedVersionString = versionOnly[^1].Split("_")[^1].Replace(".zip", "");
            }
            catch
            {
                theDownloadedVersionString = "0";
            }
        }


        // Only UE_5 and UE_4 prefixes are told apart; any other segment keeps the default of 5.
        if (stringTheUnrealVersion.StartsWith("UE_5"))
        {
            theUnrealVersion = 5;
        }
        else if (stringTheUnrealVersion.StartsWith("UE_4"))
        {
            theUnrealVersion = 4;
        }

        // int.Parse throws here if userID is empty or not numeric, so login must have completed.
        int userIDInt = int.Parse(userID);

        // Get the download stat and location for the zip //
        using UnityWebRequest www = UnityWebRequest.Get(
            $"{apiURL}/apps/unreal-engine-profiler/permissions?user_id={userIDInt}&one_time_token={oneTimeLogin}&version={theDownloadedVersionString}&unrealVersion={theUnrealVersion}");
        yield return www.SendWebRequest();
        while (!www.isDone)
        {
            yield return null;
        }

        Debug.Log("checking");


        if (www.isNetworkError || www.isHttpError)
        {
            if (www.error.Contains("401"))
            {
                Debug.Log("Error Popup");
            }
            else if (www.error.Contains("403"))
            {
                Debug.Log("Error Popup");
            }
            else if (www.error.Contains("405"))
            {
                Debug.Log("User not allowed to download");
            }
            else
            {
                Debug.Log("Error Popup");
            }
        }
        else
        {
            if (www.downloadHandler.text == "User Does Not Have Permission to receive Info.")
            {
                Debug.Log("User not allowed to download");
            }
            else
            {
                string fullDownloadFile = Application.persistentDataPath + "/Profiler/FULL_DOWNLOAD.txt";
                Debug.Log(www.downloadHandler.text);


                if (string.IsNullOrWhiteSpace(www.downloadHandler.text))
                {
                    Debug.Log("Error Popup");
                }
                else
                {
                    // "NO" is tested before "YES", so a body holding both counts as "NO". With
                    // "NO", installed ends true only if Profiler/FULL_DOWNLOAD.txt exists; "YES"
                    // always gives installed false.
                    if (www.downloadHandler.text.Contains("NO"))
                    {
                        doneCheckingDownloadProfiler = true;
                        installed = true;

                        if (!File.Exists(fullDownloadFile))
                        {
                            doneCheckingDownloadProfiler = true;
                            installed = false;
                            yield return null;
                        }
                        yield break;
                    }
                    if (www.downloadHandler.text.Contains("YES"))
                    {
                        doneCheckingDownloadProfiler = true;
                        installed = false;
                        yield return null;
                    }
                }
            }
        }
    }




    /// <summary>
    /// Checks for a file directly inside persistentDataPath/Profiler.
    /// </summary>
    private bool CheckIfFileExists(string fileName)
    {
        var fullPath = Path.Combine(Application.persistentDataPath, "Profiler", fileName);
        return File.Exists(fullPath);
    }
    /// <summary>
    /// Checks for a folder directly under persistentDataPath, not under Profiler.
    /// </summary>
    private bool CheckIfFolderExists(string folderName)
    {
        var fullPath = Path.Combine(Application.persistentDataPath, folderName);
        return Directory.Exists(fullPath);
    }
    //This will download the zip from the url that is passed to it
    public IEnumerator UpdateDownloader(string url)
    {
        Debug.Log("Downloading the Latest ZIP Version");

        // The file is saved in the Profiler folder under the URL path's last segment:
        // ".../files/Profiler_2.0.zip" saves as "Profiler_2.0.zip". DownloadHandlerFile writes
        // straight to disk, overwriting any file of that name.
        var dlreq = new UnityWebRequest(url);
        string filePathToSaveFile = Path.Join(Application.persistentDataPath, "Profiler", Path.GetFileName(new Uri(url).AbsolutePath));
        dlreq.downloadHandler = new DownloadHandlerFile(filePathToSaveFile);

        var op = dlreq.SendWebRequest();
        // Progress is logged every half second in units of 1000 bytes: 2,500,000 downloaded bytes
        // logs "2500KB".
        while (!op.isDone)
        {
            Debug.Log((dlreq.downloadedBytes / 1000).ToString() + "KB");
            yield return new WaitForSeconds(0.5f);
        }

        if (dlreq.isNetworkError || dlreq.isHttpError)
        {
            Debug.Log(dlreq.error);
        }
        else
        {
            Debug.Log("download success");
        }

        dlreq.Dispose();

    }

    public void StartUploadProfileApiCallClicked(string location, string stageName, string fileLocation)
    {
        // userID and token are read through theManager's ApiSystem, which Start sets to this same
        // component, and escaped. The version is fixed to "5".
        string newUserID = UnityWebRequest.EscapeURL(theManager.GetComponent<ApiSystem>().userID);
        string newOneTimeToken = UnityWebRequest.EscapeURL(theManager.GetComponent<ApiSystem>().oneTimeLogin);
        string newUnrealVersion = "5";

        // The returned Task is not awaited, so this method returns as soon as the upload starts
        // and the upload's exceptions are not seen here.
        UploadProfileCoRotuneAsync(newUserID, newOneTimeToken, newUnrealVersion, location, stageName, fileLocation);
    }


    /// <summary>
    /// Uploads a file to the profiler upload endpoint with HttpClient instead of UnityWebRequest.
    /// The ids, location and stage name travel in the query, with userID also as a header.
    /// EnsureSuccessStatusCode throws on any non-2xx reply.
    /// </summary>
    public async Task UploadProfileCoRotuneAsync(string userID, string oneTimeToken, string unrealVersion, string location, string stageName, string fileNameWithLocation)
    {
        int userIDInt = int.Parse(userID);

        string baseUrl = $"{apiURL}/apps/unreal-engine-profiler/upload?user_id={userIDInt}&one_time_token={oneTimeToken}&version={unrealVersion}&location={UnityWebRequest.EscapeURL(location)}&stageName={UnityWebRequest.EscapeURL(stageName)}";

        using HttpClient client = new HttpClient();
        using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, baseUrl);
        request.Headers.Add("user_id", userID);

        MultipartFormDataContent formData = new MultipartFormDataContent();
        // StreamContent owns the open file stream. Disposing the request at method end disposes
        // its content and closes the file.
        formData.Add(new StreamContent(File.OpenRead(fileNameWithLocation)), "thisFile", Path.GetFileName(fileNameWithLocation));
        request.Content = formData;

        HttpResponseMessage response = await client.SendAsync(request);
        response.EnsureSuccessStatusCode();

        Console.WriteLine(await response.Content.ReadAsStringAsync());
    }

    //UPLOAD API

    public void CallLogin(string email, string password)
    {
        // StartCoroutine runs only to the login's first yield, so the file deletion below happens
        // before the login reply arrives. The login result is only logged.
        StartCoroutine(GetResponseCallLogin(email, password));
        // Specify the folder to clear
        String folderPath = Path.Combine(Application.persistentDataPath, "Profiler");

        // Check if the folder exists
        if (Directory.Exists(folderPath))
        {
            // Get all files in the folder
            string[] files = Directory.GetFiles(folderPath);

            // Loop through all the files and delete them
            foreach (string file in files)
            {
                // Each file directly in Profiler is deleted, and subfolders are left. A file that
                // cannot be deleted is logged and skipped, so one failure does not stop the rest.
                try
                {
                    File.Delete(file);
                    Debug.Log("Deleted file: " + file);
                }
                catch (Exception ex)
                {
                    Debug.LogError("Error deleting file " + file + ": " + ex.Message);
                }
            }
        }
        else
        {
            Debug.LogWarning("Profiler directory does not exist.");
        }
    }

    /// <summary>
    /// A login request whose reply is only logged. Unlike SomeoneClickedApiCall it sets no session
    /// fields.
    /// </summary>
    private IEnumerator GetResponseCallLogin(string email, string password)
    {
        string url = $"{apiURL}/login/";
        WWWForm form = new WWWForm();
        form.AddField("email", UnityWebRequest.EscapeURL(email));
        form.AddField("password", UnityWebRequest.EscapeURL(password));

        using (UnityWebRequest webRequest = UnityWebRequest.Post(url, form))
        {
            webRequest.SetRequestHeader("Accept", "application/json");

            yield return webRequest.SendWebRequest();

            if (webRequest.result == UnityWebRequest.Result.Success)
            {
                Debug.Log(webRequest.downloadHandler.text);
            }
            else
            {
                Debug.Log(webRequest.error);
            }
        }
    }

    /// <summary>
    /// Void wrapper so non-coroutine code can start the company lookup.
    /// </summary>
    public void GetCompany()
    {
        StartCoroutine(GetCompanyCoroutine());
    }
    /// <summary>
    /// Waits, checking every five seconds, until userID is set, then asks for the user's companies
    /// and keeps the first id in companyID.
    /// </summary>
    public IEnumerator GetCompanyCoroutine()
    {
        while(userID == "" || userID == null)
        {
            yield return new WaitForSeconds(5f);
        }
        int userIDInt = int.Parse(userID);
        string url = $"{serverURL}/applicationapi/users/{userIDInt}/company";
        url += "?one_time_token=" + UnityWebRequest.EscapeURL(oneTimeLogin);

        using (UnityWebRequest webRequest = UnityWebRequest.Get(url))
        {
            webRequest.SetRequestHeader("Accept", "application/json");

            yield return webRequest.SendWebRequest();

            if (webRequest.result != UnityWebRequest.Result.Success)
            {
                Debug.Log(webRequest.error);
            }
            else
            {
                // JsonUtility cannot parse a top-level JSON array, so the reply is wrapped as
                // {"companies": ...}. A reply of [{"id":7}] gives companyID "7". An empty array
                // leaves companyID unchanged.
                CompanyDetailsWrapper companyWrapper = JsonUtility.FromJson<CompanyDetailsWrapper>("{\"companies\":" + webRequest.downloadHandler.text + "}");


                if (companyWrapper.companies.Count > 0)
                {
                    companyID = companyWrapper.companies[0].id.ToString();
                    Debug.Log(companyID);
                }
            }
        }
    }

    /// <summary>
    /// Void wrapper for the form-based profiler upload.
    /// </summary>
    public void UploadProfiler(string userID, string oneTimeToken, string version, string location, string stageName, string fileLocation)
    {
        StartCoroutine(UploadProfilerCoroutine(userID, oneTimeToken, version, location, stageName, fileLocation));
    }

    /// <summary>
    /// Sends the same upload as UploadProfileCoRotuneAsync, but puts all values in the multipart
    /// form body rather than the query. The whole file is read into memory and sent as text/csv
    /// under the "thisFile" field.
    /// </summary>
    private IEnumerator UploadProfilerCoroutine(string userID, string oneTimeToken, string version, string location, string stageName, string fileLocation)
    {
        string url = $"{apiURL}/apps/unreal-engine-profiler/upload";
        int userIDInt = int.Parse(userID);

        WWWForm form = new WWWForm();
        form.AddField("user_id", userIDInt);
        form.AddField("one_time_token", oneTimeToken);
        form.AddField("version", version);
        form.AddField("location", location);
        form.AddField("stageName", stageName);

        byte[] fileData = File.ReadAllBytes(fileLocation);
        form.AddBinaryData("thisFile", fileData, Path.GetFileName(fileLocation), "text/csv");

        using (UnityWebRequest webRequest = UnityWebRequest.Post(url, form))
        {
            webRequest.SetRequestHeader("Accept", "application/json");

            yield return webRequest.SendWebRequest();

            if (webRequest.result != UnityWebRequest.Result.Success)
            {
                Debug.Log(webRequest.error);
            }
            else
            {
                Debug.Log(webRequest.downloadHandler.text);
            }
        }
    }

    /**
     * The following api calls will do the following in the celery backend
     * MakeProduct creates an entry on DB called products, for API it just asks name
     * 
     * MakeProject makes an entry on DB called projects with product_id as the FK, here it asks for product name as well
     * 
     * Make Asset creates an entry on DB called assets, with product_id and project_id as FK, asks for data type/ transfer type/ transfer to/ name of asset
     * 
     * make LOD creates an entry on DB called lod_info, lod_data, upload_info with asset_id as FK, lod number that was on in_2_3 (ex. LOD0) and lod_name (ex. LOD0)
     * 
     * ProcessMesh is the piece that has all the information of the process required. how to process the mesh (basic, advanced). It also takes in the asset_id and lod_id that was made in the previoys api
     * 
     * Process project is the last call. It takes in the company, product, project, and asset id. 
     */


    private IEnumerator MakeProductCoroutine(string userID, string companyID, string productName, string oneTimeToken)
    {

        int userIDInt = int.Parse(userID);
        int companyIDint = int.Parse(companyID);

        string productPath = "users/" + $"{userIDInt}/" + "company/" + $"{companyIDint}/" + "products";
        string url = $"{serverURL}/applicationapi/{productPath}";


        url += "?one_time_token=" + UnityWebRequest.EscapeURL(oneTimeToken);
        url += "&product_name=" + UnityWebRequest.EscapeURL(productName);



        using (UnityWebRequest webRequest = UnityWebRequest.Post(url, ""))
        {
            webRequest.SetRequestHeader("Accept", "application/json");



            yield return webRequest.SendWebRequest();

            if (webRequest.result != UnityWebRequest.Result.Success)
            {
                Debug.Log(webRequest.error);

            }
            else
            {

                Debug.Log(webRequest.downloadHandler.text);

                thisProductID = webRequest.downloadHandler.text;

            }


        }

    }

    /// <summary>
    /// Charges the user, then creates a project under the given product and stores the reply text
    /// in thisProjectID.
    /// </summary>
    private IEnumerator MakeProjectCoroutine(string userID, string companyID, string productID, string projectName, string oneTimeToken)
    {

        int userIDInt = int.Parse(userID);
        int companyIDint = int.Parse(companyID);
        int productIDint = int.Parse(productID);

        // Process user workflow
        yield return StartCoroutine(theManager.GetComponent<ApiSystem>().ChargeUser($"{productIDint}", "process", $"{thisProjectID}"));

        string url = $"{serverURL}/applicationapi/users/{userIDInt}/company/{companyIDint}/products/{productIDint}/projects";
        url += "?one_time_token=" + UnityWebRequest.EscapeURL(oneTimeToken);
        url += "&project_name=" + UnityWebRequest.EscapeURL(projectName);

        using (UnityWebRequest webRequest = UnityWebRequest.Post(url, ""))
        {
            webRequest.SetRequestHeader("Accept", "application/json");

            yield return webRequest.SendWebRequest();

            if (webRequest.result != UnityWebRequest.Result.Success)
            {
                Debug.Log(webRequest.error);
            }
            else
            {
                Debug.Log(webRequest.downloadHandler.text);

                thisProjectID = webRequest.downloadHandler.text;
            }
        }

    }

    /// <summary>
    /// Creates an asset under the project. Every id and the version number are int.Parse'd first,
    /// so a non-numeric value throws before any request is sent. The raw reply becomes thisAssetID.
    /// </summary>
    private IEnumerator MakeAssetCoroutine(string userID, string companyID, string productID, string projectID, string assetName,
        string assetVersionNumber, string transferTypeData, string dataType, string transferType, string oneTimeToken)
    {

        int userIDInt = int.Parse(userID);
        int companyIDInt = int.Parse(companyID);
        int productIDInt = int.Parse(productID);
        int projectIDInt = int.Parse(projectID);
        int assetVersionNumberInt = int.Parse(assetVersionNumber);



        string url = $"{serverURL}/applicationapi/users/{userIDInt}/company/{companyIDInt}/products/{productIDInt}/projects/{projectIDInt}/assets";
        url += "?one_time_token=" + UnityWebRequest.EscapeURL(oneTimeToken);
        url += "&asset_name=" + UnityWebRequest.EscapeURL(assetName);
        url += $"&asset_version_number={assetVersionNumberInt}";
        url += "&transfer_type_data=" + UnityWebRequest.EscapeURL(transferTypeData);
        url += "&data_type=" + UnityWebRequest.EscapeURL(dataType);
        url += "&transfer_type=" + UnityWebRequest.EscapeURL(transferType);




        using (UnityWebRequest webRequest = UnityWebRequest.Post(url, ""))
        {
            webRequest.SetRequestHeader("Accept", "application/json");

            yield return webRequest.SendWebRequest();

            if (webRequest.result != UnityWebRequest.Result.Success)
            {
                Debug.Log(webRequest.error);
            }
            else
            {

                Debug.Log(webRequest.downloadHandler.text);

                thisAssetID = webRequest.downloadHandler.text;

            }


        }

    }

    /// <summary>
    /// Creates a LOD record for the asset. The JSON reply holds three ids, and only lod_info_id is
    /// kept, as thisLodID.
    /// </summary>
    private IEnumerator MakeLODCoroutine(string userID, string companyID, string productID, string projectID, string assetID, string lodNumber, string lodName, string oneTimeToken)
    {

        int userIDInt = int.Parse(userID);
        int companyIDInt = int.Parse(companyID);
        int productIDInt = int.Parse(productID);
        int projectIDInt = int.Parse(projectID);
        int assetIDInt = int.Parse(assetID);
        int lodNumberInt = int.Parse(lodNumber);



        string url = $"{serverURL}/applicationapi/users/{userIDInt}/company/{companyIDInt}/products/{productIDInt}/projects/{projectIDInt}/assets/{assetIDInt}/lods";
        url += "?one_time_token=" + UnityWebRequest.EscapeURL(oneTimeToken);
        url += $"&lod_number={lodNumberInt}";
        url += "&lod_name=" + UnityWebRequest.EscapeURL(lodName);



        using (UnityWebRequest webRequest = UnityWebRequest.Post(url, ""))
        {
            webRequest.SetRequestHeader("Accept", "application/json");

            yield return webRequest.SendWebRequest();

            if (webRequest.result != UnityWebRequest.Result.Success)
            {
                Debug.Log(webRequest.error);
            }
            else
            {

                Debug.Log(webRequest.downloadHandler.text);

                LODResponse lodResponse = JsonUtility.FromJson<LODResponse>(webRequest.downloadHandler.text);
                thisLodID = lodResponse.lod_info_id.ToString(); ;

            }

        }
    }

    /// <summary>
    /// Sends one POST per key of processInfo. Each request goes to the LOD's Processes endpoint
    /// with that key's query parameters, or to the Texture endpoint for texture keys. Requests run
    /// one after another. A failed one is logged with its URL and the loop goes on. A key matching
    /// no branch is still posted with only the token.
    /// </summary>
    public IEnumerator ProcessMeshCoroutine(string userID, string companyID, string productID, string projectID, string assetID, string lodID, string oneTimeToken, Dictionary<string, object> processInfo)
    {
        int userIDInt = int.Parse(userID);
        int companyIDInt = int.Parse(companyID);
        int productIDInt = int.Parse(productID);
        int projectIDInt = int.Parse(projectID);
        int assetIDInt = int.Parse(assetID);
        int lodIDInt = int.Parse(lodID);

        foreach (var process in processInfo.Keys)
        {
            string url = $"{serverURL}/applicationapi/users/{userIDInt}/company/{companyIDInt}/products/{productIDInt}/projects/{projectIDInt}/assets/{assetIDInt}/lods/{lodIDInt}/Processes";
            url += "?one_time_token=" + UnityWebRequest.EscapeURL(oneTimeToken);



            if (process == "ImageSetup")
            {
                bool processBool = true;
                // A bool in an interpolated string prints as "True", so the query gets
                // "&image_setup=True".
                url += $"&image_setup={processBool}";
            }
            else if (process == "BlurCleanup")
            {
                bool processBool = true;
                url += $"&blur_cleanup={processBool}";
            }


            // Set Up //
            if (process == "ImageSetup")
            {
                bool processBool = true;
                url += $"&image_setup={processBool}";
            }
            else if (process == "BlurCleanup")
            {
                bool processBool = true;
                url += $"&blur_cleanup={processBool}";
            }
            // Cleanup Texture //
            else if (process == "BackgroundExtraction")
            {
                bool processBool = true;
                url += $"&background_extraction={processBool}";
            }
            else if (process == "WhiteBalance")
            {
                bool processBool = true;
                url += $"&white_balance={processBool}";
            }
            else if (process == "ExposureBalance")
            {
                bool processBool = true;
                url += $"&exposure_balance={processBool}";
            }
            else if (process == "NeutralGrading")
            {
                bool processBool = true;
                url += $"&neutral_grading={processBool}";
            }
            // Photogrammetry //
            else if (process == "VideoSetup")
            {
                bool processBool = true;
                url += $"&video_setup={processBool}";
            }
            else if (process == "VideoToFrames")
            {
                bool processBool = true;
                url += $"&video_to_frames={processBool}";
            }
            else if (process == "PhotoToPolygon")
            {
                bool processBool = true;
                url += $"&photo_to_polygon={processBool}";
            }
            else if (process == "PhotoToNerf")
            {
                bool processBool = true;
                url += $"&photo_to_nerf={processBool}";
            }
            
            //Point Cloud
            else if (process == "PointCloudSetup")
            {
                bool processBool = true;
                url += $"&point_cloud_setup={processBool}";
            }
            else if (process == "PointToPolygon")
            {
                bool processBool = true;
                url += $"&point_to_polygon={processBool}";
            }
            else if (process == "MeshSetup")
            {
                bool processBool = true;
                url += $"&mesh_setup={processBool}";
            } 
            else if (process == "MeshOptimizationSetup")
            {
                bool processBool = true;
                url += $"&mesh_optimization_setup={processBool}";
            }


            
            // Polygon //
            else if (process == "Decimate")
            {
                // Decimate, Remesh, Smooth and Return must map to a Dictionary<string, string>
                // with the listed keys; any other value type makes the cast throw. Their values
                // are appended without escaping.
                var decimateInfo = (Dictionary<string, string>)processInfo[process];

                string decimateAmountType = decimateInfo["DecimateAmountType"];
                url += "&decimate_amount_type=" + decimateAmountType;
                string decimateAmount = decimateInfo["DecimateAmount"];
                url += "&decimate_amount=" + decimateAmount;
 

            }
            else if (process == "Remesh")
            {
                var remeshInfo = (Dictionary<string, string>)processInfo[process];

                string remeshType = remeshInfo["RemeshType"];
                url += "&remesh_type=" + remeshType;
                string remeshAmountType = remeshInfo["RemeshAmountType"];
                url += "&remesh_amount_type=" + remeshAmountType;
                string remeshAmount = remeshInfo["RemeshAmount"];
                url += "&remesh_amount=" + remeshAmount;


            }
            else if (process == "Smooth")
            {
                var smoothInfo = (Dictionary<string, string>)processInfo[process];

                string smoothType = smoothInfo["SmoothType"];
                url += "&smooth_type=" + smoothType;
                string smoothAmount = smoothInfo["SmoothAmount"];
                url += "&smooth_amount=" + smoothAmount;
                string smoothIterations = smoothInfo["SmoothIterations"];
                url += "&smooth_iterations=" + smoothIterations;


            }
            else if (process == "CreateUV")
            {
                bool processBool = true;
                url += $"&make_new_uv={processBool}";
            }




            // Texture // NOt all in here right now

            else if (process == "TextureOptimizationSetup")
            {
                bool processBool = true;
                url += $"&texture_optimization_setup={processBool}";
            }
            else if (process == "TextureMaterialSetup")
            {
                bool processBool = true;
                url += $"&texture_material_setup={processBool}";
            }




            else if (process == "Zip")
            {
                bool processBool = true;
                url += $"&zip={processBool}";
            }




            // Return Type //
            else if (process == "Return")
            {
                var returnInfo = (Dictionary<string, string>)processInfo[process];

                string returnMeshType = returnInfo["ReturnMeshType"];
                url += "&return_mesh_type=" + returnMeshType;
                string returnTextureType = returnInfo["ReturnTextureType"];
                url += "&return_texture_type=" + returnTextureType;

            }

            // Texture //
            else if (process == "albedo" ||
            process == "albedo_ml" ||
            process == "ambientOcclusion" ||
            process == "ambientOcclusion_ml" ||
            process == "cavity" ||
            process == "cavity_ml" ||
            process == "gloss" ||
            process == "gloss_ml" ||
            process == "height" ||
            process == "height_ml" ||
            process == "metalness" ||
            process == "metalness_ml" ||
            process == "normal" ||
            process == "normal_ml" ||
            process == "reflectivity" ||
            process == "reflectivity_ml" ||
            process == "roughness" ||
            process == "roughness_ml" ||
            process == "specular" ||
            process == "specular_ml" ||
            process == "transmission" ||
            process == "drf" ||
            process == "dr")
            {
                // Texture keys drop the Processes URL built above and rebuild it against the
                // Texture endpoint. Resize type, texture key, slot, size and names are sent
                // unescaped, so a material name holding spaces or & changes the query.
                var textureInfo = (Dictionary<string, string>)processInfo[process];

                url = $"{serverURL}/applicationapi/users/{userIDInt}/company/{companyIDInt}/products/{productIDInt}/projects/{projectIDInt}/assets/{assetIDInt}/lods/{lodIDInt}/Texture";
                url += "?one_time_token=" + UnityWebRequest.EscapeURL(oneTimeToken);







                string processType = textureInfo["resize_type"];
                url += "&Process_Type=" + processType;
                url += "&Texture_Type=" + process;
                string slot = textureInfo["slot"];
                url += "&Slot=" + slot;
                string size = textureInfo["size"];
                url += "&Size=" + size;
                string textureName = textureInfo["name"];
                url += "&Texture_Name=" + textureName;
                string materialName = textureInfo["material_name"];
                url += "&Material_Name=" + materialName;


            }



            using (UnityWebRequest webRequest = UnityWebRequest.Post(url, ""))
            {
                webRequest.SetRequestHeader("Accept", "application/json");

                yield return webRequest.SendWebRequest();

                if (webRequest.result != UnityWebRequest.Result.Success)
                {
                    Debug.Log(webRequest.error);
                    Debug.Log(url);

                }
                else
                {

                    Debug.Log(webRequest.downloadHandler.text);

                }


            }
        }

    }

    /// <summary>
    /// Posts to the asset's URL to start processing, using the stored oneTimeLogin rather than a
    /// token parameter. A successful reply is parsed into a dictionary and logged.
    /// </summary>
    public IEnumerator ProcessProjectCoRoutine(string userID, string companyID, string productID, string projectID, string assetID)
    {
        int userIDInt = int.Parse(userID);
        int companyIDInt = int.Parse(companyID);
        int productIDInt = int.Parse(productID);
        int projectIDInt = int.Parse(projectID);
        int assetIDInt = int.Parse(assetID);
        string url = $"{serverURL}/applicationapi/users/{userIDInt}/company/{companyIDInt}/products/{productIDInt}/projects/{projectIDInt}/assets/{assetIDInt}/" + $"?one_time_token={oneTimeLogin}";




        using (UnityWebRequest webRequest = UnityWebRequest.Post(url, ""))
        {
            webRequest.SetRequestHeader("Accept", "application/json");

            yield return webRequest.SendWebRequest();

            if (webRequest.result != UnityWebRequest.Result.Success)
            {
                Debug.Log(webRequest.error);
            }
            else
            {

                Debug.Log(webRequest.downloadHandler.text);
                var responseString = webRequest.downloadHandler.text;

                Dictionary<string, object> responseToPass = JsonConvert.DeserializeObject<Dictionary<string, object>>(responseString);

                Debug.Log(responseToPass);

            }


        }

    }







    //THE REST IS FOR OPTIMIZATION AUTOMATION. NOT COMPLETED//


    //This will grab the name of the company id
    public IEnumerator GetCompanyName(string userIDstring, string companyIDstring, string one_time_token, Action<string> onReceived)
    {
        int userIDInt = int.Parse(userIDstring);
        int companyIDint = int.Parse(companyIDstring);

        string url = $"{serverURL}/applicationapi/users/{userIDInt}/company/{companyIDint}" + $"?one_time_token={one_time_token}";

        UnityWebRequest webRequest = UnityWebRequest.Get(url);

        // Send the request and wait for a response
        yield return webRequest.SendWebRequest();

        if (webRequest.result == UnityWebRequest.Result.ConnectionError)
        {
            Debug.Log(": Error: " + webRequest.error);
            onReceived?.Invoke(null);
        }
        else
        {
            Debug.Log(": Received: " + webRequest.downloadHandler.text);
            CompanyDetails companyDetails = JsonUtility.FromJson<CompanyDetails>(webRequest.downloadHandler.text);

            onReceived?.Invoke(companyDetails?.company_name);
        }
    }



    //Check if it is done being handled
    public IEnumerator CheckProjectProgressCoroutine(string userID, int thisAssetID, string one_time_token)
    {
        string product_id = "0";
        string project_id = "0";

        int thisUserID = int.Parse(userID);
        // An empty companyID first triggers a full company lookup, which also waits for userID to
        // be set.
        if (companyID == "")
        {
            yield return StartCoroutine(GetCompanyCoroutine());
        }

        // Product and project segments are fixed at 0, so only the asset id picks the record.
        string productPath = "users/" + $"{thisUserID}/" + "company/" + $"{companyID}/" + "products/" + product_id + "/" + "projects/" + project_id + "/" + $"assets/{thisAssetID}" + $"?one_time_token={one_time_token}";

        using (UnityWebRequest webRequest = UnityWebRequest.Get($"{serverURL}/applicationapi/{productPath}"))
        {
            yield return webRequest.SendWebRequest();

            if (webRequest.result == UnityWebRequest.Result.ConnectionError)
            {
                Debug.Log(": Error: " + webRequest.error);
                CheckProjectProgressCoroutineReturn = "restart";
            }
            else if (webRequest.responseCode == 405)
            {
                // HTTP 405 error - handle this specifically
                Debug.Log($"HTTP Error: {webRequest.responseCode}: " + webRequest.downloadHandler.text);
                CheckProjectProgressCoroutineReturn = "restart";
            }
            else if (webRequest.responseCode != 200)
            {
                // Any other HTTP error codes
                Debug.Log($"HTTP Error: {webRequest.responseCode}: " + webRequest.downloadHandler.text);
                CheckProjectProgressCoroutineReturn = "restart";
            }
            else
            {
                Debug.Log(": Received: " + webRequest.downloadHandler.text);

                AssetStatus assetStatus = JsonUtility.FromJson<AssetStatus>(webRequest.downloadHandler.text);
                string theReturn = "true";
                // Only a status of exactly "Return" means finished: {"status":"Processing"} gives
                // "false".
                if (assetStatus.status != "Return")
                {

                    theReturn = "false";
                }

                CheckProjectProgressCoroutineReturn = theReturn;  // Return the value at the end of the coroutine
            }
        }

    }




    //Download the asset

    public void DownloadAsset(string companyName, int companyID, string productName, int productID, string projectName, int projectID, string assetName, int assetID, int userID, int lodNumber, string localPath)
    {
        // Each path segment is name_id, ending in lodNumber_userID/DONE. Company "Studio" with id
        // 3 gives the segment "Studio_3".
        string ftpDonePath = $"{processingFilesURL}/processingFiles/ftp/{companyName}_{companyID}/{productName}_{productID}/{projectName}_{projectID}/{assetName}_{assetID}/{lodNumber}_{userID}/DONE";
        StartCoroutine(DownloadFolder(ftpDonePath, localPath));
    }


    /// <summary>
    /// Reads the folder URL's reply as a newline-separated list of file names and starts one
    /// download per line. Each download runs as its own coroutine, not yielded on, so this
    /// coroutine ends before the files arrive.
    /// </summary>
    private IEnumerator DownloadFolder(string folderUrl, string localPath)
    {
        using (UnityWebRequest www = UnityWebRequest.Get(folderUrl))
        {
            www.method = "GET";
            www.downloadHandler = new DownloadHandlerBuffer();
            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.Log(www.error);
            }

            else
            {
                // Assuming the response is a text list of file names
                string[] files = www.downloadHandler.text.Split('\n');
                foreach (string file in files)
                {
                    // Each name is trimmed, which also strips a trailing carriage return, and is
                    // then appended to the folder URL and to localPath.
                    string fileUrl = folderUrl + "/" + file.Trim();
                    StartCoroutine(DownloadFile(fileUrl, Path.Combine(localPath, file.Trim())));
                }


            }
        }
    }


    private IEnumerator DownloadFile(string url, string localPath)
    {
        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.Log(www.error);
            }
            else
            {
                // WriteAllBytes overwrites an existing file and does not create folders, so
                // localPath's folder must already exist.
                File.WriteAllBytes(localPath, www.downloadHandler.data);
            }
        }
    }


    //Make the project through the backend
    public IEnumerator MakeProjectAPICalls(string jsonLocation, string userID, string companyID, string productName, string projectName, string oneTimeToken, GameObject progressBar, GameObject precentage)
    {

        string jsonData = File.ReadAllText(jsonLocation);

        // Cleared at the start so GetIds returns only this run's results.
        idList.Clear();
        yield return null;

        var thisJsonData = JsonConvert.DeserializeObject<List<OptimizationOutputDoNext.AssetInfo>>(jsonData);

        yield return null;
        List<string> lodNumbers = new List<string>();
        List<string> lodNames = new List<string>();
        foreach (OptimizationOutputDoNext.AssetInfo assetInfo in thisJsonData)
        {
            // Every asset gets LOD number "1" and LOD name "1".
            lodNames.Add("1");
            lodNumbers.Add("1");

        }


        //Make the product level 
        yield return StartCoroutine(MakeProductCoroutine(userID, companyID, productName, oneTimeToken));


        //Make the project level
        yield return StartCoroutine(MakeProjectCoroutine(userID, companyID, thisProductID, projectName, oneTimeToken));



        // Process each item
        for (int i = 0; i < lodNumbers.Count; i++)
        {
            //Lets us know how much we are doing on the slider
            if (i > 0)
            {
                // The fraction done is rounded to two places: i = 1 of 3 assets gives 0.33 and
                // shows about 33%. The first pass is skipped and the last shows (count - 1) /
                // count, so the loop itself never sets 100%.
                float precentageOfRound = Mathf.Round((float)i / lodNumbers.Count * 100) / 100;

                progressBar.GetComponent<Slider>().value = precentageOfRound;
                precentage.GetComponent<TMP_Text>().text = $"{precentageOfRound * 100}%";
                yield return new WaitForEndOfFrame();
            }




            //Dictionary for the ids of many things
            Dictionary<string, string> idDictionary = new Dictionary<string, string>();
            idDictionary.Clear();



            //Making a dif set of processes for each asset
            OptimizationOutputDoNext.AssetInfo thisAsset = thisJsonData[i];
            string lodNumber = lodNumbers[i]; // Assuming lodNumbers corresponds by index
            string lodName = lodNames[i];   // Assuming lodNames corresponds by index


            //this for version number
            string assetVersionNumber = "1";


            //Checking to see what we go num
            if (lodNumber == "" || lodNumber == null)
            {
                lodNumber = "1";
            }

            if (lodName == "" || lodName == null)
            {
                lodName = "1";
            }




            //Processes

            //Make the asset level
            yield return StartCoroutine(MakeAssetCoroutine(userID, companyID, thisProductID, thisProjectID, thisAsset.actorName, assetVersionNumber, "MINIO", "MINIO", "MINIO", oneTimeToken));

            //Make the LOD level
            yield return StartCoroutine(MakeLODCoroutine(userID, companyID, thisProductID, thisProjectID, thisAssetID, lodNumber, lodName, oneTimeToken));




            //doing an if and if else for the processes we need to do
            bool isTexture = false;
            bool isMesh = false;

            var assetDone = thisAsset.OptimizationType;

            Dictionary<int, string> uploadOrder = new Dictionary<int, string>();

            int uploadCounter = 0;
            // A "mesh" or "texture" key with any value other than "0" switches that path on:
            // {"mesh":"2","texture":"0"} is mesh only. With neither on, only setup and Return are
            // sent.
            foreach (var key in assetDone.Keys)
            {
                if (key == "mesh" && assetDone[key] != "0")
                {
                    isMesh = true;
                }
                if (key == "texture" && assetDone[key] != "0")
                {
                    isTexture = true;
                }
            }

            //Make a dictionary of the different types of processes and their information
            Dictionary<string, object> thisSetOfProcesses = new Dictionary<string, object>
            {
                { "MeshSetup", "True" }
            };
            // uploadOrder assigns each process a position, starting with MeshSetup at 0 and
            // MeshOptimizationSetup at 1 for every asset; the dictionary holds the process data.
            uploadOrder[uploadCounter] = "MeshSetup";

            thisSetOfProcesses["MeshOptimizationSetup"] = "True";
            uploadCounter++;
            uploadOrder[uploadCounter] = "MeshOptimizationSetup";

            if (isMesh && !isTexture)
            {
                //this is a mesh only process
                var processInfo = new Dictionary<string, string>();
                processInfo["DecimateAmountType"] = "polygons";
                // The target polygon count is 30% of the original, rounded up: 10,000 gives 3000
                // and 1001 gives 301.
                processInfo["DecimateAmount"] = Mathf.Ceil(thisAsset.PolygonCount * .3f).ToString();
                thisSetOfProcesses["Decimate"] = processInfo;
                uploadCounter++;
                uploadOrder[uploadCounter] = "Decimate";
            }
            else if (!isMesh && isTexture)
            {
                //this is a texture only process
                thisSetOfProcesses["TextureOptimizationSetup"] = ("True");
                uploadCounter++;
                uploadOrder[uploadCounter] = "TextureOptimizationSetup";


                //For each material
                foreach (var material in thisAsset.materialWithTexture)
                {
                    //For each texture in the material
                    foreach (var texture in material.Value.Textures)
                    {
                        var processInfo = new Dictionary<string, string>();

                        int resizeInt = 0;
                        try
                        {
                            // The number before the first underscore of textureSize is rounded
                            // down to a power of two: "1500_1500" gives 1024. A missing or
                            // non-numeric size falls back to 1024.
                            resizeInt = Convert.ToInt32(texture.Value.textureSize.Split('_')[0]);
                            resizeInt = highestPowerOfTwo(resizeInt);
                        }
                        catch (Exception ex)
                        {
                            resizeInt = 1024; // If the above fails, then set it to 1024
                        }
                        processInfo["slot"] = texture.Value.textureParam.ToLower();
                        processInfo["size"] = resizeInt.ToString();
                        processInfo["resize_type"] = "Resize";
                        processInfo["name"] = texture.Value.textureName;
                        processInfo["material_name"] = material.Key;

                        // Keyed by the lowercased textureParam, e.g. "normal". When two textures
                        // share a param, the later one replaces the earlier in thisSetOfProcesses,
                        // while uploadOrder keeps both positions; that key is then sent once per
                        // position, each time with the later texture's data.
                        thisSetOfProcesses[texture.Value.textureParam.ToLower()] = processInfo;
                        uploadCounter++;
                        uploadOrder[uploadCounter] = texture.Value.textureParam.ToLower();
                    }
                }
            }
            //both mesh and another process is happening
            else if (isMesh && isTexture)
            {

                //Okay, so we are doing both, but for now we will just set the "both" as a Decimate

                var processInfo = new Dictionary<string, string>();
                processInfo["DecimateAmountType"] = "polygons";
                processInfo["DecimateAmount"] = Mathf.Ceil(thisAsset.PolygonCount * .3f).ToString();
                thisSetOfProcesses["Decimate"] = processInfo;
                uploadCounter++;
                uploadOrder[uploadCounter] = "Decimate";
                thisSetOfProcesses["TextureOptimizationSetup"] = "True";
                uploadCounter++;
                uploadOrder[uploadCounter] = "TextureOptimizationSetup";

                //For each material
                foreach (var material in thisAsset.materialWithTexture)
                {
                    //For each texture in the material
                    foreach (var texture in material.Value.Textures)
                    {
                        var textureInfo = new Dictionary<string, string>();

                        int resizeInt = 0;
                        try
                        {
                            resizeInt = Convert.ToInt32(texture.Value.textureSize.Split('_')[0]);
                            resizeInt = highestPowerOfTwo(resizeInt);
                        }
                        catch (Exception ex)
                        {
                            resizeInt = 1024; // If the above fails, then set it to 1024
                        }
                        textureInfo["slot"] = texture.Value.textureParam.ToLower();
                        textureInfo["size"] = resizeInt.ToString();
                        textureInfo["resize_type"] = "Resize";
                        textureInfo["name"] = texture.Value.textureName;
                        textureInfo["material_name"] = material.Key;

                        thisSetOfProcesses[texture.Value.textureParam.ToLower()] = textureInfo;
                        uploadCounter++;
                        uploadOrder[uploadCounter] = texture.Value.textureParam.ToLower();
                    }
                }
            }



            //For the return types
            var returnInfo = new Dictionary<string, string>();
            returnInfo["ReturnMeshType"] = ".fbx";
            returnInfo["ReturnTextureType"] = ".png";
            thisSetOfProcesses["Return"] = returnInfo;
            uploadCounter++;
            uploadOrder[uploadCounter] = "Return";



            // Positions are walked in ascending order and each matching key is wrapped in a
            // one-entry dictionary. Each process therefore becomes its own ProcessMeshCoroutine
            // call, finishing before the next starts.
            foreach (var item in uploadOrder.OrderBy(key => key.Key))
            {
                foreach (var upNext in thisSetOfProcesses.Keys)
                {
                    if (upNext == item.Value)
                    {
                        var upNextProcess = new Dictionary<string, object>();
                        upNextProcess[upNext] = thisSetOfProcesses[upNext];
                        //ie: <MeshSetup,True>


                        //ProcessMesh is the piece that has all the information of the process required. how to process the mesh (basic, advanced). It also takes in the asset_id and lod_id that was made in the previoys api
                        yield return StartCoroutine(ProcessMeshCoroutine(userID, companyID, thisProductID, thisProjectID, thisAssetID, thisLodID, oneTimeToken, upNextProcess));

                    }


                }
            }



            //This will create a dictionary upon success
            idDictionary["productID"] = thisProductID;
            idDictionary["projectID"] = thisProjectID;
            idDictionary["assetID"] = thisAssetID;
            idDictionary["lodID"] = thisLodID;
            idList.Add(idDictionary);





        }

    }

    /// <summary>
    /// Returns the largest power of two not above x, or 0 for x below 1: 1500 gives 1024, 2048
    /// gives 2048, and 1 gives 1.
    /// </summary>
    internal static int highestPowerOfTwo(int x)
    {
        if (x < 1)
        {
            return 0;
        }

        int highestPower = 1;
        while (highestPower * 2 <= x)
        {
            highestPower *= 2;
        }

        return highestPower;
    }
    //Get the id from the asset 

    public List<Dictionary<string, string>> GetIds()
    {
        return idList;
    }



    //THIS PULLS THE USER CSV FILE TO THE APP DATA
    public void FindTheAppDataProfilingDirProcess()
    {
        string profilerDir = Application.persistentDataPath + "/Profiler";
        foreach (var directory in Directory.GetDirectories(profilerDir))
        {
            if (Path.GetFileName(directory).StartsWith("Profiler_"))
            {
                Debug.Log($"Directory starting with 'Profiler_' found: {directory}");
                theAppDataBaseDirectory = directory;
                theAppDataProfilerDirectory = $"{theAppDataBaseDirectory}/Saved/Profiling/CSV";
                break;
            }
            else
            {
                theAppDataBaseDirectory = null;
            }
        }
    }



    //Gives us the user name for the csv
    public void GetUserName()
    {
        StartCoroutine(GetUserNameCoroutine());
    }

    /// <summary>
    /// Reads the user's record and stores user_name in userName. Newtonsoft is used because
    /// UserResponse exposes a property, and JsonUtility only fills fields.
    /// </summary>
    private IEnumerator GetUserNameCoroutine()
    {
        string url = $"{apiURL}/users/{userID}?one_time_token={oneTimeLogin}";

        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            // Set the headers
            request.SetRequestHeader("accept", "application/json");

            // Send the request and wait for the response
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.Log(request.error);
            }
            else
            {
                // Deserialize the JSON response

                UserResponse response = JsonConvert.DeserializeObject<UserResponse>(request.downloadHandler.text);
                userName = response.user_name;
                Debug.Log($"Username: {userName}");
            }
        }
    }


    /// <summary>
    /// Output folders for profiling CSV and JSON files, found by the two walks below.
    /// </summary>
    public string theUserCSVLocation;
    public string theUserJsonLocation;
    /// <summary>
    /// Starts at mapLocation, or its folder if it is a file, and climbs until a folder holds
    /// "Saved". It then makes sure Saved/Profiling/CSV exists and stores that path. For
    /// "D:/Proj/Content/Maps/Main.map" with D:/Proj/Saved present, the result is
    /// D:/Proj/Saved/Profiling/CSV. If no ancestor has Saved, the field is unchanged.
    /// </summary>
    public void FindtheUserCSVLocation()
    {
        DirectoryInfo directory = new DirectoryInfo(mapLocation);
        if (File.Exists(mapLocation))
        {
            directory = directory.Parent; // Get the parent directory if it's a file
        }

        while (directory != null)
        {
            string savedPath = Path.Combine(directory.FullName, "Saved");
            if (Directory.Exists(savedPath))
            {
                string profilingPath = Path.Combine(savedPath, "Profiling");
                if (!Directory.Exists(profilingPath))
                {
                    Directory.CreateDirectory(profilingPath);
                }

                string csvPath = Path.Combine(profilingPath, "CSV");
                if (!Directory.Exists(csvPath))
                {
                    Directory.CreateDirectory(csvPath);
                }
                theUserCSVLocation = csvPath;
                return;
            }
            directory = directory.Parent; // Move up one directory level
        }
    }



    /// <summary>
    /// Same climb as FindtheUserCSVLocation, but it creates and stores Saved/Profiling/JSON.
    /// </summary>
    public void FindtheUserJsonLocation()
    {
        DirectoryInfo directory = new DirectoryInfo(mapLocation);
        if (File.Exists(mapLocation))
        {
            directory = directory.Parent; // Get the parent directory if it's a file
        }

        while (directory != null)
        {
            string savedPath = Path.Combine(directory.FullName, "Saved");
            if (Directory.Exists(savedPath))
            {
                string profilingPath = Path.Combine(savedPath, "Profiling");
                if (!Directory.Exists(profilingPath))
                {
                    Directory.CreateDirectory(profilingPath);
                }

                string jsonPath = Path.Combine(profilingPath, "JSON");
                if (!Directory.Exists(jsonPath))
                {
                    Directory.CreateDirectory(jsonPath);
                }

                theUserJsonLocation = jsonPath;
                return;
            }
            directory = directory.Parent; // Move up one directory level
        }
    }


    /// <summary>
    /// Shape of the server's error body; only "detail" is read.
    /// </summary>
    [Serializable]
    public class ErrorResponse
    {
        public string detail;
    }

    public class CardInfo
    {
        public string brand;
        public string last4;
        public int exp_month;
        public int exp_year;
    }

    /// <summary>
    /// Wrapper that lets JsonUtility parse the company array once GetCompanyCoroutine has wrapped
    /// it under "companies".
    /// </summary>
    [System.Serializable]
    public class CompanyDetailsWrapper
    {
        public List<CompanyDetails> companies;
    }

    /// <summary>
    /// LOD creation reply; MakeLODCoroutine keeps only lod_info_id.
    /// </summary>
    [System.Serializable]
    public class LODResponse
    {
        public int lod_info_id;
        public int lod_data_id;
        public int upload_info_id;
    }



    public class ResponseConf
    {
        public int asset_id;
        public int company_id;
        public int product_id;
        public int project_id;
        public int user_id;
    }


    [System.Serializable]
    public class DagResponse
    {
        public ResponseConf conf;
        public string dag_id;
        public string dag_run_id;
        public string data_interval_end;
        public string data_interval_start;
        public string end_date;
        public string execution_date;
        public bool external_trigger;
        public string last_scheduling_decision;
        public string logical_date;
        public string run_type;
        public string start_date;
        public string state;
    }

    /// <summary>
    /// One company record; GetCompanyCoroutine reads its id and GetCompanyName its company_name.
    /// </summary>
    [Serializable]
    public class CompanyDetails
    {
        public string company_name;
        public string tags;
        public int id;
    }

    /// <summary>
    /// Progress reply for an asset; a status of "Return" means processing has finished.
    /// </summary>
    [Serializable]
    public class AssetStatus
    {
        public string status;
    }

    /// <summary>
    /// One entry per processed asset, holding productID, projectID, assetID and lodID, filled by
    /// MakeProjectAPICalls.
    /// </summary>
    public List<Dictionary<string, string>> idList = new List<Dictionary<string, string>>();

    public List<string> uePaths = new List<string>();
    public List<string> theCameras = new List<string>();

    /// <summary>
    /// Reply from the user endpoint, read with Newtonsoft because of the property.
    /// </summary>
    public class UserResponse
    {
        public string user_name { get; set; }
    }

        public string url = $"https://platform.example/";
}
