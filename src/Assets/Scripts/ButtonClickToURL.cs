using UnityEngine;

/// <summary>
/// This class opens an Internet URL when a Gameobject is clicked on
/// </summary>
public class ButtonClickToURL : MonoBehaviour
{
    [SerializeField] private string UrlToLaunch;

    public void OnClickLaunchUrl()
    {
        // A null URL skips the launch; any other string, even an empty one, is passed through
        // unchanged.
        if (UrlToLaunch != null)
        {
            Application.OpenURL(UrlToLaunch);
        }
    }
}
