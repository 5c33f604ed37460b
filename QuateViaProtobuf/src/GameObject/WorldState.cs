/*
 * Declares protobuf-net contracts for saving a scene. A ProtoWorldState names the main scene and
 * any extra scenes, and carries a seed and a raw byte payload. ProtoGameObject records hold an
 * object's name, scene ID, transform, active flag, parent ID and extra data. ProtoVector3 and
 * ProtoQuaternion are plain float containers. The second namespace adds two standalone records
 * that reuse ProtoVector3. Tag numbers, not field names, identify each member on the wire, so
 * renaming a field is harmless but changing or reusing a number breaks existing data.
 */
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;
namespace QuateVia.Protobuf.GameObject {
    [ProtoContract]
    public class ProtoWorldState
    {
        /// <summary>
        /// Required members are written even when they hold their type's default; optional ones are
        /// skipped when null or equal to their default.
        /// </summary>
        [ProtoMember(1, IsRequired=true)]
        public string sceneName;

        /// <summary>
        /// With DefaultValue(0), a seed of 0 is not written, and reading such data leaves the field
        /// at 0.
        /// </summary>
        [ProtoMember(2, IsRequired=false)]
        [DefaultValue(0)]
        public int randomSeed;

        [ProtoMember(3, IsRequired=false)]
        public byte[] gameObjectData;

        [ProtoMember(4, IsRequired=false)]
        public List<string> additionalScenes;
    }

    [ProtoContract]
    [ProtoInclude(100, typeof(ProtoDynamicPrefab))]
    public class ProtoGameObject
    {
        [ProtoMember(1, IsRequired=true)]
        public string name;
        [ProtoMember(2, IsRequired=true)]
        public int objectSceneID;
        [ProtoMember(3, IsRequired=true)]
        public ProtoVector3 position;
        [ProtoMember(4, IsRequired=false)]
        public ProtoQuaternion rotation;
        [ProtoMember(5, IsRequired=false)]
        public ProtoVector3 scale = new ProtoVector3(1, 1, 1);
        [ProtoMember(6, IsRequired=false)]
        [DefaultValue(true)]
        public bool isActive = true;
        [ProtoMember(7, IsRequired=false)]
        [DefaultValue(0)]
        public int parentGameObjectSceneID = 0;
        [ProtoMember(8, IsRequired=false)]
        [DefaultValue(null)]
        public Dictionary<string, string> additionalDataStrings = null;
        [ProtoMember(9, IsRequired=false)]
        [DefaultValue(null)]
        public byte[] additionalDataBytes = null;

        public ProtoGameObject() { }
        /// <summary>
        /// Only these four values are set; scale, isActive and the parent ID keep their
        /// initializers.
        /// </summary>
        public ProtoGameObject(string name, int id, ProtoVector3 position, ProtoQuaternion rotation)
        {
            this.name = name;
            this.objectSceneID = id;
            this.position = position;
            this.rotation = rotation;
        }

        public override string ToString()
        {
            // A null position or rotation formats as an empty slot, e.g. "Cube, 5, (0,1,0), ,
            // (1,1,1)".
            return string.Format("{0}, {1}, {2}, {3}, {4}", name, objectSceneID, position, rotation, scale);
        }
    }

    [ProtoContract]
    public class ProtoDynamicPrefab : ProtoGameObject
    {
        [ProtoMember(1)]
        public string prefabAssetPath;
    }

    [ProtoContract]
    public class ProtoVector3 {
        [ProtoMember(1)]
        public float x;
        [ProtoMember(2)]
        public float y;
        [ProtoMember(3)]
        public float z;
        public ProtoVector3() { }
        public ProtoVector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        /// <summary>
        /// Floats are concatenated with current-culture formatting, so the decimal separator
        /// follows the running culture.
        /// </summary>
        public override string ToString() { return "(" + x + "," + y + "," + z + ")"; }
    }

    [ProtoContract]
    public class ProtoQuaternion {
        [ProtoMember(1)]
        public float x;
        [ProtoMember(2)]
        public float y;
        [ProtoMember(3)]
        public float z;
        [ProtoMember(4)]
        public float w;
        public ProtoQuaternion() { }
        public ProtoQuaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public override string ToString() { return "(" + x + "," + y + "," + z + "," + w + ")"; }
    }
}

namespace QuateVia.Protobuf {
    [ProtoContract]
    public class ProtoTimedAvatarScaler
    {
        /// <summary>
        /// All four members are required, so each is written even when zero.
        /// </summary>
        [ProtoMember(1, IsRequired = true)]
        public float startTimeStamp;
        [ProtoMember(2, IsRequired = true)]
        public float durationInMinutes;
        [ProtoMember(3, IsRequired = true)]
        public GameObject.ProtoVector3 targetScaleMul;
        [ProtoMember(4, IsRequired = true)]
        public byte avatarBodyPart;
    }

    [ProtoContract]
    public class ProtoShopProgress
    {
        [ProtoMember(1, IsRequired = true)]
        public string shopName;
        [ProtoMember(2, IsRequired = true)]
        public int shopProgress;
        [ProtoMember(3, IsRequired = true)]
        public List<int> cardPrefabIDs;
    }
}
