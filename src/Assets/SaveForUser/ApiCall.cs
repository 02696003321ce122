using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ApiCall : MonoBehaviour
{
    public GameObject theManager;
    public string userID;
    public string oneTimeToken;
    public GameObject thePrecent;
    public GameObject theDownloadBar;
    public GameObject header;
    public GameObject subheader;
    public GameObject filePath;
    public GameObject inactiveDownloadButton;
    public GameObject activeDownloadButton;

    // Frame Data Options
    public List<OptimizationOutputDoNext.FrameAsset> frameAssets;
    public string path;

    public GameObject Upload;
    public int numberOfCameras;
    public int currentIteration;

    public List<string> theCameras;
    public GameObject theCanvas;

    public string[] files;

    // Start is called before the first frame update
    void Start()
    {
        string activeScene = SceneManager.GetActiveScene().name;
        Debug.Log(activeScene);
        if (activeScene != "StageScanner")
        {
            SwitchToUpload();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (theDownloadBar.GetComponent<Slider>().value == 1)
        {
            EnableDownloadMoveOn();
        }
    }

    public void EnableDownloadMoveOn()
    {
        inactiveDownloadButton.SetActive(false);
        activeDownloadButton.SetActive(true);
    }

    public void SaveFrameData()
    {
        StartCoroutine(DoSaving());
    }

    IEnumerator DoSaving()
    {
        Debug.Log("Saving");
        yield return new WaitForEndOfFrame();

        string json = JsonConvert.SerializeObject(frameAssets);
        File.WriteAllText(path, json);
        Debug.Log("Done Saving");
        yield return new WaitForEndOfFrame();
    }

    public void ImportFrameData()
    {
        string folderPath = Application.persistentDataPath;
        files = Directory.GetFiles(folderPath, "*_frameData.json", SearchOption.TopDirectoryOnly);
        numberOfCameras = files.Length;


        files = files.OrderBy(f => File.GetCreationTime(f)).ToArray();
        List<string> sortedFiles = files.ToList();
        if (sortedFiles.Count == 0)
        {
            theCanvas.GetComponent<WhereToGoBackToProjectScanner>().ProjectProfilingSuccess.SetActive(true);
            theCanvas.GetComponent<WhereToGoBackToProjectScanner>().ProjectProfilingOptiError.SetActive(false);
            return;
        }

        string json = File.ReadAllText(sortedFiles[currentIteration - 1]);

        frameAssets = JsonConvert.DeserializeObject<List<OptimizationOutputDoNext.FrameAsset>>(json);
        Debug.Log("Done Loading");
    }

    public void SwitchToUpload()
    {
        theManager = theCanvas.GetComponent<WhereToGoBackToProjectScanner>().theManager;

        if (theManager.GetComponent<ApiSystem>().LoginToStageScanner == false)
        {
            if (theManager.GetComponent<ApiSystem>().LoginToUEFNScanner == false)
            {
                var projectsDirectoryPath = Path.Combine(Application.persistentDataPath, "projects");
                if (Directory.Exists(projectsDirectoryPath))
                {
                    // Get all .json files in the directory
                    string[] jsonFiles = Directory.GetFiles(projectsDirectoryPath, "*.json");
                    if (jsonFiles.Length != 0)
                    {
                        Upload.SetActive(true);
                        Upload.GetComponent<Upload>().CheckingTheProcess();
                    }
                }
                else
                {
                    Directory.CreateDirectory(projectsDirectoryPath);
                    Debug.Log("No 'projects' directory found! ApiCall projectsDirectoryPath = " + projectsDirectoryPath);
                }
            }
            else if (theManager.GetComponent<ApiSystem>().LoginToUEFNScanner == true)
            {
                Debug.Log("True");
            }
        }
    }

    //Enables the go to the upload screen
    public void GetTheText(GameObject UnrealLocation)
    {
        //gets the manager
        theManager = GameObject.Find("Manager");
        if (theManager == null)
        {
            theManager = GameObject.Find("Manager(Clone)");
        }

        theManager.GetComponent<ApiSystem>().unrealLocation = UnrealLocation.GetComponent<TMP_Text>().text.Trim();
    }
}
