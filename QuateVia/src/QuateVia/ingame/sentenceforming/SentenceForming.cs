/*
 * Runs a sentence-forming trial. The player drags or clicks words into holder slots, and once
 * every slot is filled submits the sentence, which is compared with a model sentence.
 * GenerateTrial takes the MODEL item out of the trial, has SentenceItemFactory build draggable
 * words, empty holders and fixed preview words, and keeps the words hidden until SentencePanel's
 * bubble animation ends. Update shows the forward button only while no animation runs and every
 * slot is filled. ApplySentence either ends the trial or marks the wrong words, clears them after
 * a delay and unlocks interaction. trialBehaviour.trialAnimPlaying is the shared lock across all
 * of these steps.
 */
using System;
using System.Collections.Generic;
using QuateVia.adaptation;
using QuateVia.levels;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI.Extensions;

namespace QuateVia.ingame.sentenceforming
{
	/// <summary>
	/// Sentence forming.
	/// </summary>
	public class SentenceForming : BaseTrialGame
	{
        //Game specific parameters
        public enum ModuleParams
        {
            /// <summary>
            /// Read as a bool in Awake and passed on to SentencePanel, which flips the layout
            /// direction.
            /// </summary>
            [Template(typeof(bool))]
            RightToLeft,
        };

        #region Unity references
        /// <summary>
        /// Panel holding the sentence being formed
        /// </summary>
        [Header("SentenceForming")]
        [SerializeField]
        private SentencePanel sentencePanel;
        #endregion

        /// <summary>
        /// The model sentence.
        /// </summary>
        private string modelSentence;

        #region MonoBehaviour methods
        /// <summary>
        /// Initialize
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // Set in Awake because SentencePanel reads rightToLeft only once, in its Start, to
            // right-align and reverse the flow layout.
            sentencePanel.rightToLeft = GetModuleParam<bool>(ModuleParams.RightToLeft);
        }

        #endregion

        #region GameModule overrides
        /// <summary>
        /// Get test level
        /// </summary>
        /// <returns></returns>
        public override GameLevel GetLevelForTesting()
        {
            GameLevel level = new GameLevel("SentenceForming");
            level.contentRawData.Add("j'ai dit non !* |");

            level.settings.trialSettings.soundFolder = "sound/stream2";
            level.contentRawData.Add("dans ma valise\\, il y a une trousse et une brosse à cheveux |");
            level.contentRawData.Add("le prince, charmant*, part, sur, son cheval, brun | par, tsur");

            ApplyFeedbackTestSettings(level);

            return level;
        }
        #endregion

        #region BaseTrialGame overrides
        /// <summary>
        /// Initializes a trial when active trial has been set
        /// </summary>
        protected internal override List<TrialItem> GenerateTrial()
        {
            // Raised before anything is built, so Update keeps the forward button hidden. It is
            // cleared only in the ShowThoughtBubbles completion callback below.
            trialBehaviour.trialAnimPlaying = true;

            // Do not allow to interact with words before animation finishes
            ((SentenceItemFactory)trialItemFactory).SetItemsHoldersEnabled(false);

            // Get the model sentence
            var items = new List<TrialItem>(activeTrial.Items);
            // Searches a copy of the trial items from the end, so RemoveAt leaves
            // activeTrial.Items untouched. Only the last MODEL item in list order is used, and its
            // sounds become the trial instruction. If no MODEL item exists, modelSentence keeps
            // whatever value it held before.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                var item = items[i];
                if (item.itemType == ItemType.MODEL)
                {
                    modelSentence = item.PlainText;
                    items.RemoveAt(i);
                    activeTrial.AddSoundInstruction(item.ItemSounds);
                    break;
                }
            }

            // Create trial items
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                // TARGET and DISTRACTOR items become movable words. The factory adds a holder for
                // each TARGET itself, and each PREVIEW gets one here, so the layout ends up with
                // one holder per TARGET or PREVIEW, in item order.
                if (item.itemType == ItemType.TARGET || item.itemType == ItemType.DISTRACTOR)
                {
                    trialItemFactory.CreateItem(item);
                }
                else if (item.itemType == ItemType.PREVIEW)
                {
                    ((SentenceItemFactory)trialItemFactory).AddWordHolder();
                }
            }

            // Create preview items
            for (int i = 0; i < items.Count; i++)
            {
                // This runs as a second pass because AddPreviewItem finds its holder by
                // originalIndex among the layout's children. Those children exist only after the
                // first pass has added every holder.
                var item = items[i];
                if (item.itemType == ItemType.PREVIEW)
                {
                    ((SentenceItemFactory)trialItemFactory).AddPreviewItem(item, item.originalIndex);
                }
            }
            
            // Play animation
            sentencePanel.ShowThoughtBubbles(()=> 
            {
                // After the initial animation has been shown - show the initial sentence
                // and let interaction be allowed again
                PlayTrialInstruction();
                ((SentenceItemFactory)trialItemFactory).SetItemsHoldersEnabled(true);
                // Clearing the flag here lets Update show the forward button once all slots are
                // filled.
                trialBehaviour.trialAnimPlaying = false;
            });

            // The returned list holds the word and preview items but not the MODEL item.
            return items;
        }

        protected override void Update()
        {
            base.Update();

            // SentenceReady is false when no holders exist or any holder is Free. The button
            // therefore appears only after the opening animation, once every slot holds a word.
            bool forwardEnabled = !trialBehaviour.trialAnimPlaying && sentencePanel.SentenceReady();
            forwardButton.SetActive(forwardEnabled);
        }

    	public void ApplySentence()
		{
            // Check if right
            bool allTargets;
            // Both strings have one '|'-separated entry per layout slot, with an empty entry for
            // an empty slot. The first uses each word's PlainText and is compared with the model;
            // the second uses loggingName and is only reported.
            var sentence = sentencePanel.GetCurrentSentence(out allTargets);

            string logSentence = sentencePanel.GetCurrentLoggingSentence();

            // modelSentence must therefore be written as '|'-joined words. Case is ignored under
            // the invariant culture, so "Le|prince" matches "le|Prince".
            if (modelSentence.Equals(sentence, StringComparison.InvariantCultureIgnoreCase))
            {
                UpdateTrialResult(true);
                ((SentenceItemBehaviour)itemBehaviour).SentenceFormed(logSentence, true);
                
                CorrectClicked(forwardButton);

                // Left true after a correct answer so the forward button stays hidden while the
                // bubbles are hidden and the trial ends.
                trialBehaviour.trialAnimPlaying = true;
                sentencePanel.HideSpeechBubbles();
                trialBehaviour.EndTrial();
            }
            else
            {
                UpdateTrialResult(false);
                ((SentenceItemBehaviour)itemBehaviour).SentenceFormed(logSentence, false);

                // On a wrong answer, clicks stay off until RemoveIncorrect has shown the wrong
                // words for one second and emptied their holders. Its callback then releases the
                // lock and re-enables clicks.
                WrongClicked(forwardButton);

                // Stop processing clicks etc.
                trialBehaviour.trialAnimPlaying = true;
                trialBehaviour.SetTrialItemsClickable(false);

                StartCoroutine(sentencePanel.RemoveIncorrect
				(
					modelSentence, 
				    ()=> 
					{ 
						trialBehaviour.trialAnimPlaying = false;
						trialBehaviour.SetTrialItemsClickable(true);

						// The instruction is replayed only when the feedback settings ask for it
						// after a wrong answer.
						if (trialBehaviour.feedback.repeatSoundAfterWrong) {
							PlayTrialInstruction ();
						}
					}));
            }		
		}

        public void SetupWordHolders()
        {
            // Called on TrialActiveEvent by SentenceTrialBehaviour to refresh the panel's cached
            // holder array from the layout's current children.
            sentencePanel.SetupWordHolders();
        }

        protected override void RecordItemMistake()
        {
            // Mistakes are not recorded on the first try of a practice trial, or when
            // trialResultBefore is already Wrong. Consecutive wrong tries on one sentence are
            // therefore counted once.
            if (activeTrial.practiceTrial && activeTrial.tryCount <= 1)
            {
                return;
            }

            if (trialResultBefore == TrialResult.Wrong)
            {
                return;
            }

            int mistakes;
            // TryGetValue leaves mistakes at 0 for a sentence not yet in the map, so its first
            // recorded mistake stores 1.
            itemMistakes.TryGetValue(modelSentence, out mistakes);
            mistakes++;
            itemMistakes[modelSentence] = mistakes;
        }

		#endregion
	}
}
