/*
 * Sets the login screen's starting state: the login panel is shown, and the forgot-password, help
 * and checking panels are hidden.
 */
using UnityEngine;

public class setup : MonoBehaviour
{
    public GameObject UserLogin;
    public GameObject ForgotPassword;
    public GameObject NeedHelp;
    public GameObject checking;

    void Start()
    {
        UserLogin.SetActive(true);
        ForgotPassword.SetActive(false);
        NeedHelp.SetActive(false);
        checking.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
