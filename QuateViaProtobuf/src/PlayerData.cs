/*
 * Declares protobuf-net contracts for per-player data: avatar appearance, player records and
 * groups, progress with typed byte blobs and per-level results, a sticker book, and a progress
 * overview. Classes nest only by reference. ProtoPlayerProgress holds ProtoPlayerProgressData
 * items and a ProtoPlayedLevels map, which holds ProtoPlayedLevel entries with their
 * ProtoPlayedLevelResult lists, so one serialize call writes the whole tree. Obsolete members keep
 * their ProtoMember tags, so data containing them still reads and writes; the attribute only makes
 * the compiler warn where code uses them. The only logic is ProtoPlayedLevelResult.Percentage,
 * which is computed and never stored.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System;
using ProtoBuf;
namespace QuateVia.Protobuf
{
    namespace Player
    {

        [ProtoContract]
        public class ProtoAvatarSettings
        {
            [ProtoMember(1, IsRequired = true)]
            public long playerID;
            [ProtoMember(2, IsRequired = true)]
            [DefaultValue(0)]
            public byte gender;
            /// <summary>
            /// These initializers are the values a new instance starts with, and the values kept
            /// for any tag missing from data being read, because protobuf-net runs the constructor
            /// first.
            /// </summary>
            [ProtoMember(3, IsRequired = true)]
            public int hairColorPrefabID = -1502751873;
            [ProtoMember(4, IsRequired = true)]
            public int skinColor = -3102366;
            [ProtoMember(5, IsRequired = true)]
            [DefaultValue(-1140426064)]
            public int clothesColorPrefabID = -1140426064;
            [ProtoMember(6, IsRequired = true)]
            [DefaultValue(-1140426064)]
            public int pantsColorPrefabID = -1140426064;
            [ProtoMember(7, IsRequired = false)]
            [DefaultValue(null)]
            public List<int> equippedItems;
        }


        [ProtoContract]
        public class ProtoPlayerGroup
        {
            [ProtoMember(1, IsRequired = true)]
            public string groupName;
            [ProtoMember(2, IsRequired = false)]
            [DefaultValue(null)]
            public List<long> playerIDs;
        }

        [ProtoContract]
        public class ProtoPlayer
        {
            [ProtoMember(1, IsRequired=true)]
            public long playerID;
            [ProtoMember(2, IsRequired=true)]
            [DefaultValue(null)]
            public string playerName;
            [ProtoMember(3, IsRequired=true)]
            [DefaultValue(0)]
            public byte gender;
            [ProtoMember(4, IsRequired=false)]
            [DefaultValue(0)]
            [Obsolete("We don't collect or store personal data")]
            public int birthYear;
            [ProtoMember(5, IsRequired=false)]
            [DefaultValue(null)]
            [Obsolete("We don't collect or store personal data")]
            public string firstName;
            [ProtoMember(6, IsRequired=false)]
            [DefaultValue(null)]
            [Obsolete("We don't collect or store personal data")]
            public string surName;
            [ProtoMember(7, IsRequired=false)]
            [DefaultValue(null)]
            [Obsolete("We don't collect or store personal data")]
            public string birthPlace;
            [ProtoMember(8, IsRequired=false)]
            [DefaultValue(0)]
            [Obsolete("We don't collect or store personal data")]
            public long birthDate;
            [ProtoMember(9, IsRequired=false)]
            [DefaultValue(false)]
            public bool excludeFromAnalysis;
            [ProtoMember(10, IsRequired=false)]
            [DefaultValue(0)]
            public long timeStamp;
            [ProtoMember(11, IsRequired=false)]
            [DefaultValue(0)]
            [Obsolete("Game specific data is stored in player's game data")]
            public long graphoPoints;
            [ProtoMember(12, IsRequired=false)]
            [DefaultValue(null)]
            public string additionalText;
            [ProtoMember(13, IsRequired=false)]
            [DefaultValue(0)]
            public long created;
            [ProtoMember(14, IsRequired=false)]
            [DefaultValue(0)]
            public long localPlayerID;

        }

        [ProtoContract]
        public class ProtoPlayerProgressSummary
        {
            [ProtoMember(1, IsRequired=true)]
            public long totalPlayTime;
        }

        [ProtoContract]
        public class ProtoPlayerProgress
        {
            [ProtoMember(1, IsRequired=true)]
            public long playerID;
            [ProtoMember(2, IsRequired=true)]
            public int coinCount;
            [ProtoMember(3, IsRequired=true)]
            public long timeStamp;
            [ProtoMember(4, IsRequired=true)]
            public List<ProtoPlayerProgressData> progressData;
            [ProtoMember(5, IsRequired=false)]
            public ProtoPlayedLevels playedLevels;
            [ProtoMember(6, IsRequired=false)]
            [DefaultValue(0)]
            public long graphoPoints;
        }

        [ProtoContract]
        public class ProtoPlayerProgressData
        {
            [ProtoMember(1, IsRequired=true)]
            public ushort progressID;
            /// <summary>
            /// dataType is a byte stored beside the raw bytes; nothing in this contract interprets
            /// either.
            /// </summary>
            [ProtoMember(2, IsRequired=true)]
            public byte dataType;
            [ProtoMember(3, IsRequired=true)]
            public byte[] bytes;
        }


        [ProtoContract]
        public class ProtoPlayedLevels
        {
            /// <summary>
            /// protobuf-net writes the map as repeated key/value entries; the key and
            /// ProtoPlayedLevel.levelName are separate values and nothing here keeps them equal.
            /// </summary>
            [ProtoMember(1, IsRequired=true)]
            public Dictionary<string, ProtoPlayedLevel> levels;
        }

        [ProtoContract]
        public class ProtoPlayedLevel
        {
            [ProtoMember(1, IsRequired = true)]
            public string levelName;
            /// <summary>
            /// short counters hold at most 32767.
            /// </summary>
            [ProtoMember(2, IsRequired = true)]
            public short timesTried;
            [ProtoMember(3, IsRequired = true)]
            public short timesPassedOrSkipped;
            /// <summary>
            /// Starting with an empty list means a level read without results yields an empty list,
            /// not null; protobuf-net appends read items to this list.
            /// </summary>
            [ProtoMember(4, IsRequired = true)]
            public List<ProtoPlayedLevelResult> levelResults = new List<ProtoPlayedLevelResult>();
        }

        [ProtoContract]
        public class ProtoPlayedLevelResult
        {
            [ProtoMember(1, IsRequired=true)]
            public long timeStamp;
            [ProtoMember(2, IsRequired=true)]
            public short correct;
            [ProtoMember(3, IsRequired=true)]
            public short wrong;

            /// <summary>
            /// protobuf-net needs a parameterless constructor to build instances before filling
            /// them.
            /// </summary>
            public ProtoPlayedLevelResult()
            {

            }

            public ProtoPlayedLevelResult(short correct, short wrong, long time)
            {
                this.correct = correct;
                this.wrong = wrong;
                this.timeStamp = time;
            }

            /// <summary>
            /// Not a ProtoMember, so it is recomputed on each access and never serialized.
            /// </summary>
            public float Percentage
            {
                get
                {
                    // The shorts are added as int, so two values near 32767 cannot overflow; e.g.
                    // correct 3 and wrong 1 give a sum of 4.
                    int sumResult = correct + wrong;
                    // A zero or negative sum returns 0 instead of dividing, which for 0/0 would
                    // give NaN.
                    if (sumResult <= 0)
                        return 0;
                    // Casting first keeps float division: 3 / 4 yields 0.75 rather than integer 0,
                    // so non-negative counts give a value from 0 to 1.
                    return (float)correct / sumResult;
                }
            }
        }

        [ProtoContract]
        public class ProtoStickerBook
        {
            /// <summary>
            /// Pages and stickers are nested classes, referenced from outside as
            /// ProtoStickerBook.ProtoStickerBookPage and ProtoStickerBook.ProtoSticker.
            /// </summary>
            [ProtoContract]
            public class ProtoStickerBookPage
            {
                [ProtoMember(1, IsRequired = true)]
                public string pageBackground;
                [ProtoMember(2, IsRequired = true)]
                public List<ProtoSticker> stickers;
            }

            [ProtoContract]
            public class ProtoSticker
            {
                /// <summary>
                /// Tag 1 stays readable, while the required stickerID under tag 3 identifies the
                /// sticker.
                /// </summary>
                [Obsolete]
                [ProtoMember(1, IsRequired = false)]
                public string stickerName;
                [ProtoMember(2, IsRequired = true)]
                public GameObject.ProtoVector3 position;
                [ProtoMember(3, IsRequired = true)]
                public int stickerID;
            }

            [ProtoMember(1, IsRequired =true)]
            public List<ProtoStickerBookPage> pages;
            [ProtoMember(2, IsRequired = false)]
            public List<int> availableStickers;
        }
        [ProtoContract]
        public class ProtoProgressOverview
        {
            /// <summary>
            /// Every member is optional, so an overview with only some values filled in still
            /// serializes; zero numbers and a null picture are simply not written.
            /// </summary>
            [ProtoMember(1, IsRequired = false)]
            public byte[] playerPicture;
            [ProtoMember(2, IsRequired = false)]
            public long totalPlayTime;
            [ProtoMember(3, IsRequired = false)]
            public long totalLevelTime;
            [ProtoMember(4, IsRequired = false)]
            public float totalCorrectPercentage;
            [ProtoMember(5, IsRequired = false)]
            public long timeStamp;
        }
    }
}
