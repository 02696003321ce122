/*
 * When this object's Button is clicked, shows PasswordResetPrefab and hides OriginalPrefab,
 * switching to the password reset panel.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ForgotPasswordClick : MonoBehaviour
{
    public GameObject PasswordResetPrefab;
    public GameObject OriginalPrefab;
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(ForgotPassword);
    }

    void ForgotPassword()
    {
        PasswordResetPrefab.SetActive(true);
        OriginalPrefab.SetActive(false);
    }
}
