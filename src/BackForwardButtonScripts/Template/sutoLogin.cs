/*
 * Restores remembered login details. At the end of the first frame it reads SaveData.txt from
 * persistent data and passes the stored user name and password to the clickOnSubmit component on
 * thisAsset.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using SimpleFileBrowser;
using Michsky.MUIP;
using System.IO;
using System.Diagnostics;
using System.IO.Compression;
using Debug = UnityEngine.Debug;
using UnityEngine.Networking;
using System.Net.Http;
using MiniIT.Json;
using Leguar.TotalJSON;
using Newtonsoft.Json;



public class sutoLogin : MonoBehaviour
{
    public GameObject thisAsset;
    string userName = "";
    string password = "";

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(waitForX());
    }

    IEnumerator waitForX()
    {
        yield return new WaitForEndOfFrame();
        string savePath = Application.persistentDataPath + "/SaveData.txt";

        // Without the file nothing is filled in.
        if (File.Exists(savePath))
        {
            string json = File.ReadAllText(savePath);
            // Deserialize the JSON string back into a dictionary
            Dictionary<string, string> dataDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);

            // The file must hold a JSON object of strings, such as
            // {"userName":"a","password":"b"}. A missing key throws KeyNotFoundException and ends
            // the coroutine.
            userName = dataDictionary["userName"];
            password = dataDictionary["password"];
            thisAsset.GetComponent<clickOnSubmit>().SomeoneHadRemeberedData(userName, password);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
