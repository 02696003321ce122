using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Net.Sockets;
using System.Net;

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
        var dataBuffer = new byte[DefaultConfig.ReceiveBufferSize];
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
