public class ThisSceneProfilerStartUnreal
{
    public static void ThisSceneProfilerStartUnrealRun(string unrealLocation, string projectLocation, string mapLocation, string pythonScript)
    {
        SceneProfilerStartUnrealProfiler profile = new SceneProfilerStartUnrealProfiler(unrealLocation, projectLocation, mapLocation, pythonScript);
        profile.RunProfiler();
    }

}
