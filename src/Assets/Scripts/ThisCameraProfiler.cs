using System.Diagnostics;
using System.IO;

/// <summary>
/// Runs the python script with command prompt.
/// The .bat file used with the command line is saved in the parent folder of the
/// project location. Because Camera_Profiler.py needs the Unreal Engine
/// executable location, the .uproject file location and a .umap file location to open, the 
/// class holds these variables and passes them through on the command line. 
/// </summary>
public class ThisCameraProfiler
{
    /// <summary>
    /// These properties are stored exactly as passed in; unlike CameraTest_Start, nothing here
    /// normalises slashes or trims.
    /// </summary>
    public string UnrealLocation { get; set; }
    public string ProjectLocation { get; set; }
    public string MapLocation { get; set; }
    public string PythonScript { get; set; }

    /// <summary>
    /// The constructor, gets ran once.
    /// </summary>
    /// <param name="unrealLocation"></param>
    /// <param name="projectLocation"></param>
    /// <param name="mapLocation"></param>
    /// <param name="pythonScript"></param>
    public ThisCameraProfiler(string unrealLocation, string projectLocation, string mapLocation, string pythonScript)
    {
        UnrealLocation = unrealLocation;
        this.ProjectLocation = projectLocation;
        MapLocation = mapLocation;
        PythonScript = pythonScript;
    }

    /// <summary>
    /// The main function of this class.
    /// </summary>
    public void RunCameraProfiler()
    {
        // Determine the path to the .uproject file and the path for the .bat file

        string projectFilePath = Path.GetDirectoryName(ProjectLocation);

        if(!Directory.Exists(projectFilePath))
        {
            Directory.CreateDirectory(projectFilePath);
        }

        // The file name is fixed, so each run overwrites the previous batch file.
        string batchFilePath = Path.Combine(projectFilePath, "CameraProfiler.bat");

        // Get the uproject file path from project location variable
        string unrealLocation = UnrealLocation + "/Engine/Binaries/Win64/UnrealEditor.exe";
        // On Windows, "C:/Work/Proj" becomes "C:/Work/Proj\Profiler_UE5.uproject", with mixed
        // separators.
        string projectLocation = Path.Combine(ProjectLocation, "Profiler_UE5.uproject");

        // Build the command to execute the Python script
        string command = "\"" + unrealLocation + "\" \"" + projectLocation + "\" \"" + MapLocation + "\" -ExecCmds=\"py '" + PythonScript + "'; Quit\" -nosound -unattended -usefixedtimestep 30";

        // Write the command to the batch file
        File.WriteAllText(batchFilePath, command);

        // Create a new process to execute the batch file
        ProcessStartInfo startInfo = new ProcessStartInfo("cmd.exe", "/c \"" + batchFilePath + "\"")
        {
            RedirectStandardOutput = true,
            UseShellExecute = false,
            CreateNoWindow = true
        };

        using Process process = new Process { StartInfo = startInfo };
        process.Start();
        // Stdout is drained before WaitForExit so a full pipe cannot stall the child; the caller
        // blocks until Unreal quits.
        process.StandardOutput.ReadToEnd();
        process.WaitForExit();
    }
}
