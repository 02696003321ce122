using UnityEngine;

public class SceneProfiler : MonoBehaviour
{

    public static System.Diagnostics.Process SceneProfilerStart(string unrealLocation, string projectLocation, string mapLocation, string pythonScript)
    {
        Profiler profile = new Profiler(unrealLocation, projectLocation, mapLocation, pythonScript);
        return profile.RunProfiler();
    }

}
