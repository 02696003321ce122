using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class RemoteExecutionTests
{
    private static Dictionary<string, object> Run(RemoteExecution remote, string command, string execMode, bool raiseOnFailure = false)
    {
        IEnumerator routine = remote.RunCommand(command, true, execMode, raiseOnFailure);
        object last = null;
        while (routine.MoveNext())
        {
            last = routine.Current;
        }
        return (Dictionary<string, object>)last;
    }

    [Fact]
    public void J28_FindsTheNodeRunsPythonAndLosesTheNode()
    {
        int port = new System.Random().Next(20000, 40000);
        string stubs = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "stubs"));
        Process node = Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(stubs, "unreal_remote_node.py")}\" --bind 127.0.0.2:{port} --project MyGame --path /work/MyGame/MyGame.uproject") { RedirectStandardOutput = true });
        try
        {
            node.StandardOutput.ReadLine();
            UnityHost host = Scene.NewHost();
            RemoteExecution remote = null;
            host.Build(() =>
            {
                remote = Scene.Object("Remote").AddComponent<RemoteExecution>();
                remote.config = new RemoteExecutionConfig
                {
                    multicastGroupEndpoint = "127.0.0.2:" + port,
                    multicastBindAddress = "127.0.0.1",
                    commandEndpoint = "127.0.0.1:" + (port + 1)
                };
            });
            remote.StartSession();
            Assert.True(host.RunUntil(() => remote.RemoteNodes.Count == 1, 10));
            Dictionary<string, object> found = remote.RemoteNodes[0];
            Assert.Equal("MyGame", found["project_name"]);

            remote.OpenCommandConnection((string)found["node_id"]);
            Assert.True(remote.HasCommandConnection());
            Dictionary<string, object> answer = Run(remote, "print(6*7)", "ExecuteStatement");
            Assert.True((bool)answer["success"]);
            Assert.Contains("42", (string)((Dictionary<string, object>)((List<object>)answer["output"])[0])["output"]);
            Assert.Equal(20001, ((string)((Dictionary<string, object>)((List<object>)Run(remote, "print('x' * 20000)", "ExecuteStatement")["output"])[0])["output"]).Length);
            Assert.False((bool)Run(remote, "1/0", "ExecuteStatement")["success"]);
            Assert.Throws<Exception>(() => Run(remote, "1/0", "ExecuteStatement", true));
            remote.CloseCommandConnection();
            Assert.False(remote.HasCommandConnection());

            node.Kill();
            node.WaitForExit();
            Assert.True(host.RunUntil(() => remote.RemoteNodes.Count == 0, 20));
            remote.StopSession();
        }
        finally
        {
            if (!node.HasExited)
            {
                node.Kill();
            }
        }
    }
}
