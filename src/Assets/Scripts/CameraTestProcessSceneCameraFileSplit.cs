/// <summary>
/// Static entry point that builds a CameraTest_Start from four paths and runs its editor process,
/// blocking until it ends.
/// </summary>
public class CameraTestProcessSceneCameraFileSplit
{
    public static void CameraTestProcessSceneCameraFileSplitStart(string unrealLocation, string projectLocation, string mapLocation, string pythonScript)
    {
        CameraTest_Start theStart = new CameraTest_Start(unrealLocation, projectLocation, mapLocation, pythonScript);
        theStart.RunCameraTest_START();
    }
}
