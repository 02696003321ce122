// The start: does the host's part that Unity does from the first scene, then types and clicks as a user.
//   dotnet run --project example -- --server http://127.0.0.1:5080 --email demo.user@mail.example --password password
using System;
using System.Net.Http;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

string Option(string name, string fallback)
{
    int i = Array.IndexOf(args, "--" + name);
    return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
}

string server = Option("server", "http://127.0.0.1:5080");
UnityHost host = new UnityHost(Option("data", null));

// Wait for the platform server to answer.
using (HttpClient probe = new HttpClient())
{
    for (int tries = 0; ; tries++)
    {
        try
        {
            probe.GetAsync(server).Wait();
            break;
        }
        catch (Exception) when (tries < 600)
        {
            Thread.Sleep(200);
        }
    }
}

host.RegisterScene("Start", () => LoginCanvas.Manager("project", server));
host.RegisterScene("Login", () => LoginCanvas.Build());
host.RegisterScene("ProjectScanner", () => { });
host.Start("Start");
host.RunUntil(() => SceneManager.GetActiveScene().name == "Login");
host.RunFrames(5);

GameObject canvas = GameObject.Find("LoginCanvas");
TMP_InputField email = canvas.transform.Find("UserLogin/Email").GetComponent<TMP_InputField>();
TMP_InputField password = canvas.transform.Find("UserLogin/Password").GetComponent<TMP_InputField>();
Console.WriteLine("Remembered: " + (email.text == "" ? "(nothing)" : email.text));
email.text = Option("email", email.text);
password.text = Option("password", password.text);
host.Click(canvas.transform.Find("UserLogin/Submit").gameObject);

GameObject errorPopup = canvas.transform.Find("UserLogin/ErrorPopup").gameObject;
host.RunUntil(() => SceneManager.GetActiveScene().name != "Login" || errorPopup.activeSelf);
if (SceneManager.GetActiveScene().name == "Login")
{
    Console.WriteLine(errorPopup.GetComponent<TMP_Text>().text);
    return 1;
}
Console.WriteLine(SceneManager.GetActiveScene().name);
Console.WriteLine("userID " + GameObject.Find("Manager").GetComponent<ApiSystem>().userID);
return 0;
