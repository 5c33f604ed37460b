using System.IO;
using QuateVia.files;
using QuateVia.player;
using QuateVia.Protobuf.Analysis;

namespace QuateVia.Analysis
{
    /// <summary>
    /// What the game has measured of a player's play; times are in milliseconds. Adding time is a
    /// change that earns no points.
    /// </summary>
    public class AnalysisData : SaveablePlayerData<ProtoAnalysisData>
    {
        private const string FILE_NAME = "analysis.proto";

        public AnalysisData(long playerID) : base(FILE_NAME)
        {
            protoData.playerID = playerID;
        }

        public override long PlayerID
        {
            get { return protoData.playerID; }
            set { protoData.playerID = value; }
        }

        public long TotalLevelTimeMS
        {
            get { return protoData.totalLevelTime; }
        }

        public long TotalGameTimeMS
        {
            get { return protoData.totalGameTime; }
        }

        /// <summary>
        /// Adds the time a level was played.
        /// </summary>
        public void AddLevelTime(long milliseconds)
        {
            protoData.totalLevelTime += milliseconds;
            Changed(DataChangeImportance.DoesNotTriggerSaveToServer);
        }

        /// <summary>
        /// Adds the time the game was played (in levels and between them).
        /// </summary>
        public void AddGameTime(long milliseconds)
        {
            protoData.totalGameTime += milliseconds;
            Changed(DataChangeImportance.DoesNotTriggerSaveToServer);
        }

        public static FileInfo GetFile(long playerID)
        {
            return DataStorage.Instance.GetPlayerGameFile(playerID, FILE_NAME);
        }

        public static AnalysisData LoadFromFile(long playerID)
        {
            return Load(new AnalysisData(playerID)) ?? new AnalysisData(playerID);
        }
    }
}
