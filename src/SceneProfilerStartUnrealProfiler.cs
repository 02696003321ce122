using System.IO;
using UnityEngine;

public class SceneProfilerStartUnrealProfiler  
{
    public string UnrealLocation { get; set; }
    public string ProjectLocation { get; set; }
    public string MapLocation { get; set; }
    public string PythonScript { get; set; }
    public string UnrealPythonScript { get; set; }


    public SceneProfilerStartUnrealProfiler(string unrealLocation, string projectLocation, string mapLocation, string pythonScript)
    {
        this.UnrealLocation = unrealLocation;
        this.ProjectLocation = projectLocation;
        this.MapLocation = mapLocation;
        this.PythonScript = pythonScript;
    }

    public void RunUnrealCompileTest()
    {
        string projectFolder = Path.GetDirectoryName(ProjectLocation);
        Debug.Log("project folder location: " + projectFolder);
        if (!Directory.Exists(projectFolder))
        {
            Directory.CreateDirectory(projectFolder);
        }

        string scriptPath = this.ProjectLocation.Replace("\\", "/") + "/Unreal_Test.bat";

        char[] whitespaceChars = { ' ', '\t', '\n', '\r', '\u00A0', '\u200B' };

        string trimmedUnrealLocation = this.UnrealLocation.TrimEnd(whitespaceChars);

        string editorLocation = Path.Combine(trimmedUnrealLocation, "Engine", "Binaries", "Win64", "UnrealEditor.exe").Replace("\\", "/");

        string projectFileLocation = this.ProjectLocation.Replace("\\", "/") + "/Profiler_UE5.uproject";

        string mapFileLocation = this.MapLocation.Replace("\\", "/");

        string quotedPythonScript = "'" + BatchSafe(this.PythonScript.Replace("\\", "/")) + "'";

        string scriptContent =
            "\"" + BatchSafe(editorLocation) + "\" \"" + BatchSafe(projectFileLocation) + "\" \"" + BatchSafe(mapFileLocation) + "\" " + "-ExecCmds=\"py " + quotedPythonScript + "; Quit\"" + " -nosound -unattended -usefixedtimestep 24";
        
        File.WriteAllText(scriptPath, scriptContent);

        Debug.Log("bat location: " + scriptPath);


        System.Diagnostics.ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo("cmd.exe", "/c \"" + scriptPath + "\"")
        {
            RedirectStandardOutput = false,
            UseShellExecute = true,
            CreateNoWindow = false
        };

        System.Diagnostics.Process gettingSomethingFromUnreal = new System.Diagnostics.Process
        {
            StartInfo = processStartInfo
        };

        gettingSomethingFromUnreal.Start();
        gettingSomethingFromUnreal.WaitForExit();
        Debug.Log("Done Running Moving on");

    }


    public void RunProfiler()
    {

        string projectFolder = Path.GetDirectoryName(ProjectLocation);
        Debug.Log("project folder location: " + projectFolder);
        if (!Directory.Exists(projectFolder))
        {
            Directory.CreateDirectory(projectFolder);
        }

        string scriptPath = this.ProjectLocation.Replace("\\", "/") + "/Scene_Profiler.bat";

        char[] whitespaceChars = { ' ', '\t', '\n', '\r', '\u00A0', '\u200B' };

        string trimmedUnrealLocation = this.UnrealLocation.TrimEnd(whitespaceChars);

        string editorLocation = Path.Combine(trimmedUnrealLocation, "Engine", "Binaries", "Win64", "UnrealEditor.exe").Replace("\\", "/");

        string projectFileLocation = this.ProjectLocation.Replace("\\", "/") + "/Profiler_UE5.uproject";

        string mapFileLocation = this.MapLocation.Replace("\\", "/");

        string quotedPythonScript = "'" + BatchSafe(this.PythonScript.Replace("\\", "/")) + "'";

        string scriptContent = 
            "\"" + BatchSafe(editorLocation) + "\" \"" + BatchSafe(projectFileLocation) + "\" \"" + BatchSafe(mapFileLocation) + "\" " + "-ExecCmds=\"py " + quotedPythonScript + "; Quit\"" + " -nosound -unattended -usefixedtimestep 24";

        File.WriteAllText(scriptPath, scriptContent);

        Debug.Log("bat location: " + scriptPath);


        System.Diagnostics.ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo("cmd.exe", "/c \"" + scriptPath + "\"")
        {
            RedirectStandardOutput = false,
            UseShellExecute = true,
            CreateNoWindow = false
        };

        System.Diagnostics.Process gettingSomethingFromUnreal = new System.Diagnostics.Process
        {
            StartInfo = processStartInfo
        };

        gettingSomethingFromUnreal.Start();
        gettingSomethingFromUnreal.WaitForExit();
        Debug.Log("Done Running Moving on");
    }

    private static string BatchSafe(string value)
    {
        return value.Replace("\"", "").Replace("%", "%%");
    }

    private void KillUnrealProcess(string projectName)
    {
        System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName("UnrealEditor");

        foreach (System.Diagnostics.Process process in processes)
        {
            if (process.MainWindowTitle.Contains(projectName ?? ""))
            {
                process.CloseMainWindow();
                process.WaitForExit(5000);
                if (!process.HasExited)
                {
                    process.Kill();
                }
            }
        }
    }


    private bool CheckUnrealProcesses()
    {
        string[] processNames = { "ShaderCompilerWorker", "UnrealBuildTool", "UnrealHeaderTool" };
        System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();

        foreach (System.Diagnostics.Process process in processes)
        {
            if (System.Array.IndexOf(processNames, process.ProcessName) >= 0)
            {
                return true; // A process from the list is still running
            }
        }
        return false; // No process from the list is running
    }
}
