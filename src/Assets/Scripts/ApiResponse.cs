using System.Collections.Generic;

/// <summary>
/// Makes reading the Json an api call sends back just a little easier to read. 
/// Holds all the account information for easy passing in the CreditsUpdater.cs file.
/// </summary>
public class ApiResponse
{
    /// <summary>
    /// Keys fill each activity row's Date column in CreditsUpdater, and the values fill the rest of
    /// the row.
    /// </summary>
    public int CurrentCredits { get; set; }
    public Dictionary<string, UseLogEntry> UseLog { get; set; }
}
