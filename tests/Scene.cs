// Test helpers: a fresh Unity host per test with its own persistentDataPath, removed when the test
// ends, and the objects that a scene file would hold.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: RemoveTestFolders]

[AttributeUsage(AttributeTargets.Assembly)]
public class RemoveTestFolders : BeforeAfterTestAttribute
{
    public override void After(MethodInfo methodUnderTest)
    {
        foreach (string folder in Scene.Folders)
        {
            Directory.Delete(folder, true);
        }
        Scene.Folders.Clear();
    }
}

public static class Scene
{
    public static readonly List<string> Folders = new List<string>();

    public static UnityHost NewHost()
    {
        string data = Path.Combine(Path.GetTempPath(), "unity-client-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        Folders.Add(data);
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

    private static readonly Type[] uiTypes = { typeof(GameObject), typeof(TMP_InputField), typeof(TMP_Text), typeof(TextMeshProUGUI), typeof(TMP_Dropdown), typeof(Button), typeof(Slider), typeof(Toggle), typeof(Image), typeof(VerticalLayoutGroup) };

    // Fills a component's unset UI fields as a scene would: each with a child object named after the
    // field, holding text, input field, button, image and slider; theCanvas and theManager by name.
    public static T Wire<T>(T component, GameObject canvas = null) where T : Component
    {
        for (Type t = component.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (Array.IndexOf(uiTypes, f.FieldType) < 0 || (UnityEngine.Object)f.GetValue(component))
                {
                    continue;
                }
                GameObject value = f.Name == "theCanvas" || f.Name == "projectScannerCanvas" ? canvas : f.Name == "theManager" ? GameObject.Find("Manager") : null;
                if (value == null)
                {
                    value = Object(f.Name, component.transform);
                    value.AddComponent<TextMeshProUGUI>();
                    value.AddComponent<TMP_InputField>();
                    value.AddComponent<Button>();
                    value.AddComponent<Image>();
                    value.AddComponent<Slider>();
                    if (f.FieldType != typeof(GameObject))
                    {
                        value.AddComponent(f.FieldType == typeof(TMP_Text) ? typeof(TextMeshProUGUI) : f.FieldType);
                    }
                }
                f.SetValue(component, f.FieldType == typeof(GameObject) ? value : (object)value.GetComponent(f.FieldType));
            }
        }
        return component;
    }

    public static T Add<T>(GameObject target, GameObject canvas) where T : Component
    {
        return Wire(target.AddComponent<T>(), canvas);
    }

    // The ProjectScanner canvas, its screens and the components on them.
    public static WhereToGoBackToProjectScanner ProjectScanner()
    {
        GameObject canvas = Object("ProjectScannerCanvas");
        WhereToGoBackToProjectScanner where = Add<WhereToGoBackToProjectScanner>(canvas, canvas);
        where.thisCanvas = canvas;
        Add<SetDefaultButtons>(where.DownloadSystem, canvas);
        Add<ProjectProfiling>(where.SystemProfiling, canvas);
        Add<ProjectClientSceneProfiler>(where.ProjectProfiling, canvas);
        Add<GetAllTheProfilesAvalable>(where.OutputScreen, canvas);
        Add<Upload>(where.UploadAddNewProject, canvas);
        Add<PopulateAssetsToOptimize>(where.SelectAssets, canvas);
        DownloadAssets download = Add<DownloadAssets>(Object("Next", where.ProjectLocationPanel.transform), canvas);
        download.DownloadSystem = where.DownloadSystem;
        GameObject dropdown = Object("Profiles", where.OutputScreen.transform);
        dropdown.AddComponent<TMP_Dropdown>();
        OptimizationOutputDoNext output = Add<OptimizationOutputDoNext>(Object("DoNext", where.OutputScreen.transform), canvas);
        output.TheDropdown = dropdown;
        output.profilesSystem = where.OutputScreen;
        dropdown.GetComponent<TMP_Dropdown>().onValueChanged.AddListener(value => output.OnDropdownOptionChanged());
        Add<CheckUserHasCards>(where.PaymentSettings, canvas);
        ApiCall apiCall = Add<ApiCall>(canvas, canvas);
        apiCall.Upload = where.UploadAddNewProject;
        return where;
    }
}
