using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

/// <summary>
/// Default values used to configure the RemoteExecution class
/// </summary>
public static class DefaultConfig
{
    public const int MulticastTTL = 0;
    public static readonly string MulticastGroupEndpoint = "239.0.0.1:6766";
    public const string MulticastBindAddress = "0.0.0.0";
    public static readonly string CommandEndpoint = "127.0.0.1:6776";
    public const int ReceiveBufferSize = 8192;
}

[Serializable]
public class RemoteExecutionConfig
{
    public int multicastTTL = DefaultConfig.MulticastTTL;
    public string multicastGroupEndpoint = DefaultConfig.MulticastGroupEndpoint;
    public string multicastBindAddress = DefaultConfig.MulticastBindAddress;
    public string commandEndpoint = DefaultConfig.CommandEndpoint;
}

/// <summary>
/// Client for remote execution on a running editor node
/// </summary>
public class RemoteExecution : MonoBehaviour
{
    public RemoteExecutionConfig config;

    private UdpClient broadcastConnection;
    public TcpClient commandConnection;
    private string nodeId;

    public List<Dictionary<string, object>> RemoteNodes
    {
        get
        {
            if (broadcastConnection == null)
            {
                return new List<Dictionary<string, object>>();
            }
            return GetRemoteNodes();
        }
    }

    private void Awake()
    {
        if (config == null)
        {
            config = new RemoteExecutionConfig();
        }

        nodeId = Guid.NewGuid().ToString();
    }

    /// <summary>
    /// Start the remote execution session
    /// </summary>
    public void StartSession()
    {
        try
        {
            StartCoroutine(StartBroadcastConnection());
        }
        catch (Exception e)
        {
            Debug.LogError($"Error starting coroutine: {e.Message}");
        }
    }

    /// <summary>
    /// Close the remote execution session
    /// </summary>
    public void StopSession()
    {
        CloseCommandConnection();
        if (broadcastConnection != null)
        {
            broadcastConnection.Close();
            broadcastConnection = null;
        }
    }

    /// <summary>
    /// Check if the remote execution session has an open command connection
    /// </summary>
    /// <returns></returns>
    public bool HasCommandConnection()
    {
        return commandConnection != null;
    }

    /// <summary>
    /// Open a command connection to a remote node
    /// </summary>
    /// <param name="remoteNodeId"></param>
    public void OpenCommandConnection(string remoteNodeId)
    {
        commandConnection = new TcpClient();
        var (ip, port) = GetRemoteNodeAddress(remoteNodeId);
        commandConnection.Connect(ip, port);
    }

    /// <summary>
    /// Close the command connection
    /// </summary>
    public void CloseCommandConnection()
    {
        if (commandConnection != null)
        {
            commandConnection.Close();
            commandConnection = null;
        }
    }

    /// <summary>
    /// Run a command on the remote node over the open commandConnection
    /// </summary>
    /// <param name="command"></param>
    /// <param name="unattended"></param>
    /// <param name="execMode"></param>
    /// <param name="raiseOnFailure"></param>
    /// <returns></returns>
    public IEnumerator RunCommand(
    string command,
    bool unattended = true,
    string execMode = "ExecuteFile",
    bool raiseOnFailure = false
    )
    {
        int bytesRead = 0;  // Declare it at a higher scope

        if (commandConnection == null)
        {
            yield break;
        }

        var stream = commandConnection.GetStream();
        var writeTask = stream.WriteAsync(Encoding.UTF8.GetBytes(command), 0, Encoding.UTF8.GetBytes(command).Length);

        // Wait for write to complete
        yield return writeTask;

        // Read data
        var buffer = new byte[1024]; // Adjust buffer size as needed
        var readTask = stream.ReadAsync(buffer, 0, buffer.Length).ContinueWith(task => bytesRead = task.Result);

        // Wait for read to complete
        yield return readTask;

        // Parse JSON response (You might need to replace 'UnityEngine.JsonUtility' with a third-party JSON parser
        // for more complex data types)
        var response = JsonUtility.FromJson<Dictionary<string, object>>(Encoding.UTF8.GetString(buffer, 0, bytesRead));

        if (raiseOnFailure && !(bool)response["success"])
        {
            throw new Exception(
                "Remote Python Command failed! " + response["result"]?.ToString()
                );
        }

        yield return response; // Return the response to the caller
    }

    /// <summary>
    /// Start the broadcast connection
    /// </summary>
    /// <returns></returns>
    private IEnumerator StartBroadcastConnection()
    {
        Debug.Log("Entered the coroutine");
        yield return null; // Return control to Unity and wait one frame

        broadcastConnection = new UdpClient();
        var (ip, port) = GetBroadcastAddress();
        broadcastConnection.Connect(ip, port);
        while (true)
        {
            byte[] pingMessage = Encoding.UTF8.GetBytes("ping");
            yield return broadcastConnection.SendAsync(pingMessage, pingMessage.Length);
            yield return new WaitForSeconds(1.0f); // Wait for 1 second between pings
        }
    }

    /// <summary>
    /// Get list of registered remote nodes and information about them
    /// </summary>
    private List<Dictionary<string, object>> GetRemoteNodes()
    {
        return new List<Dictionary<string, object>>();
    }

    /// <summary>
    ///  Get the ip and port of the node we want to connect to
    /// </summary>
    /// <param name="remoteNodeId"></param>
    private (string, int) GetRemoteNodeAddress(string remoteNodeId)
    {
        return (string.Empty, 0);
    }

    /// <summary>
    /// Get the address we want to broadcast to
    /// </summary>
    private (string, int) GetBroadcastAddress()
    {
        // Get a tuple of the ip for the multicast group and broadcast port
        string[] parts = DefaultConfig.MulticastGroupEndpoint.Split(':');
        if (parts.Length == 2)
        {
            string ip = parts[0];
            int port = int.Parse(parts[1]);
            return (ip, port);
        }
        else
        {
            throw new FormatException("MulticastGroupEndpoint format is invalid. It should be IP:Port.");
        }
    }
}
