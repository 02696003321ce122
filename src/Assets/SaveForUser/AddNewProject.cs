using System.IO;
using UnityEngine;

public class AddNewProject : MonoBehaviour
{
    public GameObject Install;
    public GameObject ProjectLocation;
    public GameObject DownloadSystem;
    public GameObject SystemProfiling;
    public GameObject ProjectProfiling;
    public GameObject OutputScreen;
    public GameObject ProcessingScreen;
    public GameObject ProjectProfilingSuccess;
    public GameObject ProjectProfilingOptiError;
    public GameObject ProjectProfilingPluginError;
    public GameObject UploadAddNewProject;
    public GameObject SelectAssets;
    public GameObject Cost;
    public GameObject Uploading;
    public GameObject Optimizing;
    public GameObject DownloadNotice;
    public GameObject Back;
    public GameObject Exit;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void KickMeBack()
    {
        Install.SetActive(false);
        DownloadSystem.SetActive(false);
        SystemProfiling.SetActive(false);
        ProjectProfiling.SetActive(false);
        OutputScreen.SetActive(false);
        ProcessingScreen.SetActive(false);
        ProjectProfilingSuccess.SetActive(false);
        ProjectProfilingOptiError.SetActive(false);
        ProjectProfilingPluginError.SetActive(false);
        SelectAssets.SetActive(false);
        Cost.SetActive(false);
        Uploading.SetActive(false);
        Optimizing.SetActive(false);
        DownloadNotice.SetActive(false);
        Back.SetActive(false);
        Exit.SetActive(false);
        ProjectLocation.SetActive(true);
        UploadAddNewProject.SetActive(false);
        var d = Application.persistentDataPath + "/projects";
        DeleteDirectory(d);
    }

    private void DeleteDirectory(string path)
    {
        // Check if the directory exists
        if (Directory.Exists(path))
        {
            // Get all files and folders within the directory
            var directoryInfo = new DirectoryInfo(path);

            // Delete all files in the directory
            foreach (var file in directoryInfo.GetFiles())
            {
                file.Delete();
            }

            // Recursively delete subdirectories
            foreach (var subDirectory in directoryInfo.GetDirectories())
            {
                DeleteDirectory(subDirectory.FullName);
            }

            // After deleting all contents, delete the directory itself
            Directory.Delete(path);
            Debug.Log("Deleted folder: " + path);
        }
        else
        {
            Debug.LogWarning("Directory does not exist: " + path);
        }
    }
}
