using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Newtonsoft.Json;
using TMPro;
using UnityEngine.SceneManagement;

public class numberOfOutputs : MonoBehaviour
{
    public int theNumber;

    void Start()
    {
        theNumber = 1;
    }

    void Update()
    {
        
    }

    public void AddNumber()
    {
        theNumber = theNumber + 1;
    }

    public void RemoveNumber()
    {
        theNumber = theNumber - 1;
    }
}
