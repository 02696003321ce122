/*
 * Runs the project scanner's multi-screen wizard. It keeps an ordered list of panels and moves
 * forward or back through it by switching panels on and off and calling the Manager's ApiSystem
 * and the panels' own components. Start hides every panel, registers this object as ApiSystem's
 * canvas, and starts a coroutine. One frame later that coroutine builds the list, makes the
 * install panel current, and opens the upload panel if saved projects exist in persistent storage.
 * ShowUIElement advances from a panel, with special steps for the location, profiling, output,
 * error, asset and cost screens. Going back opens the Back popup, whose confirm handler picks a
 * previous panel and skips screens that already have data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ComponentModel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Newtonsoft.Json.Linq;
using Debug = UnityEngine.Debug;
using UnityEngine.SceneManagement;

public class WhereToGoBackToProjectScanner : MonoBehaviour
{
    //Public variables for testing
    public string FAKEuserName;
    public string FAKEpassword;
    public string FAKEoneTimeKey;
    public string FAKEuserID;

    public bool skipLogin;
    public bool turnOffAllCheats;
    public bool clearAllData;

    //Now to the actual stuff
    public GameObject theFakeManager;
    public GameObject thisCanvas;
    public GameObject WhereToGoBackToGameObject;
    public GameObject AccountSettings;
    public GameObject PasswordReset;
    public GameObject CreditActivity;
    public GameObject PaymentSettings;

    public GameObject Install;
    
    //Screen 2
    public GameObject ProjectLocationPanel;
    public GameObject unrealLocation;
    public GameObject projectLocation;
    public GameObject mapLocation;
    
    //Screen 3
    public GameObject DownloadSystem;
    
    //Screen 4
    public GameObject SystemProfiling;
    
    //Screen 5
    public GameObject ProjectProfiling;
    
    //Screen 6 Default
    public GameObject OutputScreen;
    
    //Screen 6b Sending to the api screen
    public GameObject OutputProcessingScreen;
    
    //Screen 6c Processing screen
    public GameObject ProcessingScreen;
    
    //Screen 6d Success screen
    public GameObject ProjectProfilingSuccess;
    
    //Screen 6e optimization errors
    public GameObject ProjectProfilingOptiError;
    
    //Screen 6f plugin errors
    public GameObject ProjectProfilingPluginError;
    
    //Screen 7
    public GameObject SelectAssets;

    //Screen 8
    public GameObject Cost;
    
    //Screen 9
    public GameObject UploadAddNewProject;
    
    //Screen 10
    public GameObject Uploading;
    
    //Screen 11
    public GameObject UploadScreen08;
    
    //Screen 12
    public GameObject Optimizing;
    
    //Screen 13
    public GameObject OptimizingScreen09;
    
    //popups
    public GameObject DownloadNotice;
    //Back
    public GameObject Back;
    //Exit
    public GameObject Exit;

    public GameObject LastPannel;

    /// <summary>
    /// Forward path of the wizard, filled by WaitForXSeconds. ShowUIElement and OnPopupBackButton
    /// locate a panel here by name, so two panels with the same name would match the later one.
    /// </summary>
    public List<GameObject> UIElements = new List<GameObject>();
    private Stack<GameObject> navigationStack = new Stack<GameObject>();
    /// <summary>
    /// This is the panel OnPopupBackButton steps back from. It is set only through
    /// SetTheCurrentUIElement and must be set before that handler runs.
    /// </summary>
    private GameObject currentUIElement;

    public GameObject theManager;

    /// <summary>
    /// These switches come from the inspector. One frame after Start, WaitForXSeconds clears every
    /// jumpTo flag except jumpToProjectLocationPanel. ShowUIElement reads most of the rest.
    /// </summary>
    public bool jumpToProjectLocationPanel;
    public string FAKEProfilerCSVLocation;
    public string FAKEProfilerJSONLocation;
    public bool jumpToDownload;
    public string FAKEunrealLocation;
    public string FAKEprojectLocation;
    public string FAKEmapLocation;
    public bool jumpToSystemProfiling;
    public bool jumpToProjectProfiling;
    public string FAKESystemProfilingCSVPath;
    public bool jumpToOutput;
    public string FAKEProjectProfilingCSVPath;
    public string FAKEProjectProfilingJSONPath;
    public bool jumpToProfilingSuccess;
    public string FAKECombinedGOODDataFileFolder;
    public bool jumpToProfilingOptimizeError;
    public string FAKECombinedOPTIBADDataFileFolder;
    public bool jumpToProfilingPluginError;
    public string FAKEPROFILINGPluginErrorFolder;
    public bool jumpToSelectAssets;
    public bool jumpToCost;
    public string FAKEcurrentClientCredits;
    public bool jumpToUpload;
    public List<string> FAKEListOfSelectedAssets = new List<string>();
    public bool jumpToAddNewProject;

    void Awake()
    {
        //This is to find the gameobject because I was getting an error
        theManager = GameObject.Find("Manager");
        Debug.Log("Running outside Unity Editor");
    }

    void Start()
    {
        TurnOffAll();

        // Start can use theManager here because Awake on this object has already filled it.
        theManager.GetComponent<ApiSystem>().theCanvas = gameObject;
        StartCoroutine(WaitForXSeconds());
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    IEnumerator WaitForXSeconds()
    {
        // The list is built and the panels reset only after this frame ends, so these SetActive
        // calls come after any other Start that ran in the same frame.
        yield return new WaitForEndOfFrame();

        #region fill todo list
        // Add order defines navigation: entry i + 1 is the next screen and entry i - 1 the
        // previous. The output processing, processing, success, error, UploadScreen08 and
        // OptimizingScreen09 panels are not in the list, so only dedicated branches reach them.
        UIElements.Add(Install);
        //Screen 2
        UIElements.Add(ProjectLocationPanel);
        //Screen 3
        UIElements.Add(DownloadSystem);
        //Screen 4
        UIElements.Add(SystemProfiling);
        //Screen 5
        UIElements.Add(ProjectProfiling);
        //Screen 6a
        UIElements.Add(OutputScreen);
        //Screen 7
        UIElements.Add(SelectAssets);
        //Screen 8
        UIElements.Add(Cost);
        //Screen 9
        UIElements.Add(UploadAddNewProject);
        //Screen 10
        UIElements.Add(Uploading);
        //Screen 11
        UIElements.Add(Optimizing);
        #endregion

        // TurnOffAll already hid everything in Start; this block sets the same panels again and
        // leaves the account panels as they are.
        Install.SetActive(true);
        ProjectLocationPanel.SetActive(false);
        DownloadSystem.SetActive(false);
        SystemProfiling.SetActive(false);
        ProjectProfiling.SetActive(false);
        OutputScreen.SetActive(false);
        OutputProcessingScreen.SetActive(false);
        ProcessingScreen.SetActive(false);
        ProjectProfilingSuccess.SetActive(false);
        ProjectProfilingOptiError.SetActive(false);
        ProjectProfilingPluginError.SetActive(false);
        SelectAssets.SetActive(false);
        Cost.SetActive(false);
        UploadAddNewProject.SetActive(false);
        Uploading.SetActive(false);
        UploadScreen08.SetActive(false);
        Optimizing.SetActive(false);
        OptimizingScreen09.SetActive(false);
        DownloadNotice.SetActive(false);
        Back.SetActive(false);
        Exit.SetActive(false);

        // The install panel becomes the starting point for the back popup.
        SetTheCurrentUIElement(UIElements[0]);

        //Checking to see how many projects there are on the persistent folder
        string projectsDir = Path.Combine(Application.persistentDataPath, "projects");
        List<string> subfolders = new List<string>();

        // Check if the directory exists
        if (Directory.Exists(projectsDir))
        {
            // Get all subfolders in the "projects" folder
            if (Directory.GetDirectories(projectsDir).Length != 0)
            {
                UploadAddNewProject.SetActive(true);
                UploadAddNewProject.GetComponent<Upload>().CheckingTheProcess();
            }
        }
        
        else
        {
            // Create the "projects" folder if it does not exist
            Directory.CreateDirectory(projectsDir);
        }

        //Turn off all the jumpers
        jumpToDownload = false;
        jumpToSystemProfiling = false;
        jumpToProjectProfiling = false;
        jumpToOutput = false;
        jumpToProfilingSuccess = false;
        jumpToProfilingOptimizeError = false;
        jumpToProfilingPluginError = false;
        jumpToSelectAssets = false;
        jumpToCost = false;
        jumpToUpload = false;
        jumpToAddNewProject = false;
    }

    /// <summary>
    /// Copies each file in source that matches the pattern into destination, overwriting files with
    /// the same name. A missing source logs an error and returns. A missing destination is created.
    /// A failed copy is logged and the loop moves on. With no yield before the end, all the work
    /// happens when the coroutine starts.
    /// </summary>
    IEnumerator CopyFiles(string source, string destination, string typeOfFileToMove)
    {
        if (!Directory.Exists(source))
        {
            UnityEngine.Debug.LogError("Source folder at " + source + " does not exist");
            yield break;
        }

        if (!Directory.Exists(destination))
        {
            UnityEngine.Debug.LogWarning("Destination folder at " + destination + " does not exist. Creating it now.");
            Directory.CreateDirectory(destination);
        }

        string[] filesToCopy = Directory.GetFiles(source, typeOfFileToMove);

        foreach (string filePath in filesToCopy)
        {
            string destFilePath = Path.Combine(destination, Path.GetFileName(filePath));
            try
            {
                File.Copy(filePath, destFilePath, true);  // Overwrite if file exists
                UnityEngine.Debug.Log("File at " + filePath + " has been copied to " + destFilePath);
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError("Error copying file from " + filePath + " to " + destFilePath + ". Error: " + ex.Message);
            }
        }

        if (filesToCopy.Length == 0)
        {
            UnityEngine.Debug.Log("No files found in the source folder matching the specified type");
        }

        yield break;
    }

    /// <summary>
    /// Deletes each file in folderPath that matches fileType and logs any failure per file, so the
    /// other deletions still run. A missing folder only logs a warning. The deletions all run
    /// before the final yield, so they finish as soon as the coroutine starts.
    /// </summary>
    IEnumerator RemoveFiles(string folderPath, string fileType)
    {
        if (Directory.Exists(folderPath))
        {
            string[] filesToDelete = Directory.GetFiles(folderPath, fileType);

            foreach (string filePath in filesToDelete)
            {
                try
                {
                    File.Delete(filePath);
                    UnityEngine.Debug.Log("File at " + filePath + " has been deleted");
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogError("Error deleting file at " + filePath + ". Error: " + ex.Message);
                }
            }

            if (filesToDelete.Length == 0)
            {
                UnityEngine.Debug.Log("No files found in the specified folder matching the specified type");
            }
        }

        else
        {
            UnityEngine.Debug.LogWarning("Folder at " + folderPath + " does not exist");
        }

        yield return null;
    }
    
    /// <summary>
    /// Hides every wizard panel, popup and account panel. Start calls it before UIElements exists.
    /// </summary>
    public void TurnOffAll()
    {
        Install.SetActive(false);
        ProjectLocationPanel.SetActive(false);
        DownloadSystem.SetActive(false);
        SystemProfiling.SetActive(false);
        ProjectProfiling.SetActive(false);
        OutputScreen.SetActive(false);
        OutputProcessingScreen.SetActive(false);
        ProcessingScreen.SetActive(false);
        ProjectProfilingSuccess.SetActive(false);
        ProjectProfilingOptiError.SetActive(false);
        ProjectProfilingPluginError.SetActive(false);
        SelectAssets.SetActive(false);
        Cost.SetActive(false);
        UploadAddNewProject.SetActive(false);
        Uploading.SetActive(false);
        UploadScreen08.SetActive(false);
        Optimizing.SetActive(false);
        OptimizingScreen09.SetActive(false);
        DownloadNotice.SetActive(false);
        Back.SetActive(false);
        Exit.SetActive(false);

        AccountSettings.SetActive(false);
        PasswordReset.SetActive(false);
        CreditActivity.SetActive(false);
        PaymentSettings.SetActive(false);
    }

    /// <summary>
    /// This does not navigate. It only opens the Back popup, and the move happens in
    /// OnPopupBackButton when that popup is confirmed.
    /// </summary>
    public void GoToPreviousUIElement()
    {
        ShowPopup();
    }

    public void ShowUIElement(GameObject currentUIPanel)
    {
        GameObject elementToActive = null;
        //Look through all the stuffs
        for (int i = 0; i < UIElements.Count; i++)
        {
            //And see if the name of my current panel matches up with the one thats i'm currently in
            if (currentUIPanel.name == UIElements[i].name)
            {
                //After that, get the I + 1 element to see where I want to go next
                elementToActive = UIElements[i + 1];
            }
        }

        // Leaving the location panel opens DownloadSystem and stores the three inputs under
        // "unreal", "mapLocation" and "projectLocation". It then asks ApiSystem for the CSV and
        // JSON locations. The location panel itself is not hidden here.
        if (currentUIPanel.name == ProjectLocationPanel.name)
        {
            elementToActive.SetActive(true);
            //Get the strings
            theManager.GetComponent<ApiSystem>().GetTextFromInput(unrealLocation, "unreal");
            theManager.GetComponent<ApiSystem>().GetTextFromInput(mapLocation, "mapLocation");
            theManager.GetComponent<ApiSystem>().GetTextFromInput(projectLocation, "projectLocation");
            //Find the profiling locations
            theManager.GetComponent<ApiSystem>().FindtheUserCSVLocation();
            theManager.GetComponent<ApiSystem>().FindtheUserJsonLocation();


            // The download starts only when none of these ten flags is set. jumpToDownload and
            // jumpToProjectLocationPanel are not checked.
            if (jumpToSystemProfiling ==false && jumpToProjectProfiling == false && jumpToOutput == false && jumpToProfilingSuccess == false && jumpToProfilingOptimizeError == false && jumpToProfilingPluginError == false && jumpToSelectAssets == false && jumpToCost == false && jumpToUpload == false && jumpToAddNewProject == false)
            {
                // The DownloadAssets component is looked up among the location panel's children
                // and given that panel.
                currentUIPanel.GetComponentInChildren<DownloadAssets>().DownloadThings(ProjectLocationPanel);
            }
        }

        else if (currentUIPanel.name == DownloadSystem.name)
        {
            elementToActive.SetActive(true);
            // Download to system profiling: the next panel's ProjectProfiling component starts its
            // progress bar as it opens.
            SystemProfiling.GetComponent<ProjectProfiling>().ProfilingProgressBar();

            currentUIPanel.SetActive(false);
        }

        else if (currentUIPanel.name == SystemProfiling.name)
        {
            elementToActive.SetActive(true);
            // System to project profiling: the ProjectProfiling panel carries a
            // ProjectClientSceneProfiler, a different component from SystemProfiling's.
            ProjectProfiling.GetComponent<ProjectClientSceneProfiler>().ProfilingProgressBar();

            currentUIPanel.SetActive(false);
        }

        else if (currentUIPanel.name == ProjectProfiling.name)
        {
            elementToActive.SetActive(true);
            //Checking the project first
            UploadAddNewProject.GetComponent<Upload>().CleanUpProject();
            OutputScreen.GetComponent<GetAllTheProfilesAvalable>().GettingTheProfiles();
            // The output dropdown starts locked right after the profile list is filled.
            OutputScreen.GetComponentInChildren<TMP_Dropdown>().interactable = false;
            currentUIPanel.SetActive(false);
        }

        else if (currentUIPanel.name == OutputScreen.name)
        {
            // The output screen does not switch panels itself.
            // OptimizationOutputDoNext.WhatToDoNext chooses the next step, and that call is
            // skipped while jumpToOutput is set.
            if (jumpToOutput == false)
            {
                OutputScreen.GetComponentInChildren<OptimizationOutputDoNext>().WhatToDoNext();
            }
        }

        else if (currentUIPanel.name == ProjectProfilingOptiError.name)
        {
            // ProjectProfilingOptiError is not in UIElements, so this branch names SelectAssets
            // directly and does not use elementToActive.
            SelectAssets.SetActive(true);
            //Now getting the assets to choose from
            SelectAssets.GetComponent<PopulateAssetsToOptimize>().ClickTheButton();

            currentUIPanel.SetActive(false);
        }

        else if (currentUIPanel.name == SelectAssets.name)
        {
            Cost.SetActive(true);
            currentUIPanel.SetActive(false);
        }

        else if (currentUIPanel.name == Cost.name)
        {
            // From Cost, the upload panel opens and Upload.MoveFilesToPrepareForProcess starts
            // preparing files before Cost is hidden.
            UploadAddNewProject.SetActive(true);
            UploadAddNewProject.GetComponent<Upload>().MoveFilesToPrepareForProcess();
            currentUIPanel.SetActive(false);
        }
        

        else
        {
            // Default step: for example, leaving Install (index 0) opens ProjectLocationPanel
            // (index 1) and hides Install.
            elementToActive.SetActive(true);
            currentUIPanel.SetActive(false);
        }
    }

    private void ShowPopup()
    {
        Back.SetActive(true);
    }

    /// <summary>
    /// Chooses the panel before currentUIElement and skips screens whose data is already present.
    /// Example: from ProjectProfiling (index 4), it goes to SystemProfiling (3) if that has no
    /// data. It goes to DownloadSystem (2) if only SystemProfiling has data, and to
    /// ProjectLocationPanel (1) if both do. From SystemProfiling (3), it goes to index 1 if
    /// DownloadSystem has data, otherwise to index 2.
    /// </summary>
    public void OnPopupBackButton()
    {
        GameObject currentUI = null;
        //Look through all the stuffs
        for (int i = 0; i < UIElements.Count; i++)
        {
            //And see if the name of my current panel matches up with the one thats i'm currently in
            if (currentUIElement.name == UIElements[i].name)
            {
                if (i == 0)
                {
                    // The first page has none before it: the popup closes and the page stays.
                    Back.SetActive(false);
                    return;
                }
                //After that, get the previous element to see where I want to go back to
                if (UIElements[i - 1].name == SystemProfiling.name)
                {
                    if (SystemProfiling.GetComponent<ProjectProfiling>().doWeHaveData == false)
                    {
                        currentUI = UIElements[i - 1];
                    }
                    else if (SystemProfiling.GetComponent<ProjectProfiling>().doWeHaveData == true && DownloadSystem.GetComponent<SetDefaultButtons>().doWeHaveData == false)
                    {
                        currentUI = UIElements[i - 2];
                    }
                    else if (SystemProfiling.GetComponent<ProjectProfiling>().doWeHaveData == true && DownloadSystem.GetComponent<SetDefaultButtons>().doWeHaveData == true)
                    {
                        currentUI = UIElements[i - 3];
                    }
                } else if (UIElements[i - 1].name == DownloadSystem.name)
                {
                    if (DownloadSystem.GetComponent<SetDefaultButtons>().doWeHaveData == true)
                    {
                        currentUI = UIElements[i - 2];
                    }
                    else if (DownloadSystem.GetComponent<SetDefaultButtons>().doWeHaveData == false)
                    {
                        currentUI = UIElements[i - 1];
                    }
                }

                else
                {
                    currentUI = UIElements[i - 1];
                }
            }
        }
        
        //I have to do this to avoid a type of error
        try
        {
            currentUI.SetActive(true);
        } catch 
        {
            ProjectProfiling.SetActive(true);
            currentUI = ProjectProfiling;
            ProjectProfiling.GetComponent<ProjectClientSceneProfiler>().ProfilingProgressBar();
        }

        // The panel being left is hidden. The popup closes on the following line whether or not
        // that succeeded.
        try
        {
            currentUIElement.SetActive(false);
        } catch
        {
            Back.SetActive(false);
        }
        Back.SetActive(false);
    }

    /// <summary>
    /// Records the panel that the back popup will step back from.
    /// </summary>
    public void SetTheCurrentUIElement(GameObject uiElement)
    {
        currentUIElement = uiElement;
    }

    public void OnPopupCancelButton()
    {
        Back.SetActive(false);
    }

    public void ShowExitPopup()
    {
        Exit.SetActive(true);
    }

    /// <summary>
    /// Toggling the canvas off and on fires OnDisable and OnEnable on it and its children. Awake
    /// and Start do not run again, so field values stay as they are.
    /// </summary>
    public void Reboot()
    {
        thisCanvas.SetActive(false);
        thisCanvas.SetActive(true);
    }

    public void JumpToProfiler()
    {
        ProjectProfiling.SetActive(true);
        ProjectProfiling.GetComponent<ProjectClientSceneProfiler>().ProfilingProgressBar();
    }

    public void JumpToSystemProfiler()
    {
        SystemProfiling.SetActive(true);
        SystemProfiling.GetComponent<ProjectProfiling>().ProfilingProgressBar();
    }

    /// <summary>
    /// OnPopupBackButton reads this flag to skip the download screen when going back.
    /// </summary>
    public void DownloadSystemDoWeHaveData()
    {
        DownloadSystem.GetComponent<SetDefaultButtons>().doWeHaveData = true;
    }

    /// <summary>
    /// OnPopupBackButton reads this flag to skip the system profiling screen when going back.
    /// </summary>
    public void SystemProfilerDoWeHaveData()
    {
        SystemProfiling.GetComponent<ProjectProfiling>().doWeHaveData = true;
    }
}
