using TMPro;
using UnityEngine;

public class ForgotPasswordReset : MonoBehaviour
{
    public GameObject theUI;
    public GameObject theForgotUI;
    public GameObject theWordsGood;
    public GameObject theWordsBad;
    public GameObject theCanvas;
    private GameObject theManager;


    public GameObject theEmail;
    public GameObject theOneTimeCode;
    public GameObject theNewPassword;


    // Start is called before the first frame update
    void Start()
    {
        theManager = theCanvas.GetComponent<Setup>().theManager;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void ThePasswordReset()
    {
        string theOneTimeText = theOneTimeCode.GetComponent<TMP_InputField>().text.ToLower();
        string theNewPasswordText = theNewPassword.GetComponent<TMP_InputField>().text;
        string theEmailText = theEmail.GetComponent<TMP_InputField>().text;

        theManager.GetComponent<ApiSystem>().FinishForgotPasswordResetClicked(theEmailText, theOneTimeText,
            theNewPasswordText,
            theWordsGood, theWordsBad, theUI, theForgotUI);
    }
}
