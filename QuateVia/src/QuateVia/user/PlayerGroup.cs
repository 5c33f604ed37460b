using System;
using System.Collections.Generic;
using System.IO;
using QuateVia.files;
using QuateVia.GraphoTools.serialization;
using QuateVia.player;
using QuateVia.Protobuf.Player;

namespace QuateVia.user
{
    /// <summary>
    /// A named group of players, kept as "name.proto" in the player groups folder.
    /// </summary>
    public class PlayerGroup
    {
        private ProtoPlayerGroup protoData;
        private List<Player> players;

        private PlayerGroup(ProtoPlayerGroup protoData)
        {
            this.protoData = protoData;
            if (protoData.playerIDs == null)
            {
                protoData.playerIDs = new List<long>();
            }
        }

        public string GroupName
        {
            get { return protoData.groupName; }
        }

        /// <summary>
        /// The group's players, read from their files at first use (those without one are left out).
        /// </summary>
        public List<Player> Players
        {
            get
            {
                if (players == null)
                {
                    players = new List<Player>();
                    foreach (long id in protoData.playerIDs)
                    {
                        Player player = PlayerHandler.LoadPlayer(id);
                        if (player != null)
                        {
                            players.Add(player);
                        }
                    }
                }
                return players;
            }
        }

        /// <summary>
        /// Whether a player of the group has the name, in any case.
        /// </summary>
        public bool ContainsPlayerName(string name)
        {
            return Players.Exists(p => string.Equals(p.playerName, name, StringComparison.OrdinalIgnoreCase));
        }

        public void AddPlayer(Player player)
        {
            if (!protoData.playerIDs.Contains(player.playerID))
            {
                Players.Add(player);
                protoData.playerIDs.Add(player.playerID);
                Save(GetFile(GroupName), protoData);
            }
        }

        public static FileInfo GetFile(string groupName)
        {
            return new FileInfo(Path.Combine(DataStorage.Instance.GetPlayerGroupsDir().FullName, groupName + ".proto"));
        }

        /// <summary>
        /// The group from its file; an empty group of that name when there is none.
        /// </summary>
        public static PlayerGroup Load(string groupName)
        {
            FileInfo file = GetFile(groupName);
            return new PlayerGroup(file.Exists ? Read(file) : new ProtoPlayerGroup { groupName = groupName });
        }

        /// <summary>
        /// Puts newID in place of oldID in the group file.
        /// </summary>
        public static void FixPlayerID(FileInfo file, long oldID, long newID)
        {
            ProtoPlayerGroup data = Read(file);
            int index = data.playerIDs == null ? -1 : data.playerIDs.IndexOf(oldID);
            if (index >= 0)
            {
                data.playerIDs[index] = newID;
                Save(file, data);
            }
        }

        private static ProtoPlayerGroup Read(FileInfo file)
        {
            return ProtoSerializer.DeserializeProtoObject<ProtoPlayerGroup>(FileOperations.ReadBytes(file));
        }

        private static void Save(FileInfo file, ProtoPlayerGroup data)
        {
            FileOperations.WriteBytes(file, ProtoSerializer.SerializeProtoObject(data));
        }
    }
}
