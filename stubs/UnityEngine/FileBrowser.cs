// Stand-in for the SimpleFileBrowser asset: the dialog prints its title and reads one path from standard
// input; an empty line is a cancel.
using System;
using System.Collections;

namespace SimpleFileBrowser
{
    public static class FileBrowser
    {
        public enum PickMode
        {
            Files,
            Folders,
            FilesAndFolders
        }

        public static bool Success { get; private set; }

        public static string[] Result { get; private set; }

        public static IEnumerator WaitForLoadDialog(PickMode pickMode, bool allowMultiSelection = false, string initialPath = null, string initialFilename = null, string title = "Load", string loadButtonText = "Select")
        {
            Ask(title);
            yield break;
        }

        public static IEnumerator WaitForSaveDialog(PickMode pickMode, bool allowMultiSelection = false, string initialPath = null, string initialFilename = null, string title = "Save", string saveButtonText = "Save")
        {
            Ask(title);
            yield break;
        }

        private static void Ask(string title)
        {
            Console.WriteLine(title + ":");
            string answer = Console.ReadLine();
            Success = !string.IsNullOrEmpty(answer);
            Result = Success ? new[] { answer.Trim() } : null;
        }
    }
}
