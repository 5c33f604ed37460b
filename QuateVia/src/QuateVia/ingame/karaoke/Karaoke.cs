using System;
using System.Collections.Generic;
using System.Globalization;
using QuateVia.adaptation;
using QuateVia.files;
using QuateVia.game;
using UnityEngine;
using QuateVia.levels;
using QuateVia.sound;
using TMPro;

namespace QuateVia.ingame.karaoke
{
    /// <summary>
    /// The karaoke test. This only includes the trial logic, not the levels logic.
    /// </summary>
    public class Karaoke : BaseTrialGame
    {
        [SerializeField] [Header("Karaoke")]
        private TMP_Text trialText;
        [SerializeField]
        private GameObject trialPanel;
        [SerializeField]
        private GameObject dialogContainer;

        [SerializeField] private TMP_Text dialogueText;

        [SerializeField]
        private GameObject imageSelection;

        [SerializeField] private TMP_Text imageText;

        [Header("Trial type")]
        [SerializeField]
        private ItemFactory dialogTrials;
        [SerializeField]
        private ItemFactory imageTrials;

        /// <summary>
        /// Level specific module paramaters
        /// </summary>
        public enum ModuleParams
        {
            /// <summary>
            /// Trial instruction sound
            /// </summary>
            [Template(typeof(TrialType))]
            TrialType,
            [Template(typeof(float))]
            ReadingSpeedValue
        }

        public Color highlightColor = Color.cyan;

        /// <summary>
        /// The trial type for this Karaoke level
        /// </summary>
        private TrialType trialType;

        /// <summary>
        /// Start of each word's highlight, in seconds of narration, parsed from the text after the
        /// '|' in the preview item. Index i belongs to word i of trialText.
        /// </summary>
        private float[] pauses;
        private int currentWord;
        /// <summary>
        /// Playback position in seconds at which the highlight moves on to the next word.
        /// </summary>
        private float nextPause;
        private bool delayed;
        private QueuedSound trialSound;

        /// <inheritdoc />
        public override GameLevel GetLevelForTesting()
        {
            GameLevel level = null;
            if (LaunchConfig.Instance.gameID == GameID.KARAOKE_DIALOG)
            {
                level = GameLevels.Instance.GetLevel("Testing:KaraokeDialog", false);
            }

            if (level == null)
            {
                Debug.LogError("No test level for Karaoke!");
                return null;
            }

            ApplyFeedbackTestSettings(level);
            return level;
        }

        /// <inheritdoc />
        protected override void InitItemFactory()
        {
            trialType = GetModuleParam(ModuleParams.TrialType, TrialType.Dialog);
            if (trialType == TrialType.Dialog)
            {
                dialogTrials.gameObject.SetActive(true);
                trialItemFactory = dialogTrials;
                _trialBehaviour = dialogTrials.GetComponent<BaseTrialBehaviour>();
                _itemBehaviour = dialogTrials.GetComponent<BaseItemBehaviour>();
            }
            else
            {
                imageTrials.gameObject.SetActive(true);
                trialItemFactory = imageTrials;
                _trialBehaviour = imageTrials.GetComponent<BaseTrialBehaviour>();
                _itemBehaviour = imageTrials.GetComponent<BaseItemBehaviour>();
            }
        }

        /// <summary>
        /// Updates the highlight color of the words.
        /// There are multiple problems with TMP library., e.g. with some characters,
        /// it misses to update the color, so the logic is not optimal, with some explanation
        /// </summary>
        protected override void Update()
        {
            base.Update();

            if (Game.Exited || Game.Paused || levelEnded)
                return;

            // Highlighting only advances while the instruction clip is actually playing. HideText
            // clears trialSound when playback ends.
            if (trialSound == null || !trialSound.playingSound.isPlaying)
                return;

            delayed = false;
            // Only one word advances per frame. If a frame is long enough to skip several pauses,
            // the highlight catches up over the next frames.
            if (trialSound.playingSound.position > nextPause)
            {
                // Restores the old word to the text's base colour before the next word is
                // coloured, so only one word is lit at a time.
                SetWordColor(currentWord, trialText.color);
                currentWord++;
                SetWordColor(currentWord, highlightColor);
                trialText.UpdateVertexData(); //Workaround for TMP bug where just setting the color might not update
                // The next target is the next word's start; after the last word's start it becomes
                // the clip length, so the position test above stops passing for the rest of the clip.
                if (currentWord + 1 < pauses.Length)
                    nextPause = pauses[currentWord + 1];
                else
                    nextPause = trialSound.clip.length;
            }
        }

        /// <summary>
        /// Sets the color of the specific word.
        /// Color is updated only when trialText.UpdateVertexData() is called
        /// </summary>
        /// <param name="currentWord">The index of the word</param>
        /// <param name="color">The color to set</param>
        private void SetWordColor(int currentWord, Color color)
        {
            TMP_TextInfo textInfo = trialText.textInfo;

            // Get the word info
            TMP_WordInfo wInfo = textInfo.wordInfo[currentWord];

            // Iterate through each character of the word
            for (var i = wInfo.firstCharacterIndex; i < textInfo.characterCount; i++)
            {
                // Stop if we reach a space or EOL which separates words.
                if (char.IsWhiteSpace(textInfo.characterInfo[i].character))
                    break;

                // Get the index of the material / sub text object used by this character.
                TMP_CharacterInfo charInfo = textInfo.characterInfo[i];
                // Invisible characters have no quad of their own in the mesh, so their vertex
                // index must not be written.
                if (!charInfo.isVisible)
                    continue;

                // Get the vertex colors of the mesh used by this text element (character or sprite).
                Color32[] vertexColors = textInfo.meshInfo[charInfo.materialReferenceIndex].colors32;

                // Get the index of the first vertex of this character.
                int vertexIndex = charInfo.vertexIndex;

                // Next Change the vertex colors
                vertexColors[vertexIndex + 0] = color;
                // Each visible character is a quad of four vertices starting at vertexIndex.
                vertexColors[vertexIndex + 1] = color;
                vertexColors[vertexIndex + 2] = color;
                vertexColors[vertexIndex + 3] = color;
            }
        }

        /// <summary>
        /// Resets the memory, so we know when we print words, which is currently being sung
        /// </summary>
        private void ResetTrial()
        {
            currentWord = 0;
            // Word 0 is lit when the sound starts; the highlight moves on at word 1's start.
            // GenerateTrial always fills this array before it calls ResetTrial.
            nextPause = pauses.Length > 1 ? pauses[1] : float.MaxValue;
            delayed = true;
        }

        /// <summary>
        /// Invoked by the sound engine when the queued instruction actually starts, which can be
        /// after the delay passed to QueueSound.
        /// </summary>
        private void SoundStarted(QueuedSound queuedSound)
        {
            //Start highlighting after sound started so that highlighting is probably
            //not too far off from the narration, since TMP highlighting cannot be 
            //easily fixed and it occasionally causes de-sync between narration and
            //highlighting, if the color is set before the sound is played
            trialSound = queuedSound;
            SetWordColor(currentWord, highlightColor);
            trialText.UpdateVertexData();
        }
        
        /// <inheritdoc />
        public override void PlayTrialInstruction(float delay = .0f, SoundListener soundListener = null, bool automaticRepeat = false)
        {
            if (activeTrial != null && activeTrial.HasInstructions())
            {
                SoundListener listener;
                if (GameSettings.CheckLoggingLevel(LoggingLevel.FullLogs))
                {
                    if (automaticRepeat)
                    {
                        game.Logging.GameLogger.instance.LogTrialEvent(game.Logging.GameLogEventType.TrialSoundStart,
                            new game.Logging.LogEventParameter("automaticRepeat", true));
                    }
                    else
                    {
                        game.Logging.GameLogger.instance.LogTrialEvent(game.Logging.GameLogEventType.TrialSoundStart);
                    }

                    // Wraps the caller's listener so that the text is hidden and the end is logged
                    // once the narration finishes.
                    listener = new SoundListener(queuedSound =>
                    {
                        if (soundListener != null)
                        {
                            soundListener(queuedSound);
                        }

                        HideText();

                        game.Logging.GameLogger.instance.LogTrialEvent(game.Logging.GameLogEventType.TrialSoundEnd);

                    });
                }
                else
                {
                    // Without full logging the text is hidden after the caller's listener, unlogged.
                    listener = queuedSound => { if (soundListener != null) soundListener(queuedSound); HideText(); };
                }

                if (activeTrial.GetInstructionCount() != 1)
                {
                    Debug.LogError("Karaoke only supports one sound per trial");
                }
                // Only the first instruction is used. Any extra instructions are ignored after the
                // error above is logged.
                RandomSound instruction = activeTrial.GetInstructions()[0];

                AudioClip clip = BaseSoundEngine.LoadClip(instruction);
                trialSoundEngine.QueueSound(clip, listener, SoundStarted, delay, 2);
            }
            else if (soundListener != null)
            {
                soundListener(null);
            }
        }

        /// <inheritdoc />
        protected internal override List<TrialItem> GenerateTrial()
        {
            List<TrialItem> items = activeTrial.Items;
            for (int i = 0; i < items.Count; i++)
            {
                TrialItem item = items[i];
                if (item.itemType == ItemType.PREVIEW)
                {
                    // Preview text has the form "words|p0,p1,...", for example "The cat
                    // sat|0.0,0.4,0.9" with one start time per word. A text without a '|' makes
                    // parts[1] throw.
                    string[] parts = item.RichText.Split('|');
                    trialText.text = parts[0];
                    string[] starts = parts[1].Split(',');
                    pauses = new float[starts.Length];
                    for (int j = 0; j < starts.Length; j++)
                    {
                        // Parsed with the invariant culture so that the decimal point is always
                        // '.', whatever the device locale.
                        pauses[j] = float.Parse(starts[j], CultureInfo.InvariantCulture);
                    }
                    
                    // The preview's own sound replaces any earlier instructions. This matches the
                    // single-sound rule enforced in PlayTrialInstruction.
                    activeTrial.RemoveSoundInstructions();
                    RandomSound sound = new RandomSound(new string[] {item.presetSoundName});
                    activeTrial.AddSoundInstruction(sound);
                }
                else if (item.itemType == ItemType.MODEL)
                {
                    if (trialType == TrialType.Dialog)
                    {
                        dialogueText.text = item.RichText;
                    }
                    else
                    {
                        imageText.text = item.RichText;
                    }
                }
                else
                {
                    trialItemFactory.CreateItem(item);
                }

            }

            // Set before the text is shown. HideText clears it when the narration ends.
            trialBehaviour.trialAnimPlaying = true;
            trialPanel.SetActive(true);
            trialText.gameObject.SetActive(true);
            // Must run after the pauses are parsed, because it reads them.
            ResetTrial();
            // Half a second of delay before narration starts. Highlighting waits for SoundStarted,
            // so it stays in sync with the sound.
            PlayTrialInstruction(0.5f);

            return items;
        }
    

        private void HideText()
        {
            // Clearing the sound stops Update from advancing the highlight any further.
            trialSound = null;
            if (GameSettings.CheckLoggingLevel(LoggingLevel.FullLogs))
            {
                game.Logging.GameLogger.instance.LogTrialEvent(game.Logging.GameLogEventType.TrialAnimationEnd);
            }
            trialPanel.SetActive(false);
            trialText.gameObject.SetActive(false);
            trialBehaviour.trialAnimPlaying = false;
            // The answer UI for the chosen trial type is shown only once the narration is over.
            if (trialType == TrialType.Dialog)
            {
                dialogContainer.SetActive(true);
            }
            else
            {
                imageSelection.SetActive(true);
            }
        }
    }
}
