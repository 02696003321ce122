/*
 * One use-log record: project name, ProcessEnded text and process-flow steps.
 */
using System.Collections.Generic;

public class UseLogEntry
{
    public string ProjectName { get; set; }
    public string ProcessEnded { get; set; }
    public List<string> ProcessFlow { get; set; }
}
