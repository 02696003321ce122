using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This script is used when a button is pressed to 
/// run the Camera_Profiler.py file found in the PythonScripts/Stage folder.
/// It opens the game map, FTEST_Screen_UE5, in the Unreal editor. CameraWaitComplete
/// is used to alert the user that the process is complete, for it takes a while.
/// </summary>
public class CameraProfiler : MonoBehaviour
{
    public GameObject theButton;

    public string unrealLocation;
    public string projectLocation;
    public string mapLocation;

    public GameObject theManager;
    public GameObject theWarningPop;

    private string tempFileLocation;

    [Header("True for use with ProjectScanner, False for StageScanner")]
    [SerializeField] private bool isProjectScanner = true;
    public GameObject theCanvas;

    void Start()
    {
        // Disables the runCameraProfiler while the CameraProfiler script runs.
        theButton.GetComponent<Button>().interactable = false;
        // An alpha of 30 dims the disabled button; CameraWaitComplete restores the opaque blue.
        theButton.GetComponent<Image>().color = new Color32(255, 255, 255, 30); 
        // theCanvas must carry the component matching this flag, or GetComponent returns null and
        // reading theManager throws.
        if (isProjectScanner == true)
        {
            theManager = theCanvas.GetComponent<WhereToGoBackToProjectScanner>().theManager;

        } else
        {
            theManager = theCanvas.GetComponent<WhereToGoBackTo>().theManager;
        }
    }

    /// <summary>
    /// Function when run is clicked.
    /// </summary>
    public void CameraWaitButton()
    {
        StartCoroutine(CameraWaitCoRoutine());
    }

    /// <summary>
    /// Waits 2 seconds, then gathers the locations and runs the camera profiler.
    /// </summary>
    /// <returns>The coroutine enumerator</returns>
    public IEnumerator CameraWaitCoRoutine()
    {
        // Frames render for two seconds before the call below blocks the main thread until the
        // Unreal process exits.
        yield return new WaitForSeconds(2f);

        // The script path and the project path both come from systemProjectLocation, so
        // Camera_Profiler.py must sit under the project folder.
        string ProgramDataPath = theManager.GetComponent<ApiSystem>().systemProjectLocation;
        unrealLocation = theManager.GetComponent<ApiSystem>().unrealLocation;
        projectLocation = theManager.GetComponent<ApiSystem>().systemProjectLocation;
        string thePythonScriptOrigin = Path.Combine(ProgramDataPath, "PythonScripts", "Stage", "Camera_Profiler.py");
        mapLocation = Path.Combine(projectLocation, "Content", "Test", "FTEST_Screen_UE5.umap");

        // This runs synchronously; Unity renders no frames until the editor quits.
        ThisCameraProfilerThatRuns.ThisCameraProfilerRun(unrealLocation, projectLocation, mapLocation, thePythonScriptOrigin);
        // This is reached only after the external process has exited.
        CameraWaitComplete();
    }
   
    /// <summary>
    /// Is a simplfier. Making it easier to change code if needed.
    /// </summary>
    /// <param name="thePythonScript">python script location</param>
    /// <param name="unrealLocation">unreal location</param>
    /// <param name="projectLocation">project location</param>
    /// <param name="mapLocation">map location</param>
    public void MakeTheFileUpdates(string thePythonScript, string unrealLocation, string projectLocation, string mapLocation, string tempFileLocation)
    {
        // Open the file and read all lines
        var lines = File.ReadAllLines(thePythonScript);

        // Create a new list to hold the modified lines
        var modifiedLines = new System.Collections.Generic.List<string>();

        // A line matches on its prefix alone, so "unrealLocationX = ..." is also replaced whole.
        // Unmatched lines are written back unchanged.
        foreach (var line in lines)
        {
            var modifiedLine = line;

            // Check if the line starts with the variable declaration you want to update

            if (modifiedLine.StartsWith("unrealLocation"))
            {

                // The parameter itself is extended, so a second "unrealLocation" line in the file
                // gets the Engine/... suffix twice.
                unrealLocation = Path.Combine(unrealLocation, "Engine", "Binaries", "Win64", "UnrealEditor.exe");
                // Forward slashes let the path sit in a single-quoted Python string without
                // backslash escapes.
                unrealLocation = unrealLocation.Replace("\\", "/");

                modifiedLine = string.Format("unrealLocation = '{0}'", unrealLocation);
            }
            else if (modifiedLine.StartsWith("projectLocation"))
            {
                // As above, a repeated "projectLocation" line appends Profiler_UE5.uproject again.
                projectLocation = Path.Combine(projectLocation, "Profiler_UE5.uproject");

                projectLocation = projectLocation.Replace("\\", "/");
                modifiedLine = string.Format("projectLocation = '{0}'", projectLocation);
            }

            else if (modifiedLine.StartsWith("mapLocation"))
            {
                mapLocation = mapLocation.Replace("\\", "/");
                modifiedLine = string.Format("mapLocation = '{0}'", mapLocation);
            }
            else if(modifiedLine.StartsWith("tempFileLocation"))
            {
                tempFileLocation = tempFileLocation.Replace("\\", "/");
                modifiedLine = string.Format("tempFileLocation = '{0}'", tempFileLocation);
            }
            modifiedLines.Add(modifiedLine); ;
        }

        // Write the modified list of lines back to the file
        File.WriteAllLines(thePythonScript, modifiedLines);

       
    }

    /// <summary>
    /// Disables the little popup that says the the button takes time
    /// Re-enables the runCameraProfiler for use.
    /// </summary>
    public void CameraWaitComplete()
    {
        // Only the popup is hidden here; the caller is responsible for having shown it.
        theWarningPop.SetActive(false);
        theButton.GetComponent<Image>().color = new Color32(5, 140, 221, 255);
        theButton.GetComponent<Button>().interactable = true;
    }

}
