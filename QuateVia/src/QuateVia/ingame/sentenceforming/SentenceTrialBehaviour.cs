/*
 * Adapts the trial behaviour to sentence forming. When a trial becomes active, it has the module
 * cache that trial's holders. It picks the answer word for the first free slot, and at trial end
 * it returns words and holders to their pools.
 */
using System.Collections;
using UnityEngine;

namespace QuateVia.ingame.sentenceforming
{
    public class SentenceTrialBehaviour : BaseTrialBehaviour
    {
        [Header("SentenceTrialBehaviour")]
        [SerializeField]
        private SentencePanel sentencePanel;

        protected override void Start()
        {
            base.Start();

            // Subscribed after base.Start, so every later TrialActiveEvent refreshes
            // SentencePanel.wordHolders.
            trialEvents.TrialActiveEvent += () =>
            {
                ((SentenceForming)baseModule).SetupWordHolders();
            };
        }

        public override BaseTrialObject GetTargetAnswerObject(bool target, bool testClickability)
        {
            // Matches the first Free holder's array index against each word's originalIndex. For
            // example, with slots 0 and 1 filled, the word with originalIndex 2 is returned.
            // Returns null when target is false, no slot is free or no word matches.
            int freePosIndex = sentencePanel.GetFirstFreePosIndex();
            if (freePosIndex >= 0)
            {
                for (int i = 0; i < baseModule.trialItemFactory.activeTrialObjects.Count; i++)
                {
                    SentenceTrialObject trialObject = (SentenceTrialObject)baseModule.trialItemFactory.activeTrialObjects[i];
                    if (target && trialObject.Item.originalIndex == freePosIndex)
                    {
                        return trialObject;
                    }
                }
            }

            return null;
        }

        protected override IEnumerator PlayTrialEndAnimationRoutine()
        {
            // Resets the items, then empties, deactivates and pools every holder; the routine ends
            // after one frame.
            baseModule.trialItemFactory.ResetTrialItems();

            ((SentenceItemFactory)baseModule.trialItemFactory).ResetWordHolders();

            yield return null;
        }
    }
}
