/*
 * Wraps a user's stored protobuf record and exposes its ID, name and type. The local user's record
 * is user.proto in the user folder for ID 0. LoadLocal reads it, or on first run builds a default
 * record, saves it and returns it. The current player group is cached after first use until
 * ResetCurrentPlayerGroup clears it.
 */
using System.Collections.Generic;
using System.IO;
using QuateVia.files;
using QuateVia.GraphoTools.serialization;
using QuateVia.Protobuf.User;

namespace QuateVia.user
{
    /// <summary>
    /// A user of the game, with the player group it shows.
    /// </summary>
    public class User
    {
        public const long LOCAL_USER_ID = 0;
        public const string LOCAL_GROUP_NAME = "Local";
        private const byte LOCAL_USER_TYPE = 0;

        private ProtoUser protoData;
        private PlayerGroup currentGroup;

        private User(ProtoUser protoData)
        {
            this.protoData = protoData;
        }

        public long UserID
        {
            get { return protoData.userID; }
        }

        public string UserName
        {
            get { return protoData.userName; }
        }

        public bool isLocal
        {
            // Type 0 means local, so the default record that LoadLocal builds reports true.
            get { return protoData.userType == LOCAL_USER_TYPE; }
        }

        /// <summary>
        /// The user's current player group, read from its file at first use.
        /// </summary>
        public PlayerGroup CurrentGroup
        {
            // A missing group name falls back to "Local". PlayerGroup.Load returns an empty group
            // when no file exists.
            get { return currentGroup ?? (currentGroup = PlayerGroup.Load(protoData.currentPlayerGroupName ?? LOCAL_GROUP_NAME)); }
        }

        /// <summary>
        /// Drops the loaded group, so the next use reads it from its file again.
        /// </summary>
        public void ResetCurrentPlayerGroup()
        {
            currentGroup = null;
        }

        public static FileInfo GetFile(long userID)
        {
            return new FileInfo(Path.Combine(DataStorage.Instance.GetUserDir(userID).FullName, "user.proto"));
        }

        internal static User LoadLocal()
        {
            FileInfo file = GetFile(LOCAL_USER_ID);
            if (file.Exists)
            {
                return new User(ProtoSerializer.DeserializeProtoObject<ProtoUser>(FileOperations.ReadBytes(file)));
            }
            ProtoUser data = new ProtoUser
            {
                userID = LOCAL_USER_ID,
                userName = LOCAL_GROUP_NAME,
                userType = LOCAL_USER_TYPE,
                playerGroups = new List<string> { LOCAL_GROUP_NAME },
                currentPlayerGroupName = LOCAL_GROUP_NAME
            };
            // The record is saved before returning, so later calls read this file instead of
            // rebuilding the defaults.
            FileOperations.WriteBytes(file, ProtoSerializer.SerializeProtoObject(data));
            return new User(data);
        }
    }
}
