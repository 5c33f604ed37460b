using System;
using System.IO;
using QuateVia.files;
using QuateVia.GraphoTools.serialization;
using QuateVia.Protobuf.Player;
using UnityEngine;

namespace QuateVia.player
{
    /// <summary>
    /// A short summary of a player's progress for the player lists, kept in its own file so the
    /// lists need not load the whole progress. Times are in milliseconds.
    /// </summary>
    public class ProgressOverview
    {
        private ProtoProgressOverview protoData = new ProtoProgressOverview();

        /// <summary>
        /// The picture older versions kept here (a new Texture2D at each get), null when none.
        /// </summary>
        public Texture2D picture
        {
            get
            {
                if (protoData.playerPicture == null)
                {
                    return null;
                }
                Texture2D tex = new Texture2D(2, 2);
                return tex.LoadImage(protoData.playerPicture) ? tex : null;
            }
            set { protoData.playerPicture = value != null ? value.EncodeToPNG() : null; }
        }

        public long totalPlayTime
        {
            get { return protoData.totalPlayTime; }
            set { protoData.totalPlayTime = value; }
        }

        public long totalLevelTime
        {
            get { return protoData.totalLevelTime; }
            set { protoData.totalLevelTime = value; }
        }

        /// <summary>
        /// When the player last played.
        /// </summary>
        public DateTime timeStamp
        {
            get { return new DateTime(protoData.timeStamp); }
            set { protoData.timeStamp = value.Ticks; }
        }

        public static FileInfo GetFile(long playerID)
        {
            return DataStorage.Instance.GetPlayerGameFile(playerID, "overview.proto");
        }

        public void LoadFromDisk(long playerID)
        {
            FileInfo file = GetFile(playerID);
            if (file.Exists)
            {
                protoData = ProtoSerializer.DeserializeProtoObject<ProtoProgressOverview>(FileOperations.ReadBytes(file));
            }
        }

        public void SaveToDisk(long playerID)
        {
            FileOperations.WriteBytes(GetFile(playerID), ProtoSerializer.SerializeProtoObject(protoData));
        }
    }
}
