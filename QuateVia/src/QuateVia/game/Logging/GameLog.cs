using System;
using System.IO;
using QuateVia.files;

namespace QuateVia.game.Logging
{
    /// <summary>
    /// A full log file in a player's unsynched log folder, named "Type_ticks.log": its first line
    /// is "playerID;researchCode", the events follow, one a line.
    /// </summary>
    public static class GameLog
    {
        /// <summary>
        /// Writes a new log of the player's with these event lines and returns its file.
        /// </summary>
        public static FileInfo Save(long playerID, string researchCode, GameLogType type, string events)
        {
            DirectoryInfo dir = DataStorage.Instance.GetUnsynchedLogsDir(playerID);
            FileInfo file = new FileInfo(Path.Combine(dir.FullName, type + "_" + DateTime.UtcNow.Ticks + ".log"));
            FileOperations.WriteTextFile(file, playerID + ";" + researchCode + "\n" + events);
            return file;
        }

        /// <summary>
        /// Rewrites the log's header to the new ID (and the new research code when one is given)
        /// when the log is the old ID's.
        /// </summary>
        public static void ChangePlayerID(FileInfo file, long oldID, long newID, string oldResearchCode, string newResearchCode)
        {
            string text = FileOperations.ReadTextFile(file);
            int end = text.IndexOf('\n');
            if (end < 0)
            {
                end = text.Length;
            }
            string[] header = text.Substring(0, end).Split(new char[] { ';' }, 2);
            if (header[0] != oldID.ToString())
            {
                return;
            }
            string code = newResearchCode ?? (header.Length > 1 ? header[1] : oldResearchCode);
            FileOperations.WriteTextFile(file, newID + ";" + code + text.Substring(end));
        }
    }
}
