using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

public class findUnreal : MonoBehaviour
{
    public List<string> uePaths = new List<string>();
    private int maxDepth = 3; // Set the maximum allowed search depth


    // Start is called before the first frame update
    void Start()
    {
        RunThis();
    }

    private async void RunThis()
    {
        await FindAllUnrealEnginePathsAsync();

        // Output the result after awaiting the async operation
        if (uePaths.Count > 0)
            UnityEngine.Debug.Log($"Found {uePaths.Count} Unreal Engine directories.");
        else
            UnityEngine.Debug.Log("No Unreal Engine directories found.");
    }

    // Async method to search directories without blocking the main thread
    public async Task FindAllUnrealEnginePathsAsync()
    {
        string folderPattern = "UE_*";

        // Get root drives (C:, D:, F:, etc.)
        var drives = DriveInfo.GetDrives()
            .Where(d => d.IsReady && d.DriveType == DriveType.Fixed) // Only search local fixed drives
            .ToList();

        // ConcurrentBag is a thread-safe collection that is efficient for parallel additions
        var foundPaths = new ConcurrentBag<string>();

        // Run searches asynchronously for each drive, without blocking the main thread
        await Task.WhenAll(drives.Select(drive => LimitedDepthSearchAsync(drive.RootDirectory.FullName, folderPattern, foundPaths, 0)));

        uePaths = foundPaths.ToList();
    }

    // Optimized async method with depth control
    private async Task LimitedDepthSearchAsync(string directory, string folderPattern, ConcurrentBag<string> foundPaths, int currentDepth)
    {
        // Limit the maximum search depth (e.g., only go up to 3 levels deep)
        if (currentDepth > maxDepth) return;

        try
        {
            // Offload the directory search to a background thread using Task.Run
            string[] directories = await Task.Run(() => Directory.GetDirectories(directory, folderPattern, SearchOption.TopDirectoryOnly));

            // Add found directories to the list
            foreach (var dir in directories)
            {
                foundPaths.Add(dir);
            }

            // Get subdirectories (without blocking)
            string[] subDirs = await Task.Run(() => Directory.GetDirectories(directory));

            // Recursively search each subdirectory asynchronously
            var searchTasks = subDirs.Select(subDir => LimitedDepthSearchAsync(subDir, folderPattern, foundPaths, currentDepth + 1));

            // Wait for all the recursive searches to complete
            await Task.WhenAll(searchTasks);
        }
        catch (UnauthorizedAccessException)
        {
            // Skip directories we don't have permission to access
        }
        catch (IOException)
        {
            // Skip other IO-related issues
        }
    }
}
