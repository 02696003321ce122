using UnityEngine;
using Debug = UnityEngine.Debug;

public class ThisMakeMaterialAndMeshInUnrealSystemRuns : MonoBehaviour
{
    public static void MakeMaterialAndMeshInUnrealSystemRun(string batLocation, string unrealLocation, string projectLocation, string mapLocation, string pythonScript)
    {
        MakeMaterialAndMeshInUnrealSystem materialSystem = new MakeMaterialAndMeshInUnrealSystem(batLocation, unrealLocation, projectLocation, mapLocation, pythonScript);
        materialSystem.RunMakeMaterialAndMeshInUnrealSystem();
    }
}
