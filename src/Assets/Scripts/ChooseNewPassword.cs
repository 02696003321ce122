/*
 * Drives a password-reset form with email, reset code, and a new password typed twice. OnEnable
 * seeds the fields and resets messages and buttons, then gives each field its own validator plus
 * OnAnyFieldChanged, which shows the active reset button only when code, email and both passwords
 * all pass. Clicking reset hands the values to the ApiSystem found in the scene, whose
 * OnPasswordResetComplete event calls back to lock the form and show the result. OnDisable removes
 * the same listeners, so each enable starts with one subscription per handler.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class ChooseNewPassword : MonoBehaviour
{
    [SerializeField] private TMP_InputField emailInputField;
    [SerializeField] private TMP_InputField newCodeInputField;
    [SerializeField] private TMP_InputField newPasswordInputField;
    [SerializeField] private TMP_InputField newPasswordConfirmInputField;
    /// <summary>
    /// The two objects stand for one reset button: the active one is clickable, the inactive one
    /// replaces it. Code sets them as opposites, except after completion, when both are hidden.
    /// </summary>
    [SerializeField] private GameObject resetPasswordButtonActive;
    [SerializeField] private GameObject resetPasswordButtonInActive;
    [SerializeField] private GameObject completeButtonActive;
    [SerializeField] private Button showPasswordButton;
    [SerializeField] private Button showPasswordButtonConfirm;
    [SerializeField] private GameObject textCodeWarningMessage;
    [SerializeField] private GameObject textPassswordWarningMessage;
    [SerializeField] private GameObject textPassswordSuccessMessage;
    [SerializeField] private GameObject textPassswordFailMessage;
    [SerializeField] private GameObject validEmailFailMessage;
    /// <summary>
    /// Exact length a code must have; shorter and longer input both fail IsValidCodeEntry.
    /// </summary>
    [SerializeField] private int codeRequiredLength = 8;
    [SerializeField] private string showPasswordText = "Show";
    [SerializeField] private string hidePasswordText = "Hide";
    /// <summary>
    /// Used when the login field holds no valid address; it fails IsValidEmail, so it cannot enable
    /// the reset button.
    /// </summary>
    [SerializeField] private string placeholderEmail = "your account email";

    [Header("User endered their email already. Link to that field.")]
    [SerializeField] private TMP_InputField loginInputField;

    private bool isUserDataEntryComplete;
    /// <summary>
    /// Whether passwords show as plain text; reset to false on each enable.
    /// </summary>
    private bool isPasswordShowing;
    /// <summary>
    /// Looked up on each enable; when none exists, the event subscription is skipped.
    /// </summary>
    private ApiSystem apiSystem;

    /// <summary>
    /// Fields are written before listeners are added, so these seed values trigger no validation;
    /// the code warning and inactive button are therefore set by hand below.
    /// </summary>
    private void OnEnable()
    {
        // set up the initial UI state
        if (IsValidEmail(loginInputField.text))
        {
            emailInputField.text = loginInputField.text;
        }
        else
        {
            emailInputField.text = placeholderEmail;
        }

        // This seed text contains a space and fails IsValidCodeEntry, which matches the warning
        // shown below.
        newCodeInputField.text = "Your code";
        newPasswordInputField.text = "";
        newPasswordConfirmInputField.text = "";

        // HandlePasswordResetComplete locks these fields, so each enable unlocks them again.
        emailInputField.interactable = true;
        newCodeInputField.interactable = true;
        newPasswordInputField.interactable = true;
        newPasswordConfirmInputField.interactable = true;


        resetPasswordButtonInActive.SetActive(true);
        resetPasswordButtonActive.SetActive(false);
        completeButtonActive.SetActive(false);

        textCodeWarningMessage.SetActive(true);
        textPassswordFailMessage.SetActive(false);
        textPassswordWarningMessage.SetActive(false);
        textPassswordSuccessMessage.SetActive(false);
        validEmailFailMessage.SetActive(false);

        // subscribe to API events
        apiSystem = FindObjectOfType<ApiSystem>();
        if (apiSystem)
        {
            apiSystem.OnPasswordResetComplete += HandlePasswordResetComplete;
        }
        else
        {
            Debug.LogError("ApiSystem instance not found. Reset password will not work");
        }

        // subscribe to input field changes
        emailInputField.onValueChanged.AddListener(OnEmailValueChanged);
        newPasswordInputField.onValueChanged.AddListener(OnPasswordValueChanged);
        newPasswordConfirmInputField.onValueChanged.AddListener(OnPasswordValueChanged);
        newCodeInputField.onValueChanged.AddListener(OnCodeFieldValueChanged);

        // Each field has two listeners: its own validator for its warning text, and
        // OnAnyFieldChanged, which re-checks every field to set the reset button.
        emailInputField.onValueChanged.AddListener(OnAnyFieldChanged);
        newPasswordInputField.onValueChanged.AddListener(OnAnyFieldChanged);
        newPasswordConfirmInputField.onValueChanged.AddListener(OnAnyFieldChanged);
        newCodeInputField.onValueChanged.AddListener(OnAnyFieldChanged);

        // set up initial passwords state
        isPasswordShowing = false;
        UpdatePasswordFields();
    }

    /// <summary>
    /// Mirrors each subscription made in OnEnable; without it, every re-enable would add another
    /// copy of each handler and of the API callback.
    /// </summary>
    private void OnDisable()
    {
        if (apiSystem)
        {
            apiSystem.OnPasswordResetComplete -= HandlePasswordResetComplete;
        }

        emailInputField.onValueChanged.RemoveListener(OnEmailValueChanged);
        newPasswordInputField.onValueChanged.RemoveListener(OnPasswordValueChanged);
        newPasswordConfirmInputField.onValueChanged.RemoveListener(OnPasswordValueChanged);
        newCodeInputField.onValueChanged.RemoveListener(OnCodeFieldValueChanged);

        emailInputField.onValueChanged.RemoveListener(OnAnyFieldChanged);
        newPasswordInputField.onValueChanged.RemoveListener(OnAnyFieldChanged);
        newPasswordConfirmInputField.onValueChanged.RemoveListener(OnAnyFieldChanged);
        newCodeInputField.onValueChanged.RemoveListener(OnAnyFieldChanged);
    }

    /// <summary>
    /// Updates passwords to show as clear text or masked copies on toggle
    /// </summary>
    private void UpdatePasswordFields()
    {
        // Masked mode uses the Password content type; shown mode uses Alphanumeric. Both toggle
        // buttons carry the same label.
        if (!isPasswordShowing)
        {
            newPasswordInputField.contentType = TMP_InputField.ContentType.Password;
            newPasswordConfirmInputField.contentType = TMP_InputField.ContentType.Password;

            showPasswordButton.SetText(showPasswordText);
            showPasswordButtonConfirm.SetText(showPasswordText);
        }
        else
        {
            newPasswordInputField.contentType = TMP_InputField.ContentType.Alphanumeric;
            newPasswordConfirmInputField.contentType = TMP_InputField.ContentType.Alphanumeric;

            showPasswordButton.SetText(hidePasswordText);
            showPasswordButtonConfirm.SetText(hidePasswordText);
        }

        // Redraws the displayed text so the new content type takes effect right away.
        newPasswordInputField.ForceLabelUpdate();
        newPasswordConfirmInputField.ForceLabelUpdate();
    }

    /// <summary>
    /// Trigger UI state on toggle button
    /// </summary>
    public void OnShowPasswordClicked()
    {
        isPasswordShowing = !isPasswordShowing;
        UpdatePasswordFields();
    }

    /// <summary>
    /// Start the reset password settings
    /// </summary>
    public void OnClickResetPassword()
    {
        // Only password equality is checked here, not the code or the email.
        if (newPasswordInputField.text == newPasswordConfirmInputField.text)
        {
            // Swaps to the inactive button while the request is pending; the completion handler
            // later hides both.
            resetPasswordButtonActive.SetActive(false);
            resetPasswordButtonInActive.SetActive(true);

            // we captured email separately per spec
            string email = emailInputField.text;

            // we auto-stored the code after sending the reset password request
            string code = newCodeInputField.text;

            // and our valid password
            string password = newPasswordInputField.text;

            // The message objects go along with the values, and the outcome also returns through
            // OnPasswordResetComplete.
            apiSystem.PasswordResetClicked(email, code, password, textPassswordSuccessMessage, textPassswordFailMessage);
        }
    }

    private bool IsValidCodeEntry(string code)
    {
        // With the default length 8, "AB12CD34" passes, "AB12CD3" fails here, and "AB12-D34" fails
        // the regex below.
        if (code.Length != codeRequiredLength)
        {
            return false;
        }

        // Letters and digits only; * also allows empty, but empty input has already failed the
        // length check unless the required length is 0.
        Regex regex = new Regex(@"^[a-zA-Z0-9]*$");

        if (!regex.IsMatch(code))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Validates an email address using regex pattern matching
    /// </summary>
    /// <param name="email"></param>
    /// <returns></returns>
    private bool IsValidEmail(string email)
    {
        return Regex.IsMatch(email, @"^[a-zA-Z0-9._%+-]+@[a-zA-Z0-9.-]+\.[a-zA-Z]{2,}$");
    }

    /// <summary>
    /// Determines if our two password fields are valid and match
    /// </summary>
    /// <returns></returns>
    private bool IsValidPasswords()
    {
        // Valid means non-empty and identical in both fields, compared ordinally and
        // case-sensitively.
        return
            newPasswordInputField.text != "" &&
            newPasswordInputField.text == newPasswordConfirmInputField.text;
    }

    /// <summary>
    /// For a nicer UI experience to the user, we'll just autocapitalize it
    /// </summary>
    /// <param name="newValue"></param>
    private void OnCodeFieldValueChanged(string newValue)
    {
        // Stores the uppercase form, so "ab12cd34" becomes "AB12CD34", and the check below reads
        // that stored text.
        newCodeInputField.text = newValue.ToUpper();

        textCodeWarningMessage.SetActive(!IsValidCodeEntry(newCodeInputField.text));
    }

    /// <summary>
    /// Validates email on value change
    /// </summary>
    /// <param name="email"></param>
    private void OnEmailValueChanged(string email)
    {
        if (IsValidEmail(email))
        {
            validEmailFailMessage.SetActive(false);
        } else
        {
            validEmailFailMessage.SetActive(true);
        }
    }

    /// <summary>
    /// Validates passwords on field change
    /// </summary>
    private void OnPasswordValueChanged(string newText)
    {
        // Either field changing re-checks both, since a match depends on the pair.
        textPassswordWarningMessage.gameObject.SetActive(!IsValidPasswords());
    }

    /// <summary>
    /// Identifies if the user has entered all required fields and allows moving to Reset Password phase
    /// </summary>
    /// <param name="val"></param>
    private void OnAnyFieldChanged(object val)
    {
        // Any failure swaps back to the inactive button, so clearing a field that was valid
        // disables reset again.
        if (IsValidCodeEntry(newCodeInputField.text) 
            && IsValidEmail(emailInputField.text) 
            && IsValidPasswords())
        {
            resetPasswordButtonActive.SetActive(true);
            resetPasswordButtonInActive.SetActive(false);
        } else
        {
            resetPasswordButtonActive.SetActive(false);
            resetPasswordButtonInActive.SetActive(true);
        }
    }

    /// <summary>
    /// Handles success and fail messages after the API response comes back
    /// </summary>
    /// <param name="isSuccessful"></param>
    private void HandlePasswordResetComplete(bool isSuccessful)
    {
        // The form is locked whatever the outcome, leaving only the complete button; the next
        // OnEnable unlocks it.
        emailInputField.interactable = false;
        newCodeInputField.interactable = false;
        newPasswordInputField.interactable = false;
        newPasswordConfirmInputField.interactable = false;

        resetPasswordButtonActive.SetActive(false);
        resetPasswordButtonInActive.SetActive(false);
        completeButtonActive.SetActive(true);

        // Exactly one of the two messages shows, chosen by isSuccessful.
        textPassswordSuccessMessage.gameObject.SetActive(isSuccessful);
        textPassswordFailMessage.gameObject.SetActive(!isSuccessful);
    }
}
