using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LoginTests
{
    public static (UnityHost, GameObject) LoginScene(PlatformServer server, string whatAreWeDoing)
    {
        UnityHost host = Scene.NewHost();
        host.RegisterScene("Start", () => Scene.Manager(whatAreWeDoing, server));
        host.RegisterScene("Login", () => LoginCanvas.Build());
        foreach (string scene in new[] { "ProjectScanner", "StageScanner", "ProjectScanner_LOCAL" })
        {
            host.RegisterScene(scene, () => { });
        }
        host.Start("Start");
        host.RunUntil(() => SceneManager.GetActiveScene().name == "Login");
        host.RunFrames(3);
        return (host, GameObject.Find("LoginCanvas"));
    }

    private static void Type(UnityHost host, GameObject canvas, string email, string password)
    {
        canvas.transform.Find("UserLogin/Email").GetComponent<TMP_InputField>().text = email;
        canvas.transform.Find("UserLogin/Password").GetComponent<TMP_InputField>().text = password;
        host.Click(canvas.transform.Find("UserLogin/Submit").gameObject);
    }

    [Fact]
    public void J2_LogInKeepsTheUserAndOpensTheScanner()
    {
        PlatformServer server = PlatformServer.StartLocal();
        (UnityHost host, GameObject canvas) = LoginScene(server, "project");
        Type(host, canvas, "Demo.User@mail.example", "password");

        Assert.True(host.RunUntil(() => SceneManager.GetActiveScene().name == "ProjectScanner"));
        ApiSystem api = GameObject.Find("Manager").GetComponent<ApiSystem>();
        Assert.Equal("1", api.userID);
        Assert.False(string.IsNullOrEmpty(api.oneTimeLogin));
        Assert.Equal("demo.user@mail.example", api.email);
        Assert.Equal("password", api.password);
        Assert.Contains("demo.user%40mail.example", File.ReadAllText(Path.Combine(Application.persistentDataPath, "SaveData.txt")));
    }

    [Theory]
    [InlineData("demo.user@mail.example", "wrong", "Incorrect email or password", true)]
    [InlineData("nobody@mail.example", "password", "There is no user of that email address", true)]
    [InlineData("demo.user@mail.example", "password", "Unknown Error Occurred: Please Try Again Later.", false)]
    public void J2_RefusedLoginShowsTheServersDetailAndForgetsTheUser(string email, string password, string detail, bool reachable)
    {
        PlatformServer server = reachable ? PlatformServer.StartLocal() : null;
        (UnityHost host, GameObject canvas) = LoginScene(server, "project");
        string saved = Path.Combine(Application.persistentDataPath, "SaveData.txt");
        File.WriteAllText(saved, "{}");
        Type(host, canvas, email, password);

        GameObject errorPopup = canvas.transform.Find("UserLogin/ErrorPopup").gameObject;
        Assert.True(host.RunUntil(() => errorPopup.activeSelf));
        Assert.Equal(detail, errorPopup.GetComponent<TMP_Text>().text);
        Assert.False(File.Exists(saved));
        Assert.Equal("Login", SceneManager.GetActiveScene().name);
    }

    [Theory]
    [InlineData("stage", "StageScanner")]
    [InlineData("project_local", "ProjectScanner_LOCAL")]
    public void J2_WhatAreWeDoingNamesTheScene(string whatAreWeDoing, string scene)
    {
        PlatformServer server = PlatformServer.StartLocal();
        (UnityHost host, GameObject canvas) = LoginScene(server, whatAreWeDoing);
        Type(host, canvas, "demo.user@mail.example", "password");

        Assert.True(host.RunUntil(() => SceneManager.GetActiveScene().name == scene));
    }
}
