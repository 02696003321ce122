using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class UnrealTests
{
    // An Unreal folder holding the editor's stand-in, cmd.exe's stand-in on PATH, and the user's project.
    public static (string unreal, string project, string map) Unreal()
    {
        string stubs = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "stubs"));
        if (!Environment.GetEnvironmentVariable("PATH").StartsWith(stubs))
        {
            Environment.SetEnvironmentVariable("PATH", stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
        }
        (string unreal, string project, string map) = ScannerTests.UnrealAndProject();
        File.Copy(Path.Combine(stubs, "UnrealEditor.exe"), Path.Combine(unreal, "Engine", "Binaries", "Win64", "UnrealEditor.exe"));
        return (unreal, project, map);
    }

    // The downloaded package, as DownloadAssets leaves it; a script of it replaced when asked.
    public static string DownloadedPackage(string script = null, string content = null)
    {
        string copy = Path.Combine(Application.persistentDataPath, "package", "Profiler_UE5_2");
        foreach (string file in Directory.GetFiles(ScannerTests.Package, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(copy, Path.GetRelativePath(ScannerTests.Package, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
        if (script != null)
        {
            File.WriteAllText(Path.Combine(copy, script), content);
        }
        string profiler = Path.Combine(Application.persistentDataPath, "Profiler");
        Directory.CreateDirectory(profiler);
        ZipFile.CreateFromDirectory(copy, Path.Combine(profiler, "Profiler_UE5_2.zip"), CompressionLevel.Fastest, true);
        return Path.Combine(profiler, "Profiler_UE5_2");
    }

    private static (UnityHost, WhereToGoBackToProjectScanner, ApiSystem) Scanner()
    {
        UnityHost host = Scene.NewHost();
        (string unreal, string project, string map) = Unreal();
        WhereToGoBackToProjectScanner where = null;
        host.Build(() =>
        {
            Scene.Manager();
            where = Scene.ProjectScanner();
        });
        host.RunFrames(3);
        ApiSystem api = where.theManager.GetComponent<ApiSystem>();
        api.unrealLocation = unreal;
        api.projectLocation = project;
        api.mapLocation = map;
        return (host, where, api);
    }

    private static string[] Csvs(string project)
    {
        return Directory.GetFiles(Path.Combine(project, "Saved", "Profiling", "CSV"), "*.csv");
    }

    [Fact]
    public void J17_SystemProfilingUnzipsRunsUnrealAndCompletes()
    {
        (UnityHost host, WhereToGoBackToProjectScanner where, ApiSystem api) = Scanner();
        string package = DownloadedPackage();
        ProjectProfiling profiling = where.SystemProfiling.GetComponent<ProjectProfiling>();
        where.DownloadSystem.SetActive(true);
        where.ShowUIElement(where.DownloadSystem);

        Assert.True(host.RunUntil(() => profiling.profilingText.GetComponent<TMP_Text>().text == "PROFILING COMPLETE"));
        Assert.Equal(package, api.systemProjectLocation);
        Assert.Equal(Path.Combine(package, "Content", "Test", "FTEST_Profiler_UE5.umap"), api.systemProjectMapLocation);
        Assert.True(File.Exists(Path.Combine(package, "Unreal_Test.bat")));
        Assert.Single(Csvs(package));
        Assert.True(profiling.theNewButton.activeSelf);
        Assert.False(where.DownloadSystem.activeSelf);
    }

    [Fact]
    public void J17_AShortProfileIsReprofiledAtMostFiveTimes()
    {
        (UnityHost host, WhereToGoBackToProjectScanner where, ApiSystem api) = Scanner();
        string package = DownloadedPackage(Path.Combine("PythonScripts", "Combined", "Scene_Profiler.py"),
            "import os, sys\nsys.path.insert(0, os.path.join(os.path.dirname(os.path.abspath(__file__)), '..'))\nimport profile_csv\nprofile_csv.write(sys.argv[1], 'Short', frames=10)\n");
        ProjectProfiling profiling = where.SystemProfiling.GetComponent<ProjectProfiling>();
        bool gaveUp = false;
        Application.LogCallback watch = (text, stack, type) => gaveUp |= text == "Maximum profiling attempts reached.";
        Application.logMessageReceived += watch;
        where.JumpToSystemProfiler();

        bool issueShown = false;
        Assert.True(host.RunUntil(() => (issueShown |= profiling.profilingText.GetComponent<TMP_Text>().text == "PROFILING ISSUE") && gaveUp, 60));
        Application.logMessageReceived -= watch;
        host.RunFrames(200);
        Assert.Equal(6, Csvs(package).Length);
        Assert.False(profiling.theNewButton.activeSelf);
    }

    [Fact]
    public void J18_ClientSceneProfilingWritesEachCamerasProfile()
    {
        (UnityHost host, WhereToGoBackToProjectScanner where, ApiSystem api) = Scanner();
        string project = api.projectLocation;
        api.systemProjectLocation = ScannerTests.Package;
        api.FindtheUserCSVLocation();
        api.FindtheUserJsonLocation();
        File.WriteAllText(Path.Combine(api.theUserCSVLocation, "old.csv"), "");
        File.WriteAllText(Path.Combine(api.theUserJsonLocation, "old.json"), "{}");
        where.ProjectProfiling.SetActive(true);
        where.ProjectProfiling.AddComponent<ClearProfilingInfo>();
        host.RunFrames(2);
        Assert.Empty(Directory.GetFiles(api.theUserCSVLocation));
        Assert.Empty(Directory.GetFiles(api.theUserJsonLocation));

        ProjectClientSceneProfiler profiler = where.ProjectProfiling.GetComponent<ProjectClientSceneProfiler>();
        where.SystemProfiling.SetActive(true);
        where.ShowUIElement(where.SystemProfiling);

        Assert.True(host.RunUntil(() => profiler.profilingText.GetComponent<TMP_Text>().text == "PROFILING COMPLETE"));
        Assert.Equal(2, Directory.GetFiles(api.theUserCSVLocation, "*.csv").Length);
        Assert.Equal(new[] { "CameraTest_Sequence_CameraA.json", "CameraTest_Sequence_CameraB.json" }, Directory.GetFiles(api.theUserJsonLocation).Select(Path.GetFileName).OrderBy(f => f));
        Assert.True(profiler.theNewButton.activeSelf);
        Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(project), "CameraTest_ProcessScene_CameraFileSplit.bat")));
    }

    [Fact]
    public void J18_NoProfileWrittenIsAnIssue()
    {
        (UnityHost host, WhereToGoBackToProjectScanner where, ApiSystem api) = Scanner();
        api.systemProjectLocation = Path.Combine(Application.persistentDataPath, "empty");
        api.FindtheUserCSVLocation();
        where.JumpToProfiler();

        ProjectClientSceneProfiler profiler = where.ProjectProfiling.GetComponent<ProjectClientSceneProfiler>();
        Assert.True(host.RunUntil(() => profiler.profilingText.GetComponent<TMP_Text>().text == "PROFILING ISSUE"));
        Assert.False(profiler.theNewButton.activeSelf);
    }

    private static (UnityHost, WhereToGoBackTo, ApiSystem) StageScanner(PlatformServer server = null)
    {
        UnityHost host = Scene.NewHost();
        string unreal = Unreal().unreal;
        ApiSystem api = server == null ? null : Scene.LoggedIn(host, server);
        WhereToGoBackTo where = null;
        host.Build(() =>
        {
            if (api == null)
            {
                api = Scene.Manager().GetComponent<ApiSystem>();
            }
            GameObject canvas = Scene.Object("StageScannerCanvas");
            where = Scene.Add<WhereToGoBackTo>(canvas, canvas);
            Scene.Add<StageProfiling>(where.ProfilingScreen0401, canvas);
            Scene.Add<CameraProfiler>(where.CameraScreen0501, canvas);
            Scene.Add<UploadScreen>(where.UploadScreen0501, canvas);
            UnityHost.SetField(where.CameraScreen0501.GetComponent<CameraProfiler>(), "isProjectScanner", false);
        });
        api.unrealLocation = unreal;
        host.RunFrames(3);
        return (host, where, api);
    }

    [Fact]
    public void J24_J25_StageProfilingThenCameraProfiling()
    {
        (UnityHost host, WhereToGoBackTo where, ApiSystem api) = StageScanner();
        string package = DownloadedPackage();
        where.ProfilingScreen0401.SetActive(true);
        StageProfiling stage = where.ProfilingScreen0401.GetComponent<StageProfiling>();
        host.RunFrames(1);
        stage.ProfilingProgressBar();
        Assert.False(stage.theNewButton.activeSelf);

        Assert.True(host.RunUntil(() => api.systemProjectLocation == package && Csvs(package).Length == 1));
        Assert.Equal(Path.Combine(package, "Content", "Test", "FTEST_Profiler_UE5.umap"), api.systemProjectMapLocation);
        Assert.True(stage.theNewButton.activeSelf);

        where.CameraScreen0501.SetActive(true);
        CameraProfiler camera = where.CameraScreen0501.GetComponent<CameraProfiler>();
        host.RunFrames(2);
        Assert.False(camera.theButton.GetComponent<UnityEngine.UI.Button>().interactable);
        camera.CameraWaitButton();
        Assert.True(host.RunUntil(() => camera.theButton.GetComponent<UnityEngine.UI.Button>().interactable));
        Assert.Equal(2, Csvs(package).Length);
        Assert.Contains("FTEST_Screen_UE5.umap", File.ReadAllText(Path.Combine(Path.GetDirectoryName(package), "CameraProfiler.bat")));

        // The script's temp file line takes the temp file location.
        string cameraScript = Path.Combine(package, "PythonScripts", "Stage", "Camera_Profiler.py");
        File.WriteAllText(cameraScript, "mapLocation = ''\ntempFileLocation = ''\n");
        camera.MakeTheFileUpdates(cameraScript, api.unrealLocation, package, api.systemProjectMapLocation, Path.Combine(package, "temp.txt"));
        Assert.Equal("tempFileLocation = '" + Path.Combine(package, "temp.txt") + "'", File.ReadAllLines(cameraScript)[1]);
    }

    [Fact]
    public void J26_UploadScreenWaitsThenUploadsTheNewestProfile()
    {
        PlatformServer server = PlatformServer.StartLocal();
        (UnityHost host, WhereToGoBackTo where, ApiSystem api) = StageScanner(server);
        api.systemProjectLocation = Path.Combine(Application.persistentDataPath, "Profiler", "Profiler_UE5_2");
        string csvFolder = Path.Combine(api.systemProjectLocation, "Saved", "Profiling", "CSV");
        Directory.CreateDirectory(csvFolder);
        File.WriteAllText(Path.Combine(csvFolder, "old.csv"), "EVENTS,FrameTime\n,1\n");
        System.Threading.Thread.Sleep(20);
        File.WriteAllText(Path.Combine(csvFolder, "new.csv"), "EVENTS,FrameTime\n,2\n");
        UploadScreen upload = where.UploadScreen0501.GetComponent<UploadScreen>();
        upload.location.GetComponent<TMP_InputField>().text = "location";
        upload.stageName.GetComponent<TMP_InputField>().text = "R&D Lab";
        where.UploadScreen0501.SetActive(true);
        host.RunFrames(10);
        Assert.False(upload.theNewButton.activeSelf);

        upload.location.GetComponent<TMP_InputField>().text = "Studio A";
        Assert.True(host.RunUntil(() => upload.theNewButton.activeSelf));
        upload.PressNextForUpload();

        Assert.True(host.RunUntil(() => server.Profiles.Count == 1));
        Assert.Equal(("Studio A", "R&D Lab"), (server.Profiles[0].location, server.Profiles[0].stage_name));
        Assert.Contains(",2", server.Profiles[0].csv);
    }

    [Fact]
    public void J27_UnrealCommandRunnersWriteTheirBatAndRunTheScript()
    {
        Scene.NewHost();
        (string unreal, string project, string map) = Unreal();
        string marker = Path.Combine(Application.persistentDataPath, "ran.txt");
        string script = Path.Combine(Application.persistentDataPath, "mark.py");
        // The editor writes more than a pipe holds: each run reads it while it waits.
        File.WriteAllText(script, "import sys\nopen(sys.argv[0].replace('mark.py', 'ran.txt'), 'a').write(sys.argv[1] + '|' + sys.argv[2] + '\\n')\nprint('x' * 200000)\n");
        string folder = Path.GetDirectoryName(project);

        string bat = Path.Combine(folder, "runner.bat");
        System.Threading.Tasks.Task runners = System.Threading.Tasks.Task.Run(() =>
        {
            ThisImportToUnrealSystemThatRuns.ThisImportToUnrealSystemRun(bat, unreal, project, map, script);
            ThisMakeMaterialAndMeshInUnrealSystemRuns.MakeMaterialAndMeshInUnrealSystemRun(bat, unreal, project, map, script);
            CameraTestProcessSceneCameraFileSplit.CameraTestProcessSceneCameraFileSplitStart(unreal, project, map, script);
            ThisCameraProfilerThatRuns.ThisCameraProfilerRun(unreal, folder, map, script);
        });
        Assert.True(runners.Wait(TimeSpan.FromSeconds(60)));
        System.Diagnostics.Process unrealRun = SceneProfiler.SceneProfilerStart(unreal, project, map, script);
        Assert.False(unrealRun.HasExited && unrealRun.ExitCode != 0);
        Assert.StartsWith("UnrealEditor " + project + " " + map, unrealRun.StandardOutput.ReadLine());
        unrealRun.StandardOutput.ReadToEnd();
        unrealRun.WaitForExit();

        string[] runs = File.ReadAllLines(marker);
        Assert.Equal(4, runs.Length);
        Assert.All(runs.Take(3), run => Assert.Equal(project + "|" + map, run));
        Assert.Equal(Path.Combine(folder, "Profiler_UE5.uproject") + "|" + map, runs[3]);
        Assert.Equal(4, Directory.GetFiles(folder, "*.bat").Length);
    }
}
