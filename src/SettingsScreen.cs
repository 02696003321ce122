using UnityEngine;

public class SettingsScreen : MonoBehaviour
{
    private Transform _transform;

    private void Awake()
    {
        _transform = transform;
        
        UserLoginScreen.OnSettingsButtonClicked += SettingsButtonClicked;
        _transform.SetActive(false);
    }

    private void OnDestroy()
    {
        UserLoginScreen.OnSettingsButtonClicked -= SettingsButtonClicked;
    }

    private void SettingsButtonClicked()
    {
        _transform.SetActive(!_transform.IsActive());
    }
}
