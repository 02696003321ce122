using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScannerTests
{
    public static string Package
    {
        get { return Path.Combine(AppContext.BaseDirectory, "data", "Profiler_UE5_2"); }
    }

    // An Unreal folder with its editor, and a user project with a map and a Saved folder.
    public static (string unreal, string project, string map) UnrealAndProject()
    {
        string root = Path.Combine(Application.persistentDataPath, "work");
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
    }

    public static System.Collections.IEnumerator Then(System.Collections.IEnumerator routine, Action done)
    {
        yield return routine;
        done();
    }
}
