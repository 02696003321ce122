using UnityEngine;
using Debug = UnityEngine.Debug;

public class ThisImportToUnrealSystemThatRuns : MonoBehaviour
{
    public static void ThisImportToUnrealSystemRun(string batLocation, string unrealLocation, string projectLocation, string mapLocation, string pythonScript)
    {
        ImportToUnrealSystem importSystem = new ImportToUnrealSystem(batLocation, unrealLocation, projectLocation, mapLocation, pythonScript);
        importSystem.RunImportToUnrealSystem();
    }
}
