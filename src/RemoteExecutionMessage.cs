using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using UnityEngine;
using System.Text;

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
