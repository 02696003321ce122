using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// This scripts sole purpose is to remove files from last time the app
/// was ran on the machine.
/// </summary>
public class ClearProfilingInfo : MonoBehaviour
{
    private GameObject theManager;
    private GameObject theCanvas;

    // Start is called before the first frame update
    void Start()
    {
        // Call to function to remove files
       RemoveData();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void RemoveData()
    {

        // The canvas is looked up by name on each call; if it is missing, the next line throws.
        theCanvas = GameObject.Find("ProjectScannerCanvas");
        theManager = theCanvas.GetComponent<WhereToGoBackToProjectScanner>().theManager;

        string userCSVJsonLocation = theManager.GetComponent<ApiSystem>().theUserCSVLocation;
        // Only top-level .json files are matched; a missing folder throws before anything is
        // deleted.
        string[] filesFromUserJson = System.IO.Directory.GetFiles(theManager.GetComponent<ApiSystem>().theUserJsonLocation, "*.json");

        // Delete Json's
        foreach (string path in filesFromUserJson)
        {
            // A delete that throws ends this loop and skips the CSV pass below.
            File.Delete(path);
        }

        // Delete CSV's
        string[] filesCSV = System.IO.Directory.GetFiles(userCSVJsonLocation, "*.csv");
        foreach (string path in filesCSV)
        {
            File.Delete(path);
        }
       
    }
}
