using System;
using UnityEngine;
using UnityEngine.UI;

// The login screen's settings button: SettingsScreen listens for OnSettingsButtonClicked and toggles itself.
public class UserLoginScreen : MonoBehaviour
{
    public static event Action OnSettingsButtonClicked;

    [SerializeField] private Button settingsButton;

    private void Awake()
    {
        settingsButton.onClick.AddListener(SettingsButtonClicked);
    }

    private void OnDestroy()
    {
        settingsButton.onClick.RemoveListener(SettingsButtonClicked);
    }

    public void SettingsButtonClicked()
    {
        OnSettingsButtonClicked?.Invoke();
    }
}
