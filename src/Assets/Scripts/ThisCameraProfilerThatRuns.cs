/// <summary>
/// Static helper that wraps four paths in a ThisCameraProfiler and runs it, blocking until the
/// editor process exits.
/// </summary>
public class ThisCameraProfilerThatRuns
{
    public static void ThisCameraProfilerRun(string unrealLocation, string projectLocation, string mapLocation, string pythonScript)
    {
        ThisCameraProfiler theCameraProfilerStart = new ThisCameraProfiler(unrealLocation, projectLocation, mapLocation, pythonScript);
        theCameraProfilerStart.RunCameraProfiler();
    }
}
