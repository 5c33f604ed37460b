using System;
using System.Collections.Generic;
using System.IO;
using QuateVia.files;
using QuateVia.GraphoTools.serialization;
using QuateVia.Protobuf.Logging;

namespace QuateVia.game.Logging
{
    /// <summary>
    /// A player's mini logs (one a played level) not yet sent: archive files in the player's
    /// unsynched mini log folder, one for each session (each MiniLogs object).
    /// </summary>
    public class MiniLogs
    {
        private readonly string sessionFileName = "minilogs_" + DateTime.UtcNow.Ticks + ".proto";
        private long playerID;

        public MiniLogs(long playerID)
        {
            this.playerID = playerID;
        }

        /// <summary>
        /// Setting a new ID also writes it into the archive files.
        /// </summary>
        public long PlayerID
        {
            get { return playerID; }
            set
            {
                HashSet<FileInfo> files = new HashSet<FileInfo>();
                GetUnsynchedMiniLogFiles(files);
                foreach (FileInfo file in files)
                {
                    ProtoMiniLogArchive archive = Read(file);
                    archive.playerID = value;
                    Write(file, archive);
                }
                playerID = value;
            }
        }

        public void GetUnsynchedMiniLogFiles(HashSet<FileInfo> files)
        {
            DirectoryInfo dir = DataStorage.Instance.GetUnsynchedMiniLogsDir(playerID);
            if (dir.Exists)
            {
                files.UnionWith(dir.GetFiles("*.proto"));
            }
        }

        /// <summary>
        /// Adds a played level's mini log to this session's archive, when the logging level keeps
        /// mini logs.
        /// </summary>
        public void AddMiniLog(ProtoMiniLog log)
        {
            if (!GameSettings.CheckLoggingLevel(LoggingLevel.MiniLogs))
            {
                return;
            }
            FileInfo file = new FileInfo(Path.Combine(DataStorage.Instance.GetUnsynchedMiniLogsDir(playerID).FullName, sessionFileName));
            ProtoMiniLogArchive archive = file.Exists ? Read(file) : new ProtoMiniLogArchive(playerID);
            archive.miniLogs.Add(log);
            Write(file, archive);
        }

        private static ProtoMiniLogArchive Read(FileInfo file)
        {
            ProtoMiniLogArchive archive = ProtoSerializer.DeserializeProtoObject<ProtoMiniLogArchive>(FileOperations.ReadBytes(file));
            if (archive.miniLogs == null)
            {
                archive.miniLogs = new List<ProtoMiniLog>();
            }
            return archive;
        }

        private static void Write(FileInfo file, ProtoMiniLogArchive archive)
        {
            FileOperations.WriteBytes(file, ProtoSerializer.SerializeProtoObject(archive));
        }
    }
}
