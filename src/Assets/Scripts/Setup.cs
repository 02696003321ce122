/*
 * Drives the login canvas. On start it shows only the login panel, then after two frames registers
 * this canvas with the ApiSystem component on the scene object named Manager. Tab moves focus
 * between the two input fields. A password reset is started through ApiSystem, and its turnOnOrOff
 * string is then polled each frame until it holds a result, which decides whether an error message
 * appears or the passcode page replaces the forgot-password panel.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using JParse = Newtonsoft.Json.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using System.IO.Compression;

public class Setup : MonoBehaviour
{
    public GameObject UserLogin;
    public GameObject ForgotPassword;
    public GameObject NeedHelp;
    public GameObject checking;
    public GameObject ForgotPasswordPascodePage;
    public GameObject exitPopup;
    public GameObject settingsScreen;
    public GameObject theManager;
    public GameObject theFakeManager;
    public GameObject EmailGameObject;
    public TMP_InputField inputField1;
    public TMP_InputField inputField2;
    public string turnOnOrOff;
    public GameObject theWordsToFix;
    void Awake()
    {
        // Looked up by name in the scene; every later ApiSystem access goes through this object,
        // so the scene needs an object named Manager with an ApiSystem component.
        theManager = GameObject.Find("Manager");
        Debug.Log("Running outside Unity Editor");
    }
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(waitXSeconds());
    }
    IEnumerator waitXSeconds()
    {
        UserLogin.SetActive(true);
        ForgotPassword.SetActive(false);
        checking.SetActive(false);
        NeedHelp.SetActive(false);
        ForgotPasswordPascodePage.SetActive(false);
        exitPopup.SetActive(false);
        settingsScreen.SetActive(false);
        // Two end-of-frame waits come before theCanvas is handed to ApiSystem, so the assignment
        // happens after two frames have finished rather than during Start.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        theManager.GetComponent<ApiSystem>().theCanvas = this.gameObject;
    }
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            // Tab from the first field goes to the second; from the second field, or when no field
            // is focused, it goes back to the first.
            if (inputField1.isFocused)
            {
                inputField2.Select();
                inputField2.ActivateInputField();
            }
            else
            {
                inputField1.Select();
                inputField1.ActivateInputField();
            }
        }
    }

    public void PasswordReset()
    {
        theManager.GetComponent<ApiSystem>().StartPasswordResetApiCallClicked(EmailGameObject);
        StartCoroutine(ResetWorks());
    }
    IEnumerator ResetWorks()
    {
        // An empty string means no answer yet. The loop ends only when ApiSystem writes some other
        // value; any value other than "null", "fail" or "good" ends the coroutine with no UI
        // change.
        while (theManager.GetComponent<ApiSystem>().turnOnOrOff == "")
        {
            yield return new WaitForEndOfFrame();
        }
        if (theManager.GetComponent<ApiSystem>().turnOnOrOff == "null")
        {
            theWordsToFix.GetComponent<TMP_Text>().text = "Email Doesn't Exist";
            // Turning the message off and back on a frame later re-enables it, so its OnEnable
            // handlers run again even if it was already showing.
            yield return new WaitForEndOfFrame();
            theWordsToFix.SetActive(false);
            yield return new WaitForEndOfFrame();
            theWordsToFix.SetActive(true);
        }
        else if (theManager.GetComponent<ApiSystem>().turnOnOrOff == "fail")
        {
            theWordsToFix.GetComponent<TMP_Text>().text = "Something Happened";
            yield return new WaitForEndOfFrame();
            theWordsToFix.SetActive(false);
            yield return new WaitForEndOfFrame();
            theWordsToFix.SetActive(true);
        }
        else if (theManager.GetComponent<ApiSystem>().turnOnOrOff == "good")
        {
            ForgotPasswordPascodePage.SetActive(true);
            ForgotPassword.SetActive(false);
        }
    }
}
