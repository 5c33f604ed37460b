/*
 * Holds a player's progress record, which the base class loads from and saves to progress.proto.
 * Settings and lists are entries keyed by the numeric ProgressID, and each entry's bytes are a run
 * of length-prefixed strings; a setting is a one-item list. Values become invariant-culture text
 * and are parsed back by Enum.Parse or Convert.ChangeType. Every mutation calls Changed with an
 * importance, which notifies listeners and submits the data for saving. PlayedLevels edits the
 * same record through PlayedLevelsData and LevelFinished.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using QuateVia.files;
using QuateVia.Protobuf.Player;

namespace QuateVia.player
{
    /// <summary>
    /// A player's progress in the game: coins, played levels, last played time, and settings and
    /// lists under a ProgressID. A setting is a list of one item; items are kept as text.
    /// </summary>
    public class PlayerProgress : SaveablePlayerData<ProtoPlayerProgress>
    {
        /// <summary>
        /// GetFile and the base class's DataFile both use this name, so changing it stops either
        /// from finding progress already saved.
        /// </summary>
        private const string FILE_NAME = "progress.proto";

        public PlayedLevels playedLevels { get; private set; }

        public PlayerProgress(long playerID) : base(FILE_NAME)
        {
            // protoData is created by the base field initializer, so it already exists here.
            protoData.playerID = playerID;
            playedLevels = new PlayedLevels(this, playerID);
        }

        public override long PlayerID
        {
            get { return protoData.playerID; }
            set { protoData.playerID = value; }
        }

        public static FileInfo GetFile(long playerID)
        {
            return DataStorage.Instance.GetPlayerGameFile(playerID, FILE_NAME);
        }

        public static PlayerProgress LoadFromFile(long playerID)
        {
            // Load returns null when there is no file, and then a fresh progress with zero coins
            // and no levels is used.
            return Load(new PlayerProgress(playerID)) ?? new PlayerProgress(playerID);
        }

        public int coinCount
        {
            get { return protoData.coinCount; }
        }

        /// <summary>
        /// No lower bound is enforced, so a negative delta can take the count below zero.
        /// </summary>
        public void ChangeCoinCount(int delta)
        {
            protoData.coinCount += delta;
            Changed(DataChangeImportance.Normal);
        }

        public DateTime lastPlayedTimeStamp
        {
            // A record with no timestamp reads as DateTime.MinValue; ticks set from UtcNow come
            // back with an unspecified Kind.
            get { return new DateTime(protoData.timeStamp); }
            set { protoData.timeStamp = value.Ticks; }
        }

        internal ProtoPlayedLevels PlayedLevelsData
        {
            // Created lazily so callers never see null; creating it does not call Changed.
            get { return protoData.playedLevels ?? (protoData.playedLevels = new ProtoPlayedLevels()); }
        }

        internal void LevelFinished()
        {
            // The timestamp is set before Changed so the submitted data already carries it.
            lastPlayedTimeStamp = DateTime.UtcNow;
            Changed(DataChangeImportance.LevelFinished);
        }

        public T GetSetting<T>(ProgressID id, T defaultValue)
        {
            List<string> items = GetList(id);
            // For example, a stored "5" read with GetSetting(id, 0) gives 5; text that cannot
            // convert throws instead of returning defaultValue.
            return items.Count > 0 ? FromText<T>(items[0]) : defaultValue;
        }

        /// <summary>
        /// A null value removes the setting.
        /// </summary>
        public void SetSetting<T>(ProgressID id, T value, DataChangeImportance importance)
        {
            // For a non-nullable value type this is never true, so only reference and nullable
            // values can remove.
            if (value == null)
            {
                RemoveSetting(id, importance);
                return;
            }
            SetList(id, new List<string> { ToText(value) }, importance);
        }

        public void RemoveSetting(ProgressID id, DataChangeImportance importance)
        {
            // Removes every entry with this ID, and reports a change only when at least one was
            // removed.
            if (protoData.progressData != null && protoData.progressData.RemoveAll(d => d.progressID == (ushort)id) > 0)
            {
                Changed(importance);
            }
        }

        public bool ListContains<T>(ProgressID id, T item)
        {
            // Items compare as text, so an int 5 and the string "5" match.
            return GetList(id).Contains(ToText(item));
        }

        /// <summary>
        /// Adds item to the list; when unique, an item already there is not added again.
        /// </summary>
        public void AddToList<T>(ProgressID id, T item, bool unique)
        {
            List<string> items = GetList(id);
            if (unique && items.Contains(ToText(item)))
            {
                return;
            }
            items.Add(ToText(item));
            SetList(id, items, DataChangeImportance.Normal);
        }

        /// <summary>
        /// The PNG bytes of the picture older versions kept in the progress, null when none.
        /// </summary>
        public byte[] GetOldPictureData()
        {
            // The picture's bytes are raw PNG, not the string format that GetList reads.
            ProtoPlayerProgressData data = Find(ProgressID.playerPicture);
            return data != null ? data.bytes : null;
        }

        private ProtoPlayerProgressData Find(ProgressID id)
        {
            return protoData.progressData == null ? null : protoData.progressData.Find(d => d.progressID == (ushort)id);
        }

        private List<string> GetList(ProgressID id)
        {
            // A new list each call; edits to it change nothing until SetList stores it.
            List<string> items = new List<string>();
            ProtoPlayerProgressData data = Find(id);
            if (data != null && data.bytes != null)
            {
                BinaryReader reader = new BinaryReader(new MemoryStream(data.bytes));
                // Reads strings until the bytes run out; truncated bytes make ReadString throw.
                while (reader.BaseStream.Position < data.bytes.Length)
                {
                    items.Add(reader.ReadString());
                }
            }
            return items;
        }

        private void SetList(ProgressID id, List<string> items, DataChangeImportance importance)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            // BinaryWriter prefixes each string with its length, the format GetList reads back:
            // "ab" becomes 2, 'a', 'b'.
            items.ForEach(writer.Write);
            writer.Flush();
            ProtoPlayerProgressData data = Find(id);
            if (data == null)
            {
                data = new ProtoPlayerProgressData { progressID = (ushort)id };
                (protoData.progressData ?? (protoData.progressData = new List<ProtoPlayerProgressData>())).Add(data);
            }
            // Replaces the whole entry and reports a change even when the contents are unchanged.
            data.bytes = stream.ToArray();
            Changed(importance);
        }

        private static string ToText<T>(T value)
        {
            // Invariant culture keeps 1.5 as "1.5" on every locale; an enum becomes its name,
            // which FromText parses back.
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static T FromText<T>(string text)
        {
            if (typeof(T).IsEnum)
            {
                // Enum.Parse is needed because Convert.ChangeType cannot turn a string into an
                // enum.
                return (T)Enum.Parse(typeof(T), text);
            }
            return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
