using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using System.Linq;

public class ScannerTests
{
    public static string Package
    {
        get { return Path.Combine(AppContext.BaseDirectory, "data", "Profiler_UE5_2"); }
    }

    // An Unreal folder with its editor, and a user project with a map and a Saved folder.
    public static (string unreal, string project, string map) UnrealAndProject()
    {
        string root = Application.persistentDataPath;
        string unreal = Path.Combine(root, "UE_5.3");
        Directory.CreateDirectory(Path.Combine(unreal, "Engine", "Binaries", "Win64"));
        string project = Path.Combine(root, "MyGame", "MyGame.uproject");
        string map = Path.Combine(root, "MyGame", "Content", "Maps", "Level.umap");
        Directory.CreateDirectory(Path.GetDirectoryName(map));
        Directory.CreateDirectory(Path.Combine(root, "MyGame", "Saved"));
        File.WriteAllText(project, "{}");
        File.WriteAllText(map, "map");
        return (unreal, project, map);
    }

    [Fact]
    public void J16_LeavingTheLocationPanelDownloadsTheProfilerOnce()
    {
        PlatformServer server = PlatformServer.StartLocal(Package);
        UnityHost host = Scene.NewHost();
        ApiSystem api = Scene.LoggedIn(host, server);
        WhereToGoBackToProjectScanner where = null;
        host.Build(() => where = Scene.ProjectScanner());
        host.RunFrames(3);
        (string unreal, string project, string map) = UnrealAndProject();
        where.unrealLocation.GetComponent<TMP_InputField>().text = unreal;
        where.projectLocation.GetComponent<TMP_InputField>().text = project;
        where.mapLocation.GetComponent<TMP_InputField>().text = map;
        where.ProjectLocationPanel.SetActive(true);

        where.ShowUIElement(where.ProjectLocationPanel);

        string profiler = Path.Combine(Application.persistentDataPath, "Profiler");
        ApiCall apiCall = where.GetComponent<ApiCall>();
        Assert.True(host.RunUntil(() => !apiCall.inactiveDownloadButton.activeSelf));
        Assert.True(apiCall.activeDownloadButton.activeSelf);
        Assert.True(File.Exists(Path.Combine(profiler, "Profiler_UE5_2.zip")));
        Assert.True(File.Exists(Path.Combine(profiler, "FULL_DOWNLOAD.txt")));
        Assert.True(where.DownloadSystem.GetComponent<SetDefaultButtons>().doWeHaveData);
        Assert.False(where.ProjectLocationPanel.activeSelf);
        Assert.EndsWith(Path.Combine("MyGame", "Saved", "Profiling", "CSV"), api.theUserCSVLocation);

        File.Delete(Path.Combine(profiler, "Profiler_UE5_2.zip"));
        File.WriteAllText(Path.Combine(profiler, "Profiler_UE5_2.zip"), "kept");
        bool asked = false;
        api.StartCoroutine(Then(api.DownloadProfiler(unreal), () => asked = true));
        Assert.True(host.RunUntil(() => asked));
        Assert.True(api.installed);
        Assert.Equal("kept", File.ReadAllText(Path.Combine(profiler, "Profiler_UE5_2.zip")));

        // A newer package replaces the unpacked older one.
        File.Delete(Path.Combine(profiler, "Profiler_UE5_2.zip"));
        Directory.CreateDirectory(Path.Combine(profiler, "Profiler_UE5_2"));
        server.ProfilerPackage = Path.Combine(Application.persistentDataPath, "Profiler_UE5_3");
        Directory.CreateDirectory(server.ProfilerPackage);
        File.WriteAllText(Path.Combine(server.ProfilerPackage, "Profiler_UE5.uproject"), "{}");
        where.ProjectLocationPanel.SetActive(true);
        where.ShowUIElement(where.ProjectLocationPanel);
        Assert.True(host.RunUntil(() => File.Exists(Path.Combine(profiler, "Profiler_UE5_3.zip")) && !Directory.Exists(Path.Combine(profiler, "Profiler_UE5_2"))));
        asked = false;
        api.StartCoroutine(Then(api.DownloadProfiler(unreal), () => asked = true));
        Assert.True(host.RunUntil(() => asked));
        Assert.True(api.installed);
    }

    [Fact]
    public void J14_FindUnrealAndChooseTheLocations()
    {
        UnityHost host = Scene.NewHost();
        WhereToGoBackToProjectScanner where = null;
        FolderSearch search = null;
        host.RegisterScene("Start", () => Scene.Manager());
        host.RegisterScene("Login", () => { });
        host.RegisterScene("ProjectScanner", () =>
        {
            where = Scene.ProjectScanner();
            search = Scene.Add<FolderSearch>(where.gameObject, where.gameObject);
            where.gameObject.AddComponent<killProject>();
        });
        (string unreal, string project, string map) = UnrealAndProject();
        host.Start("Start");
        host.RunFrames(2);
        SceneManager.LoadScene("ProjectScanner");
        host.RunFrames(2);
        Assert.True(host.RunUntil(() => search.theUnrealDropdown.options.Count > 0, 120));
        Assert.Equal("Unreal Location", search.theUnrealDropdown.options[0].text);
        Assert.Contains(search.theUnrealDropdown.options, o => o.text == unreal);
        Assert.Equal("Select Location Manually", search.theUnrealDropdown.options.Last().text);

        // A reload lists each entry once.
        int count = search.theUnrealDropdown.options.Count;
        where.GetComponent<killProject>().KillProject();
        host.RunFrames(2);
        Assert.True(host.RunUntil(() => search.theUnrealDropdown.options.Count > 0, 120));
        Assert.Equal(count, search.theUnrealDropdown.options.Count);

        GameObject panel = where.ProjectLocationPanel;
        panel.SetActive(true);
        addStingToLocationFromDropdownUnreal fromUnreal = panel.AddComponent<addStingToLocationFromDropdownUnreal>();
        panel.AddComponent<OpenUnrealLocation>();
        fromUnreal.theField = where.unrealLocation;
        fromUnreal.theDropdown = search.theUnrealDropdown;
        search.theUnrealDropdown.value = search.theUnrealDropdown.options.FindIndex(o => o.text == unreal);
        fromUnreal.OnThisDropdownChanged();
        Assert.Equal(unreal, where.unrealLocation.GetComponent<TMP_InputField>().text);

        OpenProjectLocation open = where.gameObject.AddComponent<OpenProjectLocation>();
        open.projectScannerCanvas = where.gameObject;
        Console.SetIn(new StringReader(Path.GetDirectoryName(project) + "\n"));
        open.theClick(where.projectLocation);
        Assert.True(host.RunUntil(() => search.mapFileDropdown.interactable && search.projectFileDropdown.options.Count == 3 && search.mapFileDropdown.options.Count == 3));
        Assert.Equal(Path.GetDirectoryName(project), where.projectLocation.GetComponent<TMP_InputField>().text);
        Assert.Equal(Path.Combine("MyGame", "MyGame.uproject"), search.projectFileDropdown.options[1].text);
        Assert.Equal(Path.Combine("Maps", "Level.umap"), search.mapFileDropdown.options[1].text);

        addStingToLocationFromDropdownProject fromProject = panel.AddComponent<addStingToLocationFromDropdownProject>();
        fromProject.theField = where.projectLocation;
        fromProject.theDropdown = search.projectFileDropdown;
        fromProject.projectLocation = where.gameObject;
        search.projectFileDropdown.value = 1;
        fromProject.OnThisDropdownChanged();
        Assert.Equal(project, where.projectLocation.GetComponent<TMP_InputField>().text);
        addStingToLocationFromDropdownMap fromMap = panel.AddComponent<addStingToLocationFromDropdownMap>();
        fromMap.theField = where.mapLocation;
        fromMap.theDropdown = search.mapFileDropdown;
        fromMap.mapLocation = where.gameObject;
        search.mapFileDropdown.value = 1;
        fromMap.OnThisDropdownChanged();
        Assert.Equal(map, where.mapLocation.GetComponent<TMP_InputField>().text);

        // The last option opens the file dialog.
        search.projectFileDropdown.value = 2;
        Console.SetIn(new StringReader(project + "x\n"));
        fromProject.OnThisDropdownChanged();
        host.RunFrames(2);
        Assert.Equal(project + "x", where.projectLocation.GetComponent<TMP_InputField>().text);
        search.mapFileDropdown.value = 2;
        Console.SetIn(new StringReader(map + "x\n"));
        fromMap.OnThisDropdownChanged();
        host.RunFrames(2);
        Assert.Equal(map + "x", where.mapLocation.GetComponent<TMP_InputField>().text);
    }

    [Fact]
    public void J14_LocationPanelsValidateWhatWasTyped()
    {
        UnityHost host = Scene.NewHost();
        WhereToGoBackToProjectScanner where = null;
        ProjectLocation location = null;
        UEFNLocation uefn = null;
        host.Build(() =>
        {
            Scene.Manager();
            where = Scene.ProjectScanner();
            location = Scene.Add<ProjectLocation>(Scene.Object("Locations", where.transform), where.gameObject);
            uefn = Scene.Add<UEFNLocation>(Scene.Object("UEFN", where.transform), where.gameObject);
        });
        host.RunFrames(2);
        (string unreal, string project, string map) = UnrealAndProject();

        location.ProjectLocationField.text = project;
        host.RunFrames(2);
        Assert.Equal("Unreal and Map Locations are not valid.", location.theErrorWords.GetComponent<TMP_Text>().text);
        Assert.True(location.theErrorWords.activeSelf);
        location.UnrealLocationField.text = unreal;
        location.MapLocationField.text = map;
        host.RunFrames(2);
        Assert.False(location.theErrorWords.activeSelf);
        Assert.True(location.NewDownloadButton.activeSelf);
        Assert.False(location.DownloadButton.activeSelf);

        uefn.UEFNLocationField.text = Application.persistentDataPath;
        host.RunFrames(2);
        Assert.Equal("Can Not Find Assets.digest.verse file", uefn.theErrorWords.GetComponent<TMP_Text>().text);
        Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Verse", "Plugins"));
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "Verse", "Plugins", "Assets.digest.verse"), "");
        host.RunFrames(2);
        Assert.True(uefn.NewDownloadButton.activeSelf);
        Assert.False(uefn.theErrorWords.activeSelf);

        // A path changed to one without the file takes the way on back.
        uefn.UEFNLocationField.text = Path.Combine(Application.persistentDataPath, "Verse", "Missing");
        host.RunFrames(2);
        Assert.True(uefn.theErrorWords.activeSelf);
        Assert.False(uefn.NewDownloadButton.activeSelf);
        Assert.True(uefn.DownloadButton.activeSelf);
    }

    public static System.Collections.IEnumerator Then(System.Collections.IEnumerator routine, Action done)
    {
        yield return routine;
        done();
    }
}
