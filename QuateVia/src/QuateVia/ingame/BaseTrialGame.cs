using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using QuateVia.adaptation;
using QuateVia.game.Logging;
using QuateVia.levels;
using QuateVia.player;
using QuateVia.scene;
using QuateVia.Protobuf.Logging;
using QuateVia.sound;
using UnityEngine;

namespace QuateVia.ingame
{
    /// <summary>
    /// A module that plays a level as a row of trials. It plays the level chosen in GameHandler, or
    /// its test level when none is: level instructions, then one trial after another, each made by
    /// GenerateTrial and ended by its trial behaviour; at the level's end its result goes into the
    /// current player's data. A scene sets trialItemFactory, whose object holds the trial and item
    /// behaviours unless they are set too.
    /// </summary>
    public abstract class BaseTrialGame : GameModule
    {
        public ItemFactory trialItemFactory;
        [SerializeField]
        protected BaseTrialBehaviour _trialBehaviour;
        [SerializeField]
        protected BaseItemBehaviour _itemBehaviour;
        [SerializeField]
        protected GameObject forwardButton;

        protected Trial activeTrial;
        /// <summary>
        /// The active trial's result before its latest answer.
        /// </summary>
        protected TrialResult trialResultBefore;
        protected bool levelEnded;
        /// <summary>
        /// Wrongly answered items of the level and how many trials they were wrong in.
        /// </summary>
        protected readonly Dictionary<string, int> itemMistakes = new Dictionary<string, int>();

        private List<Trial> trials;
        private int trialIndex;
        private bool levelStarted;
        private float moduleStartTime, levelStartTime, trialStartTime;
        private ProtoMiniLog miniLog;
        private ProtoMiniLogTrial logTrial;
        private GameLevel level;

        public BaseTrialBehaviour trialBehaviour
        {
            get { return _trialBehaviour; }
        }

        public BaseItemBehaviour itemBehaviour
        {
            get { return _itemBehaviour; }
        }

        protected SoundEngine trialSoundEngine
        {
            get { return SoundEngine.Instance; }
        }

        /// <summary>
        /// The level the module plays when none was chosen.
        /// </summary>
        public abstract GameLevel GetLevelForTesting();

        protected virtual void Awake()
        {
            level = GameHandler.Instance.SelectedLevel ?? GetLevelForTesting();
            InitItemFactory();
            if (_trialBehaviour == null)
            {
                _trialBehaviour = trialItemFactory.GetComponent<BaseTrialBehaviour>();
            }
            if (_itemBehaviour == null)
            {
                _itemBehaviour = trialItemFactory.GetComponent<BaseItemBehaviour>();
            }
            trialItemFactory.module = this;
            _trialBehaviour.baseModule = this;
        }

        protected virtual void Start()
        {
            moduleStartTime = Time.time;
            itemBehaviour.itemEvents.TrialSelectedEvent += (selected, correct) =>
            {
                if (logTrial.answer == null)
                {
                    logTrial.answer = selected;
                }
                Log(GameLogEventType.ItemSelected, new LogEventParameter("item", selected), new LogEventParameter("correct", correct));
            };
        }

        /// <summary>
        /// Starts the level on the first frame unless the module started it already.
        /// </summary>
        protected virtual void Update()
        {
            if (!levelStarted && level != null)
            {
                PlayLevelInstructionsAndStartTrial(0.5f);
            }
        }

        /// <summary>
        /// Sets trialItemFactory (and the behaviours) when the module chooses them itself.
        /// </summary>
        protected virtual void InitItemFactory()
        {
        }

        /// <summary>
        /// The level's value of the module parameter, or defaultValue when it has none.
        /// </summary>
        protected T GetModuleParam<T>(Enum param, T defaultValue = default(T))
        {
            string value;
            if (level == null || !level.settings.moduleParams.TryGetValue(param.ToString(), out value))
            {
                return defaultValue;
            }
            if (typeof(T).IsEnum)
            {
                return (T)Enum.Parse(typeof(T), value, true);
            }
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The feedback a test level plays with.
        /// </summary>
        protected void ApplyFeedbackTestSettings(GameLevel testLevel)
        {
            testLevel.settings.feedback.repeatSoundAfterWrong = true;
        }

        /// <summary>
        /// Starts the level (once) after delay: a pending level card's action, the level's
        /// instruction, then the first trial.
        /// </summary>
        protected void PlayLevelInstructionsAndStartTrial(float delay)
        {
            if (!levelStarted)
            {
                levelStarted = true;
                StartCoroutine(StartLevel(delay));
            }
        }

        private IEnumerator StartLevel(float delay)
        {
            trials = level.CreateTrials();
            trialBehaviour.feedback = level.settings.feedback;
            yield return new WaitForSeconds(delay);
            levelStartTime = Time.time;
            miniLog = new ProtoMiniLog { levelName = level.name, startDate = DateTime.UtcNow.Ticks };
            Log(GameLogEventType.LevelStart, new LogEventParameter("level", level.name));
            Action cardAction = GameHandler.Instance.ActiveLevelCardAction;
            GameHandler.Instance.ActiveLevelCardAction = null;
            if (cardAction != null)
            {
                cardAction();
            }
            string instruction = level.settings.trialSettings.levelInstruction;
            bool instructed = instruction == null;
            if (!instructed)
            {
                AudioClip clip = BaseSoundEngine.LoadClip(new RandomSound(new string[] { level.settings.trialSettings.soundFolder + "/" + instruction }));
                trialSoundEngine.QueueSound(clip, sound => instructed = true, null, 0, 1);
            }
            while (!instructed)
            {
                yield return null;
            }
            NextTrial();
        }

        /// <summary>
        /// Starts the next trial, or ends the level after the last.
        /// </summary>
        internal void NextTrial()
        {
            if (trialIndex == trials.Count)
            {
                EndLevel();
                return;
            }
            activeTrial = trials[trialIndex++];
            trialResultBefore = TrialResult.None;
            trialStartTime = Time.time;
            logTrial = new ProtoMiniLogTrial { target = activeTrial.Model.loggingName };
            Log(GameLogEventType.TrialStart, new LogEventParameter("target", logTrial.target));
            GenerateTrial();
            trialBehaviour.StartTrial();
        }

        /// <summary>
        /// Shows the active trial: by default an object for each target and distractor, then the
        /// trial instruction. Returns the items shown.
        /// </summary>
        protected internal virtual List<TrialItem> GenerateTrial()
        {
            foreach (TrialItem item in activeTrial.Items)
            {
                if (item.itemType == ItemType.TARGET || item.itemType == ItemType.DISTRACTOR)
                {
                    trialItemFactory.CreateItem(item);
                }
            }
            PlayTrialInstruction();
            return activeTrial.Items;
        }

        /// <summary>
        /// Queues the trial's instruction sounds one after another, the first after delay;
        /// soundListener hears the end of the last (at once when there are none).
        /// </summary>
        public virtual void PlayTrialInstruction(float delay = .0f, SoundListener soundListener = null, bool automaticRepeat = false)
        {
            List<RandomSound> instructions = activeTrial.GetInstructions();
            for (int i = 0; i < instructions.Count; i++)
            {
                SoundListener listener = i == instructions.Count - 1 ? soundListener : null;
                trialSoundEngine.QueueSound(BaseSoundEngine.LoadClip(instructions[i]), listener, null, i == 0 ? delay : 0, 1);
            }
            if (instructions.Count == 0 && soundListener != null)
            {
                soundListener(null);
            }
        }

        /// <summary>
        /// Chooses a trial object as the answer: a target ends the trial as right, another item
        /// counts as wrong and the trial goes on.
        /// </summary>
        internal void ItemSelected(BaseTrialObject trialObject)
        {
            if (levelEnded || trialBehaviour.trialAnimPlaying || !trialObject.Clickable)
            {
                return;
            }
            bool correct = trialObject.Item.isTarget;
            UpdateTrialResult(correct);
            itemBehaviour.itemEvents.InvokeTrialSelectedEvent(trialObject.Item.loggingName, correct);
            if (correct)
            {
                CorrectClicked(trialObject.gameObject);
                trialBehaviour.EndTrial();
                return;
            }
            WrongClicked(trialObject.gameObject);
            DelayedTrialItemResetter resetter = trialObject.GetComponent<DelayedTrialItemResetter>();
            if (resetter != null)
            {
                resetter.ResetLater();
            }
            if (trialBehaviour.feedback.repeatSoundAfterWrong)
            {
                PlayTrialInstruction();
            }
        }

        /// <summary>
        /// Counts an answer of the active trial. Its result is its first counted answer; a
        /// practice trial's first wrong try is not counted.
        /// </summary>
        protected void UpdateTrialResult(bool correct)
        {
            activeTrial.tryCount++;
            trialResultBefore = activeTrial.result;
            if (!correct)
            {
                RecordItemMistake();
            }
            if (trialResultBefore == TrialResult.None && (correct || !activeTrial.practiceTrial || activeTrial.tryCount > 1))
            {
                activeTrial.result = correct ? TrialResult.Correct : TrialResult.Wrong;
            }
        }

        /// <summary>
        /// Counts the trial's model item as wrong once a trial (not on a practice trial's first try).
        /// </summary>
        protected virtual void RecordItemMistake()
        {
            if (activeTrial.practiceTrial && activeTrial.tryCount <= 1 || trialResultBefore == TrialResult.Wrong)
            {
                return;
            }
            string name = activeTrial.Model.loggingName;
            int mistakes;
            itemMistakes.TryGetValue(name, out mistakes);
            itemMistakes[name] = mistakes + 1;
        }

        protected void CorrectClicked(GameObject clicked)
        {
            SoundEngine.Instance.Play(trialBehaviour.correctSound);
        }

        protected void WrongClicked(GameObject clicked)
        {
            SoundEngine.Instance.Play(trialBehaviour.wrongSound);
        }

        /// <summary>
        /// Logs the ended trial into the level's mini log.
        /// </summary>
        internal void TrialEnded()
        {
            logTrial.answerWasCorrect = activeTrial.result == TrialResult.Correct;
            logTrial.trialTime = logTrial.trialSelectableTime = Time.time - trialStartTime;
            miniLog.trials.Add(logTrial);
            Log(GameLogEventType.TrialEnd, new LogEventParameter("result", activeTrial.result));
        }

        /// <summary>
        /// Ends the level: its result (practice trials left out), mini log, times and full log go
        /// into the current player's data, when there is a player.
        /// </summary>
        private void EndLevel()
        {
            levelEnded = true;
            miniLog.levelTime = Time.time - levelStartTime;
            Log(GameLogEventType.LevelEnd);
            short correct = 0, wrong = 0;
            foreach (Trial trial in trials)
            {
                if (!trial.practiceTrial && trial.result == TrialResult.Correct)
                {
                    correct++;
                }
                else if (!trial.practiceTrial)
                {
                    wrong++;
                }
            }
            Player player = PlayerHandler.CurrentPlayer;
            if (player != null)
            {
                player.playedLevels.AddResult(level.name, new QuateVia.Protobuf.Player.ProtoPlayedLevelResult(correct, wrong, DateTime.UtcNow.Ticks), true);
                player.miniLogs.AddMiniLog(miniLog);
                player.analysisData.AddLevelTime((long)(miniLog.levelTime * 1000));
                player.analysisData.AddGameTime((long)((Time.time - moduleStartTime) * 1000));
            }
            GameLogger.instance.SaveLevelLog(player);
        }

        private static void Log(GameLogEventType type, params LogEventParameter[] parameters)
        {
            GameLogger.instance.LogTrialEvent(type, parameters);
        }
    }
}
