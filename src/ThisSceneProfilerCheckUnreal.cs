public class ThisSceneProfilerCheckUnreal
{
    public static void ThisSceneProfilerCheckUnrealRun(string unrealLocation, string projectLocation, string mapLocation, string pythonScript)
    {
        SceneProfilerStartUnrealProfiler profile = new SceneProfilerStartUnrealProfiler(unrealLocation, projectLocation, mapLocation, pythonScript);
        profile.RunUnrealCompileTest();
    }

}
