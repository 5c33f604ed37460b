/*
 * Holds a player's avatar settings in a protobuf object, saved under the file name avatar.proto in
 * the player's game folder. Reading and writing go through SaveablePlayerData, which is given that
 * name.
 */
using System.IO;
using QuateVia.files;
using QuateVia.player;
using QuateVia.Protobuf.Player;

namespace QuateVia.avatar
{
    /// <summary>
    /// How a player's avatar looks.
    /// </summary>
    public class PlayerAvatarSettings : SaveablePlayerData<ProtoAvatarSettings>
    {
        private const string FILE_NAME = "avatar.proto";

        public PlayerAvatarSettings(long playerID, Gender gender) : base(FILE_NAME)
        {
            protoData.playerID = playerID;
            protoData.gender = (byte)gender;
        }

        public override long PlayerID
        {
            get { return protoData.playerID; }
            set { protoData.playerID = value; }
        }

        /// <summary>
        /// This makes the player's game folder when it is missing, because GetPlayerGameFile
        /// creates it.
        /// </summary>
        public static FileInfo GetFile(long playerID)
        {
            return DataStorage.Instance.GetPlayerGameFile(playerID, FILE_NAME);
        }

        /// <summary>
        /// The saved settings, null when none are saved.
        /// </summary>
        public static PlayerAvatarSettings LoadFromFile(long playerID)
        {
            // Gender.unknown only fills the constructor's argument for the object that Load is
            // given.
            return Load(new PlayerAvatarSettings(playerID, Gender.unknown));
        }
    }
}
