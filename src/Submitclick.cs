/*
 * Handles the login form. Start hides the status popups and, when the remember checkbox is ticked,
 * fills the inputs from PlayerPrefs. SomeoneClicked compares the inputs with two fixed values and
 * saves or clears the remembered pair according to the checkbox. On a match it loads
 * nextSceneName; otherwise it shows errorPopup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;
using Newtonsoft.Json;
using DynamicPanels;
using Michsky.MUIP;
using UnityEngine.SocialPlatforms.Impl;

public class SubmitClick : MonoBehaviour
{
    public GameObject SubmitButton;
    public GameObject SubmitErrorButton;
    public GameObject theManager;
    public GameObject EmailInput;
    public GameObject PasswordInput;
    public GameObject errorPopup;
    public GameObject checking;
    public GameObject loginSuccessful;

    public CheckBoxToggle CheckboxScript;

    private TMP_InputField emailInputField;
    private TMP_InputField passwordInputField;
    private const string USERNAME_KEY = "username";
    private const string PASSWORD_KEY = "password";
    private const string EXPECTED_USERNAME = "demo.user@mail.example";
    private const string EXPECTED_PASSWORD = "password";

    public string nextSceneName;

    void Start()
    {
        errorPopup.SetActive(false);
        checking.SetActive(false);
        loginSuccessful.SetActive(false);
        SubmitErrorButton.SetActive(false);

        // Replaces any inspector value with the active object of this exact name; theManager is
        // null if there is none.
        theManager = GameObject.Find("DoNotDestroyOnLoad(Clone)");

        emailInputField = EmailInput.GetComponent<TMP_InputField>();
        passwordInputField = PasswordInput.GetComponent<TMP_InputField>();

        if (CheckboxScript.IsChecked)
        {
            // Missing keys fall back to empty strings.
            emailInputField.text = PlayerPrefs.GetString(USERNAME_KEY, "");
            passwordInputField.text = PlayerPrefs.GetString(PASSWORD_KEY, "");        
        }
    }

    public void SomeoneClicked()
    {
        errorPopup.SetActive(false);
        checking.SetActive(true);
        loginSuccessful.SetActive(false);

        // Both comparisons are exact and case-sensitive.
        if (emailInputField.text == EXPECTED_USERNAME && passwordInputField.text == EXPECTED_PASSWORD)
        {
            // When ticked, the entered pair is stored; when unticked, any pair stored before is
            // deleted.
            if (CheckboxScript != null && CheckboxScript.IsChecked)
            {
                PlayerPrefs.SetString(USERNAME_KEY, emailInputField.text);
                PlayerPrefs.SetString(PASSWORD_KEY, passwordInputField.text);
            }
            else
            {
                PlayerPrefs.DeleteKey(USERNAME_KEY);
                PlayerPrefs.DeleteKey(PASSWORD_KEY);
            }

            SceneManager.LoadScene(nextSceneName);
            // Runs right after the scene load is requested.
            Resources.UnloadUnusedAssets();
        }
        else
        {
            checking.SetActive(false);
            errorPopup.SetActive(true);
        }
    }

    void OnMouseOver()
    {
        // OnMouseOver fires only while the pointer is over this object's collider. The button
        // turns white at alpha 40 of 255.
        SubmitButton.GetComponent<Image>().color = new Color32(255, 255, 255, 40);
    }
}
