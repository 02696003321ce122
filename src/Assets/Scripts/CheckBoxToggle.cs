using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CheckBoxToggle : MonoBehaviour
{
    public Toggle RememberMeToggle; // The Toggle element
    public TMP_InputField UsernameInputField; // The username input field
    public TMP_InputField PasswordInputField; // The password input field

    // Keys for PlayerPrefs to store username and password
    private const string USERNAME_KEY = "username";
    private const string PASSWORD_KEY = "password";
    private const string REMEMBER_ME_KEY = "RememberMe";

    /// <summary>
    /// This is the live toggle state, not the RememberMe flag stored in PlayerPrefs.
    /// </summary>
    public bool IsChecked
    {
        get { return RememberMeToggle.isOn; }
    }
    void Start()
    {
        // Add a listener to the toggle's OnValueChanged event
        RememberMeToggle.onValueChanged.AddListener(OnRememberMeChanged);

        // Load saved credentials if RememberMe was previously checked
        if (PlayerPrefs.GetInt(REMEMBER_ME_KEY, 0) == 1)
        {
            // If the toggle was off, this change fires OnRememberMeChanged(true) now that the
            // listener is attached, and that stores the flag as 1 again.
            RememberMeToggle.isOn = true;
            LoadCredentials();
        }
    }

    // Called when the RememberMe toggle state changes
    void OnRememberMeChanged(bool isOn)
    {
        // Unchecking deletes the stored username and password. Checking only sets the flag and
        // writes no credentials.
        if (!isOn)
        {
            // If RememberMe is unchecked, clear saved credentials
            PlayerPrefs.DeleteKey(USERNAME_KEY);
            PlayerPrefs.DeleteKey(PASSWORD_KEY);
            PlayerPrefs.SetInt(REMEMBER_ME_KEY, 0);
        }
        else
        {
            PlayerPrefs.SetInt(REMEMBER_ME_KEY, 1);
        }
    }

    // Load and set credentials into the input fields
    public void LoadCredentials()
    {
        // Missing keys leave both fields empty.
        UsernameInputField.text = PlayerPrefs.GetString(USERNAME_KEY, "");
        PasswordInputField.text = PlayerPrefs.GetString(PASSWORD_KEY, "");
    }
}
