/*
 * Runs a Python script inside the Unreal editor by writing a one-line batch file next to the
 * project and running it hidden through cmd.exe, blocking until the editor quits.
 */
using System;
using System.Diagnostics;
using System.IO;

public class CameraTest_Start
{
    public string UnrealLocation { get; set; }
    public string ProjectLocation { get; set; }
    public string MapLocation { get; set; }
    public string PythonScript { get; set; }

    public CameraTest_Start(string unrealLocation, string projectLocation, string mapLocation, string pythonScript)
    {
        // Example: "C:\UE5 " trims to "C:\UE5" and ends as
        // "C:/UE5/Engine/Binaries/Win64/UnrealEditor.exe".
        unrealLocation = unrealLocation.Trim();

        string editorLocation = unrealLocation + "/Engine/Binaries/Win64/UnrealEditor.exe";
        UnrealLocation = editorLocation.Replace("\\", "/");
        this.ProjectLocation = projectLocation.Replace("\\", "/");
        MapLocation = mapLocation.Replace("\\", "/");
        PythonScript = pythonScript.Replace("\\", "/");
    }

    public void RunCameraTest_START()
    {
        // ProjectLocation is used as a file path, so its parent folder holds the batch file and
        // Saved/Logs.
        string projectFilePath = Path.GetDirectoryName(ProjectLocation);

        if (!Directory.Exists(projectFilePath))
        {
            Directory.CreateDirectory(projectFilePath);
        }

        string batchFilePath = Path.Combine(projectFilePath, "CameraTest_ProcessScene_CameraFileSplit.bat");

        // ".../Game.uproject" gives "Game.log".
        string projectFileLogPath = Path.GetFileNameWithoutExtension(this.ProjectLocation) + ".log";
        string thePathToSaveLogs = Path.Combine(projectFilePath,"Saved", "Logs", projectFileLogPath);

        string command = "\"" + UnrealLocation + "\" \"" + this.ProjectLocation + "\" \"" + MapLocation + "\" -ExecCmds=\"py '" + PythonScript + "'; Quit\" -log abslog=\"" + thePathToSaveLogs + "\" -nosound -unattended -usefixedtimestep 24";

        File.WriteAllText(batchFilePath, command);

        ProcessStartInfo startInfo = new ProcessStartInfo("cmd.exe", "/c \"" + batchFilePath + "\"")
        {
            RedirectStandardOutput = true,
            UseShellExecute = false,
            CreateNoWindow = true
        };

        using Process process = new Process { StartInfo = startInfo };
        process.Start();
        // Output is read to the end before waiting, so a full pipe cannot stall the child.
        process.StandardOutput.ReadToEnd();
        process.WaitForExit();
    }
}
