/*
 * Drives a panel-by-panel workflow on one canvas: the panel fields are toggled with SetActive, and
 * UIElements holds the forward order of the main panels. Awake finds the scene object named
 * Manager. Start hides the panels and registers this object as the ApiSystem's canvas, then a
 * coroutine fills UIElements, shows Install and clears the jump flags. ShowUIElement moves forward
 * from a given panel, often starting the next panel's profiler or upload component.
 * GoToPreviousUIElement opens the Back popup, and OnPopupBackButton then walks UIElements
 * backwards from currentUIElement, skipping DownloadSystem or SystemProfiling when their
 * doWeHaveData flags are set.
 */
using UnityEngine;
using SimpleFileBrowser;
using Michsky.MUIP;
using TMPro;
using System.Collections.Generic;
using System.IO;
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using UnityEngine.UI;
using System.Collections;
using Application = UnityEngine.Application;
using Image = UnityEngine.UI.Image;
using System.IO.Compression;
using UnityEngine.Assertions;
using SFB;
using UnityEngine.Networking;
using Minio;
using Minio.Exceptions;
using System.Linq;
using Minio.DataModel;
using Newtonsoft.Json;

/// <summary>
/// This will take you through the navgiation of the UEFN_manager
/// There are FAKE inputs 
/// </summary>
public class WhereToGoBackToUEFNScanner : MonoBehaviour
{
    //THIS IS THE UI FOR LOGIN

    public string FAKEuserName;
    public string FAKEpassword;
    public string FAKEoneTimeKey;
    public string FAKEuserID;

    public bool skipLogin;
    public bool turnOffAllCheats; //if you want to start fresh
    public bool clearAllData;

    //If you want to have a fake manager working for you you can set this here GameObject("Manager")
    public GameObject theFakeManager;

    //To restart the UI of the program
    public GameObject thisCanvas;

    //THIS IS THE UI For the program
    public GameObject WhereToGoBackToGameObject;
    /// <summary>
    /// The four account panels are hidden by TurnOffAll but are never added to UIElements, so back
    /// navigation does not reach them.
    /// </summary>
    public GameObject AccountSettings;
    public GameObject PasswordReset;
    public GameObject CreditActivity;
    public GameObject PaymentSettings;
    public GameObject Install;
    public GameObject ProjectLocationPanel;
    public GameObject unrealLocation;
    public GameObject projectLocation;
    public GameObject mapLocation;
    public GameObject DownloadSystem;
    public GameObject SystemProfiling;
    public GameObject ProjectProfiling;
    public GameObject OutputScreen;
    public GameObject OutputProcessingScreen;
    public GameObject ProcessingScreen;
    public GameObject ProjectProfilingSuccess;
    public GameObject ProjectProfilingOptiError;
    public GameObject ProjectProfilingPluginError;
    public GameObject SelectAssets;
    public GameObject Cost;
    public GameObject UploadAddNewProject;
    public GameObject Uploading;
    public GameObject UploadScreen08;
    public GameObject Optimizing;
    public GameObject OptimizingScreen09;
    public GameObject DownloadNotice;
    public GameObject Back; //UI for the popup if user wants to go back
    public GameObject Exit; //UI for thepopup if user wants to exit

    public GameObject LastPannel;

    //This makes it so that the user can go back to the last UI that they were using
    public List<GameObject> UIElements;
    /// <summary>
    /// Page the Back popup navigates from; within this class only SetTheCurrentUIElement assigns
    /// it, and it stays null until the startup coroutine sets it.
    /// </summary>
    GameObject currentUIElement; //This is what UI I am on.
    private Stack<GameObject> navigationStack = new Stack<GameObject>();


    //THis is connected to GameObject("Manager") 
    public GameObject theManager;

    //For fake onboarding UI
    public bool jumpToProjectLocationPanel;
    public string FAKEProfilerCSVLocation;
    public string FAKEProfilerJSONLocation;
    //For Fake Download System
    public bool jumpToDownload;
    public string FAKEunrealLocation;
    public string FAKEprojectLocation;
    public string FAKEmapLocation;
    //for fake system profiling
    public bool jumpToSystemProfiling;
    /// <summary>
    /// ShowUIElement reads this flag and jumpToSystemProfiling through jumpToAddNewProject. The
    /// startup coroutine resets every jump flag except jumpToProjectLocationPanel to false.
    /// </summary>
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
    //for fake upload
    public bool jumpToUpload;
    public List<string> FAKEListOfSelectedAssets;
    public bool jumpToAddNewProject;


    private void Awake()
    {
        // Lookup is by exact name and finds only active objects. Start calls
        // GetComponent<ApiSystem> on the result, so it depends on this running first, which Awake
        // guarantees.
        theManager = GameObject.Find("Manager");
        Debug.Log("Running outside Unity Editor");
    }

    // Start is called before the first frame update
    void Start()
    {
        // Hides everything first, so no panel is visible until the coroutine below picks the
        // starting page.
        TurnOffAll();
        // Gives ApiSystem a reference back to this canvas object.
        theManager.GetComponent<ApiSystem>().theCanvas = this.gameObject;
        StartCoroutine(WaitForXSeconds());
    }

    // Update is called once per frame
    void Update()
    {

    }

    IEnumerator WaitForXSeconds()
    {
        // Resumes at the end of the first frame, after Start has run on the scene's other active
        // scripts.
        yield return new WaitForEndOfFrame();
        // Appends to whatever the inspector list already holds. The position of each panel is the
        // forward order that ShowUIElement (+1) and OnPopupBackButton (-1 to -3) index into. With
        // an empty starting list, Install is 0, ProjectLocationPanel 1, DownloadSystem 2,
        // SystemProfiling 3 and ProjectProfiling 4.
        UIElements.Add(Install);
        UIElements.Add(ProjectLocationPanel);
        UIElements.Add(DownloadSystem);
        UIElements.Add(SystemProfiling);
        UIElements.Add(ProjectProfiling);
        UIElements.Add(OutputScreen);
        UIElements.Add(SelectAssets);
        UIElements.Add(UploadAddNewProject);
        UIElements.Add(Uploading);
        UIElements.Add(Optimizing);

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

        // Install becomes the page the Back popup starts from, provided the inspector list started
        // empty.
        SetTheCurrentUIElement(UIElements[0]);

        //If there is a project in the projects folder then go straight to the upload page.
        string projectsPath = Path.Combine(Application.persistentDataPath, "projects");

        // Check if the directory exists
        if (Directory.Exists(projectsPath))
        {
            // Any subdirectory of persistentDataPath/projects counts as an existing project, while
            // plain files do not. Install stays active underneath, and currentUIElement is not
            // changed.
            if (Directory.GetDirectories(projectsPath).Length > 0)
            {
                UploadAddNewProject.SetActive(true);
                UploadAddNewProject.GetComponent<Upload>().CheckingTheProcess();
            }
        }
        else
        {
            // Create the directory if it doesn't exist
            Directory.CreateDirectory(projectsPath);
        }

        // Clears the jump flags after the start page is chosen, overriding inspector values, so
        // the all-false check in ShowUIElement lets the download start.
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
    /// Copies every file in source that matches the search pattern typeOfFileToMove (for example
    /// "*.csv") into destination, overwriting files of the same name. It never yields except to
    /// exit early, so all copying happens synchronously when the coroutine is first advanced.
    /// </summary>
    IEnumerator CopyFiles(string source, string destination, string typeOfFileToMove)
    {
        // Check if the source folder exists
        if (!Directory.Exists(source))
        {
            Debug.LogError($"Source folder at {source} does not exist");
            // A missing source stops the copy, and nothing is created.
            yield break;
        }

        // Check if the destination folder exists, if not create it
        if (!Directory.Exists(destination))
        {
            // A missing destination is created, including any missing parent folders.
            Debug.LogWarning($"Destination folder at {destination} does not exist. Creating it now.");
            Directory.CreateDirectory(destination);
        }

        // Get all files in the source folder
        string[] files = Directory.GetFiles(source, typeOfFileToMove);

        // Iterate over each file
        foreach (string file in files)
        {
            // Get the file name
            string fileName = Path.GetFileName(file);

            // Combine the destination folder and file name
            string destFile = Path.Combine(destination, fileName);

            // A failure on one file is logged and the loop moves on, so a partial copy is
            // possible.
            try
            {
                // Copy the file, overwriting if it already exists
                File.Copy(file, destFile, true);
                Debug.Log($"File at {file} has been copied to {destFile}");
            }
            catch (Exception e)
            {
                Debug.LogError($"Error copying file from {file} to {destFile}. Error: {e.Message}");
            }
        }

        // Reported after the loop; an empty match is not treated as an error.
        if (files.Length == 0)
        {
            Debug.Log("No files found in the source folder matching the specified type");
        }
    }

    /// <summary>
    /// Deletes every file in folderPath that matches the pattern fileType and logs each result; a
    /// missing folder only logs a warning. Deletions run synchronously, and the coroutine then
    /// waits one frame before it ends.
    /// </summary>
    IEnumerator RemoveFiles(string folderPath, string fileType)
    {
        // Check if the folder exists
        if (Directory.Exists(folderPath))
        {
            // Get all files of the specified type in the folder
            string[] files = Directory.GetFiles(folderPath, fileType);

            // Iterate over each file
            foreach (string file in files)
            {
                // Per-file errors are logged and do not stop the remaining deletions.
                try
                {
                    // Delete the file
                    File.Delete(file);
                    Debug.Log($"File at {file} has been deleted");
                }
                catch (Exception e)
                {
                    Debug.LogError($"Error deleting file at {file}. Error: {e.Message}");
                }
            }

            if (files.Length == 0)
            {
                Debug.Log("No files found in the specified folder matching the specified type");
            }
        }
        else
        {
            Debug.LogWarning($"Folder at {folderPath} does not exist");
        }

        // Wait for the end of the frame
        yield return null;
    }

    /// <summary>
    /// Deactivates each panel field, including the four account panels the startup coroutine leaves
    /// alone. The inputs unrealLocation, projectLocation and mapLocation and the canvas itself are
    /// not touched.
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

    public void GoToPreviousUIElement()
    {
        // Navigation does not happen here; the popup's buttons call OnPopupBackButton or
        // OnPopupCancelButton.
        ShowPopup();
    }

    /// <summary>
    /// Moves forward from currentUIPanel: it finds the panel's entry in UIElements by name, takes
    /// the entry after it, then runs the step that belongs to the panel being left. Example:
    /// leaving DownloadSystem (index 2) activates SystemProfiling (index 3), starts its progress
    /// bar and hides DownloadSystem. This method does not update currentUIElement.
    /// </summary>
    public void ShowUIElement(GameObject currentUIPanel)
    {
        GameObject previousUIPanel = null;
        for (int i = 0; i < UIElements.Count; i++)
        {
            // Matching is by object name, and the loop does not break, so the last entry with that
            // name wins.
            if (currentUIPanel.name == UIElements[i].name)
            {
                previousUIPanel = UIElements[(i + 1)];
            }
        }

        if (currentUIPanel.name == ProjectLocationPanel.name)
        {
            // ProjectLocationPanel stays active here. The manager reads the three path inputs and
            // looks up the user's CSV and JSON locations before the download starts.
            previousUIPanel.SetActive(true);
            theManager.GetComponent<ApiSystem>().GetTextFromInput(unrealLocation, "unreal");
            theManager.GetComponent<ApiSystem>().GetTextFromInput(mapLocation, "mapLocation");
            theManager.GetComponent<ApiSystem>().GetTextFromInput(projectLocation, "projectLocation");
            theManager.GetComponent<ApiSystem>().FindtheUserCSVLocation();
            theManager.GetComponent<ApiSystem>().FindtheUserJsonLocation();
           
            // The download starts only when none of these jump flags is set; jumpToDownload is not
            // part of this check.
            if (jumpToSystemProfiling == false && jumpToProjectProfiling == false &&
            jumpToOutput == false && jumpToProfilingSuccess == false && jumpToProfilingOptimizeError == false &&
            jumpToProfilingPluginError == false && jumpToSelectAssets == false && jumpToCost == false &&
            jumpToUpload == false && jumpToAddNewProject == false)
            {

                // DownloadAssets is taken from the panel's children and is given
                // ProjectLocationPanel.
                currentUIPanel.GetComponentInChildren<DownloadAssets>().DownloadThings(ProjectLocationPanel);


            }
        }

        else if (currentUIPanel.name == DownloadSystem.name)
        {
            previousUIPanel.SetActive(true);
            // Leaving DownloadSystem starts the progress bar of the ProjectProfiling component
            // that sits on the SystemProfiling panel.
            SystemProfiling.GetComponent<ProjectProfiling>().ProfilingProgressBar();

            currentUIPanel.SetActive(false);
        }
        else if (currentUIPanel.name == SystemProfiling.name)
        {
            previousUIPanel.SetActive(true);
            // Leaving SystemProfiling starts the ProjectClientSceneProfiler on the
            // ProjectProfiling panel.
            ProjectProfiling.GetComponent<ProjectClientSceneProfiler>().ProfilingProgressBar();
            currentUIPanel.SetActive(false);
        }
        else if (currentUIPanel.name == ProjectProfiling.name)
        {
            previousUIPanel.SetActive(true);
            // Leaving ProjectProfiling loads the available profiles into OutputScreen and locks
            // the first TMP_Dropdown found under it.
            OutputScreen.GetComponent<GetAllTheProfilesAvalable>().GettingTheProfiles();
            OutputScreen.GetComponentInChildren<TMP_Dropdown>().interactable = false;

            currentUIPanel.SetActive(false);
        }

        else if (currentUIPanel.name == OutputScreen.name)
        {
            // OutputScreen stays visible; unless jumpToOutput is set, OptimizationOutputDoNext
            // decides what comes next.
            if (jumpToOutput == false)
            {
                OutputScreen.GetComponentInChildren<OptimizationOutputDoNext>().WhatToDoNext();
            }
        }
        else if (currentUIPanel.name == ProjectProfilingOptiError.name)
        {
            // This branch and the SelectAssets one below pick their target directly and ignore
            // previousUIPanel. ProjectProfilingOptiError is not in UIElements, so the lookup above
            // finds nothing for it.
            SelectAssets.SetActive(true);
            
            SelectAssets.GetComponent<PopulateAssetsToOptimize>().ClickTheButton();
            currentUIPanel.SetActive(false);
        }
        else if (currentUIPanel.name == SelectAssets.name)
        {
            // Leaving SelectAssets opens the upload panel and runs the same check the startup
            // coroutine runs when a project folder exists.
            UploadAddNewProject.SetActive(true);
            UploadAddNewProject.GetComponent<Upload>().CheckingTheProcess();
            currentUIPanel.SetActive(false);
        }

        else
        {
            // Any other panel simply hands over to the next entry in UIElements.
            previousUIPanel.SetActive(true);
            currentUIPanel.SetActive(false);
        }
    }

    void ShowPopup()
    {
        Back.SetActive(true);
    }

    /// <summary>
    /// Goes back one page from currentUIElement, skipping pages whose data is already present. With
    /// the default order, leaving ProjectProfiling (index 4) when both SystemProfiling and
    /// DownloadSystem report data lands on index 1, ProjectLocationPanel. With only
    /// SystemProfiling's data it lands on DownloadSystem (index 2). The page shown is not stored
    /// back into currentUIElement.
    /// </summary>
    public void OnPopupBackButton()
    {
        GameObject popUpPreviousPage = null;
        for (int i = 0; i < UIElements.Count; i++)
        {
            if (currentUIElement.name == UIElements[i].name)
            {
                // Install has no page before it, so the popup closes and the current page stays.
                if (i == 0)
                {
                    // The first page has none before it: the popup closes and the page stays.
                    Back.SetActive(false);
                    return;
                }
                // Only the page just before the current one is checked, so skipping happens only
                // when that page is SystemProfiling or DownloadSystem.
                if (UIElements[(i - 1)].name == SystemProfiling.name)
                {
                    // Without SystemProfiling data the target is SystemProfiling itself; with that
                    // data, the step back is 2 or 3 depending on DownloadSystem's flag.
                    if (SystemProfiling.GetComponent<ProjectProfiling>().doWeHaveData == false)
                    {
                        //this is the case if the PC is old
                        popUpPreviousPage = UIElements[(i - 1)];
                    }
                    else if (SystemProfiling.GetComponent<ProjectProfiling>().doWeHaveData == true && DownloadSystem.GetComponent<SetDefaultButtons>().doWeHaveData == false)
                    {
                        //this is the case if the PC is old and you skipped the download screen. This is not suppose to happen.
                        popUpPreviousPage = UIElements[(i - 2)];
                    }
                    else if (SystemProfiling.GetComponent<ProjectProfiling>().doWeHaveData == true && DownloadSystem.GetComponent<SetDefaultButtons>().doWeHaveData == true)
                    {
                        popUpPreviousPage = UIElements[(i - 3)];
                    }
                }
                else if (UIElements[(i - 1)].name == DownloadSystem.name)
                {
                    // Example: from SystemProfiling (index 3) with DownloadSystem data, the target
                    // is index 1, ProjectLocationPanel.
                    if (DownloadSystem.GetComponent<SetDefaultButtons>().doWeHaveData == true)
                    {
                        //this is the case if the PC is fine no need for system profiling or PC does not have fast enough PC
                        popUpPreviousPage = UIElements[(i - 2)];
                    }
                    else if (DownloadSystem.GetComponent<SetDefaultButtons>().doWeHaveData == false)
                    {
                        popUpPreviousPage = UIElements[(i - 1)];
                    }
                }
                else
                {
                    popUpPreviousPage = UIElements[(i - 1)];
                }

            }

        }
        // If the current page was not found in UIElements the target is still null, so SetActive
        // throws. The catch then falls back to ProjectProfiling and restarts its progress bar.
        try
        {
            popUpPreviousPage.SetActive(true);
        }
        catch
        {
            ProjectProfiling.SetActive(true);
            popUpPreviousPage = ProjectProfiling;
            ProjectProfiling.GetComponent<ProjectClientSceneProfiler>().ProfilingProgressBar();
        }

        try
        {
            // Hiding the current page is tried on its own, so a failure here still reaches the
            // popup close below.
            currentUIElement.SetActive(false);
        }
        catch
        {
            Back.SetActive(false);
        }
        Back.SetActive(false); // Close the popup

    }

    /// <summary>
    /// Within this class it is called only at startup, with UIElements[0].
    /// </summary>
    public void SetTheCurrentUIElement(GameObject uiElement)
    {
        currentUIElement = uiElement;
    }

    /// <summary>
    /// Leaves currentUIElement and every page as they are.
    /// </summary>
    public void OnPopupCancelButton()
    {
        Back.SetActive(false); // Close the popup
    }

    public void ShowExitPopup()
    {
        Exit.SetActive(true);
    }


    /// <summary>
    /// Deactivating and reactivating the canvas fires OnDisable and OnEnable on its components.
    /// Start does not run again, so the startup coroutine is not repeated.
    /// </summary>
    public void Reboot()
    {
        thisCanvas.SetActive(false);
        thisCanvas.SetActive(true);
    }

    /// <summary>
    /// Shows ProjectProfiling and starts its profiler without hiding the current page or changing
    /// currentUIElement.
    /// </summary>
    public void JumpToProfiler()
    {
        ProjectProfiling.SetActive(true);
        ProjectProfiling.GetComponent<ProjectClientSceneProfiler>().ProfilingProgressBar();
    }

    /// <summary>
    /// Shows SystemProfiling and starts its progress bar without hiding the current page or
    /// changing currentUIElement.
    /// </summary>
    public void JumpToSystemProfiler()
    {
        SystemProfiling.SetActive(true);
        SystemProfiling.GetComponent<ProjectProfiling>().ProfilingProgressBar();
    }

    /// <summary>
    /// Marks DownloadSystem's data as present so OnPopupBackButton skips that page; nothing here
    /// sets it back to false.
    /// </summary>
    public void DownloadSystemDoWeHaveData()
    {
        DownloadSystem.GetComponent<SetDefaultButtons>().doWeHaveData = true;
    }
    /// <summary>
    /// Marks SystemProfiling's data as present, which OnPopupBackButton reads to step back past it.
    /// </summary>
    public void SystemProfilerDoWeHaveData()
    {
        SystemProfiling.GetComponent<ProjectProfiling>().doWeHaveData = true;
    }

}
