using System;
using System.IO;
using QuateVia.files;
using QuateVia.GraphoTools.serialization;

namespace QuateVia.player
{
    /// <summary>
    /// A player's record of type T kept in one of the player's game files (fileName). Each change
    /// is told to ProgressChangeEvent's listeners and handed to PlayerDataSaver.
    /// </summary>
    public abstract class SaveablePlayerData<T> : ISaveablePlayerData where T : class, new()
    {
        protected T protoData = new T();
        private readonly string fileName;

        public event Action<DataChangeImportance> ProgressChangeEvent;

        public abstract long PlayerID { get; set; }

        protected SaveablePlayerData(string fileName)
        {
            this.fileName = fileName;
        }

        public Player GetPlayer()
        {
            return PlayerHandler.FindPlayer(PlayerID);
        }

        public byte[] Serialize()
        {
            lock (protoData)
            {
                return ProtoSerializer.SerializeProtoObject(protoData);
            }
        }

        public void SaveToDisk(byte[] bytes)
        {
            FileOperations.WriteBytes(DataFile, bytes);
        }

        private FileInfo DataFile
        {
            get { return DataStorage.Instance.GetPlayerGameFile(PlayerID, fileName); }
        }

        /// <summary>
        /// Fills data from its file and returns it, or null when there is no file.
        /// </summary>
        protected static D Load<D>(D data) where D : SaveablePlayerData<T>
        {
            FileInfo file = data.DataFile;
            if (!file.Exists)
            {
                return null;
            }
            data.protoData = ProtoSerializer.DeserializeProtoObject<T>(FileOperations.ReadBytes(file));
            return data;
        }

        protected void Changed(DataChangeImportance importance)
        {
            if (ProgressChangeEvent != null)
            {
                ProgressChangeEvent(importance);
            }
            PlayerDataSaver.Instance.SubmitChangedData(this, importance);
        }
    }
}
