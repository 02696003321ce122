using UnityEngine;
using System;
using System.IO;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Debug = UnityEngine.Debug;

public class MakeMaterialAndMeshInUnrealSystem
{
    public string BatLocation { get; set; }
    public string UnrealLocation { get; set; }
    public string ProjectLocation { get; set; }
    public string MapLocation { get; set; }
    public string PythonScript { get; set; }

    public MakeMaterialAndMeshInUnrealSystem(string batLocation, string unrealLocation, string projectLocation, string mapLocation, string pythonScript)
    { 
        batLocation = batLocation.Replace("\\", "/");
        this.BatLocation = batLocation;

        string editorLocation = unrealLocation.Trim();
        editorLocation = editorLocation.Replace("\\", "/");
        editorLocation = editorLocation + "/Engine/Binaries/Win64/UnrealEditor.exe";
        UnrealLocation = editorLocation;
        this.ProjectLocation = projectLocation.Replace("\\", "/");
        this.MapLocation = mapLocation.Replace("\\", "/");
        this.PythonScript = pythonScript.Replace("\\", "/");
    }

    public void RunMakeMaterialAndMeshInUnrealSystem()
    {
        try
        {
            // Ensure Directory Exists
            string directory = Path.GetDirectoryName(BatLocation);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // Write Bat File
            string file = Path.Combine(directory, "RunMaterialAndMeshSystemUnreal.bat");

            string command = "\"" + CleanInput(UnrealLocation) + "\" \"" + CleanInput(ProjectLocation) + "\" \"" + CleanInput(MapLocation) + "\" -ExecCmds=\"py '" + CleanInput(PythonScript) + "'\"";
            File.WriteAllText(file, command);

            // Execute Bat File
            ProcessStartInfo startInfo = new ProcessStartInfo("cmd.exe", "/c \"" + file + "\"")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            using Process process = new Process()
            {
                StartInfo = startInfo
            };
            process.Start();
            process.StandardOutput.ReadToEnd();
            process.WaitForExit();
        }
        catch (Exception ex)
        {
            Debug.Log("Error during execution: " + ex.Message);
        }
    }

    string CleanInput(string strIn)
    {
        // Replace invalid characters with empty strings.
        try
        {
            return Regex.Replace(strIn, @"[^\x00-\x7F]", string.Empty);
        }
        // If we timeout when replacing invalid characters, 
        // we should return Empty.
        catch (RegexMatchTimeoutException)
        {
            return String.Empty;
        }
    }

}
