using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Newtonsoft.Json;
using TMPro;
using UnityEngine.SceneManagement;

public class InstallButton : MonoBehaviour
{
    public GameObject theInstallButton;

    public GameObject theCanvas;

    public GameObject theManager;

    void Start()
    {
        theInstallButton.GetComponentInChildren<TMP_Text>().text = "Profile";
    }

    void Update()
    {
        
    }
}
