using System;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Threading;
using System.Net.Http;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;
using TMPro;
using UnityEngine.SceneManagement;
using Minio;
using Minio.DataModel;
using Minio.Exceptions;
using System.Net.Sockets;
using System.Net;
using System.Text;
using System.Reactive.Linq;
using SimpleFileBrowser;


public class RemoteExecutionBroadcastConnection : MonoBehaviour
{
    public RemoteExecutionConfig Config;
    public string NodeId;

    private RemoteExecutionBroadcastNodes nodes;

    private bool running;
    private UdpClient broadcastSocket;
    private Thread broadcastListenThread;
    private float lastPing;
    // Time.time is main-thread only: the listen thread keeps its own clock.
    private readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

    public List<Dictionary<string, object>> RemoteNodes
    {
        get => nodes?.RemoteNodes ?? new List<Dictionary<string, object>>();
    }

    public void Open()
    {
        running = true;
        lastPing = 0;
        nodes = gameObject.AddComponent<RemoteExecutionBroadcastNodes>();
        InitBroadcastSocket();
        InitBroadcastListenThread();
    }

    public void Close()
    {
        running = false;
        broadcastListenThread?.Join();
        broadcastSocket?.Close();
        nodes = null;
    }

    private void InitBroadcastSocket()
    {
        broadcastSocket = new UdpClient();
        broadcastSocket.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        var address = Config.multicastGroupEndpoint.Split(':');
        if (address.Length == 2)
        {
            var localAddr = IPAddress.Parse(Config.multicastBindAddress);
            var localPort = int.Parse(address[1]);
            var localEP = new IPEndPoint(localAddr, localPort);
            broadcastSocket.Client.Bind(localEP);
            broadcastSocket.Client.ReceiveTimeout = 100;
            var groupAddr = IPAddress.Parse(address[0]);
            if (groupAddr.GetAddressBytes()[0] >= 224 && groupAddr.GetAddressBytes()[0] <= 239)
            {
                broadcastSocket.JoinMulticastGroup(groupAddr, localAddr);
                broadcastSocket.Ttl = (short)Config.multicastTTL;
            }
        }
        else
        {
            throw new FormatException("MulticastGroupEndpoint format is invalid. It should be IP:Port.");
        }
    }

    private void InitBroadcastListenThread()
    {
        broadcastListenThread = new Thread(RunBroadcastListenThread);
        broadcastListenThread.IsBackground = true;
        broadcastListenThread.Start();
    }

    private void RunBroadcastListenThread()
    {
        while (running)
        {
            try
            {
                var remoteEP = new IPEndPoint(IPAddress.Any, 0);
                var data = broadcastSocket.Receive(ref remoteEP);
                HandleData(data);
            }
            catch (SocketException e) when (e.SocketErrorCode == SocketError.TimedOut)
            {
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }

            var now = (float)clock.Elapsed.TotalSeconds;
            BroadcastPing(now);
            nodes.TimeoutRemoteNodes(now);
            Thread.Sleep(100);
        }
    }

    private void HandleData(byte[] data)
    {
        var message = new RemoteExecutionMessage(null, null);
        if (message.FromJsonBytes(data) && message.PassesReceiveFilter(NodeId))
        {
            HandleMessage(message);
        }
    }

    private void HandleMessage(RemoteExecutionMessage message)
    {
        if (message.Type == "pong")
        {
            HandlePongMessage(message);
            return;
        }

        Debug.Log($"Unhandled remote execution message type \"{message.Type}\"");
    }

    private void HandlePongMessage(RemoteExecutionMessage message)
    {
        nodes.UpdateRemoteNode(message.Source, message.Data, (float)clock.Elapsed.TotalSeconds);
    }

    private void BroadcastMessage(RemoteExecutionMessage message)
    {
        var endpoint = Config.multicastGroupEndpoint.Split(':');
        if (endpoint.Length != 2)
        {
            throw new FormatException("Invalid endpoint format. Expected 'address:port'");
        }

        var address = IPAddress.Parse(endpoint[0]);
        var port = int.Parse(endpoint[1]);

        var bytes = message.ToJsonBytes();
        var remoteEndPoint = new IPEndPoint(address, port);
        broadcastSocket.Send(bytes, bytes.Length, remoteEndPoint);
    }

    private void BroadcastPing(float now)
    {
        if (lastPing == 0 || lastPing + 1.0f < now)
        {
            lastPing = now;
            BroadcastMessage(new RemoteExecutionMessage("ping", NodeId));
        }
    }

    public void BroadcastOpenConnection(string remoteNodeId)
    {
        var endpoint = Config.commandEndpoint.Split(':');
        if (endpoint.Length != 2)
        {
            throw new FormatException("Invalid endpoint format. Expected 'address:port'");
        }

        var address = endpoint[0];
        var port = int.Parse(endpoint[1]);

        BroadcastMessage(new RemoteExecutionMessage("open_connection", NodeId, remoteNodeId, new Dictionary<string, object>
        {
            {"command_ip", address},
            {"command_port", port},
        }));
    }

    public void BroadcastCloseConnection(string remoteNodeId)
    {
        BroadcastMessage(new RemoteExecutionMessage("close_connection", NodeId, remoteNodeId));
    }
}


public class RemoteExecutionCommandConnection : MonoBehaviour
{
    public RemoteExecutionConfig Config;
    public string NodeId;
    public string RemoteNodeId;

    private Socket commandListenSocket;
    private Socket commandChannelSocket;
    private RemoteExecutionBroadcastNodes nodes;

    public void Open(RemoteExecutionBroadcastConnection broadcastConnection)
    {
        nodes = gameObject.AddComponent<RemoteExecutionBroadcastNodes>();
        InitCommandListenSocket();
        TryAccept(broadcastConnection);
    }

    public void Close(RemoteExecutionBroadcastConnection broadcastConnection)
    {
        broadcastConnection.BroadcastCloseConnection(RemoteNodeId);
        commandChannelSocket?.Close();
        commandChannelSocket = null;
        commandListenSocket?.Close();
        commandListenSocket = null;
    }

    public Dictionary<string, object> RunCommand(string command, bool unattended, string execMode)
    {
        SendMessage(new RemoteExecutionMessage("command", NodeId, RemoteNodeId, new Dictionary<string, object>
        {
            {"command", command},
            {"unattended", unattended},
            {"exec_mode", execMode},
        }));
        return ReceiveMessage("command_result").Data;
    }

    private void SendMessage(RemoteExecutionMessage message)
    {
        var bytes = message.ToJsonBytes();
        commandChannelSocket.Send(bytes);
    }

    private RemoteExecutionMessage ReceiveMessage(string expectedType)
    {
        var dataBuffer = new byte[8192];
        var received = new List<byte>();
        int bytesRead;

        // A message may come in several reads: read until the received bytes make whole JSON.
        while ((bytesRead = commandChannelSocket.Receive(dataBuffer)) > 0)
        {
            received.AddRange(dataBuffer.Take(bytesRead));
            var message = new RemoteExecutionMessage(null, null);
            if (message.FromJsonBytes(received.ToArray()))
            {
                if (message.PassesReceiveFilter(NodeId) && message.Type == expectedType)
                {
                    return message;
                }
                break;
            }
        }

        throw new Exception("Remote party failed to send a valid response!");
    }

    private void InitCommandListenSocket()
    {
        var endpoint = Config.commandEndpoint.Split(':');
        if (endpoint.Length != 2)
        {
            throw new FormatException("Invalid endpoint format. Expected 'address:port'");
        }

        var address = endpoint[0];
        var port = int.Parse(endpoint[1]);

        commandListenSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        commandListenSocket.Bind(new IPEndPoint(IPAddress.Parse(address), port));
        commandListenSocket.Listen(1);
        commandListenSocket.ReceiveTimeout = 5000;
    }

    private void TryAccept(RemoteExecutionBroadcastConnection broadcastConnection)
    {
        for (var i = 0; i < 6; i++)
        {
            broadcastConnection.BroadcastOpenConnection(RemoteNodeId);
            try
            {
                if (!commandListenSocket.Poll(5000000, SelectMode.SelectRead))
                {
                    continue;
                }
                commandChannelSocket = commandListenSocket.Accept();
                commandChannelSocket.Blocking = true;
                return;
            }
            catch (SocketException e)
            {
                if (e.SocketErrorCode == SocketError.TimedOut)
                {
                    continue;
                }

                throw;
            }
        }

        throw new Exception("Remote party failed to attempt the command socket connection!");
    }
}


[Serializable]
public class RemoteExecutionMessage
{
    public string Type;
    public string Source;
    public string Dest;
    public Dictionary<string, object> Data;

    public RemoteExecutionMessage(string type, string source, string dest = null, Dictionary<string, object> data = null)
    {
        Type = type;
        Source = source;
        Dest = dest;
        Data = data;
    }

    public bool PassesReceiveFilter(string nodeId)
    {
        return Source != nodeId && (string.IsNullOrEmpty(Dest) || Dest == nodeId);
    }

    public string ToJson()
    {
        if (string.IsNullOrEmpty(Type))
        {
            throw new ArgumentException("'type' cannot be empty!");
        }

        if (string.IsNullOrEmpty(Source))
        {
            throw new ArgumentException("'source' cannot be empty!");
        }

        var serializationDict = new Dictionary<string, object>
        {
            {"version", 1},
            {"magic", "ue_py"},
            {"type", Type},
            {"source", Source}
        };

        if (!string.IsNullOrEmpty(Dest))
        {
            serializationDict["dest"] = Dest;
        }

        if (Data != null)
        {
            serializationDict["data"] = Data;
        }

        return JsonConvert.SerializeObject(serializationDict);
    }

    public byte[] ToJsonBytes()
    {
        var jsonStr = ToJson();
        return Encoding.UTF8.GetBytes(jsonStr);
    }

    public bool FromJson(string jsonStr)
    {
        try
        {
            var dataDict = (Dictionary<string, object>) ToPlain(JToken.Parse(jsonStr));

            if (!dataDict.ContainsKey("version") || (long) dataDict["version"] != 1)
            {
                throw new ArgumentException(
                    $"'version' is incorrect (got {dataDict["version"]}, expected {1})!");
            }

            if (!dataDict.ContainsKey("magic") || (string) dataDict["magic"] != "ue_py")
            {
                throw new ArgumentException(
                    $"'magic' is incorrect (got {dataDict["magic"]}, expected {"ue_py"})!");
            }

            Type = (string) dataDict["type"];
            Source = (string) dataDict["source"];
            Dest = dataDict.ContainsKey("dest") ? (string) dataDict["dest"] : null;
            Data = dataDict.ContainsKey("data") ? (Dictionary<string, object>) dataDict["data"] : null;
            return true;

        }
        catch (Exception e)
        {
            Debug.LogError($"Failed to deserialize JSON '{jsonStr}': {e.Message}");
        }

        return false;
    }

    // JSON values as plain objects: objects as dictionaries, arrays as lists, and numbers, strings and bools.
    private static object ToPlain(JToken token)
    {
        switch (token)
        {
            case JObject jObject:
                return jObject.Properties().ToDictionary(p => p.Name, p => ToPlain(p.Value));
            case JArray jArray:
                return jArray.Select(ToPlain).ToList();
            default:
                return ((JValue) token).Value;
        }
    }

    public bool FromJsonBytes(byte[] jsonBytes)
    {
        string jsonStr = Encoding.UTF8.GetString(jsonBytes);
        return FromJson(jsonStr);
    }
}


public static class Utilities
{
    public static float TimeNow(float? now = null)
    {
        return now ?? Time.time;
    }
}

public class SceneProfilerStart : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

public class Profiler
{
    public string UnrealLocation { get; set; }
    public string ProjectLocation { get; set; }
    public string MapLocation { get; set; }
    public string PythonScript { get; set; }

    public Profiler(string unrealLocation, string projectLocation, string mapLocation, string pythonScript)
    {
        string unrealLocation2 = unrealLocation.Trim();
        this.UnrealLocation = unrealLocation2.Replace("\\", "/") + "/Engine/Binaries/Win64/UnrealEditor.exe";
        this.ProjectLocation = projectLocation.Replace("\\", "/");
        this.MapLocation = mapLocation.Replace("\\", "/");
        this.PythonScript = pythonScript.Replace("\\", "/");
    }


    public System.Diagnostics.Process RunProfiler()
    {

        string projectFolder = Path.GetDirectoryName(ProjectLocation);
        if (!Directory.Exists(projectFolder))
        {
            Directory.CreateDirectory(projectFolder);
        }
        string scriptPath = Path.Combine(projectFolder, "ProfileScript.bat");

        string scriptContent = "\"" + BatchSafe(UnrealLocation) + "\" \"" + BatchSafe(ProjectLocation) + "\" \"" + BatchSafe(MapLocation) + "\" -nosound -unattended -usefixedtimestep 24";
        File.WriteAllText(scriptPath, scriptContent);

        System.Diagnostics.ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo("cmd.exe", "/c \"" + scriptPath + "\"")
        {
            RedirectStandardOutput = true,
            UseShellExecute = false,
            CreateNoWindow = true
        };

        System.Diagnostics.Process gettingSomethingFromUnreal = new System.Diagnostics.Process
        {
            StartInfo = processStartInfo
        };

        gettingSomethingFromUnreal.Start();

        return gettingSomethingFromUnreal;
    }

    private static string BatchSafe(string value)
    {
        return value.Replace("\"", "").Replace("%", "%%");
    }
}
public class SceneProfiler : MonoBehaviour
{

    public static System.Diagnostics.Process SceneProfilerStart(string unrealLocation, string projectLocation, string mapLocation, string pythonScript)
    {
        Profiler profile = new Profiler(unrealLocation, projectLocation, mapLocation, pythonScript);
        return profile.RunProfiler();
    }

}

public class SceneProfilerStartUnreal : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
       
    }


}

public class SceneProfilerStartUnrealProfiler  
{
    public string UnrealLocation { get; set; }
    public string ProjectLocation { get; set; }
    public string MapLocation { get; set; }
    public string PythonScript { get; set; }
    public string UnrealPythonScript { get; set; }


    public SceneProfilerStartUnrealProfiler(string unrealLocation, string projectLocation, string mapLocation, string pythonScript)
    {
        this.UnrealLocation = unrealLocation;
        this.ProjectLocation = projectLocation;
        this.MapLocation = mapLocation;
        this.PythonScript = pythonScript;
    }

    public void RunUnrealCompileTest()
    {
        string projectFolder = Path.GetDirectoryName(ProjectLocation);
        Debug.Log("project folder location: " + projectFolder);
        if (!Directory.Exists(projectFolder))
        {
            Directory.CreateDirectory(projectFolder);
        }

        string scriptPath = this.ProjectLocation.Replace("\\", "/") + "/Unreal_Test.bat";

        char[] whitespaceChars = { ' ', '\t', '\n', '\r', '\u00A0', '\u200B' };

        string test_unrealLocation = this.UnrealLocation.TrimEnd(whitespaceChars);

        string unrealLocation2 = Path.Combine(test_unrealLocation, "Engine", "Binaries", "Win64", "UnrealEditor.exe");

        string unrealLocation2_new = unrealLocation2.Replace("\\", "/");

        
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(unrealLocation2_new);
        string unrealLocation3 = System.Text.Encoding.UTF8.GetString(bytes);


        string projectLocation2 = this.ProjectLocation.Replace("\\", "/") + "/Profiler_UE5.uproject";

        string mapLocation2 = this.MapLocation.Replace("\\", "/");

        string pythonScript2 = "'" + BatchSafe(this.PythonScript.Replace("\\", "/")) + "'";

        string scriptContent =
            "\"" + BatchSafe(unrealLocation3) + "\" \"" + BatchSafe(projectLocation2) + "\" \"" + BatchSafe(mapLocation2) + "\" " + "-ExecCmds=\"py " + pythonScript2 + "; Quit\"" + " -nosound -unattended -usefixedtimestep 24";
        
        File.WriteAllText(scriptPath, scriptContent);

        Debug.Log("bat location: " + scriptPath);


        System.Diagnostics.ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo("cmd.exe", "/c \"" + scriptPath + "\"")
        {
            RedirectStandardOutput = false,
            UseShellExecute = true,
            CreateNoWindow = false
        };

        System.Diagnostics.Process gettingSomethingFromUnreal = new System.Diagnostics.Process
        {
            StartInfo = processStartInfo
        };

        gettingSomethingFromUnreal.Start();
        gettingSomethingFromUnreal.WaitForExit();
        Debug.Log("Done Running Moving on");

    }


    public void RunProfiler()
    {

        string projectFolder = Path.GetDirectoryName(ProjectLocation);
        Debug.Log("project folder location: " + projectFolder);
        if (!Directory.Exists(projectFolder))
        {
            Directory.CreateDirectory(projectFolder);
        }

        string scriptPath = this.ProjectLocation.Replace("\\", "/") + "/Scene_Profiler.bat";

        char[] whitespaceChars = { ' ', '\t', '\n', '\r', '\u00A0', '\u200B' };

        string test_unrealLocation = this.UnrealLocation.TrimEnd(whitespaceChars);

        string unrealLocation2 = Path.Combine(test_unrealLocation, "Engine", "Binaries", "Win64", "UnrealEditor.exe");

        string unrealLocation2_new = unrealLocation2.Replace("\\", "/");


        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(unrealLocation2_new);
        string unrealLocation3 = System.Text.Encoding.UTF8.GetString(bytes);

        string projectLocation2 = this.ProjectLocation.Replace("\\", "/") + "/Profiler_UE5.uproject";

        string mapLocation2 = this.MapLocation.Replace("\\", "/");

        string pythonScript2 = "'" + BatchSafe(this.PythonScript.Replace("\\", "/")) + "'";

        string scriptContent = 
            "\"" + BatchSafe(unrealLocation3) + "\" \"" + BatchSafe(projectLocation2) + "\" \"" + BatchSafe(mapLocation2) + "\" " + "-ExecCmds=\"py " + pythonScript2 + "; Quit\"" + " -nosound -unattended -usefixedtimestep 24";

        File.WriteAllText(scriptPath, scriptContent);

        Debug.Log("bat location: " + scriptPath);


        System.Diagnostics.ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo("cmd.exe", "/c \"" + scriptPath + "\"")
        {
            RedirectStandardOutput = false,
            UseShellExecute = true,
            CreateNoWindow = false
        };

        System.Diagnostics.Process gettingSomethingFromUnreal = new System.Diagnostics.Process
        {
            StartInfo = processStartInfo
        };

        gettingSomethingFromUnreal.Start();
        gettingSomethingFromUnreal.WaitForExit();
        Debug.Log("Done Running Moving on");
    }

    private static string BatchSafe(string value)
    {
        return value.Replace("\"", "").Replace("%", "%%");
    }

    private void KillUnrealProcess(string projectName)
    {
        System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName("UnrealEditor");

        foreach (System.Diagnostics.Process process in processes)
        {
            if (process.MainWindowTitle.Contains(projectName ?? ""))
            {
                process.CloseMainWindow();
                process.WaitForExit(5000);
                if (!process.HasExited)
                {
                    process.Kill();
                }
            }
        }
    }


    private bool CheckUnrealProcesses()
    {
        string[] processNames = { "ShaderCompilerWorker", "UnrealBuildTool", "UnrealHeaderTool" };
        System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();

        foreach (System.Diagnostics.Process process in processes)
        {
            if (System.Array.IndexOf(processNames, process.ProcessName) >= 0)
            {
                return true; // A process from the list is still running
            }
        }
        return false; // No process from the list is running
    }
}





public class ThisSceneProfilerCheckUnreal
{
    public static void ThisSceneProfilerCheckUnrealRun(string unrealLocation, string projectLocation, string mapLocation, string pythonScript)
    {
        SceneProfilerStartUnrealProfiler profile = new SceneProfilerStartUnrealProfiler(unrealLocation, projectLocation, mapLocation, pythonScript);
        profile.RunUnrealCompileTest();
    }

}





public class ThisSceneProfilerStartUnreal
{
    public static void ThisSceneProfilerStartUnrealRun(string unrealLocation, string projectLocation, string mapLocation, string pythonScript)
    {
        SceneProfilerStartUnrealProfiler profile = new SceneProfilerStartUnrealProfiler(unrealLocation, projectLocation, mapLocation, pythonScript);
        profile.RunProfiler();
    }

}


public class SetDefaultButtons : MonoBehaviour
{
    public GameObject inactiveButton;
    public GameObject nextButton;
    public bool doWeHaveData;
    

    // Start is called before the first frame update
    void Start()
    {
        
    }

    void OnEnable()
    {

       inactiveButton.SetActive(true);
       nextButton.SetActive(true);


    }

    // Update is called once per frame
    void Update()
    {
        
    }
}


public class SettingsButtons : MonoBehaviour
{
    [Header("The whereto components")]
    [SerializeField] private GameObject whereToProjectScanner;
    [SerializeField] private GameObject whereToStageScanner;

    public GameObject theCanvas;
    public GameObject theManager;


    [Header("Individual Settings Panels")]
    [SerializeField] private GameObject accountSettings;
    [SerializeField] private GameObject passwordReset;
    [SerializeField] private GameObject creditActivity;
    [SerializeField] private GameObject paymentSettings;


    [Header("Gear buttons that launch settings")]
    [SerializeField] private List<Button> _buttons;

    [Header("Main Settings Panel to launch to (account settings)")]
    [SerializeField] private Transform settingsPopup;

    [Header("Account Settings Components")]
    [SerializeField] private TMP_InputField emailInputField;
    [SerializeField] private TMP_InputField emailText;
    [SerializeField] private GameObject emailErrorMessage;
    [SerializeField] private GameObject settingsUpdateSuccess;

    [SerializeField] private Button showPasswordButton;
    [SerializeField] private TMP_InputField passwordInputField;
    [SerializeField] private TMP_InputField newPassword;
    [SerializeField] private string showPasswordText;
    [SerializeField] private string hidePasswordText;

    [Header("Password Reset Components")]

    [SerializeField] private TMP_InputField newPasswordInputField;
    [SerializeField] private TMP_InputField newPasswordConfirmInputField;

    [SerializeField] private GameObject resetPasswordButtonActive;
    [SerializeField] private GameObject resetPasswordButtonInActive;
    [SerializeField] private GameObject textPassswordWarningMessage;
    [SerializeField] private GameObject textPassswordSuccessMessage;

    private bool isPasswordShowing = false;

    private void Awake()
    {
        if (_buttons.Count > 0)
        {
            foreach (var button in _buttons)
            {
                button.AddOnClickListener(SettingsClicked);
            }
        }
    }
    private void Start()
    {


        if (SceneManager.GetActiveScene().name == "ProjectScanner")
        {
            theCanvas = GameObject.Find("ProjectScannerCanvas");
        }
        else
        {
            theCanvas = GameObject.Find("StageScannerCanvas");
        }



        //acccount Settings
        emailInputField.onValueChanged.AddListener(OnEmailInputValueChanged);
        showPasswordButton.AddOnClickListener(ShowPasswordClicked);
        if (string.IsNullOrEmpty(showPasswordText))
        {
            showPasswordText = "Show";
        }

        if (string.IsNullOrEmpty(hidePasswordText))
        {
            hidePasswordText = "Hide";
        }


        //Password Reset

        //Connect delegates and correct active/inactive objects

        newPasswordInputField.onValueChanged.AddListener(OnPasswordValueChanged);
        newPasswordConfirmInputField.onValueChanged.AddListener(OnPasswordValueChanged);

        textPassswordWarningMessage.gameObject.SetActive(false);
        textPassswordSuccessMessage.gameObject.SetActive(false);
        resetPasswordButtonActive.SetActive(false); ;
        resetPasswordButtonInActive.SetActive(true);



    }

    private void OnDestroy()
    {
        if (_buttons != null)
        {
            foreach (var button in _buttons)
            {
                if (button != null)
                {
                    button.RemoveOnClickListeners();
                }
            }
        }
    }

    private void SettingsClicked()
    {
        settingsPopup.SetActive(true);
    }

    public void OnButtonSettingsClicked()
    {
        settingsPopup.SetActive(true);
    }

    //Back end functions for buttons for Left side buttons
    public void ShowAccountSettings()
    {
        accountSettings.SetActive(true);
        passwordReset.SetActive(false);
        creditActivity.SetActive(false);
        paymentSettings.SetActive(false);
    }

    public void ShowPasswordReset()
    {
        accountSettings.SetActive(false);
        passwordReset.SetActive(true);
        creditActivity.SetActive(false);
        paymentSettings.SetActive(false);
    }

    public void ShowCreditActivity()
    {
        accountSettings.SetActive(false);
        passwordReset.SetActive(false);
        creditActivity.SetActive(true);
        paymentSettings.SetActive(false);
    }

    public void ShowPaymentSettings()
    {
        accountSettings.SetActive(false);
        passwordReset.SetActive(false);
        creditActivity.SetActive(false);
        paymentSettings.SetActive(true);
    }

    private void OnEmailInputValueChanged(string newText)
    {
        if (IsValidEmail(newText))
        {
            emailErrorMessage.gameObject.SetActive(false);
        }
        else
        {
            emailErrorMessage.gameObject.SetActive(true);
        }
    }

    private bool IsValidEmail(string email)
    {
        return Regex.IsMatch(email, @"^[a-zA-Z0-9._%+-]+@[a-zA-Z0-9.-]+\.[a-zA-Z]{2,}$");
    }
    
    public void OnClickSaveChanges()
    {
        settingsUpdateSuccess.SetActive(true);       
    }

    public void DeactivateSettingsUpdateMessage()
    {
        settingsUpdateSuccess.SetActive(false);
    }

    private void ShowPasswordClicked()
    {
        isPasswordShowing = !isPasswordShowing;
        if(isPasswordShowing == false)
        {
            passwordInputField.contentType = TMP_InputField.ContentType.Password;
            showPasswordButton.SetText(showPasswordText);
        }
        else
        {
            passwordInputField.contentType = TMP_InputField.ContentType.Standard;
            showPasswordButton.SetText(hidePasswordText);
        }
        passwordInputField.ForceLabelUpdate();
    }

    public void OnClickResetPassword()
    {

        try {
        theManager = theCanvas.GetComponent<WhereToGoBackToProjectScanner>().theManager; }
        catch
        {
            theManager = theCanvas.GetComponent<WhereToGoBackTo>().theManager; 
        }

        if (newPasswordInputField.text == newPasswordConfirmInputField.text)
        {

            resetPasswordButtonActive.SetActive(false);
            resetPasswordButtonInActive.SetActive(true);



            string newPassword2 = newPasswordInputField.text;
            string theEmail = theManager.GetComponent<ApiSystem>().email;
            string oneTimeLogin = theManager.GetComponent<ApiSystem>().oneTimeLogin;
            theManager.GetComponent<ApiSystem>().PasswordResetClicked(theEmail, oneTimeLogin, newPassword2, textPassswordSuccessMessage, textPassswordWarningMessage);
            textPassswordSuccessMessage.gameObject.SetActive(false);
        }
    }

    private void OnPasswordValueChanged(string newText)
    {
        textPassswordSuccessMessage.gameObject.SetActive(false);
        //if true, enable button, deactivate warning message
        if (newPasswordInputField.text == newPasswordConfirmInputField.text)
        {
            textPassswordWarningMessage.gameObject.SetActive(false);
            resetPasswordButtonActive.SetActive(true);
            resetPasswordButtonInActive.SetActive(false);

        }
        else
        {
            textPassswordWarningMessage.gameObject.SetActive(true);
            resetPasswordButtonActive.SetActive(false);
            resetPasswordButtonInActive.SetActive(true);

        }
    }
}


public class SettingsScreen : MonoBehaviour
{
    private Transform _transform;

    private void Awake()
    {
        _transform = transform;
        
        UserLoginScreen.OnSettingsButtonClicked += SettingsButtonClicked;
        _transform.SetActive(false);
    }

    private void OnDestroy()
    {
        UserLoginScreen.OnSettingsButtonClicked -= SettingsButtonClicked;
    }

    private void SettingsButtonClicked()
    {
        _transform.SetActive(!_transform.IsActive());
    }
}
