using System.Collections;
using System.Collections.Generic;
using System.IO;
using SimpleFileBrowser;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class cooldown : MonoBehaviour
{
    public GameObject Text;
    public GameObject thisButton;
    public List<string> theFileNameLocation;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    // Call this method to start the coroutine
    public void Process()
    {
        StartCoroutine(waitForXSeconds());
    }

    // Coroutine to disable the button, wait for 2 seconds, and then re-enable it
    private IEnumerator waitForXSeconds()
    {
        // Disable the button
        thisButton.GetComponent<Button>().enabled = false;
        Text.GetComponent<TMP_Text>().text = "Processing";

        // Wait for 2 seconds
        yield return new WaitForSeconds(2);

        // Open save file dialog to select the save location
        string saveFileName = "ProjectName_SceneName";
        yield return
            FileBrowser.WaitForSaveDialog(FileBrowser.PickMode.Folders, false, null, saveFileName, "Select Save Location",
                "Save");

        if (FileBrowser.Success)
        {
            // Get the selected folder path
            string selectedFolderPath = FileBrowser.Result[0];
            CopyAndRenameFiles(selectedFolderPath);
        }
        else
        {
            Debug.Log("Save location selection canceled or invalid.");
        }

        // Optionally wait a bit more before re-enabling the button (not strictly necessary)
        yield return new WaitForSeconds(1);

        // Re-enable the button
        thisButton.GetComponent<Button>().enabled = true;
        Text.GetComponent<TMP_Text>().text = "Check Folder";
    }

    // Method to copy and rename files
    private void CopyAndRenameFiles(string saveLocation)
    {
        foreach (string fileName in theFileNameLocation)
        {
            if (File.Exists(fileName))
            {
                // Get parent directory name
                string parentDirName = new DirectoryInfo(Path.GetDirectoryName(fileName)).Name;

                // Get file name
                string fileNameOnly = Path.GetFileName(fileName);

                // Create new file name
                string newFileName = parentDirName + "_" + fileNameOnly;

                // Construct the target file path
                string targetPath = Path.Combine(saveLocation, newFileName);

                // Copy the file to the selected location with the new name
                try
                {
                    File.Copy(fileName, targetPath, true);
                    Debug.Log("File copied to: " + targetPath);
                }
                catch (System.Exception ex) when (ex is IOException || ex is System.UnauthorizedAccessException)
                {
                    Debug.LogError("Failed to copy " + fileName + " to " + targetPath + ": " + ex.Message);
                }
            }
            else
            {
                Debug.LogError("File does not exist: " + fileName);
            }
        }
    }
}
