using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FolderSearch : MonoBehaviour
{
    /*
   * This script pretty much looks to find the unreal project and unreal location
   * It currently works for this version, this should be updated a little bit to get more flexibility.
   * This script was more made for me to quickly find the project people were using to make a stage scan and testing purposes
   * We want this finalized product to have much more flexibility onto it.
   */
    const string pattern = @"^UE_\d+\.\d+$"; // A regular expression to match "UE_0.0" where "0.0" are digits

    public string UprojectPath;
    public TMP_Dropdown theUnrealDropdown;
    public TMP_Dropdown projectFileDropdown;
    public TMP_Dropdown mapFileDropdown;
    public GameObject theManager;
    public GameObject theCanvas;

    public List<string> unrealLocations = new List<string>();
    public List<string> uprojectFiles = new List<string>();
    public List<string> uprojectFullList = new List<string>();
    public List<string> umapFiles = new List<string>();
    public List<string> umapFullList = new List<string>();


    // Start is called before the first frame update
    void Start()
    {
        theManager = theCanvas.GetComponent<WhereToGoBackToProjectScanner>().theManager;
        // This will make the find run
        StartCoroutine(ScanDrives());
    }

    IEnumerator ScanDrives()
    {
        unrealLocations = theManager.GetComponent<findUnreal>().uePaths;
        Debug.Log("unreal locations");
        Debug.Log(unrealLocations);

        // Wait until task is finished and loaded
        while (unrealLocations.Count == 0)
        {
            yield return new WaitForEndOfFrame();

            unrealLocations = theManager.GetComponent<findUnreal>().uePaths;
        }

        theUnrealDropdown.ClearOptions();
        unrealLocations = new List<string>(unrealLocations);
        unrealLocations.Insert(0, "Unreal Location");
        unrealLocations.Add("Select Location Manually");

        // Add options to the dropdown
        theUnrealDropdown.AddOptions(unrealLocations);
        // Optional: Wait for the next frame to ensure the dropdown is fully populated
        yield return new WaitForEndOfFrame();
    }

    public void GetTheUProjectFile()
    {
        StartCoroutine(FindUprojectInFolder(UprojectPath));
    }


    IEnumerator FindUprojectInFolder(string path)
    {
        // This will populate the list
        yield return StartCoroutine(FindFiles(path, "*.uproject", uprojectFiles));

        uprojectFullList = new List<string>(uprojectFiles);

        List<string> theFileDirectorywithFiles = new List<string>(uprojectFiles);


        for (int i = 0; i < theFileDirectorywithFiles.Count; i++)
        {
            string fullPath = theFileDirectorywithFiles[i];
            string truncatedPath = GetTruncatedPath(fullPath); // Custom method to truncate the path
            theFileDirectorywithFiles[i] = truncatedPath;
        }

        projectFileDropdown.ClearOptions();
        theFileDirectorywithFiles.Insert(0, "Unreal Project Location");
        theFileDirectorywithFiles.Add("Select Location Manually");

        // Optional: Wait for the next frame to ensure the dropdown is fully populated
        yield return new WaitForEndOfFrame();


        // Populate the dropdown with the search results
        projectFileDropdown.AddOptions(theFileDirectorywithFiles);

        // Optional: Wait for the next frame to ensure the dropdown is fully populated
        yield return new WaitForEndOfFrame();

        projectFileDropdown.interactable = true;
    }

    public void GetTheUEMaps()
    {
        StartCoroutine(FindTheUEMapInTheFolder(UprojectPath));
    }

    private string GetTruncatedPath(string fullPath)
    {
        DirectoryInfo directoryInfo = new DirectoryInfo(fullPath);

        // Check if the directory is not null and its parent exists
        if (directoryInfo.Parent != null && directoryInfo.Parent.Parent != null)
        {
            // Return the parent directory name and its directory name
            return Path.Combine(directoryInfo.Parent.Name, directoryInfo.Name);
        }

        // If parent doesn't exist or directory is at the root, return just the directory name
        return directoryInfo.Name;
    }

    IEnumerator FindTheUEMapInTheFolder(string path)
    {
        // This will populate the list
        yield return StartCoroutine(FindFiles(path, "*.umap", umapFiles));

        umapFullList = new List<string>(umapFiles);

        List<string> theFileDirectorywithFiles = new List<string>(umapFiles);


        for (int i = 0; i < theFileDirectorywithFiles.Count; i++)
        {
            string fullPath = theFileDirectorywithFiles[i];
            string truncatedPath = GetTruncatedPath(fullPath); // Custom method to truncate the path
            theFileDirectorywithFiles[i] = truncatedPath;
        }

        mapFileDropdown.ClearOptions();
        theFileDirectorywithFiles.Insert(0, "Unreal Map Location");
        theFileDirectorywithFiles.Add("Select Location Manually");

        // Optional: Wait for the next frame to ensure the dropdown is fully populated
        yield return new WaitForEndOfFrame();


        // Populate the dropdown with the search results
        mapFileDropdown.AddOptions(theFileDirectorywithFiles);

        // Optional: Wait for the next frame to ensure the dropdown is fully populated
        yield return new WaitForEndOfFrame();

        mapFileDropdown.interactable = true;
    }

    IEnumerator FindFiles(string path, string searchPattern, List<string> listToAppendTo)
    {
        // Clear the list to ensure fresh results
        listToAppendTo.Clear();

        // Get all files in the directory matching the search pattern in the current directory and subdirectories
        string[] files = null;

        try
        {
            files = Directory.GetFiles(path, searchPattern, SearchOption.AllDirectories);
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Error scanning directory for " + searchPattern + " files: " + ex.Message);
            yield break; // Exit the coroutine if there is an error
        }

        // Loop through each file found
        foreach (string file in files)
        {
            Debug.Log("Found " + searchPattern + " file: " + file);

            // Add each found file to the list
            listToAppendTo.Add(file);

            // Optional: Yield to the next frame to avoid freezing when there are many files
            yield return null;
        }
    }
}
