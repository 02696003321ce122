/*
 * Builds the list of downloadable project panels from folders under the app's persistent data path
 * and moves staged work between two folders there. MoveFilesToPrepareForProcess merges the SETUP
 * folder into projects and then calls CheckingTheProcess. That method destroys the previous panels
 * and instantiates one moduleAssetOptimized per project folder, handing it that folder and its
 * JSON files. MakeJsonFileData instead collects JSON files from SETUP's subfolders and gives them
 * to the cooldown component to process. UpdateTheUploadThing attaches the selected assets and the
 * Download handler to one panel.
 */
using SimpleFileBrowser;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Upload : MonoBehaviour
{
    public GameObject moduleAssetOptimized;
    List<OptimizationOutputDoNext.AssetInfo> theAssets;
    public GameObject projects;
    public List<GameObject> moduleList;
    public bool DoWeCheck;
    public List<GameObject> thisProcessSystemList;
    public GameObject theCanvas;

    private bool jumpHere;
    public GameObject thecooldownButton;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void UpdateTheUploadThing(GameObject thisProjectSystemThatIsReadyToDownload)
    {
        StartCoroutine(UpdateTheUploadThingCoRoutine(thisProjectSystemThatIsReadyToDownload));
    }
    /// <summary>
    /// Reads the asset list from the PopulateAssetsToOptimize component on the canvas's
    /// SelectAssets object. That list is added as one item to the panel's theAssets, and each call
    /// adds another Download listener to the button.
    /// </summary>
    IEnumerator UpdateTheUploadThingCoRoutine(GameObject thisProjectSystemThatIsReadyToDownload)
    {
        theAssets = theCanvas.GetComponent<WhereToGoBackToProjectScanner>().SelectAssets.GetComponent<PopulateAssetsToOptimize>().theAssets;
        thisProjectSystemThatIsReadyToDownload.GetComponent<UploadDownloadAssetSystem>().downloadActive.GetComponent<Button>().onClick.AddListener(thisProjectSystemThatIsReadyToDownload.GetComponent<UploadDownloadAssetSystem>().Download);
        thisProjectSystemThatIsReadyToDownload.GetComponent<UploadDownloadAssetSystem>().theAssets.Add(theAssets);

        yield return new WaitForEndOfFrame();
    }
    public void CleanUpProject()
    {
        // Deletes SETUP and everything in it; only IOException is caught, so other exceptions from
        // Directory.Delete reach the caller.
        string fullPath = Application.persistentDataPath + "/SETUP";
        if (Directory.Exists(fullPath))
        {
            try
            {
                // Delete the directory including all its contents
                Directory.Delete(fullPath, true); // 'true' means recursive deletion
                Debug.Log("Directory and all its contents deleted: " + fullPath);
            }
            catch (IOException ex)
            {
                Debug.LogError("Failed to delete directory " + fullPath + ": " + ex.Message);
            }
        }
        else
        {
            Debug.LogWarning("Directory does not exist: " + fullPath);
        }

    }
    public void MoveFilesToPrepareForProcess()
    {
        string dataFolder = Application.persistentDataPath + "/SETUP";
        string currentDir = Path.Combine(Application.persistentDataPath, "projects");
        if (Directory.Exists(dataFolder))
        {
            MoveDirectoryRecursively(dataFolder, currentDir);
        }
        CheckingTheProcess();
    }
    public void CheckingTheProcess()
    {

        // Previous panels are destroyed before new ones are made, so each call shows one panel per
        // current project folder.
        foreach (GameObject thing in thisProcessSystemList)
        {
            Destroy(thing);
        }
        List<string> liFileDirectorys = new List<string>();
        string currentDir = Path.Combine(Application.persistentDataPath, "projects");
        if (Directory.Exists(currentDir))
        {
            string[] thesedirectories = Directory.GetDirectories(currentDir);
            // Panels are stacked by shifting world y: the first keeps its prefab position, the
            // second is 112 units lower and the third 224 lower.
            int yForPositionChanging = -112;
            int numPosition = 0;
            foreach (string directory in thesedirectories)
            {
                // Only .json files directly inside the project folder are passed on; nested
                // folders are not searched.
                string[] files = Directory.GetFiles(directory, "*.json");
                List<string> ListOfFiles = new List<string>();
                foreach (string file in files)
                {
                    ListOfFiles.Add(file);
                }
                GameObject thisProjectSystemThatIsReadyToDownload = Instantiate(moduleAssetOptimized, projects.transform);
                // need to make it move down now
                Vector3 thisPosition = thisProjectSystemThatIsReadyToDownload.transform.position;
                thisPosition = new Vector3(thisPosition.x, thisPosition.y + numPosition, thisPosition.z);
                thisProjectSystemThatIsReadyToDownload.transform.position = thisPosition;



                thisProjectSystemThatIsReadyToDownload.GetComponent<UploadDownloadAssetSystem>().projectDir = directory;
                thisProjectSystemThatIsReadyToDownload.GetComponent<UploadDownloadAssetSystem>().listOfFilesToDoWorkOn = ListOfFiles;
                // MakeProjectSystem runs only after both projectDir and listOfFilesToDoWorkOn are
                // set.
                thisProjectSystemThatIsReadyToDownload.GetComponent<UploadDownloadAssetSystem>().MakeProjectSystem();
                thisProcessSystemList.Add(thisProjectSystemThatIsReadyToDownload);
                liFileDirectorys.Add(Path.GetFileName(directory));
                numPosition = numPosition + yForPositionChanging;

            }
        }
        else
        {
            // With no projects folder, one is created empty and no panels appear.
            Directory.CreateDirectory(currentDir);
            Debug.LogError("No 'projects' directory found");
        }
        jumpHere = true;
    }
    public void MakeJsonFileData()
    {
        foreach (GameObject thing in thisProcessSystemList)
        {
            Destroy(thing);
        }
        string currentDir = Path.Combine(Application.persistentDataPath, "SETUP");
        // Check if the directory exists
        List<string> liFileDirectorys = new List<string>();
        if (Directory.Exists(currentDir))
        {
            string[] thesedirectories = Directory.GetDirectories(currentDir);
            List<string> directoryList = new List<string>();
            foreach (string directory in thesedirectories)
            {
                // Only JSON files in SETUP's immediate subfolders are collected; files directly in
                // SETUP are skipped.
                string[] JsonFiles = Directory.GetFiles(directory, "*.json");
                foreach (string thisFile in JsonFiles)
                {
                    directoryList.Add(thisFile);
                }
            }
            // The cooldown component receives the full list before Process is called.
            thecooldownButton.GetComponent<cooldown>().theFileNameLocation = directoryList;
            thecooldownButton.GetComponent<cooldown>().Process();

        }
        else
        {
            Directory.CreateDirectory(currentDir);
            Debug.LogError("No 'projects' directory found");
        }
        jumpHere = true;
    }
    // Makes it easier for us to switch between projects.
    private void MoveDirectoryRecursively(string sourceDir, string destDir)
    {
        // Create the destination directory if it doesn't exist
        Directory.CreateDirectory(destDir);

        // Get all files in the source directory and move them
        string[] files = Directory.GetFiles(sourceDir);
        foreach (string file in files)
        {
            // An existing file at the destination is deleted first, so moved files replace older
            // ones with the same name.
            string destFile = Path.Combine(destDir, Path.GetFileName(file));
            File.Delete(destFile);
            File.Move(file, destFile);
        }

        // Get all subdirectories in the source directory and move them recursively
        string[] subdirectories = Directory.GetDirectories(sourceDir);
        foreach (string subdirectory in subdirectories)
        {
            string destSubdirectory = Path.Combine(destDir, Path.GetFileName(subdirectory));
            // Each subfolder is merged into the same-named folder under destDir; for example,
            // SETUP/A/x.json ends up at projects/A/x.json.
            MoveDirectoryRecursively(subdirectory, destSubdirectory);
        }

        // Delete the original source directory after moving everything
        Directory.Delete(sourceDir, true);
    }
}
