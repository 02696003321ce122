using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Newtonsoft.Json;
using TMPro;
using UnityEngine.SceneManagement;

public class LoadManager : MonoBehaviour
{
    public GameObject self;

    public string whatAreWeDoing; //StageScanner or ProjectScanner

    void Start()
    {
        DontDestroyOnLoad(self);
        SceneManager.LoadScene("Login");
    }

    void Update()
    {

    }
}
