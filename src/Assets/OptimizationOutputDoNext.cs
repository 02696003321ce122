/*
 * Runs a per-camera profiling pipeline over the CSV files in the user's CSV folder and shows each
 * step on a shared progress panel. It ends on either a success screen or an optimization-needed
 * screen. WhatToDoNext chooses a local path or a server path. The local path builds the combined
 * frame-timing JSON on disk; the server path uploads, waits and downloads it. Both paths run
 * SetupProject first and then handle each file index in turn. The coroutines pass state through
 * fields rather than return values: the success flag gates every retry loop, jsonFile and jsonInfo
 * hold the matched per-camera asset JSON, and savePath names the combined profile. ProcessData
 * sorts over-budget frames into CPU-bound and GPU-bound sets, ranks polygon counts or texture
 * areas for the assets in those frames, and hands the resulting frame list to ApiCall for saving.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SimpleFileBrowser;
using UnityEngine.SceneManagement;
using System.Linq;
using System;
using static OptimizationOutputDoNext;
using System.IO.Compression;
using System.Drawing;

/// <summary>
/// Expects theCanvas to carry ApiCall and WhereToGoBackToProjectScanner components, and expects the
/// object returned as theManager to carry ApiSystem. Almost every step reaches its panels, IDs and
/// URLs through these components.
/// </summary>
public class OptimizationOutputDoNext : MonoBehaviour
{
    
    /// <summary>
    /// Progress panel shared by every stage. Each step sets the header and subheader text, a Slider
    /// value between 0 and 1 and a matching percent label. For example, a value of 0.3f is shown
    /// with the label "30%".
    /// </summary>
    public GameObject theProcessingPanel;
    public GameObject theProcessingPanelHeader;
    public GameObject theProcessingPanelSubHeader;
    public GameObject theProcessingPanelProgressBar;
    public GameObject theProcessingPanelPercent;

    /// <summary>
    /// One optimization category for a single frame. Number is the sum of the largest contributors
    /// (polygon counts or texel areas, as computed in ProcessData), and Assets lists the AssetInfo
    /// entries read for that frame.
    /// </summary>
    public class OptimizationData
    {
        public int Number { get; set; }
        public List<AssetInfo> Assets { get; set; }
    }

    /// <summary>
    /// The CPU-bound pass in ProcessData fills Polygon and the GPU-bound pass fills Texture. The
    /// category that the creating pass does not fill is left with a Number of 0.
    /// </summary>
    public class OptiNeeded
    {
        public OptimizationData Texture { get; set; }
        public OptimizationData Polygon { get; set; }
    }

    /// <summary>
    /// FrameNumber is the integer key from the combined profile's frame dictionary. The same value,
    /// as a string, is matched against jsonInfo's top-level property names.
    /// </summary>
    public class FrameAsset
    {
        public int FrameNumber { get; set; }
        public OptiNeeded OptiNeeded { get; set; }
    }

    /// <summary>
    /// In the code shown, only GetAllTheData creates these objects, each from one frame/asset entry
    /// of jsonInfo. It sets the four id fields to 0 and OptimizationType to mesh "0" and texture
    /// "0".
    /// </summary>
    public class AssetInfo
    {
        public string actorName { get; set; }
        public string staticMeshName { get; set; }
        public string staticMeshPath { get; set; }
        public Position position { get; set; }
        public Rotation rotation { get; set; }
        public Scale scale { get; set; }
        public int lodLevel { get; set; }
        public double distance { get; set; }
        public double screenSize { get; set; }
        public double precentTri { get; set; }
        public int PolygonCount { get; set; }
        public int company_id { get; set; }
        public int product_id { get; set; }
        public int project_id { get; set; }
        public int asset_id { get; set; }
        public Dictionary<string, string> OptimizationType { get; set; }
        /// <summary>
        /// Keyed by material name. Each entry's Textures dictionary is keyed by the texture
        /// property name under that material.
        /// </summary>
        public Dictionary<string, MaterialWithTexture> materialWithTexture { get; set; }
    }

    /// <summary>
    /// Position, Rotation and Scale receive the matching JSON sub-objects as doubles, one component
    /// at a time. Rotation reads yaw, pitch and roll by those names.
    /// </summary>
    public class Position
    {
        public double x { get; set; }
        public double y { get; set; }
        public double z { get; set; }
    }

    public class Rotation
    {
        public double pitch { get; set; }
        public double yaw { get; set; }
        public double roll { get; set; }
    }

    public class Scale
    {
        public double x { get; set; }
        public double y { get; set; }
        public double z { get; set; }
    }


    /// <summary>
    /// textureSize is stored as the raw string. The GPU-bound pass in ProcessData expects width and
    /// height joined by an underscore, such as "2048_1024".
    /// </summary>
    public class TextureInfo
    {
        public string textureName { get; set; }
        public string texturePath { get; set; }
        public string textureParam { get; set; }
        public string textureSize { get; set; }
    }

    public class MaterialWithTexture
    {
        public Dictionary<string, TextureInfo> Textures { get; set; }
    }

    public string CSVOutput;
    public GameObject TheDropdown;
    public GameObject profilesSystem;
    /// <summary>
    /// SetupProject sets unrealProjectFilePath to the newest CSV under the first Profiler
    /// subfolder's Saved/Profiling/CSV. UploadData sends that file with every camera's upload.
    /// </summary>
    public string unrealProjectFilePath;
    public string clientProjectFilePath;

    /// <summary>
    /// OnDropdownOptionChanged copies these from the selected profile, and UploadData puts them in
    /// its query string. They stay null until a real option is picked, and null concatenates as an
    /// empty string in the URL.
    /// </summary>
    private string companyID;
    private string locationID;
    private string stageID;

    public GameObject theCanvas;
    public GameObject theManager;
    /// <summary>
    /// Parsed body of the upload response. DownloadData reads its "endpoint" entry to build the
    /// download URL, so an upload must succeed before a download can start.
    /// </summary>
    private Dictionary<string, object> theOutputFromTheEndpoint;

    /// <summary>
    /// SetupProject copies userId and oneTimeToken from ApiSystem and fixes version to "5". All
    /// three go into the upload URL, and userId and oneTimeToken also go into the download URL.
    /// </summary>
    private string userId;
    private string oneTimeToken;
    private string version;
    
    public List<Dictionary<string, string>> profilingJsonData;
    public bool projectPlugins;
    /// <summary>
    /// Result of GetFrameDuration, with "cpuBound" and "gpuBound" maps from frame number to
    /// totalTimeinMS and MSOver. The maps are stored as object values, so readers must cast them
    /// back to Dictionary&lt;int, Dictionary&lt;string, float&gt;&gt;.
    /// </summary>
    private Dictionary<string, object> boundFrames;
    /// <summary>
    /// OnEnable clears these request flags each time the component is enabled.
    /// </summary>
    public bool Upload;
    public bool Download;
    public bool GetProfilingData;
    public bool ProcessCPU;
    public bool ProcessGPU;

    /// <summary>
    /// Per-camera asset JSON parsed by UploadData or ProcessDataLocally. Its top-level keys are
    /// frame numbers as strings, and each maps asset names to asset data. ProcessData reads it, so
    /// the same camera's JSON must be parsed before ProcessData runs.
    /// </summary>
    private JObject jsonInfo;

    /// <summary>
    /// Path of the current camera's combined profile. DownloadData or TestLocallyProcessedData sets
    /// it, and ProcessData reads it.
    /// </summary>
    public string savePath;
    /// <summary>
    /// Rebuilt on every ProcessData pass. The list is handed to ApiCall only when it has at least
    /// one entry.
    /// </summary>
    private List<FrameAsset> frameAssets;
    /// <summary>
    /// SetupProject sets this true for the whole run. ProcessData clears it whenever a camera
    /// yields frame assets, so a single such camera sends MoveOn to the optimization error screen.
    /// </summary>
    private bool EverythingGood;

    private int thisversion;

    private int thisCompanyID;
    private int thisLocationID;
    private int thisStageID;

    /// <summary>
    /// Raised at the end of a completed SetupProject. UploadFileCoRoutine polls it before
    /// uploading.
    /// </summary>
    private bool setupStartedFinished = false;
    /// <summary>
    /// Path of the matched per-camera JSON. Its file name, without the "CameraTest_Sequence_"
    /// prefix and the ".json" extension, names every output file. For example,
    /// CameraTest_Sequence_2.json gives 2_CombinedProfileData.json and 2_frameData.json.
    /// </summary>
    private string jsonFile = "";
    private string clientProjectPath;
    /// <summary>
    /// Shared completion flag: each step coroutine sets or clears it, and the callers repeat a step
    /// until it reads true. Two pipelines running at once would share this flag and every other
    /// state field.
    /// </summary>
    private bool success = false;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnEnable()
    {
        Upload = false;
        Download = false;
        GetProfilingData = false;
        ProcessCPU = false;
        ProcessGPU = false;
    }

    /// <summary>
    /// Entry point. The scene named ProjectScanner_LOCAL runs the local pipeline, and any other
    /// scene runs the upload/download pipeline.
    /// </summary>
    public void WhatToDoNext()
    {
        if (SceneManager.GetActiveScene().name == "ProjectScanner_LOCAL")
        {
            StartCoroutine(ProcessLocally());
        }
        else
        {
            StartCoroutine(SetupAndExecute());
        }
    }

    /// <summary>
    /// Local path for each file index in order: build the combined profile from the CSV, confirm
    /// the file exists, then analyze it. Each stage repeats until success comes back true, and
    /// MoveOn then runs with the file count.
    /// </summary>
    private IEnumerator ProcessLocally()
    {
        yield return StartCoroutine(SetupProject());
        // Every step lists the folder again and picks its file by index. The folder's contents
        // must therefore not change during a run, or index i may point to a different camera.
        String[] filesInDirectory = System.IO.Directory.GetFiles(clientProjectPath); // Get all files in the directory

        for (int i = 0; i < filesInDirectory.Length; i++)
        {
            bool processed = false;
            while (!processed)
            {
                // ProcessDataLocally clears success at its start and sets it only at the end. An
                // early exit, such as a missing JSON folder or unreadable or invalid JSON, makes
                // this loop run it again.
                yield return StartCoroutine(ProcessLocallyCoRoutine(i));
                processed = success;
            }

            bool tested = false;
            while (!tested)
            {
                yield return StartCoroutine(TestLocallyProcessedData(i));
                tested = success;
            }

            bool dataProcessed = false;
            while (!dataProcessed)
            {
                yield return StartCoroutine(ProcessData(i));
                dataProcessed = success;
            }
        }

        yield return StartCoroutine(MoveOn(filesInDirectory.Length));
    }

    private IEnumerator ProcessLocallyCoRoutine(int currentNumber)
    {
        yield return StartCoroutine(ProcessDataLocally(currentNumber));
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Server path for each file: upload, a fixed one-second pause, download, then analyze. success
    /// is cleared before each stage, so a true value left by the previous stage cannot skip the
    /// next one.
    /// </summary>
    private IEnumerator SetupAndExecute()
    {
        yield return StartCoroutine(SetupProject());
        String[] filesInDirectory = System.IO.Directory.GetFiles(clientProjectPath); // Get all files in the directory

        for (int i = 0; i < filesInDirectory.Length; i++)
        {

            success = false;
            while (!success)
            {
                // UploadData leaves success false after a connection or protocol error or an early
                // exit, so this loop uploads the same file again.
                yield return StartCoroutine(UploadFileCoRoutine(i));
            }

            success = false;
            while (!success)
            {
                yield return StartCoroutine(WaitForAsset());
            }

            success = false;
            while (!success)
            {
                yield return StartCoroutine(DownloadData(i));
            }

            success = false;
            while (!success)
            {
                yield return StartCoroutine(ProcessData(i));
            }
        }

        yield return StartCoroutine(MoveOn(filesInDirectory.Length));

    }

    /// <summary>
    /// Sets success after a one-second pause. It serves as the fixed gap between upload and
    /// download.
    /// </summary>
    private IEnumerator WaitForAsset()
    {
        yield return new WaitForSeconds(1);
        success = true;
    }

    /// <summary>
    /// Waits one second, then sets success to true.
    /// </summary>
    private IEnumerator LocallyProcessData()
    {
        yield return new WaitForSeconds(1);
        success = true;
    }

    /// <summary>
    /// Charges the user, resets the run state, finds the newest profiler CSV, locates the
    /// per-camera CSV folder and deletes earlier JSON outputs. It sets setupStartedFinished and
    /// EverythingGood only when every step gets through.
    /// </summary>
    private IEnumerator SetupProject()
    {
        string projectName = "";
        string mapName = "";
        bool defaults = false;

        // theManager is first taken from ApiCall to read the project and map locations. It is
        // taken again from WhereToGoBackToProjectScanner once payment has succeeded.
        theManager = this.theCanvas.GetComponent<ApiCall>().theManager;

        // Any exception while reading the two locations, such as one from a missing ApiSystem
        // component, ends in the catch. The run then shows the restart message below.
        try
        {
            projectName = Path.GetFileName(theManager.GetComponent<ApiSystem>().projectLocation);
            mapName = Path.GetFileName(theManager.GetComponent<ApiSystem>().mapLocation);
            defaults = true;
        }
        catch
        {
            defaults = false;
        }

        if (defaults)
        {
            
            // Charges for the run before any upload starts. paymentSuccessful is read only after
            // the ChargeUser coroutine has finished.
            yield return StartCoroutine(this.theManager.GetComponent<ApiSystem>().ChargeUser(projectName, "diag", mapName));
            
            // When payment fails, this shows the payment settings, waits three seconds and
            // replaces the placeholder text. It then returns without setting setupStartedFinished.
            if (!this.theManager.GetComponent<ApiSystem>().paymentSuccessful)
            {
                this.theCanvas.GetComponent<WhereToGoBackToProjectScanner>().PaymentSettings.SetActive(true);

                yield return new WaitForSeconds(3);
                
                this.theCanvas.GetComponent<WhereToGoBackToProjectScanner>().PaymentSettings.GetComponent<CheckUserHasCards>().noCardPlaceHolderWords.GetComponent<TMP_Text>().text = "Insufficient Credits";
                
                this.theCanvas.GetComponent<WhereToGoBackToProjectScanner>().PaymentSettings.GetComponent<CheckUserHasCards>().noCardPlaceHolderWords.SetActive(true);
                yield break;
            }
             
        }
        else if(!defaults)
        {
            // A setup failure also ends here and leaves setupStartedFinished and EverythingGood
            // unchanged.
            this.theCanvas.GetComponent<WhereToGoBackToProjectScanner>().OutputScreen.GetComponent<GetAllTheProfilesAvalable>().noProfiles.GetComponent<TMP_Text>().text = "SOMETHING HAPPENED RESTART SYSTEM!";

            this.theCanvas.GetComponent<WhereToGoBackToProjectScanner>().OutputScreen.GetComponent<GetAllTheProfilesAvalable>().noProfiles.SetActive(true);
            yield break;
        }

        theProcessingPanel.SetActive(true);
        theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Uploading";
        theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = "Getting Newest Files For Upload";
        theProcessingPanelProgressBar.GetComponent<Slider>().value = 0;
        theProcessingPanelPercent.GetComponent<TMP_Text>().text = 0 + "%";

        UnityEngine.Debug.Log("get data for upload");
        theManager = this.theCanvas.GetComponent<WhereToGoBackToProjectScanner>().theManager;
        userId = theManager.GetComponent<ApiSystem>().userID;
        oneTimeToken = theManager.GetComponent<ApiSystem>().oneTimeLogin;
        version = "5";

        // Uses the first subfolder that GetDirectories returns under persistentDataPath/Profiler.
        // If that folder has no subfolders, directories[0] throws.
        string[] directories = System.IO.Directory.GetDirectories(Application.persistentDataPath + "/Profiler/", "*", SearchOption.TopDirectoryOnly);

        string unrealProjectLocation = directories[0] + "/Saved/Profiling/CSV/";

        // clientProjectPath is the folder of per-camera CSVs that every later stage indexes into.
        // Backslashes are converted to forward slashes.
        clientProjectPath = theManager.GetComponent<ApiSystem>().theUserCSVLocation;
        clientProjectPath = clientProjectPath.Replace("\\", "/");

        // GetNewestFile returns null when the folder has no CSV or cannot be read.
        unrealProjectFilePath = GetNewestFile(unrealProjectLocation, "*.csv");

        List<List<FrameAsset>> frameAssetsList = new List<List<FrameAsset>>();
        

        string saveLocation = Application.persistentDataPath;

        //This goes and looks for every frame data JSON file and delete it all
        string[] files = System.IO.Directory.GetFiles(saveLocation, "*.json", SearchOption.TopDirectoryOnly);
        foreach (string file in files)
        {
            // Removes the top-level JSON outputs of earlier runs, where ProcessData(string,
            // JObject) and DownloadData write, so the existence check in TestLocallyProcessedData
            // only finds files written during this run.
            System.IO.File.Delete(file);
        }

        yield return new WaitForSeconds(0.2f);
        theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Uploading";
        theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = "Files Found";
        theProcessingPanelProgressBar.GetComponent<Slider>().value = 1;
        theProcessingPanelPercent.GetComponent<TMP_Text>().text = 100 + "%";

        // EverythingGood starts each run as true, and only ProcessData clears it.
        EverythingGood = true;
        setupStartedFinished = true;
    }

    /// <summary>
    /// Polls every 0.1 s until SetupProject has finished, then performs one upload attempt for the
    /// given index.
    /// </summary>
    private IEnumerator UploadFileCoRoutine(int currentNumber)
    {
        while(setupStartedFinished != true)
        {
            yield return new WaitForSeconds(0.1f);
        }
        yield return StartCoroutine(UploadData(currentNumber));
    }

    /// <summary>
    /// Uploads every file from currentNumber to the end, retrying each one after a one-second pause
    /// until success is true. It then calls MoveOn with the starting index.
    /// </summary>
    private IEnumerator LoopThroughTheClientFiles(int currentNumber)
    {
        String[] filesInDirectory = System.IO.Directory.GetFiles(clientProjectPath); // Get all files in the directory
        
        for (int i = currentNumber; i < filesInDirectory.Length; i++) // Loop through each file
        {
            String filePath = filesInDirectory[i];
            success = false;
            while (!success)
            {
                yield return StartCoroutine(UploadData(i));
                
                if(success == false)
                {
                    yield return new WaitForSeconds(1);
                }
            }
        }

        yield return StartCoroutine(MoveOn(currentNumber));
    }

    /// <summary>
    /// Local counterpart of UploadData. It pairs the camera CSV with its asset JSON, parses the
    /// JSON into jsonInfo and writes the combined profile itself, with no network call.
    /// </summary>
    private IEnumerator ProcessDataLocally(int currentNumber)
    {
        success = false;
        String[] filesInDirectory = System.IO.Directory.GetFiles(clientProjectPath); // Get all files in the directory
        string clientFilePathfile = filesInDirectory[currentNumber];

        yield return new WaitForSeconds(1);
        theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Processing Locally";
        theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = "Camera " + currentNumber.ToString();
        theProcessingPanelProgressBar.GetComponent<Slider>().value = 0;
        theProcessingPanelPercent.GetComponent<TMP_Text>().text = 0 + "%";

        // The CSV's creation time is the key used to pair it with its asset JSON.
        DateTime csvFileTime = File.GetCreationTime(clientFilePathfile);

        // Get the parent directory of the CSV file
        string parentDirectory = Directory.GetParent(clientProjectPath).FullName;

        // Set the JSON directory as a subfolder in the parent directory
        string jsonDirectory = Path.Combine(parentDirectory, "JSON");

        yield return new WaitForSeconds(0.2f);
        theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Processing Locally";
        theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = "Files Found";
        theProcessingPanelProgressBar.GetComponent<Slider>().value = 0.1f;
        theProcessingPanelPercent.GetComponent<TMP_Text>().text = 10 + "%";
        string[] jsonFiles;
        try
        {
            jsonFiles = Directory.GetFiles(jsonDirectory, "*.json");
            // Picks the JSON whose creation time is closest to the CSV's, before or after it. For
            // example, a CSV created at 10:00:00 with JSONs at 09:59:58 and 10:00:05 gives the
            // first one (2 s versus 5 s). GetFiles on a missing folder or First on an empty one
            // throws into the catch.
            jsonFile = jsonFiles.OrderBy(f => Math.Abs((File.GetCreationTime(f) - csvFileTime).TotalSeconds)).First();
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.Log("An error occurred: " + ex.Message);
            yield break;
        }

        jsonFile = jsonFile.Replace("\\", "/");

        yield return new WaitForSeconds(0.5f);
        theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Processing Locally";
        theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = "Camera " + currentNumber.ToString();
        theProcessingPanelProgressBar.GetComponent<Slider>().value = 0.3f;
        theProcessingPanelPercent.GetComponent<TMP_Text>().text = 30 + "%";

        string projectProfilerDataJSON = "";

        try
        {
            projectProfilerDataJSON = File.ReadAllText(jsonFile);
        }

        catch (Exception ex)
        {
            UnityEngine.Debug.Log("An error occurred: " + ex.Message);
            yield break;
        }
        yield return null;

        JObject rootJObject = new JObject();

        try
        {
            // The parsed object stays in the jsonInfo field for the later ProcessData(int) call on
            // this camera.
            jsonInfo = JObject.Parse(projectProfilerDataJSON);
        }
        catch (JsonException ex)
        {
            UnityEngine.Debug.Log("An error occurred while deserializing the JSON: " + ex.Message);
            yield break;
        }

        yield return new WaitForSeconds(0.5f);
        theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Processing Locally";
        theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = "Camera " + currentNumber.ToString();
        theProcessingPanelProgressBar.GetComponent<Slider>().value = 0.7f;
        theProcessingPanelPercent.GetComponent<TMP_Text>().text = 70 + "%";

        // Calls the synchronous overload that writes the combined profile. success is set only
        // after it returns, so an exception there ends this coroutine with success still false.
        ProcessData(clientFilePathfile, jsonInfo);

        theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Processing Locally";
        theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = "Camera " + currentNumber.ToString() + " Finished Processing";
        theProcessingPanelProgressBar.GetComponent<Slider>().value = 1f;
        theProcessingPanelPercent.GetComponent<TMP_Text>().text = 100 + "%";

        success = true;
        yield return new WaitForSeconds(2f);
    }

    /// <summary>
    /// Turns the camera CSV into the combined profile: one dictionary per data row holding
    /// FrameTime, GameThreadTime and GPUTime. The output file is named from the jsonFile field.
    /// </summary>
    private void ProcessData(string clientFilePath, JObject jsonInfo)
    {
        // Each frame (data row) of the camera's CSV profile: its FrameTime, GameThreadTime and GPUTime
        string[] lines = File.ReadAllLines(clientFilePath);
        // The first line is the header. Columns are found by name, so their order in the CSV does
        // not matter.
        string[] header = lines[0].Split(',');
        Dictionary<string, Dictionary<string, string>> frames = new Dictionary<string, Dictionary<string, string>>();
        foreach (string line in lines.Skip(1))
        {
            string[] cells = line.Split(',');
            // Reading stops at the first row that repeats the header, whose first cell starts with
            // "[", or whose cell count differs from the header's. All later rows are ignored; for
            // example, with a 40-column header, a 3-cell row ends the scan.
            if (line == lines[0] || cells[0].StartsWith("[") || cells.Length != header.Length)
            {
                break;
            }
            Dictionary<string, string> stats = new Dictionary<string, string>();
            // Only these three columns are kept, and a missing column is left out of the row.
            // GetFrameDuration skips a row without FrameTime. A row without GameThreadTime or
            // GPUTime throws inside GetFrameDuration's try and is dropped there.
            foreach (string column in new[] { "FrameTime", "GameThreadTime", "GPUTime" })
            {
                if (Array.IndexOf(header, column) >= 0)
                {
                    stats[column] = cells[Array.IndexOf(header, column)];
                }
            }
            // Keys are the running row count as strings, "0", "1" and so on, which
            // GetFrameDuration parses back into frame numbers.
            frames[frames.Count.ToString()] = stats;
        }
        string file = Path.GetFileName(jsonFile).Replace("CameraTest_Sequence_", "").Replace(".json", "");
        // Wrapped in a one-element list to match the shape that ProcessData(int) deserializes and
        // reads with [0].
        File.WriteAllText(Application.persistentDataPath + "/" + file + "_CombinedProfileData.json", JsonConvert.SerializeObject(new List<Dictionary<string, Dictionary<string, string>>> { frames }));
    }

    /// <summary>
    /// For one camera index: pairs the CSV with its asset JSON, parses the JSON into jsonInfo, then
    /// posts both CSVs. The response is stored for DownloadData, and success is set only when the
    /// request succeeds.
    /// </summary>
    private IEnumerator UploadData(int currentNumber)
    {
        String[] filesInDirectory = System.IO.Directory.GetFiles(clientProjectPath); // Get all files in the directory
        string clientFilePathfile = filesInDirectory[currentNumber];

        yield return new WaitForSeconds(1);
        theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Uploading";
        theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = "Camera " + currentNumber.ToString();
        theProcessingPanelProgressBar.GetComponent<Slider>().value = 0;
        theProcessingPanelPercent.GetComponent<TMP_Text>().text = 0 + "%";

        DateTime csvFileTime = File.GetCreationTime(clientFilePathfile);

        // The user id, one-time token, version and the three profile IDs all travel in the query
        // string.
        var url = theManager.GetComponent<ApiSystem>().apiURL + "/apps/unreal-engine-profiler/process?user_id=" + userId + "&one_time_token=" + oneTimeToken + "&version=" + version + "&companyID=" + companyID + "&locationID=" + locationID + "&stageID=" + stageID;

        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();

        unrealProjectFilePath = unrealProjectFilePath.Replace("\\", "/");
        // Builds two multipart file parts, both sent as text/csv. The first is the newest profiler
        // CSV found in SetupProject, and the second is this camera's CSV.
        formData.Add(new MultipartFormFileSection("unreal_project", File.ReadAllBytes(unrealProjectFilePath), Path.GetFileName(unrealProjectFilePath), "text/csv"));
        
        string unityProject = clientFilePathfile.Replace("\\", "/");
        formData.Add(new MultipartFormFileSection("client_project", File.ReadAllBytes(unityProject), Path.GetFileName(clientFilePathfile), "text/csv"));

        // Get the parent directory of the CSV file
        string parentDirectory = Directory.GetParent(clientProjectPath).FullName;

        // Set the JSON directory as a subfolder in the parent directory
        string jsonDirectory = Path.Combine(parentDirectory, "JSON");

        yield return new WaitForSeconds(0.2f);
        theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Uploading";
        theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = "Camera " + currentNumber.ToString();
        theProcessingPanelProgressBar.GetComponent<Slider>().value = 0.1f;
        theProcessingPanelPercent.GetComponent<TMP_Text>().text = 10 + "%";
        string[] jsonFiles;
        try
        {
            jsonFiles = Directory.GetFiles(jsonDirectory, "*.json");
            // Uses the same nearest-creation-time pairing as ProcessDataLocally. jsonFile is set
            // here and later names the downloaded file.
            jsonFile = jsonFiles.OrderBy(f => Math.Abs((File.GetCreationTime(f) - csvFileTime).TotalSeconds)).First();
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.Log("An error occurred: " + ex.Message);
            yield break;
        }

        jsonFile = jsonFile.Replace("\\", "/");

        yield return new WaitForSeconds(0.5f);
        theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Uploading";
        theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = "Camera " + currentNumber.ToString();
        theProcessingPanelProgressBar.GetComponent<Slider>().value = 0.3f;
        theProcessingPanelPercent.GetComponent<TMP_Text>().text = 30 + "%";

        string projectProfilerDataJSON = "";

        try
        {
            projectProfilerDataJSON = File.ReadAllText(jsonFile);
        }

        catch (Exception ex)
        {
            UnityEngine.Debug.Log("An error occurred: " + ex.Message);
            yield break;
        }
        yield return null;

        JObject rootJObject = new JObject();

        try
        {
            // jsonInfo is parsed before the post, so a camera whose JSON fails to parse is never
            // sent and the caller retries it.
            jsonInfo = JObject.Parse(projectProfilerDataJSON);
        }
        catch (JsonException ex)
        {
            UnityEngine.Debug.Log("An error occurred while deserializing the JSON: " + ex.Message);
            yield break;
        }

        yield return new WaitForSeconds(0.5f);
        theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Uploading";
        theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = "Camera " + currentNumber.ToString();
        theProcessingPanelProgressBar.GetComponent<Slider>().value = 0.7f;
        theProcessingPanelPercent.GetComponent<TMP_Text>().text = 70 + "%";

        //Upload Data for processing
        using (UnityWebRequest www = UnityWebRequest.Post(url, formData))
        {

            // Send the request and wait for a response
            yield return www.SendWebRequest();

            // Only connection and protocol errors count as failure. Any other completed result,
            // including a data processing error, goes to the else branch.
            if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
            {
                UnityEngine.Debug.Log(www.error);
                success = false;
            }
            else
            {
                // Request was successful
                UnityEngine.Debug.Log("Upload complete!");
                // The response body must be a JSON object, and its "endpoint" value is needed by
                // DownloadData.
                theOutputFromTheEndpoint = JsonConvert.DeserializeObject<Dictionary<string, object>>(www.downloadHandler.text);

                yield return new WaitForSeconds(1f);
                theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Uploading";
                theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = "Camera " + currentNumber.ToString() + " Finished Uploading";
                theProcessingPanelProgressBar.GetComponent<Slider>().value = 1f;
                theProcessingPanelPercent.GetComponent<TMP_Text>().text = 100 + "%";

                success = true;
            }
        }
        yield return new WaitForSeconds(2f);
    }

    /// <summary>
    /// Polls the download URL until a complete body arrives, then saves it to savePath as this
    /// camera's combined profile.
    /// </summary>
    private IEnumerator DownloadData(int currentNumber )
    {
        success = false;
        while (success == false)
        {
            theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Connecting to Server";
            theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = "Waiting for Camera " + currentNumber.ToString() + " download";
            theProcessingPanelProgressBar.GetComponent<Slider>().value = 0;
            theProcessingPanelPercent.GetComponent<TMP_Text>().text = 0 + "%";

            // The URL is built from the "endpoint" value of the last upload response, so it always
            // refers to the camera that was uploaded most recently.
            var downloadUrl = theManager.GetComponent<ApiSystem>().apiURL + "/apps/unreal-engine-profiler/users/" + userId + "/location/" + theOutputFromTheEndpoint["endpoint"] + "?one_time_token=" + oneTimeToken;

            using (UnityWebRequest request = UnityWebRequest.Get(downloadUrl))
            {
                yield return request.SendWebRequest();

                // Any non-success result waits one second and requests again.
                if (request.result != UnityWebRequest.Result.Success)
                {
                    yield return new WaitForSeconds(1f);
                    continue;
                }

                yield return new WaitForSeconds(1f);
                theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Connecting to Server";
                theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = "Waiting for Camera " + currentNumber.ToString() + " download";
                theProcessingPanelProgressBar.GetComponent<Slider>().value = 0.8f;
                theProcessingPanelPercent.GetComponent<TMP_Text>().text = 80 + "%";

                // Check if the connection was closed or interrupted
                string contentLength = request.GetResponseHeader("Content-Length");
                long expectedFileSize;
                // When a Content-Length header is present and parses, the received byte count must
                // match it. For example, a header of 52000 with 40960 bytes received triggers a
                // retry. A missing or unparsable header skips the check.
                if (contentLength != null && long.TryParse(contentLength, out expectedFileSize) && expectedFileSize != request.downloadedBytes)
                {
                    // Connection was closed or interrupted, retry the request
                    UnityEngine.Debug.Log(string.Format("Downloaded data size ({0} bytes) does not match expected file size ({1} bytes).", request.downloadedBytes, expectedFileSize));
                    yield return new WaitForSeconds(1f);
                    continue;
                }

                // Uses the same name rule as ProcessData(string, JObject), so both paths produce
                // the same file name for a camera.
                string file = Path.GetFileName(jsonFile).Replace("CameraTest_Sequence_", "").Replace(".json", "");
                System.Console.WriteLine(file);

                savePath = Application.persistentDataPath + "/" + file + "_CombinedProfileData.json";
                File.WriteAllBytes(savePath, request.downloadHandler.data);
                UnityEngine.Debug.Log("File downloaded and saved to " + savePath);
                theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Connected to Server";
                theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = "Profile Camera " + currentNumber.ToString() + " download";
                theProcessingPanelProgressBar.GetComponent<Slider>().value = 1f;
                theProcessingPanelPercent.GetComponent<TMP_Text>().text = 100 + "%";
                yield return new WaitForSeconds(2);
                success = true;
            }

            // After a successful save this still waits five seconds before the loop test ends the
            // loop, and then two more seconds below.
            yield return new WaitForSeconds(5f);
        }
        yield return new WaitForSeconds(2);
    }

    /// <summary>
    /// Local-path check that the combined profile for the current jsonFile exists. It retries every
    /// two seconds until the file appears, then sets savePath and success.
    /// </summary>
    private IEnumerator TestLocallyProcessedData(int currentNumber)
    {
        success = false;
        while (success == false)
        {
            theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Testing Locally Processed Data";
            theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = "Waiting for Camera " + currentNumber.ToString() + " data";
            theProcessingPanelProgressBar.GetComponent<Slider>().value = 0;
            theProcessingPanelPercent.GetComponent<TMP_Text>().text = 0 + "%";
            
            yield return new WaitForSeconds(1f);

            string file = Path.GetFileName(jsonFile).Replace("CameraTest_Sequence_", "").Replace(".json", "");

            // savePath is rebuilt from jsonFile with the same rule ProcessData(string, JObject)
            // used to name its output, so the two must stay in step.
            savePath = Application.persistentDataPath + "/" + file + "_CombinedProfileData.json";

            // Check if the file exists
            if (!File.Exists(savePath))
            {
                UnityEngine.Debug.Log("File " + savePath + " does not exist. Retrying...");
                yield return new WaitForSeconds(1f);
                continue;
            }

            // Read the file content
            byte[] fileData = File.ReadAllBytes(savePath);

            // Check if the file data size matches the expected size
            long expectedSize = fileData.Length;
            yield return new WaitForSeconds(1f);
            theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Testing Locally Processed Data";
            theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = "Checking Camera " + currentNumber.ToString() + " data size";
            theProcessingPanelProgressBar.GetComponent<Slider>().value = 0.8f;
            theProcessingPanelPercent.GetComponent<TMP_Text>().text = 80 + "%";

            if (fileData.Length != expectedSize)
            {
                UnityEngine.Debug.Log(string.Format("Data size ({0} bytes) does not match expected size ({1} bytes).", fileData.Length, expectedSize));
                yield return new WaitForSeconds(1f);
                continue;
            }
            else
            {
                UnityEngine.Debug.Log("File data size matches expected size. Processing...");

                yield return new WaitForSeconds(1f);
                theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Testing Locally Processed Data";
                theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = "Camera " + currentNumber.ToString() + " data size valid";
                theProcessingPanelProgressBar.GetComponent<Slider>().value = 1f;
                theProcessingPanelPercent.GetComponent<TMP_Text>().text = 100 + "%";

                yield return new WaitForSeconds(2);
                success = true;
                break;
            }
        }
        yield return new WaitForSeconds(2);
    }

    /// <summary>
    /// Analyzes one camera. Over-budget frames are split into CPU-bound and GPU-bound sets, and
    /// each frame is scored from the assets recorded for it in jsonInfo. The resulting FrameAsset
    /// list is handed to ApiCall when it is not empty.
    /// </summary>
    private IEnumerator ProcessData(int currentNumber)
    {
        
        success = false;
        while (success == false)
        {
            savePath = savePath.Replace("\\", "/");
            // Reads the combined profile at savePath. If the file is missing, this throws and ends
            // the coroutine with success false.
            string fileContent = File.ReadAllText(savePath).Trim();

            theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Processing Data";
            theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = "Profile Camera " + currentNumber.ToString() + " processing";
            theProcessingPanelProgressBar.GetComponent<Slider>().value = 0;
            theProcessingPanelPercent.GetComponent<TMP_Text>().text = 0 + "%";

            yield return new WaitForSeconds(1);
            List<Dictionary<string, Dictionary<string, string>>> theClientProfilingData = JsonConvert.DeserializeObject<List<Dictionary<string, Dictionary<string, string>>>>(fileContent);
            // An fps of 30 gives GetFrameDuration a budget of 1000 / 30 ≈ 33.33 ms per frame.
            int fps = 30;
            boundFrames = GetFrameDuration(fps, theClientProfilingData[0]);

            frameAssets = new List<FrameAsset>();

            Dictionary<int, Dictionary<string, float>> cpuFrames = (Dictionary<int, Dictionary<string, float>>)boundFrames["cpuBound"];

            theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Processing Data";
            theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = "Profile Camera " + currentNumber.ToString() + " processing";
            theProcessingPanelProgressBar.GetComponent<Slider>().value = 0.1f;
            theProcessingPanelPercent.GetComponent<TMP_Text>().text = 10 + "%";
            yield return new WaitForSeconds(1);
            Dictionary<string, string> framesDictionary = new Dictionary<string, string>();

            foreach (KeyValuePair<int, Dictionary<string, float>> keyValuePair in cpuFrames)
            {
                var theOver = keyValuePair.Value["MSOver"];
                int top = 0;

                // MSOver decides how many of the largest assets count. Below 10 ms over gives 2,
                // each further 5 ms adds one up to 10 below 50, and 50 or more gives 0. For
                // example, 12.5 ms over gives 3.
                if (theOver < 0)
                {
                    top = 1;
                }
                else if (theOver < 10)
                {
                    top = 2;
                }
                else if (theOver < 15)
                {
                    top = 3;
                }
                else if (theOver < 20)
                {
                    top = 4;
                }
                else if (theOver < 25)
                {
                    top = 5;
                }
                else if (theOver < 30)
                {
                    top = 6;
                }
                else if (theOver < 35)
                {
                    top = 7;
                }
                else if (theOver < 40)
                {
                    top = 8;
                }
                else if (theOver < 45)
                {
                    top = 9;
                }
                else if (theOver < 50)
                {
                    top = 10;
                }
                else
                {
                    top = 0;
                }

                // Create a list to hold PolygonCounts
                List<int> PolygonCounts = new List<int>();
                List<AssetInfo> theAllData = new List<AssetInfo>();

                
                // Looks through jsonInfo's top-level properties for the one named like this frame.
                // For example, key 17 matches property "17". A frame with no matching property
                // gets empty lists and a sum of 0.
                foreach (JProperty property in jsonInfo.Children().OfType<JProperty>())
                {
                    string frame = property.Name;
                    if (frame == keyValuePair.Key.ToString())
                    {
                        foreach (JProperty valueProperty in jsonInfo[frame].Children().OfType<JProperty>())
                        {
                            string asset = valueProperty.Name;

                            var jtoken = jsonInfo[frame][asset];

                            // An asset without PolygonCount adds no count. Because GetAllTheData
                            // returns null for it, it adds no AssetInfo either.
                            if (jtoken["PolygonCount"] == null)
                            {
                                UnityEngine.Debug.Log("PolygonCount is null for frame: " + frame + ", asset: " + asset);
                            }
                            else
                            {
                                int PolygonCount = jtoken["PolygonCount"].Value<int>();
                                PolygonCounts.Add(PolygonCount);
                            }

                            AssetInfo allData = GetAllTheData(jsonInfo, frame, asset);

                            if (allData == null)
                            {
                                UnityEngine.Debug.Log("allData is null for frame: " + frame + ", asset: " + asset);
                            }
                            else
                            {
                                theAllData.Add(allData);
                            }

                        }
                    }
                }

                // Sums the largest top counts. For example, top 3 over 500, 2000, 800 and 1200
                // gives 2000 + 1200 + 800 = 4000. Take returns fewer items when the frame has
                // fewer assets, and a top of 0 gives a sum of 0.
                int sum = PolygonCounts.OrderByDescending(n => n).Take(top).ToList().Sum();

                // For CPU-bound frames, Texture and Polygon share the same Assets list instance,
                // and Texture.Number stays 0.
                OptiNeeded opti = new OptiNeeded
                {
                    Texture = new OptimizationData
                    {
                        Number = 0,
                        Assets = theAllData
                    },
                    Polygon = new OptimizationData
                    {
                        Number = sum,
                        Assets = theAllData
                    }
                };
                FrameAsset frameAsset = new FrameAsset
                {
                    FrameNumber = keyValuePair.Key,
                    OptiNeeded = opti
                };

                frameAssets.Add(frameAsset);



            }

            theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Processing Data";
            theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = "Profile Camera " + currentNumber.ToString() + " processing";
            theProcessingPanelProgressBar.GetComponent<Slider>().value = 0.5f;
            theProcessingPanelPercent.GetComponent<TMP_Text>().text = 50 + "%";
            yield return new WaitForSeconds(1);

            // GPU-bound frames use the same MSOver tiers, but each frame is scored by the total
            // texture area of each asset instead of its polygon count.
            foreach (KeyValuePair<int, Dictionary<string, float>> keyValuePair in (Dictionary<int, Dictionary<string, float>>)boundFrames["gpuBound"])
            {
                int top = 0;
                var theOver = keyValuePair.Value["MSOver"];

                if (theOver < 0)
                {
                    top = 1;
                }
                else if (theOver < 10)
                {
                    top = 2;
                }
                else if (theOver < 15)
                {
                    top = 3;
                }
                else if (theOver < 20)
                {
                    top = 4;
                }
                else if (theOver < 25)
                {
                    top = 5;
                }
                else if (theOver < 30)
                {
                    top = 6;
                }
                else if (theOver < 35)
                {
                    top = 7;
                }
                else if (theOver < 40)
                {
                    top = 8;
                }
                else if (theOver < 45)
                {
                    top = 9;
                }
                else if (theOver < 50)
                {
                    top = 10;
                }
                else
                {
                    top = 0;
                }

                // Create a list to hold texel usage
                List<int> Texels = new List<int>();
                List<AssetInfo> theAllData = new List<AssetInfo>();
                
                foreach (JProperty property in jsonInfo.Children().OfType<JProperty>())
                {
                    string frame = property.Name;
                    if (frame == keyValuePair.Key.ToString())
                    {
                        foreach (JProperty valueProperty in jsonInfo[frame].Children().OfType<JProperty>())
                        {
                            string asset = valueProperty.Name;
                            int theTexelUsage = 0;

                            // Get the materialWithTexture object
                            JObject materialWithTexture = (JObject)jsonInfo[frame][asset]["materialWithTexture"];

                            // Iterate over each material
                            foreach (JProperty materialProperty in materialWithTexture.Children().OfType<JProperty>())
                            {

                                // Get the material name
                                string material = materialProperty.Name;

                                // Iterate over each texture in the current material
                                foreach (JProperty textureProperty in materialWithTexture[material].Children().OfType<JProperty>())
                                {
                                    // Get the texture name
                                    string texture = textureProperty.Name;

                                    // Access the texture properties
                                    string[] theTextureSize;
                                    try
                                    {
                                        string textureSizeString = jsonInfo[frame][asset]["materialWithTexture"][material][texture]["textureSize"].Value<string>();
                                        // textureSize is expected in width_height form. For
                                        // example, "1024_512" splits into two parts and adds 1024
                                        // × 512 = 524288 texels.
                                        theTextureSize = textureSizeString.Split('_');

                                        // Then, you can check the length of theTextureSize and handle it accordingly
                                        if (theTextureSize.Length != 2)
                                        {
                                            try
                                            {
                                                using (System.Drawing.Image theImage = System.Drawing.Image.FromFile(textureSizeString))
                                                {
                                                    int width = theImage.Width;
                                                    int height = theImage.Height;

                                                    // Convert to string (optional)
                                                    string widthString = width.ToString();
                                                    string heightString = height.ToString();

                                                    System.Console.WriteLine("Width: " + widthString + ", Height: " + heightString);
                                                    theTextureSize[0] = widthString;
                                                    theTextureSize[1] = heightString;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                System.Console.WriteLine("Error: " + ex.Message);
                                            }
                                            UnityEngine.Debug.Log("Unexpected texture size format for frame: " + frame + ", asset: " + asset + ", material: " + material + ", texture: " + texture + ". Expected '_'-separated string, got " + textureSizeString);
                                            continue; // Skip this iteration
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A missing textureSize or any other lookup error also
                                        // skips just this texture.
                                        UnityEngine.Debug.Log("Error getting or processing texture size for frame: " + frame + ", asset: " + asset + ", material: " + material + ", texture: " + texture + ". Error: " + ex.Message);
                                        continue; // Skip this iteration
                                    }

                                        // This parse sits outside both try blocks. A non-numeric
                                        // part such as "x_512" therefore throws out of ProcessData
                                        // and leaves success false.
                                        int areasize = int.Parse(theTextureSize[0]) * int.Parse(theTextureSize[1]);

                                    theTexelUsage += areasize;
                                }
                            }

                            // Texels gets one total per asset, including 0 when all of an asset's
                            // textures were skipped. An AssetInfo is still added only when the
                            // asset has a PolygonCount.
                            Texels.Add(theTexelUsage);
                            AssetInfo allData = GetAllTheData(jsonInfo, frame, asset);

                            if (allData == null)
                            {
                                UnityEngine.Debug.Log("allData is null for frame: " + frame + ", asset: " + asset);
                            }
                            else
                            {
                                theAllData.Add(allData);
                            }

                        }
                    }
                }

                // Sums the largest top texel totals. For example, top 2 over 524288, 1048576 and
                // 262144 gives 1572864.
                int sum = Texels.OrderByDescending(n => n).Take(top).ToList().Sum();

                bool exists = false;
                // Merges into an entry already made for this frame number. Otherwise it appends a
                // new entry whose Polygon side is 0 with an empty list.
                foreach (FrameAsset item in frameAssets)
                {
                    // Check if the current item is the one you're looking for
                    if (item.FrameNumber == keyValuePair.Key)
                    {
                        // Update the Texture number and Assets
                        item.OptiNeeded.Texture.Number = sum;
                        item.OptiNeeded.Texture.Assets = theAllData;
                        exists = true;
                        break;
                    }
                }

                if (!exists)
                {
                    // Create the AssetInfo instance for Texture
                    OptiNeeded opti = new OptiNeeded
                    {
                        Texture = new OptimizationData
                        {
                            Number = sum,
                            Assets = theAllData
                        },
                        Polygon = new OptimizationData
                        {
                            Number = 0,
                            Assets = new List<AssetInfo>()
                        }
                    };
                    FrameAsset frameAsset = new FrameAsset
                    {
                        FrameNumber = keyValuePair.Key,
                        OptiNeeded = opti
                    };

                    frameAssets.Add(frameAsset);
                }

            }

            theProcessingPanelHeader.GetComponent<TMP_Text>().text = "Processing Data";
            theProcessingPanelSubHeader.GetComponent<TMP_Text>().text = "Profile Camera " + currentNumber.ToString() + " processing";
            theProcessingPanelProgressBar.GetComponent<Slider>().value = 0.8f;
            theProcessingPanelPercent.GetComponent<TMP_Text>().text = 80 + "%";
            yield return new WaitForSeconds(1);

            // projectPlugins is checked before the results are used. When it is set, the plugin
            // error panel is shown and the camera counts as done without saving. Each branch here
            // ends the while loop, so its body runs once per call.
            if (projectPlugins)
            {
                theCanvas.GetComponent<WhereToGoBackToProjectScanner>().ProjectProfilingPluginError.SetActive(true);
                success = true;
                yield break;
            }
            else if (frameAssets.Count > 0)
            {
                // Any frame asset marks the whole run as needing optimization. ApiCall receives
                // the list and the output path before SaveFrameData is called, and SaveFrameData
                // depends on both.
                EverythingGood = false;

                theCanvas.GetComponent<ApiCall>().frameAssets = frameAssets;
                string file = Path.GetFileName(jsonFile).Replace("CameraTest_Sequence_", "").Replace(".json", "");
                System.Console.WriteLine(file);
                string path = Application.persistentDataPath + "/" + file + "_frameData.json";
                theCanvas.GetComponent<ApiCall>().path = path;
                UnityEngine.Debug.Log(path);
                theCanvas.GetComponent<ApiCall>().SaveFrameData();
                success = true;
                break;
            }
            else if (frameAssets.Count <= 0)
            {
                // A camera with no over-budget frames writes nothing and still counts as done.
                UnityEngine.Debug.Log(Path.GetFileName(jsonFile).Replace("CameraTest_Sequence_", "").Replace(".json", ""));
                UnityEngine.Debug.Log("Does Not Need To Save");
                success = true;
                break;
            }
        }
    }


    /// <summary>
    /// Final screen. A run over zero files always counts as a success. Otherwise EverythingGood
    /// chooses between the success panel and the optimization error panel. In the error case, the
    /// count passed in (the file count from both pipelines) is stored in
    /// ApiSystem.theTotalNumberOfCameras.
    /// </summary>
    private IEnumerator MoveOn(int currentNumber)
    {

        if(currentNumber == 0)
        {
            EverythingGood = true;
        }
        
        if(EverythingGood == true)
        {
            theProcessingPanel.SetActive(false);
            this.theCanvas.GetComponent<WhereToGoBackToProjectScanner>().ProjectProfilingSuccess.SetActive(true);
        }
        else if (EverythingGood == false)
        {
            theProcessingPanel.SetActive(false);
            this.theCanvas.GetComponent<WhereToGoBackToProjectScanner>().ProjectProfilingOptiError.SetActive(true);
            theManager.GetComponent<ApiSystem>().theTotalNumberOfCameras = currentNumber;
        }
        yield return new WaitForSeconds(1);
    }

    public void OnDropdownOptionChanged()
    {
        // Reads the text of the option at the dropdown's current value index.
        string selectedOption = TheDropdown.GetComponent<TMP_Dropdown>().options[TheDropdown.GetComponent<TMP_Dropdown>().value].text;
        // The placeholder option returns early and leaves the previously loaded IDs unchanged.
        if (selectedOption == "Company Name - Location - Stage")
        {
            return;
        }

        // Look up the selected option in the dictionary
        (string companyId, string locationId, string stageId) = profilesSystem.GetComponent<GetAllTheProfilesAvalable>().optionToIdMap[selectedOption];

        // Load the IDs
        companyID = companyId;
        locationID = locationId;
        stageID = stageId;
    }

    /// <summary>
    /// Returns the full path of the file matching the pattern, for example "*.csv", that has the
    /// latest LastWriteTimeUtc. It returns null when nothing matches or the folder cannot be read.
    /// Camera CSVs are paired with their JSON by creation time instead.
    /// </summary>
    public string GetNewestFile(string directoryPath, string fileType)
    {
        UnityEngine.Debug.Log("GetNewestFile called with directoryPath: " + directoryPath + " and fileType: " + fileType);

        try
        {
            DirectoryInfo directory = new DirectoryInfo(directoryPath);
            FileInfo[] files = directory.GetFiles(fileType);

            UnityEngine.Debug.Log("Found " + files.Length + " files.");

            // Sort files by last write time in descending order and select the first one (most recent)
            var newestFile = files.OrderByDescending(file => file.LastWriteTimeUtc).FirstOrDefault();

            // If there are no files, return null
            if (newestFile == null)
            {
                UnityEngine.Debug.Log("No newest file found.");
                return null;
            }

            UnityEngine.Debug.Log("Newest file: " + newestFile.FullName);

            // Return full path of the newest file
            return newestFile.FullName;
        }
        catch (Exception ex)
        {
            // Log the exception
            UnityEngine.Debug.Log("Exception in GetNewestFile: " + ex.Message);

            // Return null if something went wrong
            return null;
        }
    }

    /// <summary>
    /// Finds the frames whose FrameTime exceeds the per-frame budget and sorts each one as
    /// CPU-bound or GPU-bound. The result is returned and also stored in the boundFrames field.
    /// </summary>
    public Dictionary<string, object> GetFrameDuration(int fps, Dictionary<string, Dictionary<string, string>> theClientProfilingData)
    {
        Dictionary<int, Dictionary<string, float>> theCpuFramesOver = new Dictionary<int, Dictionary<string, float>>();
        Dictionary<int, Dictionary<string, float>> theGpuFramesOver = new Dictionary<int, Dictionary<string, float>>();

        // 1 / fps seconds, which is 0.0333 s for fps 30. theSlompage is the frame duration times
        // 0, so the budget is the whole frame: 33.33 ms after multiplying by 1000.
        float theFrameDuration = 1f / fps;
        float theSlompage = (theFrameDuration * 0f);
        float theTotalFrameDuration = (theFrameDuration - theSlompage) * 1000f;

        foreach (KeyValuePair<string, Dictionary<string, string>> keyValuePair in theClientProfilingData)
        {
            var theKey = keyValuePair.Key;

            try
            {
                // A key that is not an integer throws into the empty catch, and that frame is
                // skipped. So is a frame with an unparsable time or a missing GameThreadTime or
                // GPUTime. float.Parse follows the current culture's decimal separator.
                int frameNumber = int.Parse(theKey);

                var theData = keyValuePair.Value;

                if (theData.ContainsKey("FrameTime") == false)
                {
                    UnityEngine.Debug.Log(string.Format("No Frametime for frame number: {0}", frameNumber));
                    continue;
                }

                var theFrameTimeString = theData["FrameTime"];
                float theFrameTime = float.Parse(theFrameTimeString);

                // Frames at or under budget are dropped. For example, a FrameTime of 40 gives
                // frameOver = 40 − 33.33 = 6.67 ms.
                if (theFrameTime <= theTotalFrameDuration)
                {
                    continue;
                }

                float frameOver = theFrameTime - theTotalFrameDuration;
                var theGameTimeString = theData["GameThreadTime"];
                float theGameTime = float.Parse(theGameTimeString);

                var theGPUTimeString = theData["GPUTime"];
                float theGPUTime = float.Parse(theGPUTimeString);

                // The larger of GameThreadTime and GPUTime decides the bucket; for example, game
                // 20 against GPU 35 is GPU-bound. Frames where the two times are equal go in
                // neither bucket.
                if (theGameTime < theGPUTime)
                {
                    UnityEngine.Debug.Log("gpu bound");
                    theGpuFramesOver[frameNumber] = new Dictionary<string, float> { { "totalTimeinMS", theTotalFrameDuration }, { "MSOver", frameOver } };
                }
                else if (theGameTime > theGPUTime)
                {
                    UnityEngine.Debug.Log("cpu bound");
                    theCpuFramesOver[frameNumber] = new Dictionary<string, float> { { "totalTimeinMS", theTotalFrameDuration }, { "MSOver", frameOver } };
                }
            }
            catch
            {
            }
        }

        // ProcessData reads these two maps back from boundFrames by their keys.
        boundFrames = new Dictionary<string, object>
        {
            { "cpuBound", theCpuFramesOver },
            { "gpuBound", theGpuFramesOver }
        };

        return boundFrames;
    }

    /// <summary>
    /// Builds an AssetInfo from one frame/asset entry of jsonInfo, or returns null when the entry
    /// has no PolygonCount. Every other field is read directly, so an entry that has a PolygonCount
    /// is expected to carry them all.
    /// </summary>
    private AssetInfo GetAllTheData(JObject jsonInfo, string frameName, string assetIDNumber)
    {
        if (jsonInfo[frameName][assetIDNumber]["PolygonCount"] == null)
        {
            return null;
        }
        // Directly create AssetInfo instance
        AssetInfo theAssetData = new AssetInfo
        {
            actorName = jsonInfo[frameName][assetIDNumber]["actorName"].Value<string>(),
            staticMeshName = jsonInfo[frameName][assetIDNumber]["staticMeshName"].Value<string>(),
            staticMeshPath = jsonInfo[frameName][assetIDNumber]["staticMeshPath"].Value<string>(),
            materialWithTexture = new Dictionary<string, MaterialWithTexture>(),
            position = new Position
            {
                x = jsonInfo[frameName][assetIDNumber]["position"]["x"].Value<double>(),
                y = jsonInfo[frameName][assetIDNumber]["position"]["y"].Value<double>(),
                z = jsonInfo[frameName][assetIDNumber]["position"]["z"].Value<double>()
            },
            rotation = new Rotation
            {
                yaw = jsonInfo[frameName][assetIDNumber]["rotation"]["yaw"].Value<double>(),
                pitch = jsonInfo[frameName][assetIDNumber]["rotation"]["pitch"].Value<double>(),
                roll = jsonInfo[frameName][assetIDNumber]["rotation"]["roll"].Value<double>()
            },
            scale = new Scale
            {
                x = jsonInfo[frameName][assetIDNumber]["scale"]["x"].Value<double>(),
                y = jsonInfo[frameName][assetIDNumber]["scale"]["y"].Value<double>(),
                z = jsonInfo[frameName][assetIDNumber]["scale"]["z"].Value<double>()
            },
            lodLevel = jsonInfo[frameName][assetIDNumber]["lodLevel"].Value<int>(),
            distance = jsonInfo[frameName][assetIDNumber]["distance"].Value<double>(),
            screenSize = jsonInfo[frameName][assetIDNumber]["screenSize"].Value<double>(),
            precentTri = jsonInfo[frameName][assetIDNumber]["precentTri"].Value<double>(),
            PolygonCount = jsonInfo[frameName][assetIDNumber]["PolygonCount"].Value<int>(),
            company_id = 0,
            product_id = 0,
            project_id = 0,
            asset_id = 0,
            OptimizationType = new Dictionary<string, string>
            {
                { "mesh", "0" },
                { "texture", "0" }
            }
        };

        // LINQ to iterate over each property in the "materialWithTexture" object
        foreach (JProperty materialProperty in jsonInfo[frameName][assetIDNumber]["materialWithTexture"].Children().OfType<JProperty>())
        {
            // Turns the material-to-texture hierarchy into typed objects. Each texture's four
            // fields are copied as strings into a TextureInfo keyed by the texture property name.
            string materialName = materialProperty.Name;

            MaterialWithTexture materialWithTexture = new MaterialWithTexture
            {
                Textures = new Dictionary<string, TextureInfo>()
            };

            // LINQ to iterate over each property in each material
            foreach (JProperty textureProperty in jsonInfo[frameName][assetIDNumber]["materialWithTexture"][materialName].Children().OfType<JProperty>())
            {
                string textureName = textureProperty.Name;

                TextureInfo textureInfo = new TextureInfo
                {
                    textureName = jsonInfo[frameName][assetIDNumber]["materialWithTexture"][materialName][textureName]["textureName"].Value<string>(),
                    texturePath = jsonInfo[frameName][assetIDNumber]["materialWithTexture"][materialName][textureName]["texturePath"].Value<string>(),
                    textureParam = jsonInfo[frameName][assetIDNumber]["materialWithTexture"][materialName][textureName]["textureParam"].Value<string>(),
                    textureSize = jsonInfo[frameName][assetIDNumber]["materialWithTexture"][materialName][textureName]["textureSize"].Value<string>()
                };

                materialWithTexture.Textures[textureName] = textureInfo;
            }

            theAssetData.materialWithTexture[materialName] = materialWithTexture;
        }

        return theAssetData;
    }
}
