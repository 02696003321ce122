using System.Net;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class clickOnSubmit : MonoBehaviour
{
    public GameObject theButton, theNewButton;
    public GameObject theManager;
    public GameObject theEmail;
    public GameObject thePassword;
    public GameObject errorPopup;
    public GameObject checking;
    public GameObject loginSuccessful;
    /// <summary>
    /// The value is read when submit is clicked; toggling afterward does not change a request
    /// already sent.
    /// </summary>
    public bool rememberMe = true;
    public GameObject theCanvas;
   
    // Start is called before the first frame update
    void Start()
    {
        errorPopup.SetActive(false);
        checking.SetActive(false);
        loginSuccessful.SetActive(false);
        theNewButton.SetActive(false);
        // theCanvas must carry Setup, or this throws before the manager is set.
        theManager = theCanvas.GetComponent<Setup>().theManager;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Button function when the submit button is clicked on.
    /// </summary>
    public void SomeoneClicked()
    {

        // Disables all the other popup possibilities
        errorPopup.SetActive(false);
        checking.SetActive(true);
        loginSuccessful.SetActive(false);

        // Grabs the input from the user, escapes if any weird charracters are used.
        string email = theEmail.GetComponent<TMP_InputField>().text;
        string password = thePassword.GetComponent<TMP_InputField>().text;
        string FixedEmail = UnityWebRequest.EscapeURL(email).ToLower();
        // The password is escaped but not lowercased, so its case is kept.
        string FixedPassword = UnityWebRequest.EscapeURL(password);

        // Starts the API.
        theManager.GetComponent<ApiSystem>().StartSomeoneClickedApiCall(FixedEmail, FixedPassword, 
                    errorPopup, checking, loginSuccessful, theNewButton, rememberMe);
    }

    /// <summary>
    /// Helper function for when setting Email and Password if the user wants the system to remember
    /// their login information. Runs only if rememberMe is true.
    /// </summary>
    /// <param name="FixedEmail">Correct formatted email address</param>
    /// <param name="FixedPassword">Correct formatted password</param>
    public void SomeoneHadRemeberedData(string FixedEmail, string FixedPassword)
    {
        // URL decoding ignores hex case and turns "+" back into a space, matching how EscapeURL
        // encodes spaces.
        string NormalEmail = System.Net.WebUtility.UrlDecode(FixedEmail);
        theEmail.GetComponent<TMP_InputField>().text = (NormalEmail);
        thePassword.GetComponent<TMP_InputField>().text = System.Net.WebUtility.UrlDecode(FixedPassword);
    }

    /// <summary>
    /// When the mouse hovers over the button a very small bit of Alpha appears
    /// to show feedback to the user.
    /// </summary>
    private void OnMouseOver()
    {
        // Nothing in this class restores the color after the pointer leaves.
        theButton.GetComponent<Image>().color = new Color32(255, 255, 255, 40);
    }

    /// <summary>
    /// Toggle button to remember and save the user information for later
    /// </summary>
    public void SomeoneForgot()
    {
        // This flips rememberMe, with the same effect as userClickedRememberMe.
        if (rememberMe){
            rememberMe = false;
        } else if(!rememberMe)
        {
            rememberMe = true;
        }
    }

    /// <summary>
    /// Helper function for SomeoneForgot. Button clicked and bool changes
    /// from true to false and vise versa.
    /// </summary>
    public void userClickedRememberMe()
    {
        if (rememberMe == true){
            rememberMe = false;
        } else
        {
            rememberMe = true;
        }
    }
}
