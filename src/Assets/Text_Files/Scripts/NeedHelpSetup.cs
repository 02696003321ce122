using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Newtonsoft.Json;
using TMPro;
using UnityEngine.SceneManagement;

public class NeedHelpSetup : MonoBehaviour
{
    public GameObject thankYou;

    void Start()
    {
        thankYou.SetActive(false);
    }

    void Update()
    {
        
    }
}
