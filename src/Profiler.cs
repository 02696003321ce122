using System.IO;

public class Profiler
{
    public string UnrealLocation { get; set; }
    public string ProjectLocation { get; set; }
    public string MapLocation { get; set; }
    public string PythonScript { get; set; }

    public Profiler(string unrealLocation, string projectLocation, string mapLocation, string pythonScript)
    {
        this.UnrealLocation = unrealLocation.Trim().Replace("\\", "/") + "/Engine/Binaries/Win64/UnrealEditor.exe";
        this.ProjectLocation = projectLocation.Replace("\\", "/");
        this.MapLocation = mapLocation.Replace("\\", "/");
        this.PythonScript = pythonScript.Replace("\\", "/");
    }


    public System.Diagnostics.Process RunProfiler()
    {

        string projectFolder = Path.GetDirectoryName(ProjectLocation);
        if (!Directory.Exists(projectFolder))
        {
            Directory.CreateDirectory(projectFolder);
        }
        string scriptPath = Path.Combine(projectFolder, "ProfileScript.bat");

        string scriptContent = "\"" + BatchSafe(UnrealLocation) + "\" \"" + BatchSafe(ProjectLocation) + "\" \"" + BatchSafe(MapLocation) + "\" -nosound -unattended -usefixedtimestep 24";
        File.WriteAllText(scriptPath, scriptContent);

        System.Diagnostics.ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo("cmd.exe", "/c \"" + scriptPath + "\"")
        {
            RedirectStandardOutput = true,
            UseShellExecute = false,
            CreateNoWindow = true
        };

        System.Diagnostics.Process gettingSomethingFromUnreal = new System.Diagnostics.Process
        {
            StartInfo = processStartInfo
        };

        gettingSomethingFromUnreal.Start();

        return gettingSomethingFromUnreal;
    }

    private static string BatchSafe(string value)
    {
        return value.Replace("\"", "").Replace("%", "%%");
    }
}
