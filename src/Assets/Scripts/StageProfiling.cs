/*
 * Locates or unpacks a profiler project under the app's persistent data folder and animates a
 * status label while it does so. It then records the chosen paths on the ApiSystem component of
 * the Manager object and starts the profiler run. ProfilingProgressBar must be the entry point,
 * since it fills theManager before the coroutine reads it. If a folder already exists under
 * Profiler, that folder is used directly; otherwise every zip there is extracted and the folder
 * list is read again. MakeTheFileUpdates separately rewrites variable assignment lines of a Python
 * script in place.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using JParse = Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.IO.Compression;
using Newtonsoft.Json.Linq;
using System.IO;
using UnityEngine.Networking;

public class StageProfiling : MonoBehaviour
{
    public GameObject theButton;
    public GameObject theNewButton;
    public GameObject profilingText;
    public GameObject profilingSecondaryText;
    public GameObject theManager;

    public string projectLocation;
    public string mapLocation;

    public GameObject theCanvas;
    // Start is called before the first frame update
    void Start()
    {

        // The first button starts greyed out and unclickable, with alpha 30 of 255;
        // ProfileComplete later hides it and shows theNewButton instead.
        theButton.GetComponent<Button>().interactable = false;
        theButton.GetComponent<Image>().color = new Color32(255, 255, 255, 30);
        theButton.SetActive(true);

        theNewButton.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {

    }
    public void ProfilingProgressBar()
    {
        theManager = GameObject.Find("Manager");
        StartCoroutine(ProfilingProgressBarCoRoutine());

    }
    public IEnumerator ProfilingProgressBarCoRoutine()
    {
        // All project discovery works in the Profiler folder under Application.persistentDataPath;
        // Directory.GetDirectories throws if that folder does not exist.
        string theProfilerDirectory = Path.Join(Application.persistentDataPath, "Profiler");
        profilingText.GetComponent<TMP_Text>().text = "Profiler";
        profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking";
        // Each status step waits 0.1 s, so the eight Checking texts with seven waits between them
        // take about 0.7 s.
        yield return new WaitForSeconds(.1f);
        profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking.";
        yield return new WaitForSeconds(.1f);
        profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking..";
        yield return new WaitForSeconds(.1f);
        profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking...";
        yield return new WaitForSeconds(.1f);
        profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking";
        yield return new WaitForSeconds(.1f);
        profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking.";
        yield return new WaitForSeconds(.1f);
        profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking..";
        yield return new WaitForSeconds(.1f);
        profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking...";

        String[] theFolders = Directory.GetDirectories(theProfilerDirectory, "*", SearchOption.TopDirectoryOnly);
        if (theFolders.Length > 0)
        {
            // Uses the last entry of the array that Directory.GetDirectories returns; only
            // top-level folders count.
            String latestDirectory = theFolders[theFolders.Length - 1];
            projectLocation = latestDirectory;
            yield return new WaitForSeconds(.1f);
            profilingText.GetComponent<TMP_Text>().text = "Profiler";
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching";
            yield return new WaitForSeconds(.1f);
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching.";
            yield return new WaitForSeconds(.1f);
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching..";
            yield return new WaitForSeconds(.1f);
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching...";
            yield return new WaitForSeconds(.1f);
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching";
            yield return new WaitForSeconds(.1f);
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching.";
            yield return new WaitForSeconds(.1f);
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching..";
            yield return new WaitForSeconds(.1f);
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching...";
        }
        else
        {
            // Reached only when no folder exists yet; every file whose path contains ".zip"
            // anywhere is extracted.
            String[] theZips = Directory.GetFiles(theProfilerDirectory);
            foreach (String thisFile in theZips)
            {
                if (thisFile.Contains(".zip"))
                {
                    // Waiting one frame lets the Unzipping message be drawn before
                    // ExtractToDirectory blocks the main thread.
                    yield return new WaitForEndOfFrame();
                    profilingSecondaryText.GetComponent<TMP_Text>().text = "Unzipping. This can take some time. The system will appear unresponsive.";


                    ZipFile.ExtractToDirectory(thisFile, theProfilerDirectory);
                    // The archive is taken to unpack into a folder named after the zip:
                    // Profiler/Proj.zip gives Profiler/Proj, and the zip is deleted only if that
                    // folder exists afterwards.
                    projectLocation = Path.Combine(Path.GetDirectoryName(thisFile), Path.GetFileNameWithoutExtension(thisFile));
                    if (Directory.Exists(projectLocation))
                    {
                        File.Delete(thisFile);
                    }
                }
            }
            profilingText.GetComponent<TMP_Text>().text = "Profiler";
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking";
            yield return new WaitForSeconds(.1f);
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking.";
            yield return new WaitForSeconds(.1f);
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking..";
            yield return new WaitForSeconds(.1f);
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking...";
            yield return new WaitForSeconds(.1f);
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking";
            yield return new WaitForSeconds(.1f);
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking.";
            yield return new WaitForSeconds(.1f);
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking..";
            yield return new WaitForSeconds(.1f);
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking...";
            // Folders are read again after extraction; if there are still none, projectLocation
            // keeps whatever value it held before, such as the last zip-derived path.
            theFolders = Directory.GetDirectories(theProfilerDirectory, "*", SearchOption.TopDirectoryOnly);
            if (theFolders.Length > 0)
            {
                string latestDirectory = theFolders[theFolders.Length - 1];
                projectLocation = latestDirectory;
                yield return new WaitForSeconds(.1f);
                profilingText.GetComponent<TMP_Text>().text = "Profiler";
                profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching";
                yield return new WaitForSeconds(.1f);
                profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching.";
                yield return new WaitForSeconds(.1f);
                profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching..";
                yield return new WaitForSeconds(.1f);
                profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching...";
                yield return new WaitForSeconds(.1f);
                profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching";
                yield return new WaitForSeconds(.1f);
                profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching.";
                yield return new WaitForSeconds(.1f);
                profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching..";
                yield return new WaitForSeconds(.1f);
                profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching...";
            }
        }
        string unrealLocation = theManager.GetComponent<ApiSystem>().unrealLocation;
        // The map path is fixed relative to the project:
        // project/Content/Test/FTEST_Profiler_UE5.umap.
        string mapLocation = Path.Combine(projectLocation, "Content", "Test", "FTEST_Profiler_UE5.umap");


        // Stored on ApiSystem, where the values stay readable after this coroutine ends.
        theManager.GetComponent<ApiSystem>().systemProjectLocation = projectLocation;
        theManager.GetComponent<ApiSystem>().systemProjectMapLocation = mapLocation;

        RunProfiler(unrealLocation, projectLocation, mapLocation);
        yield return null;
    }
    public void RunProfiler(string unrealLocation, string projectLocation, string mapLocation)
    {
        string projectFileLocation = Path.Combine(projectLocation, "Profiler_UE5.uproject");
        // The Python script path is also fixed relative to the project folder, under
        // PythonScripts/Combined.
        string pythonScript = Path.Combine(projectLocation, "PythonScripts", "Combined", "Scene_Profiler.py");

        // ProfileComplete runs as soon as this call returns, so the complete message appears
        // whatever this call does.
        ThisSceneProfilerStartUnreal.ThisSceneProfilerStartUnrealRun(unrealLocation, projectLocation, mapLocation, pythonScript);

        ProfileComplete();

    }
    /// <summary>
    /// Rewrites thePythonScript in place. Each line that starts with one of six names is replaced
    /// by an assignment of the matching argument in single quotes, with backslashes turned into
    /// forward slashes. Matching is a plain prefix test in the order shown, so a line such as
    /// projectLocationOld = 1 is also replaced. Example: unrealLocation C:\UE gives the line
    /// unrealLocation = 'C:/UE/Engine/Binaries/Win64/UnrealEditor.exe'. Lines with no match are
    /// written back unchanged.
    /// </summary>
    public void MakeTheFileUpdates(string thePythonScript, string unrealLocation, string projectLocation, string mapLocation, string pythonScript, string tempFileLocation, string cameraName)
    {

        List<string> fileLines = new List<string>();
        string[] theFiles = File.ReadAllLines(thePythonScript);

        foreach (var line in theFiles)
        {
            var theLine = line;
            if (theLine.StartsWith("unrealLocation"))
            {
                // Only unrealLocation is extended: the engine root becomes the editor executable
                // path under Engine/Binaries/Win64.
                unrealLocation = Path.Combine(unrealLocation, "Engine", "Binaries", "Win64", "UnrealEditor.exe");
                unrealLocation = unrealLocation.Replace("\\", "/");
                theLine = string.Format("unrealLocation = '{0}'", unrealLocation);
            }
            else if (theLine.StartsWith("projectLocation"))
            {
                projectLocation = projectLocation.Replace("\\", "/");
                theLine = string.Format("projectLocation = '{0}'", projectLocation);
            }
            else if (theLine.StartsWith("mapLocation"))
            {
                mapLocation = mapLocation.Replace("\\", "/");
                theLine = string.Format("mapLocation = '{0}'", mapLocation);
            }
            else if (theLine.StartsWith("tempFileLocation"))
            {
                tempFileLocation = tempFileLocation.Replace("\\", "/");
                theLine = string.Format("tempFileLocation = '{0}'", tempFileLocation);
            }
            else if (theLine.StartsWith("pythonScript"))
            {
                pythonScript = pythonScript.Replace("\\", "/");
                theLine = string.Format("pythonScript = '{0}'", pythonScript);
            }
            else if (theLine.StartsWith("cameraName"))
            {
                cameraName = cameraName.Replace("\\", "/");
                theLine = string.Format("cameraName = '{0}'", cameraName);
            }

            fileLines.Add(theLine);
        }
        // The whole file is read into memory before this write, so reading and writing the same
        // path do not overlap.
        File.WriteAllLines(thePythonScript, fileLines);
    }


    public void ProfileComplete()
    {
        // Swaps the disabled start button for the next button and sets the final status text.
        theButton.SetActive(false);
        theNewButton.SetActive(true);

        profilingText.GetComponent<TMP_Text>().text = "PROFILING COMPLETE";
        profilingSecondaryText.GetComponent<TMP_Text>().text = "Press next to move on";

    }
}
