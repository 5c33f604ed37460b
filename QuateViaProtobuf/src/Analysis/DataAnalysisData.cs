/*
 * Defines protobuf-net contracts for a player's analysis record and its nested statistics.
 * ProtoAnalysisData is the root. It holds aggregate times, module times keyed by string, and
 * per-item knowledge and target/distractor counters keyed by string. It also holds a list of
 * dimension adaptation snapshots. ProtoItemDistractorKnowledge nests one ProtoDistractorData per
 * key. ProtoModuleTime wraps a long so dictionary values can be written and read as plain longs.
 * The ProtoMember tag numbers identify each field on the wire, so changing or reusing one makes
 * previously stored data read into the wrong field.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using System.ComponentModel;
using QuateVia.Protobuf.Logging;

namespace QuateVia.Protobuf.Analysis
{
	[ProtoContract]
	public class ProtoAnalysisData
	{
		/// <summary>
		/// Marked required, so the ID is written even when it is 0; the optional longs below are
		/// left to protobuf-net's default handling.
		/// </summary>
		[ProtoMember(1, IsRequired = true)]
		public long playerID;

		[ProtoMember(2, IsRequired = false)]
		public long totalTrialTime;

		[ProtoMember(3, IsRequired = false)]
		public long totalLevelTime;

		[ProtoMember(4, IsRequired = false)]
		public long totalGameTime;

		/// <summary>
		/// The collections are created by the field initializers, so a freshly constructed record
		/// can be filled without null checks.
		/// </summary>
		[ProtoMember(5, IsRequired = false)]
		[DefaultValue(null)]
		public Dictionary<string, ProtoModuleTime> moduleTimes = new Dictionary<string, ProtoModuleTime>();

		[ProtoMember(6, IsRequired = false)]
		[DefaultValue(null)]
		public Dictionary<string, ProtoItemKnowledge> itemKnowledge = new Dictionary<string, ProtoItemKnowledge>();

		[ProtoMember(7, IsRequired = false)]
		[DefaultValue(null)]
		public Dictionary<string, ProtoItemDistractorKnowledge> itemDistractorKnowledge = new Dictionary<string, ProtoItemDistractorKnowledge>();

		[ProtoMember(8, IsRequired = false)]
		[DefaultValue(null)]
		public List<ProtoDimensionAdaptationState> dimensionAdaptationStates = new List<ProtoDimensionAdaptationState>();

		/// <summary>
		/// No longer supposed to be used with ProtoAnalysisData!
		/// Instead if logs are stored they are stored in ProtoMiniLogArchive
		/// </summary>
		[ProtoMember(9, IsRequired = false)]
		[DefaultValue(null)]
		[Obsolete("No longer supposed to be used with ProtoAnalysisData!")]
		public List<ProtoMiniLog> miniLogs = new List<ProtoMiniLog>();

		/// <summary>
		/// Tag 10 follows the obsolete tag 9, which must stay unused by any other field so old
		/// records still parse.
		/// </summary>
		[ProtoMember(10, IsRequired = false)]
		public long totalTrialSelectableTime;

		public ProtoAnalysisData()
		{
		}
	}

	[ProtoContract]
	public class ProtoItemKnowledge
	{
		[ProtoMember(1, IsRequired = true)]
		public string itemName;

		/// <summary>
		/// DefaultValue(0) matches the initializer, so a zero count or knowledge value is left out
		/// of the output and comes back as 0 on read.
		/// </summary>
		[ProtoMember(2, IsRequired = false)]
		[DefaultValue(0)]
		public float itemKnowledge = 0;

		[ProtoMember(3, IsRequired = false)]
		[DefaultValue(0)]
		public int shownCount = 0;

		[ProtoMember(4, IsRequired = false)]
		[DefaultValue(0)]
		public int distractorsCount = 0;

		public ProtoItemKnowledge()
		{
		}

		public ProtoItemKnowledge(string itemName)
		{
			this.itemName = itemName;
		}
	}

	[ProtoContract]
	public class ProtoDistractorData
	{
		[ProtoMember(1, IsRequired = false)]
		[DefaultValue(0)]
		public int timesWronglySelected = 0;

		[ProtoMember(2, IsRequired = false)]
		[DefaultValue(0)]
		public int timesAppearedInAllTrials = 0;

		[ProtoMember(3, IsRequired = false)]
		[DefaultValue(0)]
		public int timesAppearedInCorrectTrial = 0;

		public ProtoDistractorData()
		{
		}

	}

	[ProtoContract]
	public class ProtoKnowledgeData : IComparable
	{
		[ProtoMember(1, IsRequired = true)]
		public string itemName;

		[ProtoMember(2, IsRequired = true)]
		public float knowledgePercent;

		/// <summary>
		/// Orders ascending by knowledgePercent, e.g. 0.4 against 0.7 gives a negative result;
		/// float.CompareTo places NaN before every number. A null o1 throws.
		/// </summary>
		public static int Compare(ProtoKnowledgeData o1, ProtoKnowledgeData o2)
		{
			return o1.knowledgePercent.CompareTo(o2.knowledgePercent);
		}

		public int CompareTo(object obj)
		{
			// Requires the exact runtime type, so null, other types and subclasses all make this
			// instance sort first with -1.
			if (obj == null || obj.GetType() != typeof(ProtoKnowledgeData))
			{
				return -1;
			}
			return Compare(this, obj as ProtoKnowledgeData);
		}
	}

	[ProtoContract]
	public class ProtoItemDistractorKnowledge
	{
		[ProtoMember(1, IsRequired = true)]
		public string itemName;

		[ProtoMember(2, IsRequired = false)]
		[DefaultValue(0)]
		public int timesAppearedAsTarget = 0;

		[ProtoMember(3, IsRequired = false)]
		[DefaultValue(0)]
		public int timesCorrectAsTarget = 0;

		[ProtoMember(4, IsRequired = false)]
		[DefaultValue(0)]
		public int timesAppearedAsDistractorInAllTrials = 0;

		[ProtoMember(5, IsRequired = false)]
		[DefaultValue(0)]
		public int timesWronglySelectedAsDistractor = 0;

		[ProtoMember(6, IsRequired = false)]
		[DefaultValue(0)]
		public int timesAppearedAsDistractorInCorrectTrial = 0;

		/// <summary>
		/// One counter set per string key, filled by callers; HasData treats any entry here as
		/// data.
		/// </summary>
		[ProtoMember(7, IsRequired = false)]
		[DefaultValue(null)]
		public Dictionary<string, ProtoDistractorData> distractorData = new Dictionary<string, ProtoDistractorData>();

		public ProtoItemDistractorKnowledge()
		{

		}
		public ProtoItemDistractorKnowledge(string itemName)
		{
			this.itemName = itemName;
		}

		/// <summary>
		/// True once the item has appeared as a target or a distractor, or has any per-key entry.
		/// The correct and wrongly-selected counts are not checked on their own.
		/// </summary>
		public virtual bool HasData()
		{
			return (timesAppearedAsTarget != 0 || timesAppearedAsDistractorInAllTrials != 0 || distractorData.Count > 0);
		}
	}

	[ProtoContract]
	public class ProtoDimensionAdaptationState
	{
		[ProtoMember(1, IsRequired = true)]
		public long date;

		[ProtoMember(2, IsRequired = true)]
		public long totalPlayTime;

		/// <summary>
		/// Required like the other two fields, so each snapshot always carries its date, play time
		/// and dimension values.
		/// </summary>
		[ProtoMember(3, IsRequired = true)]
		public short[] dimensions;
	}

	/// <summary>
	/// Own container type to save disk space. As it is supposed to work with nested collections the only way was to use a whole struct, otherwise
	/// it would go back to using "normal long" when a list or array is written.
	/// </summary>
	[ProtoContract]
	public struct ProtoModuleTime
	{
		[ProtoMember(1, IsRequired = false)]
		[DefaultValue(null)]
		public string moduleName;

		/// <summary>
		/// Required, so the time is written even when it is 0, while a null moduleName is omitted.
		/// </summary>
		[ProtoMember(2, IsRequired = true)]
		public long totalModuleTime;

		public ProtoModuleTime(long time)
		{
			moduleName = null;
			totalModuleTime = time;
		}

		public ProtoModuleTime(string name, long time)
		{
			moduleName = name;
			totalModuleTime = time;
		}

		//Implicit operators allow the container type to be used as a normal long
		public static implicit operator ProtoModuleTime(long t)
		{
			// Example: assigning 1500L to a moduleTimes entry stores new ProtoModuleTime(1500)
			// with a null name.
			return new ProtoModuleTime(t);
		}

		/// <summary>
		/// Reading back as long returns totalModuleTime and drops moduleName, so 1500 comes back as
		/// 1500.
		/// </summary>
		public static implicit operator long(ProtoModuleTime t)
		{
			return t.totalModuleTime;
		}
	}
}
