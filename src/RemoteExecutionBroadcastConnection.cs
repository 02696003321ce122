using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using System.Net.Sockets;
using System.Net;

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
