/*
 * Starts the game for player-data tests and puts the logging settings back afterwards. Each test
 * constructs a Game under an empty PlayerSelector scene and runs one frame. The settings are
 * captured before any constructor body runs, and restored in Dispose before the engine is reset.
 * The helpers give paths of a player's files in DataStorage, and write a progress file in the
 * format that held the picture.
 */
using System.Collections.Generic;
using QuateVia.files;
using QuateVia.game;
using QuateVia.GraphoTools.serialization;
using QuateVia.Protobuf.Player;
using UnityEngine;

namespace QuateVia.Tests.PlayerData
{
    /// <summary>
    /// Starts the game (its first scene holds Game) on a fresh data folder, and puts the logging
    /// settings back afterwards.
    /// </summary>
    public abstract class PlayerTest : EngineTest
    {
        /// <summary>
        /// Field initializers run before the base constructor, so these are the values from before
        /// the test changed anything.
        /// </summary>
        private readonly bool sendLogs = GameSettings.SendLogs;
        private readonly LoggingLevel loggingLevel = GameSettings.loggingLevel;

        protected PlayerTest()
        {
            // The scene is registered with an empty builder, so loading it during the frame adds
            // no objects besides Game.
            EngineHost.RegisterScene(SceneName.PlayerSelector.ToString(), () => { });
            new GameObject("Game").AddComponent<Game>();
            EngineHost.Frame();
        }

        public override void Dispose()
        {
            // These are restored before base.Dispose resets the engine and deletes the data
            // folder.
            GameSettings.SendLogs = sendLogs;
            GameSettings.loggingLevel = loggingLevel;
            base.Dispose();
        }

        protected static string PointsFile(long playerID)
        {
            return DataStorage.Instance.GetPlayerGameFile(playerID, "graphopoints").FullName;
        }

        protected static string ThumbnailFile(long playerID)
        {
            return DataStorage.Instance.GetPlayerGameFile(playerID, "thumbnail.png").FullName;
        }

        protected static Texture2D Picture(int size)
        {
            return new Texture2D(size, size);
        }

        /// <summary>
        /// Saves a progress as older versions did, with the player's picture in it.
        /// </summary>
        protected static void WriteOldPicture(long playerID, int size)
        {
            ProtoPlayerProgress progress = new ProtoPlayerProgress { playerID = playerID, progressData = new List<ProtoPlayerProgressData>() };
            // The picture sits in progress entry 1 as size×size PNG bytes.
            progress.progressData.Add(new ProtoPlayerProgressData { progressID = 1, bytes = Picture(size).EncodeToPNG() });
            FileOperations.WriteBytes(QuateVia.player.PlayerProgress.GetFile(playerID), ProtoSerializer.SerializeProtoObject(progress));
        }
    }
}
