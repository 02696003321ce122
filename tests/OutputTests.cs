using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using Xunit;

public class OutputTests
{
    // The seeded user logged in, a stage profile uploaded, the system and the client scene profiled.
    public static (UnityHost, WhereToGoBackToProjectScanner, ApiSystem) Profiled(PlatformServer server, string scene = "ProjectScanner", bool upload = true)
    {
        UnityHost host = Scene.NewHost();
        host.RegisterScene(scene, () => { });
        host.Start(scene);
        ApiSystem api = Scene.LoggedIn(host, server);
        (string unreal, string project, string map) = UnrealTests.Unreal();
        if (upload)
        {
            string stage = Path.Combine(Application.persistentDataPath, "stage.csv");
            File.WriteAllText(stage, "EVENTS,FrameTime\n,16\n");
            api.UploadProfiler(api.userID, api.oneTimeLogin, "5", "Studio A", "Stage 1", stage);
            Assert.True(host.RunUntil(() => server.Profiles.Count == 1));
        }
        WhereToGoBackToProjectScanner where = null;
        host.Build(() => where = Scene.ProjectScanner());
        host.RunFrames(3);
        api.unrealLocation = unreal;
        api.projectLocation = project;
        api.mapLocation = map;
        api.systemProjectLocation = ScannerTests.Package;
        api.FindtheUserCSVLocation();
        api.FindtheUserJsonLocation();
        string systemCsv = Path.Combine(Application.persistentDataPath, "Profiler", "Profiler_UE5_2", "Saved", "Profiling", "CSV");
        Directory.CreateDirectory(systemCsv);
        File.WriteAllText(Path.Combine(systemCsv, "Profiler.csv"), "EVENTS,FrameTime,GameThreadTime,GPUTime\n,16,12,14\n");
        CameraTestProcessSceneCameraFileSplit.CameraTestProcessSceneCameraFileSplitStart(unreal, project, map, Path.Combine(ScannerTests.Package, "PythonScripts", "Combined", "CameraTest_ProcessScene_CameraFileSplit.py"));
        return (host, where, api);
    }

    private static TMP_Dropdown ToOutput(UnityHost host, WhereToGoBackToProjectScanner where)
    {
        TMP_Dropdown dropdown = where.OutputScreen.GetComponentInChildren<TMP_Dropdown>(true);
        where.ProjectProfiling.SetActive(true);
        where.ShowUIElement(where.ProjectProfiling);
        Assert.False(dropdown.interactable);
        host.RunUntil(() => dropdown.interactable || where.OutputScreen.GetComponent<GetAllTheProfilesAvalable>().noProfiles.activeSelf);
        return dropdown;
    }

    private static List<OptimizationOutputDoNext.FrameAsset> FrameData(string camera)
    {
        return JsonConvert.DeserializeObject<List<OptimizationOutputDoNext.FrameAsset>>(File.ReadAllText(Path.Combine(Application.persistentDataPath, camera + "_frameData.json")));
    }

    private static void AssertFrameData(WhereToGoBackToProjectScanner where)
    {
        List<OptimizationOutputDoNext.FrameAsset> cameraA = FrameData("CameraA");
        OptimizationOutputDoNext.FrameAsset cpuBound = Assert.Single(cameraA);
        Assert.Equal(5, cpuBound.FrameNumber);
        // 58 ms against the 30 fps budget is 24.7 ms over: the 5 heaviest assets count. Sign, with no
        // polygon count, is left out.
        Assert.Equal(50000 + 20000 + 9000 + 7000 + 5000, cpuBound.OptiNeeded.Polygon.Number);
        Assert.Equal(new[] { "Rock", "Tree", "Fence", "Bench", "Lamp" }, cpuBound.OptiNeeded.Polygon.Assets.Select(a => a.actorName));
        Assert.Equal(0, cpuBound.OptiNeeded.Texture.Number);
        OptimizationOutputDoNext.FrameAsset gpuBound = Assert.Single(FrameData("CameraB"));
        Assert.Equal(7, gpuBound.FrameNumber);
        Assert.Equal(2048 * 2048, gpuBound.OptiNeeded.Texture.Number);
        Assert.Equal(0, gpuBound.OptiNeeded.Polygon.Number);
        Assert.Equal(2, where.theManager.GetComponent<ApiSystem>().theTotalNumberOfCameras);
        Assert.True(where.ProjectProfilingOptiError.activeSelf);
    }

    [Fact]
    public void J19_ProfilesListedAndProcessedIntoFrameData()
    {
        PlatformServer server = PlatformServer.StartLocal();
        (UnityHost host, WhereToGoBackToProjectScanner where, ApiSystem api) = Profiled(server);
        TMP_Dropdown dropdown = ToOutput(host, where);
        Assert.Equal(new[] { "Company Name - Location - Stage", "Demo Company - Studio A - Stage 1" }, dropdown.options.Select(o => o.text));
        dropdown.value = 1;
        StageProfile profile = server.Profiles[0];
        Assert.Equal(("1", profile.location_id.ToString(), profile.stage_id.ToString()), where.OutputScreen.GetComponent<GetAllTheProfilesAvalable>().optionToIdMap[dropdown.options[1].text]);

        server.GiveCredits(1, 500);

        // An upload that the platform refuses is sent again, not taken as sent.
        StageProfile held = server.Profiles[0];
        server.Profiles.Clear();
        bool refused = false;
        Application.LogCallback watch = (text, stack, type) => refused |= text.Contains("404");
        Application.logMessageReceived += watch;
        where.ShowUIElement(where.OutputScreen);
        Assert.True(host.RunUntil(() => refused, 60));
        Application.logMessageReceived -= watch;
        server.Profiles.Add(held);

        Assert.True(host.RunUntil(() => where.ProjectProfilingOptiError.activeSelf, 60));
        AssertFrameData(where);
        // House's texture without a width_height size is skipped: each camera is sent once.
        host.RunFrames(200);
        Assert.Equal(2, server.Jobs());
    }

    [Fact]
    public void J19_NoProfilesAndNoCredits()
    {
        PlatformServer server = PlatformServer.StartLocal();
        (UnityHost host, WhereToGoBackToProjectScanner where, ApiSystem api) = Profiled(server, upload: false);
        GameObject noProfiles = where.OutputScreen.GetComponent<GetAllTheProfilesAvalable>().noProfiles;
        TMP_Dropdown dropdown = ToOutput(host, where);
        Assert.True(noProfiles.activeSelf);
        Assert.Equal("No Stage Profiles Found", noProfiles.GetComponent<TMP_Text>().text);
        Assert.False(dropdown.interactable);

        // The charge stays in force: no credits, nothing is sent.
        where.ShowUIElement(where.OutputScreen);
        GameObject words = where.PaymentSettings.GetComponent<CheckUserHasCards>().noCardPlaceHolderWords;
        Assert.True(host.RunUntil(() => words.GetComponent<TMP_Text>().text == "Insufficient Credits"));
        Assert.True(where.PaymentSettings.activeSelf);
        host.RunFrames(100);
        Assert.Empty(Directory.GetFiles(Application.persistentDataPath, "*_CombinedProfileData.json"));
    }

    [Fact]
    public void J19_LocalProcessingGivesTheSameFrameData()
    {
        PlatformServer server = PlatformServer.StartLocal();
        (UnityHost host, WhereToGoBackToProjectScanner where, ApiSystem api) = Profiled(server, "ProjectScanner_LOCAL", false);
        server.GiveCredits(1, 500);
        where.OutputScreen.SetActive(true);
        where.ShowUIElement(where.OutputScreen);

        Assert.True(host.RunUntil(() => where.ProjectProfilingOptiError.activeSelf, 60));
        AssertFrameData(where);
    }

    [Fact]
    public void J19_NothingOverBudgetIsASuccess()
    {
        PlatformServer server = PlatformServer.StartLocal();
        (UnityHost host, WhereToGoBackToProjectScanner where, ApiSystem api) = Profiled(server, "ProjectScanner_LOCAL", false);
        foreach (string csv in Directory.GetFiles(api.theUserCSVLocation))
        {
            File.WriteAllText(csv, "EVENTS,FrameTime,GameThreadTime,GPUTime\n,16,12,14\n,20,15,18\n");
        }
        server.GiveCredits(1, 500);
        where.OutputScreen.SetActive(true);
        where.ShowUIElement(where.OutputScreen);

        Assert.True(host.RunUntil(() => where.ProjectProfilingSuccess.activeSelf, 60));
        Assert.False(where.ProjectProfilingOptiError.activeSelf);
        Assert.Empty(Directory.GetFiles(Application.persistentDataPath, "*_frameData.json"));
    }
}
