// Test helpers: a fresh Unity host per test with its own persistentDataPath, and the objects that a
// scene file would hold.
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Scene
{
    public static UnityHost NewHost()
    {
        string data = Path.Combine(Path.GetTempPath(), "unity-client-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        return new UnityHost(data);
    }

    public static GameObject Object(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        return go;
    }

    public static GameObject Text(string name, Transform parent = null, string text = "")
    {
        GameObject go = Object(name, parent);
        go.AddComponent<TextMeshProUGUI>().text = text;
        return go;
    }

    public static TMP_InputField Input(string name, Transform parent = null)
    {
        return Object(name, parent).AddComponent<TMP_InputField>();
    }

    public static GameObject Button(string name, Transform parent = null)
    {
        GameObject go = Object(name, parent);
        go.AddComponent<Button>();
        go.AddComponent<Image>();
        return go;
    }

    public static GameObject Manager(string whatAreWeDoing = "project", PlatformServer server = null)
    {
        return LoginCanvas.Manager(whatAreWeDoing, server == null ? "http://127.0.0.1:9" : server.Url);
    }

    // The seeded user, logged in through ApiSystem.LoginTesting.
    public static ApiSystem LoggedIn(UnityHost host, PlatformServer server)
    {
        ApiSystem api = null;
        host.Build(() => api = Manager("project", server).GetComponent<ApiSystem>());
        api.LoginTesting("demo.user@mail.example", "password");
        Assert.True(host.RunUntil(() => !string.IsNullOrEmpty(api.oneTimeLogin)));
        return api;
    }
}
