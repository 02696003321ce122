using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static OptimizationOutputDoNext;

public class OptimiseTests
{
    private static AssetInfo Asset(string name, int polygons, int side, double distance)
    {
        TextureInfo texture = new TextureInfo { textureName = "T_" + name, texturePath = "/Game/T_" + name, textureParam = "Albedo", textureSize = side + "_" + side };
        return new AssetInfo
        {
            actorName = name,
            staticMeshName = "SM_" + name,
            distance = distance,
            PolygonCount = polygons,
            OptimizationType = new Dictionary<string, string> { { "mesh", "0" }, { "texture", "0" } },
            materialWithTexture = new Dictionary<string, MaterialWithTexture> { { "M_" + name, new MaterialWithTexture { Textures = new Dictionary<string, TextureInfo> { { "T_" + name, texture } } } } }
        };
    }

    private static void WriteFrameData(string camera, int polygonNumber, int textureNumber, params AssetInfo[] assets)
    {
        FrameAsset frame = new FrameAsset
        {
            FrameNumber = 5,
            OptiNeeded = new OptiNeeded
            {
                Polygon = new OptimizationData { Number = polygonNumber, Assets = assets.ToList() },
                Texture = new OptimizationData { Number = textureNumber, Assets = assets.ToList() }
            }
        };
        File.WriteAllText(Path.Combine(Application.persistentDataPath, camera + "_frameData.json"), JsonConvert.SerializeObject(new[] { frame }));
        System.Threading.Thread.Sleep(20);
    }

    // The scanner at the asset selection, with the row prefabs that the screens instantiate.
    private static (UnityHost, WhereToGoBackToProjectScanner, ApiSystem) Selecting(PlatformServer server, bool pendingProject = false)
    {
        UnityHost host = Scene.NewHost();
        if (pendingProject)
        {
            Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "projects", "MyGame"));
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "projects", "MyGame", "CameraA.json"), "[]");
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "projects", "pending.json"), "[]");
        }
        host.RegisterScene("ProjectScanner", () => { });
        host.Start("ProjectScanner");
        ApiSystem api = Scene.LoggedIn(host, server);
        WhereToGoBackToProjectScanner where = null;
        host.Build(() =>
        {
            where = Scene.ProjectScanner();
            where.SelectAssets.name = "Select Assets - Screen06-1";
            GameObject prefabs = Scene.Object("Prefabs");
            prefabs.SetActive(false);
            GameObject row = Scene.Object("Row", prefabs.transform);
            row.AddComponent<theAssetInfo>();
            GameObject frame = Scene.Object("Frame 59", row.transform);
            Scene.Text("ASSET NAME", frame.transform);
            Scene.Text("2GB", frame.transform);
            Checkbox checkbox = Scene.Add<Checkbox>(Scene.Object("Checkbox", row.transform), null);
            checkbox.moduleAssetSelection = row;
            where.SelectAssets.GetComponent<PopulateAssetsToOptimize>().container = row;
            GameObject module = Scene.Object("ModuleAssetOptimized", prefabs.transform);
            Scene.Add<UploadDownloadAssetSystem>(module, null);
            where.UploadAddNewProject.GetComponent<Upload>().moduleAssetOptimized = module;
        });
        host.RunFrames(3);
        api.projectLocation = Path.Combine(Application.persistentDataPath, "MyGame", "MyGame.uproject");
        api.mapLocation = Path.Combine(Application.persistentDataPath, "MyGame", "Level.umap");
        return (host, where, api);
    }

    private static string[] Rows(PopulateAssetsToOptimize populate)
    {
        return populate.parentAsset.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.Find("Frame 59/ASSET NAME").GetComponent<TMP_Text>().text).OrderBy(n => n).ToArray();
    }

    // Two cameras' frame data as the output screen writes it, and the selection screen opened on it. The
    // camera that the folder lists first is written last, so that folder order and creation order differ.
    private static PopulateAssetsToOptimize ShowSelection(UnityHost host, WhereToGoBackToProjectScanner where)
    {
        WriteFrameData("CameraA", 0, 0);
        WriteFrameData("CameraB", 0, 0);
        string[] listed = Directory.GetFiles(Application.persistentDataPath, "*_frameData.json").Select(f => Path.GetFileName(f).Replace("_frameData.json", "")).ToArray();
        File.Delete(Path.Combine(Application.persistentDataPath, listed[0] + "_frameData.json"));
        File.Delete(Path.Combine(Application.persistentDataPath, listed[1] + "_frameData.json"));
        WriteFrameData(listed[1], 20000, 0, Asset("Rock", 50000, 1024, 200), Asset("Tree", 20000, 512, 100));
        WriteFrameData(listed[0], 0, 2048 * 2048, Asset("House", 80000, 2048, 300));
        PopulateAssetsToOptimize populate = where.SelectAssets.GetComponent<PopulateAssetsToOptimize>();
        where.ProjectProfilingOptiError.SetActive(true);
        where.ShowUIElement(where.ProjectProfilingOptiError);
        host.RunFrames(10);
        Assert.Equal(new[] { "SM_Rock", "SM_Tree" }, Rows(populate));
        return populate;
    }

    private static void ChooseAssets(UnityHost host, WhereToGoBackToProjectScanner where)
    {
        PopulateAssetsToOptimize populate = ShowSelection(host, where);
        populate.MoveForward();
        host.RunFrames(10);
        Assert.Equal(new[] { "SM_House" }, Rows(populate));
        populate.MoveForward();
        host.RunFrames(2);
    }

    [Fact]
    public void J20_ChooseTheAssetsOfEachCamera()
    {
        PlatformServer server = PlatformServer.StartLocal();
        (UnityHost host, WhereToGoBackToProjectScanner where, ApiSystem api) = Selecting(server);
        PopulateAssetsToOptimize populate = ShowSelection(host, where);
        Assert.Equal("decimate 30", populate.theAssets[0].OptimizationType["mesh"]);
        Assert.Equal("1 of 2 being Optimized. Camera total 0", populate.uploadAndWhatCamera.GetComponent<TMP_Text>().text);
        Assert.True(populate.acceptButton.activeSelf);

        // The checkbox takes an asset out and puts it back.
        GameObject tree = populate.parentAsset.transform.Find("Tree").gameObject;
        Checkbox checkbox = tree.GetComponentInChildren<Checkbox>();
        host.Click(checkbox.gameObject);
        checkbox.Button1();
        host.RunFrames(10);
        Assert.Equal(new[] { "Rock" }, populate.theAssets.Select(a => a.actorName));
        checkbox.Button1();
        host.RunFrames(10);
        Assert.Equal(new[] { "Rock", "Tree" }, populate.theAssets.Select(a => a.actorName).OrderBy(n => n));

        populate.MoveForward();
        host.RunFrames(10);
        Assert.Equal(new[] { "SM_House" }, Rows(populate));
        Assert.Equal("2048_2048", populate.theAssets[0].materialWithTexture["M_House"].Textures["T_House"].textureSize);
        Assert.Equal("resize 1024", populate.theAssets[0].OptimizationType["texture"]);
        populate.MoveBackward();
        host.RunFrames(10);
        Assert.Equal(new[] { "SM_Rock", "SM_Tree" }, Rows(populate));
        populate.MoveForward();
        host.RunFrames(10);
        populate.MoveForward();
        host.RunFrames(2);

        // Each camera's choice is saved under its own name.
        string setup = Path.Combine(Application.persistentDataPath, "SETUP", "MyGame");
        Assert.Equal(new[] { "CameraA.json", "CameraB.json" }, Directory.GetFiles(setup).Select(Path.GetFileName).OrderBy(f => f));
        foreach (string camera in new[] { "CameraA", "CameraB" })
        {
            string frameData = File.ReadAllText(Path.Combine(Application.persistentDataPath, camera + "_frameData.json"));
            Assert.All(JsonConvert.DeserializeObject<List<AssetInfo>>(File.ReadAllText(Path.Combine(setup, camera + ".json"))), a => Assert.Contains("\"" + a.actorName + "\"", frameData));
        }
        Assert.True(where.Cost.activeSelf);
        Assert.False(where.SelectAssets.activeSelf);
    }

    [Fact]
    public void J20_AnUnmetTargetKeepsAcceptOffAndAnUnreadableTextureCountsNothing()
    {
        PlatformServer server = PlatformServer.StartLocal();
        (UnityHost host, WhereToGoBackToProjectScanner where, ApiSystem api) = Selecting(server);
        AssetInfo statue = Asset("Statue", 1000, 0, 50);
        statue.materialWithTexture["M_Statue"].Textures["T_Statue"].textureSize = Path.Combine(Application.persistentDataPath, "Statue.png");
        WriteFrameData("CameraA", 100000, 0, Asset("Rock", 50000, 1024, 200), statue);
        PopulateAssetsToOptimize populate = where.SelectAssets.GetComponent<PopulateAssetsToOptimize>();
        where.ProjectProfilingOptiError.SetActive(true);
        where.ShowUIElement(where.ProjectProfilingOptiError);
        host.RunFrames(10);

        Assert.Equal(new[] { "SM_Rock", "SM_Statue" }, Rows(populate));
        Assert.Equal("0", populate.parentAsset.transform.Find("Statue/Frame 59/2GB").GetComponent<TMP_Text>().text);
        Assert.Equal("1 of 1 being Optimized. Camera total 0", populate.uploadAndWhatCamera.GetComponent<TMP_Text>().text);
        Assert.False(populate.acceptButton.activeSelf);
        Assert.True(populate.waitForSelectButton.activeSelf);
    }

    [Fact]
    public void J20_NoFrameDataIsAProfilingSuccess()
    {
        PlatformServer server = PlatformServer.StartLocal();
        (UnityHost host, WhereToGoBackToProjectScanner where, ApiSystem api) = Selecting(server);
        where.ProjectProfilingOptiError.SetActive(true);
        where.ShowUIElement(where.ProjectProfilingOptiError);
        host.RunFrames(10);
        Assert.True(where.ProjectProfilingSuccess.activeSelf);
        Assert.False(where.ProjectProfilingOptiError.activeSelf);
    }

    [Fact]
    public void J21_J22_J23_SendDownloadSaveAndReport()
    {
        PlatformServer server = PlatformServer.StartLocal();
        (UnityHost host, WhereToGoBackToProjectScanner where, ApiSystem api) = Selecting(server);
        ChooseAssets(host, where);

        // J22: the choices are saved to a folder through the save dialog; a cancel copies nothing.
        Upload upload = where.UploadAddNewProject.GetComponent<Upload>();
        cooldown saving = Scene.Add<cooldown>(Scene.Object("Save", where.transform), null);
        saving.thisButton = saving.Text;
        upload.thecooldownButton = saving.gameObject;
        string saveFolder = Path.Combine(Application.persistentDataPath, "saved");
        Directory.CreateDirectory(saveFolder);
        System.Console.SetIn(new StringReader("\n" + saveFolder + "\n"));
        upload.MakeJsonFileData();
        Assert.True(host.RunUntil(() => saving.Text.GetComponent<TMP_Text>().text == "Check Folder"));
        Assert.Empty(Directory.GetFiles(saveFolder));
        upload.MakeJsonFileData();
        Assert.Equal("Processing", saving.Text.GetComponent<TMP_Text>().text);
        Assert.True(host.RunUntil(() => saving.Text.GetComponent<TMP_Text>().text == "Check Folder"));
        Assert.Equal(new[] { "MyGame_CameraA.json", "MyGame_CameraB.json" }, Directory.GetFiles(saveFolder).Select(Path.GetFileName).OrderBy(f => f));

        // A copy that the folder refuses leaves the button ready and the other copies made.
        string refusing = Path.Combine(Application.persistentDataPath, "refusing");
        Directory.CreateDirectory(Path.Combine(refusing, "MyGame_CameraA.json"));
        System.Console.SetIn(new StringReader(refusing + "\n"));
        upload.MakeJsonFileData();
        Assert.True(host.RunUntil(() => saving.Text.GetComponent<TMP_Text>().text == "Check Folder"));
        Assert.True(File.Exists(Path.Combine(refusing, "MyGame_CameraB.json")));

        // J21: from Cost the project is sent, followed and downloaded.
        where.ShowUIElement(where.Cost);
        GameObject row = Assert.Single(upload.thisProcessSystemList);
        UploadDownloadAssetSystem system = row.GetComponent<UploadDownloadAssetSystem>();
        Assert.Equal("MyGame", system.projectName.GetComponent<TMP_Text>().text);
        upload.UpdateTheUploadThing(row);
        Assert.True(host.RunUntil(() => system.downloadActive.GetComponent<Button>().interactable, 60));

        host.Click(system.downloadActive);
        Assert.True(host.RunUntil(() => !string.IsNullOrEmpty(api.reprofileDataLocation) && Directory.GetFiles(Path.Combine(Application.persistentDataPath, "DOWNLOADS", "MyGame"), "*_processes.json", SearchOption.AllDirectories).Length == 3));

        // Each asset got the orders chosen for it: Rock and Tree a decimation, House a texture resize.
        List<Dictionary<string, string>>[] kept = Directory.GetFiles(Path.Combine(Application.persistentDataPath, "DOWNLOADS", "MyGame"), "*_processes.json", SearchOption.AllDirectories).Select(f => JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(File.ReadAllText(f))).OrderBy(p => p.Count).ToArray();
        Assert.Equal(new[] { 4, 4, 5 }, kept.Select(p => p.Count));
        Assert.Equal(new[] { "15001", "6000" }, kept.Take(2).Select(p => p[2]["decimate_amount"]).OrderBy(d => d));
        Assert.Equal("True", kept[2][0]["mesh_setup"]);
        Assert.DoesNotContain(kept[2], p => p.ContainsKey("decimate_amount"));
        Assert.Equal(("albedo", "2048"), (kept[2][3]["Texture_Type"], kept[2][3]["Size"]));
        Assert.Equal(".fbx", kept[2][4]["return_mesh_type"]);

        // J29: a sent asset is queued for processing.
        Dictionary<string, string> ids = api.GetIds()[0];
        bool queued = false;
        api.StartCoroutine(ScannerTests.Then(api.ProcessProjectCoRoutine(api.userID, api.companyID, ids["productID"], ids["projectID"], ids["assetID"]), () => queued = true));
        Assert.True(host.RunUntil(() => queued));
        Assert.True(server.Queued(int.Parse(ids["assetID"])));
        Dictionary<string, UploadDownloadAssetSystem.ProjectData> data = JsonConvert.DeserializeObject<Dictionary<string, UploadDownloadAssetSystem.ProjectData>>(File.ReadAllText(Directory.GetFiles(api.reprofileDataLocation).Single()));
        Assert.Equal(new[] { "House", "Rock", "Tree" }, data.Keys.OrderBy(k => k));
        Assert.True(File.Exists(Path.Combine(data["Rock"].downloadLocation, data["Rock"].assetID + "_processes.json")));

        // J23: the success report carries the merged ProjectData.
        UpdateAndSendEmail report = Scene.Add<UpdateAndSendEmail>(Scene.Object("Report", where.transform), where.gameObject);
        report.SendTheEmail();
        Assert.True(host.RunUntil(() => report.wordHeader.GetComponent<TMP_Text>().text == "Success"));
        Assert.Equal("Project success reported.", report.wordSubtext.GetComponent<TMP_Text>().text);
        Assert.False(report.reportButton.activeSelf);
        Assert.Contains("\"MyGame.json\"", Assert.Single(server.SuccessReports));
        Assert.True(host.RunUntil(() => !where));
        Assert.Equal("ProjectScanner", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void J21_J23_KickBackAndReportsWithoutData()
    {
        PlatformServer server = PlatformServer.StartLocal();
        (UnityHost host, WhereToGoBackToProjectScanner where, ApiSystem api) = Selecting(server, true);

        // The scanner's start and ApiCall.SwitchToUpload resume the pending project.
        Upload upload = where.UploadAddNewProject.GetComponent<Upload>();
        Assert.True(where.UploadAddNewProject.activeSelf);
        Assert.Equal(2, upload.thisProcessSystemList.Count);
        UploadDownloadAssetSystem row = upload.thisProcessSystemList[1].GetComponent<UploadDownloadAssetSystem>();
        Assert.Equal("MyGame", row.projectName.GetComponent<TMP_Text>().text);
        Assert.True(host.RunUntil(() => row.downloadActive.GetComponent<Button>().interactable));
        host.RunFrames(1);
        Assert.Single(upload.thisProcessSystemList, r => r);

        // Choices made again for a project still listed replace the older ones.
        Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "SETUP", "MyGame"));
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "SETUP", "MyGame", "CameraA.json"), "[ ]");
        where.ShowUIElement(where.Cost);
        Assert.Equal("[ ]", File.ReadAllText(Path.Combine(Application.persistentDataPath, "projects", "MyGame", "CameraA.json")));
        Assert.False(Directory.Exists(Path.Combine(Application.persistentDataPath, "SETUP")));

        AddNewProject kick = Scene.Add<AddNewProject>(Scene.Object("Kick", where.transform), null);
        kick.KickMeBack();
        Assert.True(kick.ProjectLocation.activeSelf);
        Assert.False(Directory.Exists(Path.Combine(Application.persistentDataPath, "projects")));

        UpdateAndSendEmail report = Scene.Add<UpdateAndSendEmail>(Scene.Object("Report", where.transform), where.gameObject);
        string token = api.oneTimeLogin;
        api.oneTimeLogin = "expired";
        report.SendTheEmail();
        Assert.True(host.RunUntil(() => report.wordHeader.GetComponent<TMP_Text>().text == "Something Went Wrong"));
        Assert.Contains("401", report.wordSubtext.GetComponent<TMP_Text>().text);

        api.oneTimeLogin = token;
        report.SendTheEmail();
        Assert.True(host.RunUntil(() => server.SuccessReports.Count == 1));
        Assert.Contains("Project Was Profiled and Required No Optimization", server.SuccessReports[0]);
    }
}
