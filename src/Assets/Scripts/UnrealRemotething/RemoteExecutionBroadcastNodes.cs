/*
 * Keeps a lock-guarded table of remote nodes keyed by id, each holding its latest data and the
 * time it was last heard from. UpdateRemoteNode inserts or refreshes an entry, and
 * TimeoutRemoteNodes drops entries whose node reports a timeout. RemoteNodes hands out copies of
 * the data with the id added under "node_id".
 */
using System.Collections.Generic;
using UnityEngine;

public class RemoteExecutionBroadcastNodes : MonoBehaviour
{
    private Dictionary<string, RemoteExecutionNode> remoteNodes;
    private object remoteNodesLock = new object();

    public List<Dictionary<string, object>> RemoteNodes
    {
        get
        {
            lock (remoteNodesLock)
            {
                List<Dictionary<string, object>> remoteNodesList = new List<Dictionary<string, object>>();
                foreach (var kvp in remoteNodes)
                {
                    // A shallow copy, so adding node_id does not alter the stored data, though the
                    // values inside are shared.
                    Dictionary<string, object> nodeCopy = new Dictionary<string, object>(kvp.Value.data);
                    nodeCopy["node_id"] = kvp.Key;
                    remoteNodesList.Add(nodeCopy);
                }
                return remoteNodesList;
            }
        }
    }

    private void Awake()
    {
        // The table is created only in Awake, so every other member here requires Awake to have
        // run first.
        remoteNodes = new Dictionary<string, RemoteExecutionNode>();
    }

    public void UpdateRemoteNode(string nodeId, Dictionary<string, object> nodeData, float? now = null)
    {
        float val = now ?? Time.time;

        lock (remoteNodesLock)
        {
            if (!remoteNodes.ContainsKey(nodeId))
            {
                Debug.Log($"Found Node {nodeId}: {nodeData}");
            }
            // The entry is replaced rather than merged, and its timestamp is reset, which
            // postpones its timeout.
            remoteNodes[nodeId] = new RemoteExecutionNode(nodeData, val);
        }
    }

    public void TimeoutRemoteNodes(float? now = null)
    {
        float val = now ?? Time.time;
        lock (remoteNodesLock)
        {
            // Ids are gathered first because removing from a Dictionary while enumerating it
            // throws.
            List<string> lostNodeIds = new List<string>();

            foreach (var kvp in remoteNodes)
            {
                // With the node's 5 s limit, a node last heard at 10 is removed at 15.5 but kept
                // at exactly 15.
                if (kvp.Value.ShouldTimeout(val))
                {
                    lostNodeIds.Add(kvp.Key);
                    Debug.Log($"Lost Node {kvp.Key}: {kvp.Value.data}");
                }
            }

            foreach (var lostNodeId in lostNodeIds)
            {
                remoteNodes.Remove(lostNodeId);
            }
        }
    }
}
