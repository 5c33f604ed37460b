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
            DirectoriesOnly,
            FilesAndDirectories
        }

        private static Action<DirectoryInfo> callback;

        public static string Title { get; private set; }
        public static DirectoryInfo CurrentDirectory { get; private set; }
        public static FileListType ListType { get; private set; }

        public static void ShowFileBrowser(string title, DirectoryInfo directory, FileListType listType, Action<DirectoryInfo> onChosen)
        {
            Title = title;
            CurrentDirectory = directory;
            ListType = listType;
            callback = onChosen;
        }

        /// <summary>
        /// The entries listed in the current folder: its folders, and its files unless only folders
        /// are listed.
        /// </summary>
        public static FileSystemInfo[] Entries()
        {
            return ListType == FileListType.DirectoriesOnly ? (FileSystemInfo[])CurrentDirectory.GetDirectories() : CurrentDirectory.GetFileSystemInfos();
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

        public static void Cancel()
        {
            callback = null;
        }
    }
}
