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
    /// <summary>
    /// A TTL of 0 keeps multicast packets on the local host.
    /// </summary>
    public const int MulticastTTL = 0;
    public static readonly string MulticastGroupEndpoint = "239.0.0.1:6766";
    public const string MulticastBindAddress = "0.0.0.0";
    public static readonly string CommandEndpoint = "127.0.0.1:6776";
    public const int ReceiveBufferSize = 8192;
}

/// <summary>
/// Serializable so the fields can be set in the Inspector; each one defaults from DefaultConfig.
/// </summary>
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

    private RemoteExecutionBroadcastConnection broadcastConnection;
    public RemoteExecutionCommandConnection commandConnection;
    private string nodeId;

    /// <summary>
    /// Before StartSession or after StopSession this returns an empty list rather than null.
    /// </summary>
    public List<Dictionary<string, object>> RemoteNodes
    {
        get
        {
            if (broadcastConnection == null)
            {
                return new List<Dictionary<string, object>>();
            }
            return broadcastConnection.RemoteNodes;
        }
    }

    private void Awake()
    {
        if (config == null)
        {
            config = new RemoteExecutionConfig();
        }

        // One id per component, shared by the broadcast and command connections. It is created in
        // Awake so it exists before StartSession.
        nodeId = Guid.NewGuid().ToString();
    }

    /// <summary>
    /// Start the remote execution session
    /// </summary>
    public void StartSession()
    {
        broadcastConnection = gameObject.AddComponent<RemoteExecutionBroadcastConnection>();
        broadcastConnection.Config = config;
        broadcastConnection.NodeId = nodeId;
        broadcastConnection.Open();
    }

    /// <summary>
    /// Close the remote execution session
    /// </summary>
    public void StopSession()
    {
        // The command connection is closed first because its Close takes the broadcast connection.
        CloseCommandConnection();
        if (broadcastConnection != null)
        {
            broadcastConnection.Close();
            Destroy(broadcastConnection);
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
        commandConnection = gameObject.AddComponent<RemoteExecutionCommandConnection>();
        commandConnection.Config = config;
        commandConnection.NodeId = nodeId;
        commandConnection.RemoteNodeId = remoteNodeId;
        // Uses the broadcast connection from StartSession, so StartSession must come first.
        commandConnection.Open(broadcastConnection);
    }

    /// <summary>
    /// Close the command connection
    /// </summary>
    public void CloseCommandConnection()
    {
        if (commandConnection != null)
        {
            commandConnection.Close(broadcastConnection);
            Destroy(commandConnection);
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
        // With no command connection the coroutine ends without yielding a response.
        if (commandConnection == null)
        {
            yield break;
        }

        // The body runs lazily, so the command is sent only when the caller first advances this
        // enumerator, and any exception surfaces from that MoveNext.
        var response = commandConnection.RunCommand(command, unattended, execMode);

        // The response must hold a bool under "success", or the cast throws.
        if (raiseOnFailure && !(bool)response["success"])
        {
            throw new Exception(
                "Remote Python Command failed! " + response["result"]?.ToString()
                );
        }

        // The response is the single value yielded; callers read it from Current.
        yield return response; // Return the response to the caller
    }
}
