/*
 * Moves through a linear set of setup panels (install, location, download, profiling notice,
 * profiling, upload) by switching GameObjects on and off. It also remembers the last panel left so
 * a back action can return to it. Start shows only the install panel and hides the rest, along
 * with the account popups. ClickingForwardBack records the departed panel, and GoingBack walks a
 * fixed screen order to reopen it. RunUpload chains these pieces: it records the install panel,
 * opens the upload screen, copies CSV files into the profiler folder, and after a second asks
 * UploadScreen to send the newest file.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine.SceneManagement;
using LabProfiler;
using Newtonsoft.Json.Linq;
using System.Runtime.InteropServices.ComTypes;

public class WhereToGoBackTo : MonoBehaviour
{
    public GameObject WhereToGoBackToGameObject;
    public GameObject LastPannel;
    //Panel Objects
    public GameObject InstallScreen;
    public GameObject LocationScreen0201;
    public GameObject DownloadScreen0301;
    public GameObject ProfilingNotice;
    public GameObject ProfilingScreen0401;
    public GameObject CameraNotice;
    public GameObject CameraScreen0501;
    public GameObject UploadScreen0501;
    public GameObject StageNoticePopup;
    public GameObject BackPopup;
    public GameObject ExitPopup;

    //The actual objects
    public GameObject theFakeManager;
    public GameObject theManager;
    public GameObject DownloadSystem;
    public GameObject SystemProfiling;
    public GameObject ProjectProfiling;
    public GameObject AccountSettings;
    public GameObject PasswordReset;
    public GameObject CreditActivity;
    public GameObject PaymentSettings;

    public bool upload;

    public GameObject theCanvas;

    //Fakes
    public string fakeUnrealLocation = "C:/Program Files/Epic Games/UE_5.1";
    public string FAKESystemProfilingCSVPath = "FakeData/SystemCSV";
    public string FAKEProfilerCSVLocation = "Profiler/Profiler_UE5_v01/Saved/Profiling/CSV";
    public GameObject unrealLocationText;

    void Start()
    {
        //Turn off everything first
        InstallScreen.SetActive(true);
        LocationScreen0201.SetActive(false);
        DownloadScreen0301.SetActive(false);
        ProfilingNotice.SetActive(false);
        ProfilingScreen0401.SetActive(false);
        CameraNotice.SetActive(false);
        CameraScreen0501.SetActive(false);
        UploadScreen0501.SetActive(false);
        StageNoticePopup.SetActive(false);
        BackPopup.SetActive(false);
        ExitPopup.SetActive(false);

        AccountSettings.SetActive(false);
        PasswordReset.SetActive(false);
        CreditActivity.SetActive(false);
        PaymentSettings.SetActive(false);

        upload = false;
    }

    void Awake()
    {
        
        // Awake runs before Start, so theManager is set before anything else here uses it. Find
        // returns null if no active "Manager" object exists.
        theManager = GameObject.Find("Manager");
        Debug.Log("Running outside Unity Editor");
    }

    private IEnumerator RunUpload()
    {
        yield return new WaitForSeconds(.1f);

        ClickingForwardBack(InstallScreen);
        InstallScreen.SetActive(false);
        UploadScreen0501.SetActive(true);
        // CopyFiles has no yield before its end, so the copy finishes inside this StartCoroutine
        // call. The one-second wait also gives the newly activated UploadScreen a frame to run
        // Start, where it finds the Manager, if it has not already run.
        StartCoroutine(CopyFiles(FAKESystemProfilingCSVPath, FAKEProfilerCSVLocation, "*.csv"));
        yield return new WaitForSeconds(1);
        UploadScreen0501.GetComponent<UploadScreen>().PressNextForUpload();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void TheAssetToTurnOn()
    {
        // Shows whatever SetTheGoBackObject stored last, or the inspector value if that was never
        // called.
        WhereToGoBackToGameObject.SetActive(true);
    }

    public void SetTheGoBackObject(GameObject thisGoBackObject)
    {
        WhereToGoBackToGameObject = thisGoBackObject;
    }

    public void ClickingForwardBack(GameObject thisPanel)
    {
        LastPannel = thisPanel;
    }

    public void GoingBack()
    {
        // The order of this list sets where each back step lands: entry i is reopened and entry i
        // + 1 is hidden.
        List<GameObject> everyScreenInOrder = new List<GameObject>();
        everyScreenInOrder.Add(InstallScreen);
        everyScreenInOrder.Add(LocationScreen0201);
        everyScreenInOrder.Add(DownloadScreen0301);
        everyScreenInOrder.Add(ProfilingNotice);
        everyScreenInOrder.Add(ProfilingScreen0401);
        everyScreenInOrder.Add(UploadScreen0501);

        // Example: LastPannel is DownloadScreen0301 (index 2). Index 2 is shown and
        // ProfilingNotice (index 3) is hidden. LastPannel becomes LocationScreen0201, which the
        // line after the loop also activates. A panel not in the list matches nothing and is
        // simply shown again.
        for (int i = 0; i < everyScreenInOrder.Count; i++)
        {
            if (LastPannel == everyScreenInOrder[i])
            {
                everyScreenInOrder[i].SetActive(true);
                if (i + 1 < everyScreenInOrder.Count)
                {
                    everyScreenInOrder[i + 1].SetActive(false);
                }
                // Mathf.Max keeps the install screen (index 0) pointing at itself rather than at
                // index -1.
                LastPannel = everyScreenInOrder[Mathf.Max(i - 1, 0)];
            }
        }

        LastPannel.SetActive(true);
    }

    public void MoveToDownload()
    {
        DownloadScreen0301.SetActive(true);
    }

    public void DownloadSystemDoWeHaveData()
    {
        DownloadSystem.GetComponent<SetDefaultButtons>().doWeHaveData = true;
    }

    public void MoveToSceneProfiling()
    {
        ProfilingNotice.SetActive(true);
    }

    public void JumpToProfiler()
    {
        ProjectProfiling.SetActive(true);
        ProjectProfiling.GetComponent<ProjectProfiling>().ProfilingProgressBar();
    }

    public void JumpToSystemProfiler()
    {
        SystemProfiling.SetActive(true);
        SystemProfiling.GetComponent<ProjectProfiling>().ProfilingProgressBar();
    }

    /// <summary>
    /// Copies each file in source that matches the search pattern (for example "*.csv") into
    /// destination under the same name, overwriting any existing copy. A missing source logs an
    /// error and stops. A missing destination is created. A failed copy is logged and the remaining
    /// files are still copied.
    /// </summary>
    IEnumerator CopyFiles(string source, string destination, string typeOfFileToMove)
    {
        if (!Directory.Exists(source))
        {
            Debug.LogError("Source folder at " + source + " does not exist");
            yield break;
        }

        if (!Directory.Exists(destination))
        {
            Debug.LogWarning("Destination folder at " + destination + " does not exist. Creating it now.");
            Directory.CreateDirectory(destination);
        }

        string[] filesToCopy = Directory.GetFiles(source, typeOfFileToMove);

        foreach (string filePath in filesToCopy)
        {
            string destFilePath = Path.Combine(destination, Path.GetFileName(filePath));
            try
            {
                File.Copy(filePath, destFilePath, true);  // Overwrite if file exists
                Debug.Log("File at " + filePath + " has been copied to " + destFilePath);
            }
            catch (Exception ex)
            {
                Debug.LogError("Error copying file from " + filePath + " to " + destFilePath + ". Error: " + ex.Message);
            }
        }

        // When there are no matches the loop above does nothing, so this message is the only
        // output.
        if (filesToCopy.Length == 0)
        {
            Debug.Log("No files found in the source folder matching the specified type");
        }

        yield break;
    }

    public void Reboot()
    {
        // Reloading the active scene by name rebuilds every object in it, so Awake and Start run
        // again with inspector values.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
