/*
 * Keeps the upload step's button disabled until a location and a stage name are filled in, then
 * swaps it for a second button that sends the newest profiling CSV to the Manager's ApiSystem.
 * Start dims theButton and starts a coroutine that checks both input fields every 0.1 seconds.
 * When both hold real text, theNewButton replaces it. PressNextForUpload reads the same two fields
 * and passes them, with the file path, to StartUploadProfileApiCallClicked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LabProfiler;
using TMPro;
using System.IO;
using System.Linq;
using System.IO.Compression;
using Minio;
using Minio.DataModel.Args;
using Newtonsoft.Json.Linq;

public class UploadScreen : MonoBehaviour
{
    public GameObject theButton;
    public GameObject theNewButton;
    public GameObject location;
    public GameObject stageName;
    public GameObject theManager;
    public GameObject profiling;
    // Start is called before the first frame update
    void Start()
    {
        theButton.GetComponent<Button>().interactable = false;
        theButton.GetComponent<Image>().color = new Color32(255, 255, 255, 30);
        theButton.SetActive(true);
        theNewButton.SetActive(false);
        // This replaces whatever the inspector assigned. GameObject.Find returns null when no
        // active object is named "Manager".
        theManager = GameObject.Find("Manager");
        UploadScreenButton();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void UploadScreenButton()
    {
        StartCoroutine(UploadScreenCoRoutine());
    }

    public IEnumerator UploadScreenCoRoutine()
    {
        do
        {
            // The loop keeps waiting while either field is empty or still shows its default word.
            // For example, location "C:/x" with stage name "stage name" keeps it waiting.
            yield return new WaitForSeconds(0.1f);

        }
        while(location.GetComponent<TMP_InputField>().text == "" || location.GetComponent<TMP_InputField>().text == "location" || stageName.GetComponent<TMP_InputField>().text == "" || stageName.GetComponent<TMP_InputField>().text == "stage name");
        UploadScreenComplete();
    }

    public void UploadScreenComplete()
    {
        theButton.SetActive(false);
        theNewButton.SetActive(true);
    }

    public void PressNextForUpload()
    {
        // Use LINQ to query for the most recently created file
        string newestFile = new DirectoryInfo(Path.Combine(theManager.GetComponent<ApiSystem>().systemProjectLocation, "Saved/Profiling/CSV")).GetFiles().OrderByDescending(f => f.CreationTime).First().FullName;
        string unrealLocationUpload = location.GetComponent<TMP_InputField>().text;

        string projectLocationUpload = stageName.GetComponent<TMP_InputField>().text;
        theManager.GetComponent<ApiSystem>().StartUploadProfileApiCallClicked(unrealLocationUpload, projectLocationUpload, newestFile);
    }
}
