using UnityEngine;
using UnityEngine.SceneManagement;

public class SendUserToHelp : MonoBehaviour
{
    public string URLToGoTo = "https://support.example/contact-us/";

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Opens URLToGoTo in the system browser; a value set in the Inspector replaces the default.
    /// </summary>
    public void UserClickedOnButton()
    {
        Application.OpenURL(URLToGoTo);
    }
}
