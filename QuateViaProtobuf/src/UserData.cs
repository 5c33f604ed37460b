/*
 * Declares protobuf-net contracts for user accounts. ProtoUser holds identity, a refresh token, a
 * type byte, game IDs and player-group names. ProtoUsersSave gathers users into one saved message,
 * and ProtoUserAutoLogin pairs a game ID with a user ID. Obsolete members keep their tags so saved
 * data carrying them still deserializes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System;
using ProtoBuf;
namespace QuateVia.Protobuf {
    namespace User {
        [ProtoContract]
        public class ProtoUser
        {
            // User ID
            [ProtoMember(1, IsRequired= true)]
            public long userID;

            // Human readable user name
            [ProtoMember(2, IsRequired = true)]
            public string userName;

            [Obsolete("Password hash is no longer saved locally!")]
            [ProtoMember(3, IsRequired = false)]
            [DefaultValue(null)]
            public string passwordHash;

            [ProtoMember(4, IsRequired = false)]
            [DefaultValue(null)]
            public string refreshToken;

            [ProtoMember(5, IsRequired = true)]
            [DefaultValue(0)]
            public byte userType;

            [Obsolete("PlayerGroups are used instead now")]
            [ProtoMember(6, IsRequired = false)]
            [DefaultValue(null)]
            public List<long> playerIDs;

            [ProtoMember(7, IsRequired = false)]
            [DefaultValue(null)]
            public List<long> gameIDs;

            [ProtoMember(8, IsRequired = true)]
            [DefaultValue(0)]
            public long timeStamp;

            [ProtoMember(9, IsRequired = false)]
            [DefaultValue(null)]
            public List<string> playerGroups;

            [ProtoMember(10, IsRequired = false)]
            public string deviceName;

            [ProtoMember(11, IsRequired = false)]
            [DefaultValue(null)]
            public string currentPlayerGroupName;
        }

        [ProtoContract]
        public class ProtoUsersSave {

            [Obsolete("User auto logins are now saved separately")]
            [ProtoMember(1, IsRequired = false)]
            [DefaultValue(0)]
            public long savedUserID;

            [Obsolete]
            [ProtoMember(2, IsRequired=false)]
            [DefaultValue(null)]
            public Dictionary<long, ProtoUser> usersOld;

            [ProtoMember(3, IsRequired = false)]
            [DefaultValue(null)]
            public List<ProtoUser> users;
        }

        [ProtoContract]
        public class ProtoUserAutoLogin
        {
            /// <summary>
            /// Both IDs are required, so each is written even when 0.
            /// </summary>
            [ProtoMember(1, IsRequired=true)]
            public long gameID;
            [ProtoMember(2, IsRequired=true)]
            public long userID;
        }
    }
}
