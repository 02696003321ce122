using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Newtonsoft.Json;
using TMPro;
using UnityEngine.SceneManagement;

public class LoadLogin : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {

    }
}
