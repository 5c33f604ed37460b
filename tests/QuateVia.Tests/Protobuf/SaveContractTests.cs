/*
 * Pins the protobuf-net save format of the Proto types. Each value is serialized into memory and
 * read back through RoundTrip. The tests then check field values, defaults, empty and null
 * collections, subtype handling and helper methods on the loaded objects. No files are touched;
 * all checks run on in-memory copies.
 */
using System.Collections.Generic;
using System.IO;
using ProtoBuf;
using QuateVia.Protobuf;
using QuateVia.Protobuf.Analysis;
using QuateVia.Protobuf.GameObject;
using QuateVia.Protobuf.Logging;
using QuateVia.Protobuf.Player;
using QuateVia.Protobuf.User;
using Xunit;

namespace QuateVia.Tests.Protobuf
{
    public class SaveContractTests
    {
        internal static T RoundTrip<T>(T value)
        {
            using (var stream = new MemoryStream())
            {
                Serializer.Serialize(stream, value);
                // The stream is rewound before reading; otherwise deserialization would start at
                // the end of the written data.
                stream.Position = 0;
                return Serializer.Deserialize<T>(stream);
            }
        }

        [Fact]
        public void PlayerRecordsRoundTrip()
        {
#pragma warning disable CS0618
            // Some fields set here are marked obsolete, so the CS0618 warning is silenced around
            // this line.
            var player = RoundTrip(new ProtoPlayer { playerID = 7, playerName = "Ann", gender = 2, birthYear = 2015, firstName = "A", graphoPoints = 3, created = 99, localPlayerID = -4 });
#pragma warning restore CS0618
            Assert.Equal(7, player.playerID);
            Assert.Equal("Ann", player.playerName);
            Assert.Equal(99, player.created);
            Assert.Equal(-4, player.localPlayerID);

            // Fixes the non-zero default of hairColorPrefabID, then checks that an explicit 0 for
            // clothesColorPrefabID comes back as 0.
            Assert.Equal(-1502751873, new ProtoAvatarSettings().hairColorPrefabID);
            var avatar = RoundTrip(new ProtoAvatarSettings { playerID = 7, hairColorPrefabID = 5, skinColor = 6, clothesColorPrefabID = 0, equippedItems = new List<int> { 1 } });
            Assert.Equal(5, avatar.hairColorPrefabID);
            Assert.Equal(0, avatar.clothesColorPrefabID);
            Assert.Equal(new[] { 1 }, avatar.equippedItems);

            var group = RoundTrip(new ProtoPlayerGroup { groupName = "g", playerIDs = new List<long> { 1, 2 } });
            Assert.Equal(new long[] { 1, 2 }, group.playerIDs);

            // Levels are keyed by name, and the nested result list, map and data bytes must all
            // survive the trip.
            var levels = new Dictionary<string, ProtoPlayedLevel> { { "l1", new ProtoPlayedLevel { levelName = "l1", timesTried = 2 } } };
            levels["l1"].levelResults.Add(new ProtoPlayedLevelResult(3, 1, 10));
            var progress = RoundTrip(new ProtoPlayerProgress
            {
                playerID = 7, coinCount = 11,
                progressData = new List<ProtoPlayerProgressData> { new ProtoPlayerProgressData { progressID = 3, dataType = 1, bytes = new byte[] { 9 } } },
                playedLevels = new ProtoPlayedLevels { levels = levels },
                graphoPoints = 12
            });
            Assert.Equal(11, progress.coinCount);
            Assert.Equal(new byte[] { 9 }, progress.progressData[0].bytes);
            Assert.Equal(3, progress.playedLevels.levels["l1"].levelResults[0].correct);

            // Nested pages and stickers keep each sticker's vector position.
            var book = RoundTrip(new ProtoStickerBook { pages = new List<ProtoStickerBook.ProtoStickerBookPage> { new ProtoStickerBook.ProtoStickerBookPage { pageBackground = "bg", stickers = new List<ProtoStickerBook.ProtoSticker> { new ProtoStickerBook.ProtoSticker { stickerID = 4, position = new ProtoVector3(1, 2, 3) } } } } });
            Assert.Equal(2, book.pages[0].stickers[0].position.y);

            // Byte, long and float fields of the overview round trip unchanged.
            var overview = RoundTrip(new ProtoProgressOverview { playerPicture = new byte[] { 1 }, totalPlayTime = 5, totalCorrectPercentage = 0.5f });
            Assert.Equal(5, overview.totalPlayTime);
            Assert.Equal(0.5f, overview.totalCorrectPercentage);
        }

        [Fact]
        public void EmptyListsLoadAsTheCommentsSay()
        {
            // An empty list writes no elements, so progressData loads as null, while a loaded
            // level's levelResults comes back empty but not null.
            var progress = RoundTrip(new ProtoPlayerProgress { progressData = new List<ProtoPlayerProgressData>() });
            Assert.Null(progress.progressData);

            var levels = new Dictionary<string, ProtoPlayedLevel> { { "l", new ProtoPlayedLevel { levelName = "l" } } };
            var loaded = RoundTrip(new ProtoPlayedLevels { levels = levels });
            Assert.NotNull(loaded.levels["l"].levelResults);
            Assert.Empty(loaded.levels["l"].levelResults);
        }

        [Fact]
        public void PercentageIsShareOfCorrectAnswers()
        {
            // Three correct answers give 0.75; a result with all counts 0 gives 0.
            Assert.Equal(0.75f, new ProtoPlayedLevelResult(3, 1, 0).Percentage);
            Assert.Equal(0f, new ProtoPlayedLevelResult(0, 0, 0).Percentage);
        }

        [Fact]
        public void UserRecordsRoundTrip()
        {
            var user = new ProtoUser { userID = 3, userName = "teacher", userType = 0, playerGroups = new List<string> { "a" }, currentPlayerGroupName = "a" };
#pragma warning disable CS0618
            // The older dictionary-keyed users field still round trips, with its obsolete warning
            // silenced.
            var old = RoundTrip(new ProtoUsersSave { usersOld = new Dictionary<long, ProtoUser> { { 3, user } } });
            Assert.Equal("teacher", old.usersOld[3].userName);
#pragma warning restore CS0618
            // The list form keeps the current group name and a user type of 0.
            var save = RoundTrip(new ProtoUsersSave { users = new List<ProtoUser> { user } });
            Assert.Equal("a", save.users[0].currentPlayerGroupName);
            Assert.Equal(0, save.users[0].userType);

            var login = RoundTrip(new ProtoUserAutoLogin { gameID = 5, userID = 3 });
            Assert.Equal(5, login.gameID);
            Assert.Equal(3, login.userID);
        }

        [Fact]
        public void WorldStateRoundTrips()
        {
            var world = RoundTrip(new ProtoWorldState { sceneName = "s", randomSeed = 4, gameObjectData = new byte[] { 1 }, additionalScenes = new List<string> { "x" } });
            Assert.Equal(4, world.randomSeed);
            Assert.Equal("x", world.additionalScenes[0]);

            // Declared as the base ProtoGameObject, the prefab comes back as ProtoDynamicPrefab,
            // so the subtype is kept in the data.
            ProtoGameObject prefab = new ProtoDynamicPrefab { name = "p", objectSceneID = 2, position = new ProtoVector3(1, 2, 3), prefabAssetPath = "path", isActive = false, scale = null };
            var loaded = RoundTrip(prefab);
            Assert.IsType<ProtoDynamicPrefab>(loaded);
            Assert.Equal("path", ((ProtoDynamicPrefab)loaded).prefabAssetPath);
            // isActive false survives, and a null scale loads with x and z of 1.
            Assert.False(loaded.isActive);
            Assert.Equal(1, loaded.scale.x);
            Assert.Equal(1, loaded.scale.z);

            var scaler = RoundTrip(new ProtoTimedAvatarScaler { startTimeStamp = 1, durationInMinutes = 2, targetScaleMul = new ProtoVector3(2, 2, 2), avatarBodyPart = 1 });
            Assert.Equal(2, scaler.targetScaleMul.x);

            var shop = RoundTrip(new ProtoShopProgress { shopName = "s", shopProgress = 2, cardPrefabIDs = new List<int> { 8 } });
            Assert.Equal(8, shop.cardPrefabIDs[0]);
        }

        [Fact]
        public void AnalysisDataRoundTrips()
        {
            // Dictionaries of longs, nested knowledge objects and negative shorts in an array are
            // checked after the trip.
            var data = new ProtoAnalysisData { playerID = 1, totalLevelTime = 3 };
            data.moduleTimes["m"] = 42L;
            data.itemKnowledge["i"] = new ProtoItemKnowledge("i") { shownCount = 2 };
            var distractor = new ProtoItemDistractorKnowledge("d");
            distractor.distractorData["x"] = new ProtoDistractorData { timesWronglySelected = 1 };
            data.itemDistractorKnowledge["d"] = distractor;
            data.dimensionAdaptationStates.Add(new ProtoDimensionAdaptationState { date = 1, dimensions = new short[] { -5, 7 } });

            var loaded = RoundTrip(data);
            long time = loaded.moduleTimes["m"];
            Assert.Equal(42, time);
            Assert.Equal(2, loaded.itemKnowledge["i"].shownCount);
            // HasData is true once a distractor entry exists and false on a new object.
            Assert.True(loaded.itemDistractorKnowledge["d"].HasData());
            Assert.False(new ProtoItemDistractorKnowledge("e").HasData());
            Assert.Equal(new short[] { -5, 7 }, loaded.dimensionAdaptationStates[0].dimensions);
        }

        [Fact]
        public void KnowledgeDataSortsByPercentWithNullAndOtherTypesFirst()
        {
            var low = new ProtoKnowledgeData { knowledgePercent = 0.1f };
            // CompareTo orders by knowledgePercent and returns -1 for null and for an object of
            // another type.
            var high = RoundTrip(new ProtoKnowledgeData { itemName = "h", knowledgePercent = 0.9f });
            Assert.True(low.CompareTo(high) < 0);
            Assert.True(high.CompareTo(low) > 0);
            Assert.Equal(-1, high.CompareTo(null));
            Assert.Equal(-1, high.CompareTo("other"));
        }

        [Fact]
        public void MiniLogsRoundTripAndSumTrials()
        {
            var log = new ProtoMiniLog { levelName = "l", startDate = 5 };
            log.trials.Add(new ProtoMiniLogTrial { target = "a", answerWasCorrect = true, trialTime = 1.5f, trialSelectableTime = 1f });
            log.trials.Add(new ProtoMiniLogTrial { target = "b", answer = "c", trialTime = 2f, trialSelectableTime = 0.5f });
            var archive = new ProtoMiniLogArchive(9);
            archive.miniLogs.Add(log);

            var loaded = RoundTrip(archive).miniLogs[0];
            // Sums run over trials: 1.5 + 2 = 3.5 total and 1 + 0.5 = 1.5 selectable, with one
            // correct trial.
            Assert.Equal(3.5f, loaded.GetTotalTrialTime());
            Assert.Equal(1.5f, loaded.GetTotalTrialSelectableTime());
            Assert.Equal(1, loaded.GetCorrectTrialCount());
            Assert.Equal("c", loaded.trials[1].answer);

            // With trials null, the sums and the count are 0 instead of throwing.
            var empty = new ProtoMiniLog { trials = null };
            Assert.Equal(0f, empty.GetTotalTrialTime());
            Assert.Equal(0f, empty.GetTotalTrialSelectableTime());
            Assert.Equal(0, empty.GetCorrectTrialCount());
        }
    }
}
