using UnityEngine;
using System.Collections.Generic;

public class RemoteExecutionNode
{
    public Dictionary<string, object> data;
    float lastPong;

    public RemoteExecutionNode(Dictionary<string, object> data, float? now = null)
    {
        this.data = data;
        this.lastPong = now ?? Time.time;
    }

    public bool ShouldTimeout(float? now = null)
    {
        // Returns true if we haven't received a pong from this node within timeout seconds
        float timeout = 5;
        float val = now ?? Time.time;
        // Strictly more than 5 s must pass since the last pong: with a pong at 10 s, the node
        // times out at 15.1 s but not at 15 s.
        return lastPong + timeout < val;
    }
}
