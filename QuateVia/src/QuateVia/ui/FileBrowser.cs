using System;
using System.IO;

namespace QuateVia.ui
{
    /// <summary>
    /// A folder dialog: it opens on a folder, the user browses into its folders or up, and choosing
    /// hands the current folder to the callback.
    /// </summary>
    public static class FileBrowser
    {
        public enum FileListType
        {
            DirectoriesOnly
        }

        private static Action<DirectoryInfo> callback;

        public static DirectoryInfo CurrentDirectory { get; private set; }

        public static void ShowFileBrowser(string title, DirectoryInfo directory, FileListType listType, Action<DirectoryInfo> onChosen)
        {
            CurrentDirectory = directory;
            callback = onChosen;
        }

        public static void Browse(string folderName)
        {
            CurrentDirectory = folderName == ".." ? CurrentDirectory.Parent : new DirectoryInfo(Path.Combine(CurrentDirectory.FullName, folderName));
        }

        public static void Choose()
        {
            Action<DirectoryInfo> chosen = callback;
            callback = null;
            chosen(CurrentDirectory);
        }
    }
}
