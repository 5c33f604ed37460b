using System;
using System.IO;
using QuateVia;
using QuateVia.files;
using QuateVia.game;
using QuateVia.ui;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Had issues with AOT compilation where this was inline with FolderPicker.cs in the same file,
/// making it into its own class fixed it.
/// </summary>
public static class ProfileExporter
{
    /// <summary>
    /// Runs before first use of the class, so every export gets the code page set in here.
    /// </summary>
    static ProfileExporter()
    {
        //Need to set this for the SharpZip zipping to use UTF-8 character set for file names inside the zip (e.g. special characters in profile names)
        ZipConstants.DefaultCodePage = 65001; //UTF-8
    }
    /// <summary>
    /// Exports profiles. Creates a file dialog for a destination folder
    /// </summary>
    public static void ExportProfiles()
    {
        DirectoryInfo defaultDir = DataStorage.Instance.GetPublicDir("ExportedProfiles");
        FileBrowser.ShowFileBrowser("Choose folder for profile export", defaultDir, FileBrowser.FileListType.DirectoriesOnly, DirectorySelected);
    }


    public static void DirectorySelected(DirectoryInfo resultsDir)
    {
        DirectoryInfo commonDataDir = DataStorage.Instance.GetCommonDir();

        // An empty or missing common folder exports nothing and shows no dialog.
        if (!commonDataDir.Exists || (commonDataDir.GetDirectories().Length <= 0 && commonDataDir.GetFiles().Length <= 0))
        {
            Debug.Log("No data to save");
            return;
        }

        if (!resultsDir.Exists)
        {
            resultsDir.Create();
        }

        // The name includes the game ID and the Unix time in seconds, so two exports in the same
        // second would produce the same name.
        string zipFileName = Path.Combine(resultsDir.FullName, "profiles_ " + LaunchConfig.Instance.gameID + "_" + DateTime.Now.UnixTimeStampSeconds() + ".zip");

        FastZip fastZip = new FastZip();

        // A null filter includes every file.
        string fileFilter = null;

        // Includes all subfolders
        fastZip.CreateZip(zipFileName, commonDataDir.FullName, true, fileFilter);

        Debug.Log("Exported profiles to " + zipFileName);

        OpenInFileBrowser.Open(zipFileName);

        GUIHandler.ShowMessageDialog("Export complete", "Player profiles exported to " + zipFileName, DialogType.OK);
    }

    public static void ImportProfiles()
    {

    }
}
