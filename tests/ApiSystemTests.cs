using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class ApiSystemTests
{
    [Fact]
    public void J29_OtherPublicCallsReachTheirRoutesAndKeepTheAnswers()
    {
        PlatformServer server = PlatformServer.StartLocal();
        UnityHost host = Scene.NewHost();
        ApiSystem api = Scene.LoggedIn(host, server);
        Assert.Equal("1", api.userID);
        Assert.Equal("demo.user@mail.example", api.theUserName);

        api.GetUserName();
        Assert.True(host.RunUntil(() => !string.IsNullOrEmpty(api.userName)));
        Assert.Equal("Demo User", api.userName);

        api.GetCompany();
        Assert.True(host.RunUntil(() => !string.IsNullOrEmpty(api.companyID)));
        Assert.Equal("1", api.companyID);

        api.hasCreditCard = true;
        bool checkedCard = false;
        api.StartCoroutine(Then(api.UserCreditCardCheck(), () => checkedCard = true));
        Assert.True(host.RunUntil(() => checkedCard));
        Assert.False(api.hasCreditCard);

        string csv = Path.Combine(Application.persistentDataPath, "stage.csv");
        File.WriteAllText(csv, "FrameTime\n1\n");
        api.UploadProfiler(api.userID, api.oneTimeLogin, "5", "Studio A", "Stage 1", csv);
        Assert.True(host.RunUntil(() => server.Profiles.Count == 1));
        Assert.Equal("Stage 1", server.Profiles[0].stage_name);

        string name = null;
        api.StartCoroutine(api.GetCompanyName(api.userID, api.companyID, api.oneTimeLogin, n => name = n));
        Assert.True(host.RunUntil(() => name != null));
        Assert.Equal("Demo Company", name);

        // An asset that the platform doesn't hold is refused.
        string logged = null;
        Application.LogCallback watch = (text, stack, type) => logged = text.Contains("404") ? text : logged;
        Application.logMessageReceived += watch;
        api.StartCoroutine(api.ProcessProjectCoRoutine(api.userID, api.companyID, "101", "102", "103"));
        Assert.True(host.RunUntil(() => logged != null));
        Application.logMessageReceived -= watch;

        Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Profiler", "Profiler_UE5_2"));
        api.FindTheAppDataProfilingDirProcess();
        Assert.EndsWith("Profiler_UE5_2/Saved/Profiling/CSV", api.theAppDataProfilerDirectory);

        GameObject field = new GameObject("Field");
        field.AddComponent<TMP_InputField>().text = "/opt/UE_5.3";
        api.GetTextFromInput(field, "unreal");
        Assert.Equal("/opt/UE_5.3", api.unrealLocation);
        GameObject label = new GameObject("Label");
        label.AddComponent<TextMeshProUGUI>().text = " /opt/UE_5.4 ";
        new GameObject("Caller").AddComponent<ApiCall>().GetTheText(label);
        Assert.Equal("/opt/UE_5.4", api.unrealLocation);
    }

    [Fact]
    public void J29_CallLoginClearsTheProfilerFolder()
    {
        PlatformServer server = PlatformServer.StartLocal();
        UnityHost host = Scene.NewHost();
        ApiSystem api = Scene.LoggedIn(host, server);
        string old = Path.Combine(Application.persistentDataPath, "Profiler", "old.zip");
        Directory.CreateDirectory(Path.GetDirectoryName(old));
        File.WriteAllText(old, "");
        string answer = null;
        Application.LogCallback watch = (text, stack, type) => answer = text.StartsWith("\"1-") ? text : answer;
        Application.logMessageReceived += watch;

        api.CallLogin("demo.user@mail.example", "password");

        Assert.False(File.Exists(old));
        Assert.True(host.RunUntil(() => answer != null));
        Application.logMessageReceived -= watch;
    }

    private static System.Collections.IEnumerator Then(System.Collections.IEnumerator routine, System.Action done)
    {
        yield return routine;
        done();
    }
}
