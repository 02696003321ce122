/*
 * Checks a typed folder path for a file named Assets.digest.verse anywhere beneath it. It swaps
 * between a disabled download button and a usable one, and shows an error text when the file is
 * not found. Each enable resets the field and buttons; after the first edit to the field, the
 * check runs on every frame.
 */
using SimpleFileBrowser;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UEFNLocation : MonoBehaviour
{
    public TMP_InputField UEFNLocationField;
    public GameObject DownloadButton;
    public GameObject NewDownloadButton;
    public GameObject theErrorWords;

    private GameObject theManager;
    public GameObject theCanvas;
    private bool UEFNLocationEdited;

    void Start()
    {
        // Takes the manager reference from the canvas's WhereToGoBackToProjectScanner, so
        // theCanvas must be set before Start.
        theManager = theCanvas.GetComponent<WhereToGoBackToProjectScanner>().theManager;
    }
    void OnEnable()
    {
        UEFNLocationField.GetComponent<TMP_InputField>().text = "location";
        DownloadButton.GetComponent<Button>().interactable = false;
        DownloadButton.GetComponent<Image>().color = new Color32(255, 255, 255, 30);
        DownloadButton.SetActive(true);
        NewDownloadButton.SetActive(false);
        theErrorWords.SetActive(false);
        // The flag is never cleared, so after one edit ValidateInputs keeps running each frame and
        // walks the directory tree each time.
        UEFNLocationField.onValueChanged.AddListener((string a) => { UEFNLocationEdited = true; });

    }
    void Update()
    {
        if(UEFNLocationEdited == true)
        {
            ValidateInputs();
        }
    }
    void ValidateInputs()
    {
        // Backslashes become forward slashes, so C:\Game is searched as C:/Game.
        string UEFNLocation = UEFNLocationField.text.Replace(@"\", "/");


        if(IsTheFileThere(UEFNLocation) != null)
        {
            DownloadButton.SetActive(false);
            NewDownloadButton.SetActive(true);
            theErrorWords.gameObject.SetActive(false);
        }
        else
        {
            DownloadButton.SetActive(true);
            NewDownloadButton.SetActive(false);
            string errorWords = "Can Not Find Assets.digest.verse file";
            theErrorWords.GetComponent<TMP_Text>().text = errorWords;
            theErrorWords.gameObject.SetActive(true);
        }
    }

    // Function to find a file in a directory and its subdirectories
    string IsTheFileThere(string directoryPath)
    {
        // Depth-first search: files in the current folder are checked before any subfolder, and
        // the first match found is returned.
        string targetFileName = "Assets.digest.verse";

        try
        {
            // Check each file in the current directory
            string[] files = Directory.GetFiles(directoryPath);
            foreach (string file in files)
            {
                if (Path.GetFileName(file) == targetFileName)
                {
                    return file; // File found
                }
            }

            // Check each subdirectory recursively
            string[] subdirectories = Directory.GetDirectories(directoryPath);
            foreach (string subdirectory in subdirectories)
            {
                string result = IsTheFileThere(subdirectory);
                if (!string.IsNullOrEmpty(result))
                {
                    return result; // File found in subdirectory
                }
            }
        }
        catch (System.Exception ex)
        {
            // A missing or unreadable folder, including the initial "location" text, is logged and
            // treated as not found. Inside recursion this abandons only that subfolder, and the
            // search goes on with its siblings.
            Debug.LogError("An error occurred: " + ex.Message);
        }

        return null; // File not found
    }
}
