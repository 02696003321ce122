using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using SimpleFileBrowser;
using TMPro;



public class OpenProjectLocation : MonoBehaviour

{
    public string returnedDirectory;
    public GameObject projectScannerCanvas;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void theClick(GameObject texts)
    {
        StartCoroutine(ShowLoadDialogCoroutine(texts));
    }

    IEnumerator ShowLoadDialogCoroutine(GameObject texts)
    {
        // Show a load file dialog and wait for a response from user
        // Load file/folder: both, Allow multiple selection: true
        // Initial path: default (Documents), Initial filename: empty
        // Title: "Load Files and Folders", Submit button text: "Load"
        yield return FileBrowser.WaitForLoadDialog(FileBrowser.PickMode.FilesAndFolders, true, null, null, "Load Files and Folders", "Load");

        // Print whether the user has selected some files/folders or cancelled the operation (FileBrowser.Success)
        Debug.Log(FileBrowser.Success);

        if (FileBrowser.Success)
        {
            // Print paths of the selected files (FileBrowser.Result) (null, if FileBrowser.Success is false)
            for (int i = 0; i < FileBrowser.Result.Length; i++)
                Debug.Log(FileBrowser.Result[i]);

            returnedDirectory = FileBrowser.Result[0];
            texts.GetComponent<TMP_InputField>().text = returnedDirectory;

            FolderSearch folderSearch = projectScannerCanvas.GetComponent<FolderSearch>();
            folderSearch.UprojectPath = returnedDirectory;
            folderSearch.GetTheUProjectFile();
            folderSearch.GetTheUEMaps();
        }
    }
}
