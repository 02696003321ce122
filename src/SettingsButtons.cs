using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

public class SettingsButtons : MonoBehaviour
{
    [Header("The whereto components")]
    [SerializeField] private GameObject whereToProjectScanner;
    [SerializeField] private GameObject whereToStageScanner;

    public GameObject theCanvas;
    public GameObject theManager;


    [Header("Individual Settings Panels")]
    [SerializeField] private GameObject accountSettings;
    [SerializeField] private GameObject passwordReset;
    [SerializeField] private GameObject creditActivity;
    [SerializeField] private GameObject paymentSettings;


    [Header("Gear buttons that launch settings")]
    [SerializeField] private List<Button> _buttons;

    [Header("Main Settings Panel to launch to (account settings)")]
    [SerializeField] private Transform settingsPopup;

    [Header("Account Settings Components")]
    [SerializeField] private TMP_InputField emailInputField;
    [SerializeField] private TMP_InputField emailText;
    [SerializeField] private GameObject emailErrorMessage;
    [SerializeField] private GameObject settingsUpdateSuccess;

    [SerializeField] private Button showPasswordButton;
    [SerializeField] private TMP_InputField passwordInputField;
    [SerializeField] private TMP_InputField newPassword;
    [SerializeField] private string showPasswordText;
    [SerializeField] private string hidePasswordText;

    [Header("Password Reset Components")]

    [SerializeField] private TMP_InputField newPasswordInputField;
    [SerializeField] private TMP_InputField newPasswordConfirmInputField;

    [SerializeField] private GameObject resetPasswordButtonActive;
    [SerializeField] private GameObject resetPasswordButtonInActive;
    [SerializeField] private GameObject textPassswordWarningMessage;
    [SerializeField] private GameObject textPassswordSuccessMessage;

    private bool isPasswordShowing = false;

    private void Awake()
    {
        if (_buttons.Count > 0)
        {
            foreach (var button in _buttons)
            {
                button.AddOnClickListener(SettingsClicked);
            }
        }
    }
    private void Start()
    {


        if (SceneManager.GetActiveScene().name == "ProjectScanner")
        {
            theCanvas = GameObject.Find("ProjectScannerCanvas");
        }
        else
        {
            theCanvas = GameObject.Find("StageScannerCanvas");
        }



        //acccount Settings
        emailInputField.onValueChanged.AddListener(OnEmailInputValueChanged);
        showPasswordButton.AddOnClickListener(ShowPasswordClicked);
        if (string.IsNullOrEmpty(showPasswordText))
        {
            showPasswordText = "Show";
        }

        if (string.IsNullOrEmpty(hidePasswordText))
        {
            hidePasswordText = "Hide";
        }


        //Password Reset

        //Connect delegates and correct active/inactive objects

        newPasswordInputField.onValueChanged.AddListener(OnPasswordValueChanged);
        newPasswordConfirmInputField.onValueChanged.AddListener(OnPasswordValueChanged);

        textPassswordWarningMessage.gameObject.SetActive(false);
        textPassswordSuccessMessage.gameObject.SetActive(false);
        resetPasswordButtonActive.SetActive(false); ;
        resetPasswordButtonInActive.SetActive(true);



    }

    private void OnDestroy()
    {
        if (_buttons != null)
        {
            foreach (var button in _buttons)
            {
                if (button != null)
                {
                    button.RemoveOnClickListeners();
                }
            }
        }
    }

    private void SettingsClicked()
    {
        settingsPopup.SetActive(true);
    }

    public void OnButtonSettingsClicked()
    {
        settingsPopup.SetActive(true);
    }

    //Back end functions for buttons for Left side buttons
    public void ShowAccountSettings()
    {
        accountSettings.SetActive(true);
        passwordReset.SetActive(false);
        creditActivity.SetActive(false);
        paymentSettings.SetActive(false);
    }

    public void ShowPasswordReset()
    {
        accountSettings.SetActive(false);
        passwordReset.SetActive(true);
        creditActivity.SetActive(false);
        paymentSettings.SetActive(false);
    }

    public void ShowCreditActivity()
    {
        accountSettings.SetActive(false);
        passwordReset.SetActive(false);
        creditActivity.SetActive(true);
        paymentSettings.SetActive(false);
    }

    public void ShowPaymentSettings()
    {
        accountSettings.SetActive(false);
        passwordReset.SetActive(false);
        creditActivity.SetActive(false);
        paymentSettings.SetActive(true);
    }

    private void OnEmailInputValueChanged(string newText)
    {
        if (IsValidEmail(newText))
        {
            emailErrorMessage.gameObject.SetActive(false);
        }
        else
        {
            emailErrorMessage.gameObject.SetActive(true);
        }
    }

    private bool IsValidEmail(string email)
    {
        return Regex.IsMatch(email, @"^[a-zA-Z0-9._%+-]+@[a-zA-Z0-9.-]+\.[a-zA-Z]{2,}$");
    }
    
    public void OnClickSaveChanges()
    {
        settingsUpdateSuccess.SetActive(true);       
    }

    public void DeactivateSettingsUpdateMessage()
    {
        settingsUpdateSuccess.SetActive(false);
    }

    private void ShowPasswordClicked()
    {
        isPasswordShowing = !isPasswordShowing;
        if(isPasswordShowing == false)
        {
            passwordInputField.contentType = TMP_InputField.ContentType.Password;
            showPasswordButton.SetText(showPasswordText);
        }
        else
        {
            passwordInputField.contentType = TMP_InputField.ContentType.Standard;
            showPasswordButton.SetText(hidePasswordText);
        }
        passwordInputField.ForceLabelUpdate();
    }

    public void OnClickResetPassword()
    {

        try {
        theManager = theCanvas.GetComponent<WhereToGoBackToProjectScanner>().theManager; }
        catch
        {
            theManager = theCanvas.GetComponent<WhereToGoBackTo>().theManager; 
        }

        if (newPasswordInputField.text == newPasswordConfirmInputField.text)
        {

            resetPasswordButtonActive.SetActive(false);
            resetPasswordButtonInActive.SetActive(true);



            string theNewPassword = newPasswordInputField.text;
            string theEmail = theManager.GetComponent<ApiSystem>().email;
            string oneTimeLogin = theManager.GetComponent<ApiSystem>().oneTimeLogin;
            theManager.GetComponent<ApiSystem>().PasswordResetClicked(theEmail, oneTimeLogin, theNewPassword, textPassswordSuccessMessage, textPassswordWarningMessage);
            textPassswordSuccessMessage.gameObject.SetActive(false);
        }
    }

    private void OnPasswordValueChanged(string newText)
    {
        textPassswordSuccessMessage.gameObject.SetActive(false);
        //if true, enable button, deactivate warning message
        if (newPasswordInputField.text == newPasswordConfirmInputField.text)
        {
            textPassswordWarningMessage.gameObject.SetActive(false);
            resetPasswordButtonActive.SetActive(true);
            resetPasswordButtonInActive.SetActive(false);

        }
        else
        {
            textPassswordWarningMessage.gameObject.SetActive(true);
            resetPasswordButtonActive.SetActive(false);
            resetPasswordButtonInActive.SetActive(true);

        }
    }
}
