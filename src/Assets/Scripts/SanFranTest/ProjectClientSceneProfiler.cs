using System.Collections;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Profiles the user's own scene as ProjectProfiling does the system's: the profiler package's camera script
// writes one CSV per camera in the user's Saved/Profiling/CSV and its camera sequences in Saved/Profiling/JSON.
public class ProjectClientSceneProfiler : MonoBehaviour
{
    public GameObject theButton;
    public GameObject theNewButton;
    public GameObject profilingText;
    public GameObject profilingSecondaryText;
    public GameObject theManager;
    public GameObject theCanvas;

    void OnEnable()
    {
        // Deactivate the theButton's button and set the color to 30 alpha
        theButton.GetComponent<Button>().interactable = false;
        theButton.GetComponent<Image>().color = new Color32(255, 255, 255, 30);
        theButton.SetActive(true);
        theNewButton.SetActive(false);
        try
        {
            theManager = theCanvas.GetComponent<WhereToGoBackToProjectScanner>().theManager;
        }
        catch
        {
            theManager = theCanvas.GetComponent<WhereToGoBackToUEFNScanner>().theManager;
        }
    }

    public void ProfilingProgressBar()
    {
        StartCoroutine(ProfilingProgressBarCoRoutine());
    }

    IEnumerator ProfilingProgressBarCoRoutine()
    {
        ApiSystem apiSystem = theManager.GetComponent<ApiSystem>();
        profilingText.GetComponent<TMP_Text>().text = "Profiling Your Scene";
        profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching! This Will Take Several Minutes";
        yield return new WaitForSeconds(0.1f);

        string thePythonScript = Path.Combine(apiSystem.systemProjectLocation, "PythonScripts", "Combined", "CameraTest_ProcessScene_CameraFileSplit.py");
        CameraTestProcessSceneCameraFileSplit.CameraTestProcessSceneCameraFileSplitStart(apiSystem.unrealLocation, apiSystem.projectLocation, apiSystem.mapLocation, thePythonScript);
        yield return null;

        if (Directory.Exists(apiSystem.theUserCSVLocation) && Directory.GetFiles(apiSystem.theUserCSVLocation, "*.csv").Length > 0)
        {
            theButton.SetActive(false);
            theNewButton.SetActive(true);
            profilingText.GetComponent<TMP_Text>().text = "PROFILING COMPLETE";
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Press next to move on";
        }
        else
        {
            profilingText.GetComponent<TMP_Text>().text = "PROFILING ISSUE";
            profilingSecondaryText.GetComponent<TMP_Text>().text = "No profile was written. Go back and profile again";
        }
    }
}
