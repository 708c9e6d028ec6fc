// Stand-in for StandaloneFileBrowser (SFB, native file dialogs): no dialog is shown. The save dialog answers with the
// suggested name in the folder that it is given; the open dialog with the newest file of the extension in that folder
// (none when the folder holds none), as a user who picks the last report would.
using System.IO;
using System.Linq;

namespace SFB
{
    public static class StandaloneFileBrowser
    {
        public static string SaveFilePanel(string title, string directory, string defaultName, string extension) =>
            Path.Combine(directory, defaultName + "." + extension);

        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect)
        {
            var files = new DirectoryInfo(directory).GetFiles("*." + extension).OrderByDescending(f => f.LastWriteTimeUtc).Select(f => f.FullName);
            return (multiselect ? files : files.Take(1)).ToArray();
        }
    }
}
