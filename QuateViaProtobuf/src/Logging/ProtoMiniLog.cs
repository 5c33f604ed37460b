/*
 * Defines protobuf-net contracts for per-player session logs. An archive holds a list of mini
 * logs. Each mini log is one level session with a start date, a level time and an ordered list of
 * trials. ProtoMiniLog derives totals and the correct count from its trials on each call rather
 * than storing them.
 */
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;

namespace QuateVia.Protobuf.Logging
{
	[ProtoContract]
	public class ProtoMiniLogArchive
	{
		[ProtoMember(1, IsRequired = true)]
		public long playerID;

		/// <summary>
		/// A list of mini logs that contain individual sessions that the player has played.
		/// </summary>
		[ProtoMember(2, IsRequired = false)]
		[DefaultValue(null)]
		public List<ProtoMiniLog> miniLogs = new List<ProtoMiniLog>();

		public ProtoMiniLogArchive()
		{
		}

		public ProtoMiniLogArchive(long playerID)
		{
			this.playerID = playerID;
		}
	}



	[ProtoContract]
	public class ProtoMiniLog
	{
		[ProtoMember(1, IsRequired = true)]
		public string levelName;

		[ProtoMember(2, IsRequired = true)]
		public long startDate;

		[ProtoMember(3, IsRequired = false)]
		[DefaultValue(null)]
		public List<ProtoMiniLogTrial> trials = new List<ProtoMiniLogTrial>();

		[ProtoMember(4, IsRequired = false)]
		public float levelTime;

		public ProtoMiniLog()
		{
		}

		public float GetTotalTrialTime()
		{
			// Sums trialTime over all trials; a null or empty list gives 0, and trials of 1.5 and
			// 2.0 give 3.5.
			float f = 0f;
			if (trials != null)
			{
				for (int i = 0; i < trials.Count; i++)
				{
					f += trials[i].trialTime;
				}
			}
			return f;
		}

		public float GetTotalTrialSelectableTime()
		{
			// Same summation over trialSelectableTime, also 0 when there are no trials.
			float f = 0f;
			if (trials != null)
			{
				for (int i = 0; i < trials.Count; i++)
				{
					f += trials[i].trialSelectableTime;
				}
			}
			return f;
		}

		public int GetCorrectTrialCount()
		{
			// Counts trials whose answerWasCorrect is true, e.g. three trials with two correct
			// give 2.
			int l = 0;
			if (trials != null)
			{
				for (int i = 0; i < trials.Count; i++)
				{
					if (trials[i].answerWasCorrect)
					{
						l++;
					}
				}
			}
			return l;
		}
	}

	[ProtoContract]
	public class ProtoMiniLogTrial
	{
		[ProtoMember(1, IsRequired = true)]
		public string target;

		/// <summary>
		/// Optional, unlike target, so a null answer is simply not written.
		/// </summary>
		[ProtoMember(2, IsRequired = false)]
		[DefaultValue(null)]
		public string answer;

		[ProtoMember(3, IsRequired = true)]
		public bool answerWasCorrect;

		[ProtoMember(4, IsRequired = true)]
		public float trialTime;

		[ProtoMember(5, IsRequired = true)]
		public float trialSelectableTime;

		[ProtoMember(6, IsRequired = true)]
		public float pauseTime;

		public ProtoMiniLogTrial()
		{
		}
	}
}
