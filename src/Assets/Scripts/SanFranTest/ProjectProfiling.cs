/*
 * Finds or unpacks a profiling project under the app's persistent Profiler folder, launches two
 * Python-driven editor runs against it, then checks the CSV those runs leave behind, retrying
 * until it looks complete. ProfilingProgressBar starts ProfilingProgressBarCoRoutine, which
 * animates status text and picks the last top-level folder, extracting .zip archives first if
 * there is none. That coroutine records the project and map paths on the manager's ApiSystem and
 * calls RunProfiler. RunProfiler starts ProfileComplete only while the shared reprofile flag is
 * false. ProfileComplete sets that flag, validates the newest CSV through CheckFileConsistency
 * (which clears the flag on success), and reruns the whole coroutine up to five times.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ProjectProfiling : MonoBehaviour
{
    public GameObject theButton;
    public GameObject theNewButton;
    public GameObject profilingText;
    public GameObject profilingSecondaryText;
    /// <summary>
    /// Overwritten in OnEnable from whichever back-navigation component the canvas carries;
    /// ProfilingProgressBarCoRoutine reads ApiSystem from it.
    /// </summary>
    public GameObject theManager;
    /// <summary>
    /// Project folder chosen by ProfilingProgressBarCoRoutine. It feeds RunProfiler and is copied
    /// to ApiSystem.systemProjectLocation.
    /// </summary>
    public string unrealProjectLocation;
    public bool doWeHaveData = false;
    public GameObject theCanvas;
    /// <summary>
    /// True while ProfileComplete is retrying. This keeps RunProfiler calls made by reruns from
    /// starting a second checker. CheckFileConsistency clears it to report a good CSV.
    /// </summary>
    bool reprofile = false;

    void Start()
    {
    }

    void OnEnable()
    {
        // Deactivate the theButton's button and set the color to 30 alpha
        Button button = theButton.GetComponent<Button>();
        button.interactable = false;

        // Set the alpha of the button color to 30
        Image buttonImage = theButton.GetComponent<Image>();
        buttonImage.color = new Color32(255, 255, 255, 30);

        theButton.SetActive(true);
        theNewButton.SetActive(false);

        // If the canvas has no WhereToGoBackToProjectScanner, reading its field throws and the
        // catch falls back to WhereToGoBackTo. If that component is missing too, the exception
        // escapes OnEnable.
        try
        {
            theManager = theCanvas.GetComponent<WhereToGoBackToProjectScanner>().theManager;
        }
        catch
        {
            theManager = theCanvas.GetComponent<WhereToGoBackTo>().theManager;
        }

    }

    public void ProfilingProgressBar()
    {
        StartCoroutine(ProfilingProgressBarCoRoutine());
    }

    public IEnumerator ProfilingProgressBarCoRoutine()
    {
        // Directory.GetDirectories throws if this folder does not exist, so the Profiler folder
        // must already be present when profiling starts.
        string theProfilerDirectory = Path.Join(Application.persistentDataPath, "Profiler");

        string[] dirs = Directory.GetDirectories(theProfilerDirectory, "*", SearchOption.TopDirectoryOnly);

        profilingText.GetComponent<TMP_Text>().text = "Profiler";
        profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking! This Will Take Several Minutes";
        // Each status step waits 0.1 s, so one pass of trailing dots takes about 0.7 s before the
        // folder decision below.
        yield return new WaitForSeconds(0.1f);
        profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking! This Will Take Several Minutes.";
        yield return new WaitForSeconds(0.1f);
        profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking! This Will Take Several Minutes..";
        yield return new WaitForSeconds(0.1f);
        profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking! This Will Take Several Minutes...";
        yield return new WaitForSeconds(0.1f);
        profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking! This Will Take Several Minutes";
        yield return new WaitForSeconds(0.1f);
        profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking! This Will Take Several Minutes.";
        yield return new WaitForSeconds(0.1f);
        profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking! This Will Take Several Minutes..";
        yield return new WaitForSeconds(0.1f);
        profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking! This Will Take Several Minutes...";

        if (dirs.Length > 0)
        {
            // The last entry of the returned array is taken as the project, so with several
            // folders present the choice depends on the order GetDirectories returns them in.
            unrealProjectLocation = dirs[dirs.Length - 1];
            yield return new WaitForSeconds(0.1f);
            profilingText.GetComponent<TMP_Text>().text = "Profiler";
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching! This Will Take Several Minutes";
            yield return new WaitForSeconds(0.1f);
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching! This Will Take Several Minutes.";
            yield return new WaitForSeconds(0.1f);
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching! This Will Take Several Minutes..";
            yield return new WaitForSeconds(0.1f);
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching! This Will Take Several Minutes...";
            yield return new WaitForSeconds(0.1f);
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching! This Will Take Several Minutes";
            yield return new WaitForSeconds(0.1f);
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching! This Will Take Several Minutes.";
            yield return new WaitForSeconds(0.1f);
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching! This Will Take Several Minutes..";
            yield return new WaitForSeconds(0.1f);
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching! This Will Take Several Minutes...";
        }
        else
        {
            // Reached only when the Profiler folder has no subfolders; any file whose full path
            // contains ".zip" is treated as an archive.
            string[] zipFiles = Directory.GetFiles(theProfilerDirectory);
            foreach (var thisFile in zipFiles)
            {
                if (thisFile.Contains(".zip"))
                {
                    yield return new WaitForEndOfFrame();
                    profilingSecondaryText.GetComponent<TMP_Text>().text = "Unzipping. This can take some time. The system will appear unresponsive.";
                    // Extraction runs synchronously on the main thread, so rendering stops until
                    // it finishes. This two-argument overload throws if an entry would overwrite
                    // an existing file.
                    System.IO.Compression.ZipFile.ExtractToDirectory(thisFile, theProfilerDirectory);
                    // The expected folder is the archive path minus its extension, e.g.
                    // Profiler/Proj.zip gives Profiler/Proj. The archive is deleted only if that
                    // folder now exists.
                    unrealProjectLocation = Path.Combine(Path.GetDirectoryName(thisFile), Path.GetFileNameWithoutExtension(thisFile));
                    // Check if the directory was created successfully
                    if (System.IO.Directory.Exists(unrealProjectLocation))
                    {
                        // Delete the zip file
                        System.IO.File.Delete(thisFile);
                    }
                }
            }
            profilingText.GetComponent<TMP_Text>().text = "Profiler";
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking! This Will Take Several Minutes";
            yield return new WaitForSeconds(0.1f);
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking! This Will Take Several Minutes.";
            yield return new WaitForSeconds(0.1f);
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking! This Will Take Several Minutes..";
            yield return new WaitForSeconds(0.1f);
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking! This Will Take Several Minutes...";
            yield return new WaitForSeconds(0.1f);
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking! This Will Take Several Minutes";
            yield return new WaitForSeconds(0.1f);
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking! This Will Take Several Minutes.";
            yield return new WaitForSeconds(0.1f);
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking! This Will Take Several Minutes..";
            yield return new WaitForSeconds(0.1f);
            profilingSecondaryText.GetComponent<TMP_Text>().text = "Checking! This Will Take Several Minutes...";
            // Rescans after extraction. If a folder now exists, the last one replaces the path
            // derived from the archive name; otherwise that derived path is used as is.
            dirs = Directory.GetDirectories(theProfilerDirectory, "*", SearchOption.TopDirectoryOnly);
            if (dirs.Length > 0)
            {
                unrealProjectLocation = dirs[dirs.Length - 1];
                yield return new WaitForSeconds(0.1f);
                profilingText.GetComponent<TMP_Text>().text = "Profiler";
                profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching! This Will Take Several Minutes";
                yield return new WaitForSeconds(0.1f);
                profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching! This Will Take Several Minutes.";
                yield return new WaitForSeconds(0.1f);
                profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching! This Will Take Several Minutes..";
                yield return new WaitForSeconds(0.1f);
                profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching! This Will Take Several Minutes...";
                yield return new WaitForSeconds(0.1f);
                profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching! This Will Take Several Minutes";
                yield return new WaitForSeconds(0.1f);
                profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching! This Will Take Several Minutes.";
                yield return new WaitForSeconds(0.1f);
                profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching! This Will Take Several Minutes..";
                yield return new WaitForSeconds(0.1f);
                profilingSecondaryText.GetComponent<TMP_Text>().text = "Launching! This Will Take Several Minutes...";
            }
        }

        // The engine path comes from ApiSystem, while the map path is a fixed location inside the
        // chosen project.
        string unrealLocation = theManager.GetComponent<ApiSystem>().unrealLocation;
        string mapLocation = Path.Combine(unrealProjectLocation, "Content", "Test", "FTEST_Profiler_UE5.umap");
        // Storing both paths on ApiSystem lets later steps reuse the project and map chosen here.
        theManager.GetComponent<ApiSystem>().systemProjectLocation = unrealProjectLocation;
        theManager.GetComponent<ApiSystem>().systemProjectMapLocation = mapLocation;

        // Called directly inside the coroutine, so RunProfiler's work happens within this
        // coroutine step.
        RunProfiler(unrealLocation, unrealProjectLocation, mapLocation);

        yield return null;
    }

    /// <summary>
    /// Runs the check script and then the start script, both under PythonScripts/Combined in the
    /// project, passing the same engine, project and map paths to each.
    /// </summary>
    public void RunProfiler(string unrealLocation, string projectLocation, string mapLocation)
    {
        string thePythonScriptCheck = Path.Combine(projectLocation, "PythonScripts", "Combined", "Scene_Profiler_Test.py");

        ThisSceneProfilerCheckUnreal.ThisSceneProfilerCheckUnrealRun(unrealLocation, projectLocation, mapLocation, thePythonScriptCheck);

        string thePythonScript = Path.Combine(projectLocation, "PythonScripts", "Combined", "Scene_Profiler.py");

        ThisSceneProfilerStartUnreal.ThisSceneProfilerStartUnrealRun(unrealLocation, projectLocation, mapLocation, thePythonScript);

        // Only a call made while no retry loop is running starts ProfileComplete. Calls made by
        // its reruns see reprofile true and return, leaving the running loop to check their
        // output.
        if (!reprofile) StartCoroutine(ProfileComplete());
    }

    /// <summary>
    /// Rewrites the given Python script in place. Each line that begins with one of six variable
    /// names is replaced by a single-quoted assignment of the matching argument; all other lines
    /// are kept unchanged and in order.
    /// </summary>
    public void MakeTheFileUpdates(string thePythonScript, string unrealLocation, string projectLocation, string mapLocation, string pythonScript, string tempFileLocation, string cameraName)
    {

        // Array to hold all lines from the file
        string[] allLines = File.ReadAllLines(thePythonScript);

        List<string> tempLines = new List<string>();
        // Loop through the lines and find the one that starts with "unrealLocation"
        foreach (var line in allLines)
        {
            var theNewLine = line;

            // Matching is by prefix and the first branch wins, so a line such as
            // "unrealLocationOld = 1" is also replaced.
            if (line.StartsWith("unrealLocation"))
            {
                // The engine root becomes the editor binary path, e.g. C:\UE gives
                // C:/UE/Engine/Binaries/Win64/UnrealEditor.exe after the slash replacement below.
                unrealLocation = Path.Combine(unrealLocation, "Engine", "Binaries", "Win64", "UnrealEditor.exe");
                unrealLocation = unrealLocation.Replace("\\", "/");
                // Forward slashes keep backslashes from acting as Python escapes, and each single
                // quote is escaped so the value stays inside the quoted string, e.g. it's becomes
                // it\'s.
                theNewLine = $"unrealLocation = '{unrealLocation.Replace("'", "\\'")}'";
            }
            else if (line.StartsWith("projectLocation"))
            {
                projectLocation = projectLocation.Replace("\\", "/");
                theNewLine = $"projectLocation = '{projectLocation.Replace("'", "\\'")}'";
            }
            else if (line.StartsWith("mapLocation"))
            {
                mapLocation = mapLocation.Replace("\\", "/");
                theNewLine = $"mapLocation = '{mapLocation.Replace("'", "\\'")}'";
            }
            else if (line.StartsWith("tempFileLocation"))
            {
                tempFileLocation = tempFileLocation.Replace("\\", "/");
                theNewLine = $"tempFileLocation = '{tempFileLocation.Replace("'", "\\'")}'";
            }
            else if (line.StartsWith("pythonScript"))
            {
                pythonScript = pythonScript.Replace("\\", "/");
                theNewLine = $"pythonScript = '{pythonScript.Replace("'", "\\'")}'";
            }
            else if (line.StartsWith("cameraName"))
            {
                // The camera name gets the same slash and quote handling as the paths.
                cameraName = cameraName.Replace("\\", "/");
                theNewLine = $"cameraName = '{cameraName.Replace("'", "\\'")}'";
            }
            tempLines.Add(theNewLine);
        }
        // The whole file is overwritten, with lines rejoined using the platform line ending.
        File.WriteAllLines(thePythonScript, tempLines);
    }

    /// <summary>
    /// Checks the CSV output of the last profiler folder and drives the retries, rerunning the
    /// whole progress coroutine after each failed check.
    /// </summary>
    IEnumerator ProfileComplete()
    {
        var getCSV = Path.Combine(Application.persistentDataPath, "Profiler");
        string[] dirs = Directory.GetDirectories(getCSV, "*", SearchOption.TopDirectoryOnly);

        if (dirs.Length > 0)
        {
            string dir = dirs[dirs.Length - 1];
            // CSV output is expected under Saved/Profiling/CSV of that project. If this folder is
            // absent, the check ends without changing the buttons or status text.
            string csvDirectory = Path.Combine(dir, "Saved", "Profiling", "CSV");

            if (!Directory.Exists(csvDirectory))
            {
                Debug.LogError("The CSV directory does not exist: " + csvDirectory);
                yield break;
            }

            int numberOfLoops = 5;
            int currentNumberOfLoops = 0;
            // Setting the flag before the loop marks a retry in progress for RunProfiler and also
            // serves as the loop condition that CheckFileConsistency clears.
            reprofile = true;

            string newestCsvFile = null;

            // Get all CSV files in the directory

            while (reprofile)
            {
                string[] csvFiles = Directory.GetFiles(csvDirectory, "*.csv", SearchOption.TopDirectoryOnly);

                // Find the most recently edited CSV file by file write time
                if (csvFiles.Length > 0)
                {
                    // The newest file by last write time is taken, so each pass checks the most
                    // recent run's output.
                    newestCsvFile = csvFiles.OrderByDescending(file => File.GetLastWriteTime(file)).First();

                    Debug.Log("Newest CSV file: " + newestCsvFile);
                }
                else
                {
                    Debug.LogError("No CSV files found in the directory: " + csvDirectory);
                    yield break;
                }

                // Waiting on the nested coroutine is how its outcome is seen: the result comes
                // back through reprofile rather than a return value.
                yield return StartCoroutine(CheckFileConsistency(newestCsvFile));

                if (!reprofile)
                {
                    theButton.SetActive(false);
                    theNewButton.SetActive(true);
                    profilingText.GetComponent<TMP_Text>().text = "PROFILING COMPLETE";
                    profilingSecondaryText.GetComponent<TMP_Text>().text = "Press next to move on";
                    yield break;
                }

                profilingText.GetComponent<TMP_Text>().text = "PROFILING ISSUE";
                profilingSecondaryText.GetComponent<TMP_Text>().text = "Reprofiling";
                yield return new WaitForSeconds(2f);

                // This rerun calls RunProfiler again, which does not start another ProfileComplete
                // because reprofile is still true.
                yield return StartCoroutine(ProfilingProgressBarCoRoutine());

                // The counter rises after each rerun. With a limit of five, the loop ends right
                // after the fifth rerun, before that rerun's CSV is checked.
                if (++currentNumberOfLoops == numberOfLoops)
                {
                    Debug.LogError("Maximum profiling attempts reached.");
                    reprofile = false;
                    yield break;
                }
            }

        }
        else
        {
            // With no project folder, the progress coroutine runs once and may extract an archive.
            // Because reprofile is still false, its RunProfiler call starts a fresh
            // ProfileComplete, and this one then logs and stops.
            yield return StartCoroutine(ProfilingProgressBarCoRoutine());
            Debug.LogError("No directories found in the profiler directory.");
            yield break;
        }
    }
    /// <summary>
    /// Reports success only by clearing reprofile; any early exit leaves it true, so the caller
    /// retries.
    /// </summary>
    IEnumerator CheckFileConsistency(string filePath)
    {
        // Read the file line by line to check specific conditions
        string[] lines = System.IO.File.ReadAllLines(filePath);

        // Check if the file has the correct number of rows
        if (lines.Length != 723)
        {
            Debug.Log("File inconsistency detected: Incorrect number of rows.");
            yield break;
        }

        // Check conditions on the first column of specific rows
        // Row 722 (index 721) should have "EVENTS"
        // Row 723 (index 722) should have "[HasHeaderRowAtEnd]"
        // Row 1 (index 0) should have "EVENTS"
        if (!CheckRowCondition(lines, 721, "EVENTS") ||
            !CheckRowCondition(lines, 722, "[HasHeaderRowAtEnd]") ||
            !CheckRowCondition(lines, 0, "EVENTS"))
        {
            Debug.Log("File inconsistency detected: Specific row conditions not met.");
            yield break;
        }

        // If all checks pass, then the file is considered consistent
        Debug.Log("File is consistent with specified conditions.");
        reprofile = false;

        yield return null;
    }

    /// <summary>
    /// Compares the text before the first comma exactly and case-sensitively, e.g. "EVENTS,12"
    /// passes for EVENTS but "events" or " EVENTS" fails. rowIndex must be in range, which the
    /// 723-line check before every call ensures.
    /// </summary>
    bool CheckRowCondition(string[] lines, int rowIndex, string expectedValue)
    {
        // Split the row by commas and check the first element
        string[] columns = lines[rowIndex].Split(',');

        return columns.Length > 0 && columns[0].Equals(expectedValue);
    }
}
