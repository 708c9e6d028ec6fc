// Stand-in for StandaloneFileBrowser (SFB, native file dialogs): no dialog is shown; each call returns the path(s) that
// a test or the player set beforehand in NextSavePath / NextOpenPaths (used once, then back to none), or none.
using System;

namespace SFB
{
    public static class StandaloneFileBrowser
    {
        /// <summary>The path the next SaveFilePanel returns ("" = cancelled).</summary>
        public static string NextSavePath = "";
        /// <summary>The paths the next OpenFilePanel returns (empty = cancelled).</summary>
        public static string[] NextOpenPaths = Array.Empty<string>();

        public static string SaveFilePanel(string title, string directory, string defaultName, string extension)
        {
            string path = NextSavePath ?? "";
            NextSavePath = "";
            return path;
        }

        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect)
        {
            string[] paths = NextOpenPaths ?? Array.Empty<string>();
            NextOpenPaths = Array.Empty<string>();
            if (!multiselect && paths.Length > 1) paths = new[] { paths[0] };
            return paths;
        }
    }
}
