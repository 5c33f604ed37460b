/*
 * Keeps player records on disk. PlayerDataSaver collects changed saveable objects in a set and
 * writes them when asked, or when the app pauses, loses focus or quits; PlayerDataSaverEvents
 * relays those Unity messages from the persistent game object. Player wraps a protobuf record
 * (name, gender, IDs, creation time, research code) and owns its progress, analysis, avatar and
 * mini-log objects, keeping their PlayerID in step with its own. Point totals and sync timestamps
 * live in a separate comma-separated "graphopoints" file that is read on first access and
 * rewritten in full on each change. Progress events from the owned objects add points, and the
 * point total also decides when the thumbnail is stale.
 */
using System;
using System.Collections.Generic;
using System.Text;
using QuateVia.Analysis;
using QuateVia.avatar;
using QuateVia.files;
using QuateVia.game;
using QuateVia.GraphoTools;
using QuateVia.GraphoTools.serialization;
using QuateVia.game.Logging;
using QuateVia.Protobuf.Player;
using QuateVia.user;
using UnityEngine;
using System.IO;
using System.Text.RegularExpressions;
using QuateVia.general;

/// <summary>
/// Handles saving/loading player
/// </summary>
[DisallowMultipleComponent]
public class PlayerDataSaver {

	/// <summary>
	/// Objects waiting to be written. It is a set, so submitting the same object several times
	/// before a save queues it once.
	/// </summary>
	private HashSet<ISaveablePlayerData> changedData = new HashSet<ISaveablePlayerData>();

	/// <summary>
	/// Raised at the start of each save with the number of queued objects, which can be zero when
	/// nothing changed.
	/// </summary>
	public delegate void SavingStartedEventHandler(int changedDataCount);
	public event SavingStartedEventHandler SavingStarted;



	/// <summary>
	/// Set only by CreateInstance and null until that has been called.
	/// </summary>
	public static PlayerDataSaver Instance { get; private set; }

	/// <summary>
	/// Creates the singleton once, and later calls do nothing. The lifecycle hooks are added only
	/// when the persistent game object exists at that moment. Without it, saves happen only when
	/// SaveToDisk is called directly.
	/// </summary>
	public static void CreateInstance()
	{
		if (Instance == null)
		{
			Instance = new PlayerDataSaver();
			if (QuateVia.Game.PersistentObjectExists())
			{
				PlayerDataSaverEvents e = GameObjectExtensions.AddOrGetComponent<PlayerDataSaverEvents>(QuateVia.Game.PersistentObject);

				// Each handler routes one application message to the matching save trigger on the
				// singleton.
				e.OnApplicationPauseListener += Instance.OnApplicationPause;
				e.OnApplicationFocusListener += Instance.OnApplicationFocus;
				e.OnApplicationQuitListener += Instance.OnApplicationQuit;
			}
		}
	}

	/// <summary>
	/// Queues an object for the next save. Objects whose player is null or read-only are dropped
	/// silently, so read-only players never write through this path.
	/// </summary>
	internal void SubmitChangedData(ISaveablePlayerData data, QuateVia.player.DataChangeImportance importance)
	{
		QuateVia.player.Player p = data.GetPlayer();
		if (p == null || p.readOnly)
		{
			return;
		}

		changedData.Add(data);
	}

	/// <summary>
	/// Serializes and writes each queued data object, then drops those from the queue even when some
	/// writes failed, so a failed item is not retried until it is submitted again.
	/// </summary>
	private void Save()
	{
		// The count is read under the set's lock, and the event fires only when something has
		// subscribed.
		if (SavingStarted != null)
		{
			int changedDataCount = 0;
			lock (changedData)
			{
				changedDataCount = changedData.Count;
			}
			SavingStarted(changedDataCount);
		}

		// A copy, so data submitted while saving stays queued for the next save.
		List<ISaveablePlayerData> saving = new List<ISaveablePlayerData>(changedData);
		try
		{


			foreach (ISaveablePlayerData dataClass in saving)
			{
				// Each object serializes itself and writes its own bytes. An empty result is
				// logged and skipped, and that object is still removed from the queue at the end.
				byte[] bytes = dataClass.Serialize();
				if (bytes == null || bytes.Length == 0)
				{
					Debug.LogError("Serializing returned nothing " + dataClass.GetType().Name);
					continue;
				}
				// A failure writing one object is logged and does not stop the remaining objects.
				try
				{

					if (bytes != null && bytes.Length > 0)
					{
						dataClass.SaveToDisk(bytes);
					}
				}
				catch (Exception ex)
				{
					Debug.LogException(ex);
				}
			}
		}
		catch (InvalidOperationException)
		{
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
		}
		// Removes only the objects in the copy. Example: the queue holds {A, B} and C is submitted
		// mid-save, so afterwards the queue is {C}.
		changedData.ExceptWith(saving);
	}

	/// <summary>
	/// Entry point for an immediate save; the three lifecycle handlers also call it.
	/// </summary>
	public void SaveToDisk()
	{
		Save();
	}

	/// <summary>
	/// Saves when the app goes into pause (true); resuming (false) does nothing.
	/// </summary>
	public void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			SaveToDisk();
		}
	}
	/// <summary>
	/// Saves when focus is lost; regaining focus does nothing.
	/// </summary>
	public void OnApplicationFocus(bool focusStatus) {
		if (!focusStatus) {
			SaveToDisk();
		}
	}

	/// <summary>
	/// Saves on quit unconditionally.
	/// </summary>
	public void OnApplicationQuit()
	{
		SaveToDisk();
	}
}
/// <summary>
/// MonoBehaviour that receives Unity's application pause, focus and quit messages and re-raises
/// them as events, so the plain PlayerDataSaver object can react to them.
/// </summary>
public class PlayerDataSaverEvents : MonoBehaviour {
	public delegate void OnApplicationPauseHandler(bool pauseStatus);
	public delegate void OnApplicationQuitHandler();
	public event OnApplicationPauseHandler OnApplicationPauseListener;
	public event OnApplicationPauseHandler OnApplicationFocusListener;
	public event OnApplicationQuitHandler OnApplicationQuitListener;

	/// <summary>
	/// Unity calls this with true on pause and false on resume, and the value is passed through
	/// unchanged.
	/// </summary>
	protected virtual void OnApplicationPause(bool pauseStatus)
	{
		if (OnApplicationPauseListener != null)
		{
			OnApplicationPauseListener(pauseStatus);
		}
	}
	/// <summary>
	/// Focus reuses the pause handler type, since both carry a single bool.
	/// </summary>
	protected virtual void OnApplicationFocus(bool focusStatus)
	{
		if (OnApplicationFocusListener != null)
		{
			OnApplicationFocusListener(focusStatus);
		}
	}

	protected virtual void OnApplicationQuit()
	{
		if (OnApplicationQuitListener != null)
		{
			OnApplicationQuitListener();
		}
	}
}

namespace QuateVia.player
{
    /// <summary>
    /// Player record plus its owned data objects. Core fields live in protoData and go through
    /// Serialize/Deserialize, while points and sync timestamps are kept outside it in the
    /// graphopoints file.
    /// </summary>
    public class Player : IEquatable<Player>, IGraphoSerializable
    {
        public const int VERSION = 1;

        public const int MIN_NAME_LENGTH = 3;
        public const int MAX_NAME_LENGTH = 64;

        /// <summary>
        /// Holds the fields written by Serialize. Every setter locks it, so Serialize never sees a
        /// half-applied change.
        /// </summary>
        private ProtoPlayer protoData = new ProtoPlayer();
        /// <summary>
        /// -1 marks "not yet loaded"; EnsureGraphoPointsFileLoaded replaces both with file values
        /// or 0.
        /// </summary>
        private long _localGraphoPoints = -1;
        private long _serverGraphoPoints = -1;

        /// <summary>
        /// When true, SubmitChangedData ignores this player's objects and SaveGraphoPointsFile does
        /// not write.
        /// </summary>
        public bool readOnly;

        /// <summary>
        /// Set after the first load attempt, whether it succeeded or failed, so later accesses skip
        /// reading the file.
        /// </summary>
        bool localPointsLoaded = false;

        /// <summary>
        /// Creates an empty record with no owned objects; Deserialize and the Load methods fill it
        /// in.
        /// </summary>
        public Player()
        {
        }
        /// <summary>
        /// New player: stamps the creation time in UTC and builds fresh owned objects. playerID
        /// must be set first because Init passes it to each object. The setter's propagation does
        /// nothing yet, since those objects are still null.
        /// </summary>
        public Player(long playerID)
        {
            this.playerID = playerID;
            this.createdTimeStamp = DateTime.UtcNow;
            Init();
        }

        /// <summary>
        /// The ID the player had in the local testing database
        /// </summary>
        public long localPlayerID
        {
            get
            {
                // Example: a player stored with playerID -5 and no localPlayerID reports -5, so a
                // local-only player's own ID counts as its local ID.
                if (protoData.localPlayerID == 0 && protoData.playerID < 0)
                {
                    return protoData.playerID;
                }
                return protoData.localPlayerID;
            }
            set
            {
                // Skips the lock and the write when the value is unchanged.
                if (value != protoData.localPlayerID)
                {
                    lock (protoData)
                    {
                        protoData.localPlayerID = value;
                    }
                }
            }
        }
        public long playerID
        {
            get
            {
                return protoData.playerID;
            }
            // Private, so outside code changes the ID through ChangePlayerID and the files move
            // with it.
            private set
            {
                // Pushes the new ID into every owned object that exists, so their files follow the
                // player.
                if (value != protoData.playerID)
                {
                    lock (protoData)
                    {
                        protoData.playerID = value;
                    }
                    if (avatarSettings != null)
                    {
                        avatarSettings.PlayerID = value;
                    }
                    if (analysisData != null)
                    {
                        analysisData.PlayerID = value;
                    }
                    if (_progressData != null)
                    {
                        _progressData.PlayerID = value;
                        // playedLevels reads through progress, so it is only checked once progress
                        // is known to be non-null.
                        if (playedLevels != null)
                        {
                            playedLevels.PlayerID = value;
                        }
                    }
                }
            }
        }






        /// <summary>
        /// Refreshes the saved overview from progress and analysis totals, first loading any of the
        /// three from disk if it is not in memory. Test players (ID 0) are skipped entirely.
        /// </summary>
        public void UpdateProgressOverview()
        {
            if (IsTestPlayer)
            {
                return;
            }
            if (_progressOverview == null)
            {
                LoadLocalProgressOverview();
            }
            if (_progressData == null)
            {
                LoadLocalPlayerProgress();
            }
            if (_analysisData == null)
            {
                LoadLocalAnalysisData();
            }
            progressOverview.timeStamp = progress.lastPlayedTimeStamp;
            // A last-played time before 1990, such as an unset DateTime (year 1), is treated as
            // missing and replaced with the time the server data was loaded.
            if (progressOverview.timeStamp < new DateTime(1990, 1, 1))
            {
                progressOverview.timeStamp = LoadedServerDataTimeStamp;
            }
            progressOverview.totalLevelTime = analysisData.TotalLevelTimeMS;
            progressOverview.totalPlayTime = analysisData.TotalGameTimeMS;

            progressOverview.SaveToDisk(this.playerID);
        }

        /// <summary>
        /// Rebuilds the owned objects through Init: new progress, avatar settings and mini-logs,
        /// plus analysis data reloaded from file. protoData fields such as the name are kept.
        /// </summary>
        public void ResetPlayer()
        {
            Init();
        }
        public string playerName
        {
            get
            {
                return protoData.playerName;
            }
            set
            {
                lock (protoData)
                {
                    protoData.playerName = value;
                }
            }
        }
        public Gender gender
        {
            get
            {
                // Stored as a byte in protoData and cast back on read.
                return (Gender)protoData.gender;
            }
            set
            {
                lock (protoData)
                {
                    protoData.gender = (byte)value;
                }
            }
        }
        /// <summary>
        /// ID 0 marks the test player, which skips overview updates, overview loading and
        /// points-file writes.
        /// </summary>
        public bool IsTestPlayer
        {
            get
            {
                return playerID == 0;
            }
        }

        /// <summary>
        /// The immigrant content language. When null the phoneme language is used.
        /// </summary>
        /// <value>The content language.</value>
        public string ImmigrantContentLanguage {
            // Kept as a progress setting rather than in protoData, with an empty string meaning
            // unset. Requires progress to be loaded.
            get {
                return progress.GetSetting(ProgressID.EkapeliMaahanmuuttajaContentLanguage, string.Empty);
            }
            set
            {
                progress.SetSetting(ProgressID.EkapeliMaahanmuuttajaContentLanguage, value, DataChangeImportance.Normal);
            }
        }

        public bool excludedFromAnalysis
        {
            get
            {
                return protoData.excludeFromAnalysis;
            }
            set
            {
                lock (protoData)
                {
                    protoData.excludeFromAnalysis = value;
                }
            }
        }

        /// <summary>
        /// True only when a log server is configured, full logging is enabled, sending is on, and
        /// the unsynched log directory holds at least one matching file.
        /// </summary>
        public bool HasUnSynchedLogs(bool includeSessionLogs)
        {
            if (LaunchConfig.Instance.LogServerSettings == null)
            {
                return false;
            }
            if (!GameSettings.CheckLoggingLevel(LoggingLevel.FullLogs) || !GameSettings.SendLogs)
            {
                return false;
            }
            var files = GetLocalLogFiles(includeSessionLogs);
            if (files != null && files.Length > 0)
            {
                return true;
            }
            return false;
        }


        public FileInfo[] GetLocalLogFiles(bool includeSessionLogs)
        {
            DirectoryInfo dir = DataStorage.Instance.GetUnsynchedLogsDir(playerID);
            return GetLogFiles(includeSessionLogs, dir);

        }

        public FileInfo[] GetSynchedLogFiles(bool includeSessionLogs)
        {
            DirectoryInfo dir = DataStorage.Instance.GetSynchedLogsDir(playerID);
            return GetLogFiles(includeSessionLogs, dir);

        }

        /// <summary>
        /// Returns null when the directory is missing, otherwise an array that may be empty. With
        /// includeSessionLogs false, only files whose names begin with the Level log type name are
        /// kept and other types are dropped.
        /// </summary>
        private FileInfo[] GetLogFiles(bool includeSessionLogs, DirectoryInfo logDir)
        {
            if (logDir != null && logDir.Exists)
            {
                FileInfo[] files = logDir.GetFiles();
                if (!includeSessionLogs)
                {
                    string type = GameLogType.Level.ToString();

                    List<FileInfo> ret = new List<FileInfo>();
                    if (files != null && files.Length > 0)
                    {
                        foreach (FileInfo f in files)
                        {
                            if (f.Name.StartsWith(type))
                            {
                                ret.Add(f);
                            }
                        }
                    }
                    return ret.ToArray();
                }
                return files;
            }
            return null;
        }

        /// <summary>
        /// The number of ekapeli points the player has earned. So of these points has been transfered to the server and some locally.
        /// </summary>
        public long ServerGraphoPoints
        {
            // Reading loads the points file on first use.
            get
            {
                EnsureGraphoPointsFileLoaded();
                return _serverGraphoPoints;
            }
            set
            {
                // Any change rewrites the whole file with all eight values.
                if (value != _serverGraphoPoints)
                {
                    EnsureGraphoPointsFileLoaded();
                    _serverGraphoPoints = value;
                    SaveGraphoPointsFile();
                }
            }
        }

        public long LocalGraphoPoints
        {
            get
            {
                EnsureGraphoPointsFileLoaded();
                return _localGraphoPoints;
            }
            set
            {
                if (value != _localGraphoPoints)
                {
                    EnsureGraphoPointsFileLoaded();
                    _localGraphoPoints = value;
                    SaveGraphoPointsFile();
                }
            }
        }
        /// <summary>
        /// Parses the graphopoints file. The fields are local points and server points, then six
        /// tick counts in pairs: server data timestamps, minilog times, log times. Shorter files
        /// are accepted and leave later values at tick 0. Example: "120,100" loads 120 local and
        /// 100 server points.
        /// </summary>
        private void EnsureGraphoPointsFileLoaded()
        {
            if (this.localPointsLoaded == true)
            {
                return;
            }

            // The file is found by the current playerID, so it moves with the player directory in
            // ChangePlayerID.
            FileInfo f = DataStorage.Instance.GetPlayerGameFile(this.playerID, "graphopoints");
            if (f.Exists && f.Length > 0)
            {
                try
                {
                    string text = FileOperations.ReadTextFile(f);
                    string[] data = text.Split(',');
                    _localGraphoPoints = long.Parse(data[0]);
                    _serverGraphoPoints = long.Parse(data[1]);
                    if (data.Length > 2)
                    {
                        _CurrentKnownServerDataTimeStamp = new DateTime(long.Parse(data[2]));
                        _LoadedServerDataTimeStamp = new DateTime(long.Parse(data[3]));
                    }
                    if (data.Length > 4)
                    {
                        _LatestDownloadedMinilog = new DateTime(long.Parse(data[4]));
						_LatestMinilogOnServer = new DateTime(long.Parse(data[5]));
                    }
                    if (data.Length > 6)
                    {
						_LatestDownloadedLog = new DateTime(long.Parse(data[6]));
						_LatestLogOnServer = new DateTime(long.Parse(data[7]));
                    }
                }
                catch (Exception e)
                {
                    // Any parse or index error resets everything to zero and deletes the file, so
                    // the next save writes a fresh one.
                    UnityEngine.Debug.LogError(e);
                    InitGameSpecificPlayerData();
                    f.Delete();
                }
            }
            else
            {
                // A missing or empty file also starts from zero.
                InitGameSpecificPlayerData();
            }
            this.localPointsLoaded = true;
        }

        /// <summary>
        /// Zero points and tick-0 timestamps: the state of a player with no saved points file.
        /// </summary>
        private void InitGameSpecificPlayerData()
        {
            _localGraphoPoints = 0;
            _serverGraphoPoints = 0;
            _CurrentKnownServerDataTimeStamp = new DateTime(0);
            _LoadedServerDataTimeStamp = new DateTime(0);
            _LatestDownloadedMinilog = new DateTime(0);
			_LatestMinilogOnServer = new DateTime(0);
            _LatestDownloadedLog = new DateTime(0);
			_LatestLogOnServer = new DateTime(0);
        }


        /// <summary>
        /// Writes all eight values in the order EnsureGraphoPointsFileLoaded reads them. A write
        /// error is only logged, and the in-memory values stay. Example line: 130,100,0,0,0,0,0,0.
        /// </summary>
        private void SaveGraphoPointsFile()
        {
            if (IsTestPlayer || readOnly)
            {
                return;
            }

            FileInfo f = DataStorage.Instance.GetPlayerGameFile(this.playerID, "graphopoints");

            try
            {
                FileOperations.WriteTextFile(f, string.Format("{0},{1},{2},{3},{4},{5},{6},{7}",
                    _localGraphoPoints, _serverGraphoPoints, this._CurrentKnownServerDataTimeStamp.Ticks, this._LoadedServerDataTimeStamp.Ticks,
                    this._LatestDownloadedMinilog.Ticks, this._LatestMinilogOnServer.Ticks,
                    this._LatestDownloadedLog.Ticks, this._LatestLogOnServer.Ticks));
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

		/// <summary>
		/// Backing value stored in the points file, not in protoData.
		/// </summary>
		private DateTime _CurrentKnownServerDataTimeStamp;
        /// <summary>
        /// When the data on the server was locked when we last updated it
        /// </summary>
        public DateTime CurrentKnownServerDataTimeStamp
        {
            get
            {
                EnsureGraphoPointsFileLoaded();
				return this._CurrentKnownServerDataTimeStamp;
            }
            set
            {
                if (value != this._CurrentKnownServerDataTimeStamp)
                {
                    EnsureGraphoPointsFileLoaded();
					this._CurrentKnownServerDataTimeStamp = value;
					SaveGraphoPointsFile();
                }
            }
        }
        /// <summary>
        /// When the server data locked when we downloaded it
        /// </summary>
		private DateTime _LoadedServerDataTimeStamp;

        public DateTime LoadedServerDataTimeStamp
        {
            get
            {
                EnsureGraphoPointsFileLoaded();
                return this._LoadedServerDataTimeStamp;
            }
            set
            {
                if (value != this._LoadedServerDataTimeStamp)
                {
                    EnsureGraphoPointsFileLoaded();
                    this._LoadedServerDataTimeStamp = value;
                    SaveGraphoPointsFile();
                }
            }
        }

        /// <summary>
        /// Stored as ticks in protoData, so the DateTimeKind is not kept and reads come back
        /// Unspecified.
        /// </summary>
        public DateTime createdTimeStamp
        {
            get
            {
                return new DateTime(protoData.created);
            }
            set
            {
                lock (protoData)
                {
                    protoData.created = value.Ticks;
                }
            }
        }

		/// <summary>
		/// The newest minilog file on server
		/// </summary>
		private DateTime _LatestMinilogOnServer;
		/// <summary>
		/// Same pattern as the points: reading loads the points file first, and a changed value
		/// rewrites the whole file.
		/// </summary>
		public DateTime LatestMinilogOnServer
		{
			get
			{
				EnsureGraphoPointsFileLoaded();
				return this._LatestMinilogOnServer;
			}
			set
			{
				if (value != this._LatestMinilogOnServer)
				{
					EnsureGraphoPointsFileLoaded();
					this._LatestMinilogOnServer = value;
					SaveGraphoPointsFile();
				}
			}
		}

		/// <summary>
		/// Fourth of the timestamps persisted in the points file.
		/// </summary>
		private DateTime _LatestDownloadedMinilog;


		/// <summary>
		/// The last minilog file the player has downloaded from the server.
		/// </summary>
		public DateTime LatestDownloadedMinilog
		{
			get
			{
				EnsureGraphoPointsFileLoaded();
				return this._LatestDownloadedMinilog;
			}
			set
			{
				if (value != this._LatestDownloadedMinilog)
				{
					EnsureGraphoPointsFileLoaded();
					this._LatestDownloadedMinilog = value;
					SaveGraphoPointsFile();
				}
			}
		}





		/// <summary>
		/// The newest log file on server
		/// </summary>
		private DateTime _LatestLogOnServer;
		/// <summary>
		/// The newest log file on server
		/// </summary>
		public DateTime LatestLogOnServer
		{
			get
			{
				EnsureGraphoPointsFileLoaded();
				return this._LatestLogOnServer;
			}
			set
			{
				if (value != this._LatestLogOnServer)
				{
					EnsureGraphoPointsFileLoaded();
					this._LatestLogOnServer = value;
					SaveGraphoPointsFile();
				}
			}
		}

		/// <summary>
		/// Last of the eight values written by SaveGraphoPointsFile.
		/// </summary>
		private DateTime _LatestDownloadedLog;

        /// <summary>
        /// The last log file the player has downloaded from the server.
        /// </summary>
        public DateTime LatestDownloadedLog
        {
            get
            {
                EnsureGraphoPointsFileLoaded();
                return this._LatestDownloadedLog;
            }
            set
            {
                if (value != this._LatestDownloadedLog)
                {
                    EnsureGraphoPointsFileLoaded();
                    this._LatestDownloadedLog = value;
                    SaveGraphoPointsFile();
                }
            }
        }

        /// <summary>
        /// Study code given by user when creating a player.
        /// </summary>
        public string ResearchCode
        {
            get
            {
                // Kept in protoData's additionalText field.
                return protoData.additionalText;
            }
            set
            {
                lock (protoData)
                {
                    protoData.additionalText = value;
                }
            }
        }

        private PlayerProgress _progressData;
        public PlayerProgress progress
        {
            get
            {
                return _progressData;
            }
            // Moves the ProgressChanged subscription from the old object to the new one, so only
            // the current progress awards points.
            private set
            {
                if (_progressData != null)
                {
                    _progressData.ProgressChangeEvent -= ProgressChanged;
                }
                _progressData = value;

                if (_progressData != null)
                {
                    _progressData.ProgressChangeEvent += ProgressChanged;
                }
            }
        }
        private AnalysisData _analysisData;
        public AnalysisData analysisData
        {
            get
            {
                return _analysisData;
            }
            // Same subscription swap as progress, so replaced analysis data stops adding points.
            private set
            {
                if (_analysisData != null)
                {
                    _analysisData.ProgressChangeEvent -= ProgressChanged;
                }
                _analysisData = value;
                if (_analysisData != null)
                {
                    _analysisData.ProgressChangeEvent += ProgressChanged;
                }
            }
        }
        /// <summary>
        /// Recreated by Init and LoadLocalAnalysisData; ChangePlayerID updates its ID directly.
        /// </summary>
        public MiniLogs miniLogs { get; private set; }

        public PlayedLevels playedLevels
        {
            get
            {
                // Throws if progress is null, for example after UnloadProgressData.
                return progress.playedLevels;
            }
        }



        private PlayerAvatarSettings _avatarSettings;
        public PlayerAvatarSettings avatarSettings
        {
            get
            {
                return _avatarSettings;
            }
            // Public setter, but it still moves the ProgressChanged subscription like the private
            // ones.
            set
            {
                if (_avatarSettings != null)
                {
                    _avatarSettings.ProgressChangeEvent -= ProgressChanged;
                }
                _avatarSettings = value;
                if (_avatarSettings != null)
                {
                    _avatarSettings.ProgressChangeEvent += ProgressChanged;
                }
            }
        }

        /// <summary>
        /// Built from progress by Init and LoadAvatarColors, so LoadLocalPlayerProgress rebuilds it
        /// whenever progress is replaced.
        /// </summary>
        private AvatarColors _avatarColors;
        public AvatarColors avatarColors
        {
            get
            {
                return _avatarColors;
            }
        }

        /// <summary>
        /// Null until LoadLocalProgressOverview runs; each call replaces it with a new object.
        /// </summary>
        private ProgressOverview _progressOverview;
        public ProgressOverview progressOverview
        {
            get
            {
                return _progressOverview;
            }
        }

        /// <summary>
        /// Compares the points count recorded with the last written thumbnail against the current
        /// total. Example: key thumbpoints_42 holds 57 and LocalGraphoPoints is 57, so only a
        /// missing texture forces an update. With no key, the default -1 differs from a fresh
        /// player's 0. An unparsable stored value reads as 0.
        /// </summary>
        public bool ThumbnailNeedsUpdating
        {
            get
            {
                string thumbKey = GetThumbnailKey();
                string pointsText = PlayerPrefs.GetString(thumbKey, "-1");
                long points;
                long.TryParse(pointsText, out points);
                bool needsUpdating = !(points == LocalGraphoPoints);
                if (!needsUpdating)
                {
                    // Reading Thumbnail may load it from disk. If no texture is found, the stale
                    // key is dropped.
                    Texture2D tex = Thumbnail;
                    if (tex == null)
                    {
                        PlayerPrefs.DeleteKey(thumbKey);
                        needsUpdating = true;
                    }
                }
                return needsUpdating;
            }
        }

        private string GetThumbnailKey()
        {
            return "thumbpoints_" + this.playerID;
        }

        private Texture2D thumbnail;
        /// <summary>
        /// Set before the load is tried, so a failed load is not repeated for this instance.
        /// </summary>
        private bool thumbnailFileLoaded = false;
        public Texture2D Thumbnail
        {
            get
            {
                if (thumbnailFileLoaded == false)
                {
                    thumbnailFileLoaded = true;
                    try
                    {
                        // First source is thumbnail.png in the player's game files. A missing file
                        // is ignored quietly, and other errors are logged.
                        FileInfo file = GetThumbnailFile();
                        byte[] data = File.ReadAllBytes(file.FullName);
                        Texture2D tex = new Texture2D(2, 2);
                        if (tex.LoadImage(data))
                        {
                            thumbnail = tex;
                        }
                    }
                    catch (System.IO.IsolatedStorage.IsolatedStorageException) { }
                    catch (FileNotFoundException) { }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                    // Second source is a picture held in the progress overview. Assigning it
                    // through the setter writes thumbnail.png and clears the overview copy.
                    if (thumbnail == null)
                    {
                        LoadLocalProgressOverview();
                        if (progressOverview.picture != null)
                        {
                            Thumbnail = progressOverview.picture;
                        }
                    }
                    if (thumbnail == null)
                    {
                        // Read from the file, so the progress in use keeps its unsaved changes.
                        byte[] picData = PlayerProgress.LoadFromFile(this.playerID).GetOldPictureData();
                        if (picData != null)
                        {
                            Texture2D tex = new Texture2D(2, 2);
                            if (tex.LoadImage(picData))
                            {
                                Thumbnail = tex;
                            }
                        }
                    }
                }
                return thumbnail;
            }
            // A texture is stored as PNG, the picture copies in progress and the overview are
            // removed, and the current points are recorded under the thumbnail key so
            // ThumbnailNeedsUpdating turns false. Setting null deletes the file.
            set
            {
                thumbnail = value;
                FileInfo file = GetThumbnailFile();
                if (value != null)
                {
                    File.WriteAllBytes(file.FullName, value.EncodeToPNG());
                    if (progress != null)
                    {
                        progress.RemoveSetting(ProgressID.playerPicture, DataChangeImportance.DoesNotTriggerSaveToServer);
                    }
                    if (progressOverview != null)
                    {
                        progressOverview.picture = null;
                    }
                    PlayerPrefs.SetString(GetThumbnailKey(), this.LocalGraphoPoints.ToString());
                }
                else
                {
                    file.Delete();
                }
            }
        }

        /// <summary>
        /// Positive IDs only. 0 is the test player and negative IDs are local ones, which
        /// ChangePlayerID keeps in localPlayerID.
        /// </summary>
        public bool IsRegistered
        {
            get
            {
                return this.playerID > 0;
            }
        }

        /// <summary>
        /// progress is built before the avatar colors, which are derived from it. Each assignment
        /// goes through a property setter, so the new objects are subscribed to ProgressChanged.
        /// </summary>
        private void Init()
        {
            progress = new PlayerProgress(this.playerID);
            analysisData = AnalysisData.LoadFromFile(this.playerID);
            avatarSettings = new PlayerAvatarSettings(this.playerID, gender);
            miniLogs = new MiniLogs(this.playerID);
            _avatarColors = new AvatarColors(this.progress);
        }



        /// <summary>
        /// Turns change events into points: Normal adds 1, LevelFinished adds 10, and other
        /// importances add nothing. Example: three normal changes and one finished level raise the
        /// total by 13.
        /// </summary>
        private void ProgressChanged(DataChangeImportance importance)
        {
            if (importance == DataChangeImportance.Normal)
            {
                ChangeGraphoPointsCount(1);
            }
            else if (importance == DataChangeImportance.LevelFinished)
            {
                ChangeGraphoPointsCount(10);
            }
        }


        private FileInfo GetThumbnailFile()
        {
            return DataStorage.Instance.GetPlayerGameFile(this.playerID, "thumbnail.png");
        }


        /// <summary>
        /// Loads progress, analysis, avatar settings and the overview from disk, then rewrites the
        /// overview from them.
        /// </summary>
        public void LoadLocalData()
        {
            LoadLocalPlayerProgress();
            LoadLocalAnalysisData();
            LoadLocalAvatarSettings();
            LoadLocalProgressOverview();
            this.UpdateProgressOverview();
        }

        /// <summary>
        /// Test players get an empty overview that is never read from disk.
        /// </summary>
        public void LoadLocalProgressOverview()
        {
            _progressOverview = new ProgressOverview();
            
            if (!IsTestPlayer)
            {
                _progressOverview.LoadFromDisk(playerID);
            }
        }

        public void LoadLocalAnalysisData()
        {
            this.analysisData = AnalysisData.LoadFromFile(this.playerID);
            // Mini-logs are recreated for the current ID alongside the analysis data.
            this.miniLogs = new MiniLogs(this.playerID);
        }

        public void LoadLocalPlayerProgress()
        {
            this.progress = PlayerProgress.LoadFromFile(this.playerID);
            LoadAvatarColors();
        }

        public void LoadAvatarColors()
        {
            this._avatarColors = new AvatarColors(progress);
        }
        /// <summary>
        /// Goes through the LocalGraphoPoints setter, so every nonzero change is written to disk at
        /// once; a zero delta writes nothing.
        /// </summary>
        public void ChangeGraphoPointsCount(int deltaPoints)
        {
            LocalGraphoPoints += deltaPoints;
        }

        /// <summary>
        /// Three outcomes. A loaded file replaces the current settings. With no file and no
        /// settings in memory, defaults are created and saved. With no file but settings already
        /// present, they are kept. Any exception falls back to saved defaults.
        /// </summary>
        public void LoadLocalAvatarSettings()
        {
            #region Avatar settings
            try
            {
                PlayerAvatarSettings settings = PlayerAvatarSettings.LoadFromFile(this.playerID);
                if (settings != null)
                {
                    this.avatarSettings = settings;
                }
                else if (this.avatarSettings == null)
                {
                    UnityEngine.Debug.LogWarning("Unable to load player (" + this.playerName + " - " + this.playerID + ") avatar settings from server/file (usually a player created in another game). Using default values.");
                    this.avatarSettings = new PlayerAvatarSettings(this.playerID, this.gender);
                    this.avatarSettings.SaveToDisk(this.avatarSettings.Serialize());
                }
                else
                {
                    UnityEngine.Debug.LogWarning("Unable to reload player (" + this.playerName + " - " + this.playerID + ") avatar settings from server/file. Using existing values.");
                }
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogException(ex);
                UnityEngine.Debug.LogError("Failed to load avatar settings, using default values");
                this.avatarSettings = new PlayerAvatarSettings(this.playerID, this.gender);
                this.avatarSettings.SaveToDisk(this.avatarSettings.Serialize());
            }
            #endregion
        }


        public byte[] Serialize()
        {
            lock (protoData)
            {
                return ProtoSerializer.SerializeProtoObject(protoData);
            }
        }

        /// <summary>
        /// Throws on null or empty input. The whole record is replaced, an empty name becomes
        /// &lt;UNKNOWN&gt;, and owned objects keep their previous PlayerID.
        /// </summary>
        public void Deserialize(byte[] bytes)
        {
            if (bytes == null || bytes.Length <= 0)
            {
                throw new Exception("Trying to deserialize empty data");
            }
            ProtoPlayer tmpData = ProtoSerializer.DeserializeProtoObject<ProtoPlayer>(bytes);
            lock (tmpData)
            {
                protoData = tmpData;
                if (string.IsNullOrEmpty(tmpData.playerName))
                {
                    tmpData.playerName = "<UNKNOWN>";
                }
            }


        }

        /// <summary>
        /// Strips the listed characters, then anything AvailableChars.AvailableCharsRegex matches,
        /// then collapses whitespace runs to one space and trims. Example: two words separated by a
        /// tab and three spaces come out separated by one space. The name length limits are not
        /// checked here.
        /// </summary>
        internal static string CleanPlayerName(string name)
        {
            string n = Regex.Replace(name, @"([<>\[\]/{}\\^~й*:;\|$Ы#ж+?])", string.Empty, RegexOptions.Singleline);
            n = Regex.Replace(n, AvailableChars.AvailableCharsRegex, string.Empty, RegexOptions.Singleline);
            n = Regex.Replace(n, @"\s+", " ", RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
            return n.Trim();
        }


        public GraphoSerializableID GetSerializableID()
        {
            return GraphoSerializableID.Player;
        }
        /// <summary>
        /// Compares identity fields and the known server timestamp, ignoring owned objects and
        /// points. Reading CurrentKnownServerDataTimeStamp may load both players' points files.
        /// </summary>
        public bool Equals(Player other)
        {
            return this.playerID == other.playerID &&
                this.playerName == other.playerName &&
                this.gender == other.gender &&
                this.createdTimeStamp.CompareTo(other.createdTimeStamp) == 0 &&
                this.CurrentKnownServerDataTimeStamp.CompareTo(other.CurrentKnownServerDataTimeStamp) == 0 &&
                this.ResearchCode == other.ResearchCode;
        }


        /// <summary>
        /// True if local points exceed the server count while a game server is configured (example:
        /// 130 local vs 100 server), or if unsynched logs or mini-logs exist.
        /// </summary>
        public bool HasUnsynchedData()
        {
            if (LaunchConfig.Instance.GameServerSettings != null && LocalGraphoPoints > ServerGraphoPoints)
            {
                return true;
            }
            if (HasUnSynchedLogs(true))
            {
                return true;
            }
            if (HasUnSynchedMiniLogs())
            {
                return true;
            }
            return false;
        }
        private bool HasUnSynchedMiniLogs()
        {
            // Requires the mini-log level and sending to be enabled, then checks whether any
            // unsynched files were collected into the set.
            if (!GameSettings.CheckLoggingLevel(LoggingLevel.MiniLogs) || !GameSettings.SendLogs)
            {
                return false;
            }
            HashSet<FileInfo> files = new HashSet<FileInfo>();
            miniLogs.GetUnsynchedMiniLogFiles(files);
            return files.Count > 0;
        }
        /// <summary>
        /// Moves all data from oldPlayerID to newPlayerID. Avatar and analysis files are deleted
        /// using those objects' current PlayerID, which must happen before playerID is changed
        /// below, because that setter rewrites their IDs. Log files are rewritten in place, the
        /// player directory is renamed, and everything is then saved under the new ID.
        /// </summary>
        public void ChangePlayerID(long oldPlayerID, long newPlayerID, string oldResearchCode = null, string newResearchCode = null)
        {
            //Delete previous player file
            FileInfo oldPlayerFile = PlayerHandler.GetPlayerFile(oldPlayerID);
            if (oldPlayerFile.Exists)
            {
                oldPlayerFile.Delete();
                oldPlayerFile.Refresh();
            }

            if (this.avatarSettings != null)
            {
                FileInfo f = PlayerAvatarSettings.GetFile(this.avatarSettings.PlayerID);
                if (f != null)
                {
                    f.Delete();
                }
            }
            if (this.analysisData != null)
            {
                FileInfo f = AnalysisData.GetFile(this.analysisData.PlayerID);
                if (f != null)
                {
                    f.Delete();
                }
            }
            DirectoryInfo logDir = DataStorage.Instance.GetUnsynchedLogsDir(oldPlayerID);
            if (logDir != null && logDir.Exists)
            {
                FileInfo[] logFiles = logDir.GetFiles();
                if (logFiles != null && logFiles.Length > 0)
                {
                    foreach (var file in logFiles)
                    {
                        // Each unsynched log is passed both IDs and both research codes.
                        GameLog.ChangePlayerID(file, oldPlayerID, newPlayerID, oldResearchCode, newResearchCode);
                    }
                }
            }
            miniLogs.PlayerID = newPlayerID;

            //Move player dir to new name
            DirectoryInfo currentDir = DataStorage.Instance.GetPlayerDir(oldPlayerID);
            if (currentDir.Exists)
            {
                DirectoryInfo newDir = DataStorage.Instance.GetPlayerDir(newPlayerID);
                // If a directory for the new ID already exists, the old one stays where it is.
                if (!newDir.Exists)
                {
                    currentDir.MoveTo(newDir.FullName);
                    newDir.Refresh();
                }
            }

            // Example: old -5 and new 1234 give localPlayerID -5 and playerID 1234; an old
            // positive ID leaves localPlayerID 0.
            this.localPlayerID = oldPlayerID < 0 ? oldPlayerID : 0;
            this.playerID = newPlayerID;

            // Files are written only after the IDs are updated, so they land under the new ID.
            PlayerHandler.SavePlayerToDisk(this);
            SaveLocalData();
            UpdatePlayerIDInGroups(oldPlayerID, newPlayerID);
        }

        /// <summary>
        /// Rewrites the ID in every group .proto file, then resets the current user's current
        /// player group.
        /// </summary>
        private static void UpdatePlayerIDInGroups(long oldID, long newID)
        {
            DirectoryInfo playerGroupDir = DataStorage.Instance.GetPlayerGroupsDir();
            if (playerGroupDir.Exists)
            {
                foreach (FileInfo playerGroupFile in playerGroupDir.GetFiles("*.proto"))
                {
                    PlayerGroup.FixPlayerID(playerGroupFile, oldID, newID);
                }
            }
            UserHandler.Instance.CurrentUser.ResetCurrentPlayerGroup();
        }

        /// <summary>
        /// Writes progress, analysis and avatar settings directly with their own serialized bytes,
        /// skipping any that are null, without going through PlayerDataSaver's queue.
        /// </summary>
        public void SaveLocalData()
        {
            if (progress != null)
            {
                progress.SaveToDisk(progress.Serialize());
            }
            if (analysisData != null)
            {
                analysisData.SaveToDisk(analysisData.Serialize());
            }
            if (avatarSettings != null)
            {
                avatarSettings.SaveToDisk(avatarSettings.Serialize());
            }
        }

        /// <summary>
        /// Clearing through the setters also removes the ProgressChanged subscriptions.
        /// UpdateProgressOverview and LoadLocalData reload these objects from disk.
        /// </summary>
        internal void UnloadProgressData()
        {
            this.progress = null;
            this.analysisData = null;
        }
    }
}
