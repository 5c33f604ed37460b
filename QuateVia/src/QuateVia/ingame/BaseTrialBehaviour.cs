using System.Collections;
using QuateVia.levels;
using UnityEngine;

namespace QuateVia.ingame
{
    /// <summary>
    /// The trial side of a trial game: starts and ends trials, with their events and feedback.
    /// </summary>
    public class BaseTrialBehaviour : MonoBehaviour
    {
        public class TrialEvents
        {
            public DefaultDelegate TrialActiveEvent, TrialEndingEvent, TrialFinishedEvent;
        }

        public readonly TrialEvents trialEvents = new TrialEvents();
        /// <summary>
        /// The level's feedback settings, set when the level starts.
        /// </summary>
        [System.NonSerialized]
        public GameLevel.Feedback feedback = new GameLevel.Feedback();
        /// <summary>
        /// True while an animation runs, when the forward button stays hidden and answers wait.
        /// </summary>
        public bool trialAnimPlaying;
        public AudioClip correctSound, wrongSound;
        protected internal BaseTrialGame baseModule;
        private bool ending;

        protected virtual void Start()
        {
        }

        internal void StartTrial()
        {
            ending = false;
            SetTrialItemsClickable(true);
            if (trialEvents.TrialActiveEvent != null)
            {
                trialEvents.TrialActiveEvent();
            }
        }

        /// <summary>
        /// Ends the trial (once): its items stop answering, the end animation plays, then the next
        /// trial starts or the level ends.
        /// </summary>
        public void EndTrial()
        {
            if (!ending)
            {
                ending = true;
                StartCoroutine(EndTrialRoutine());
            }
        }

        private IEnumerator EndTrialRoutine()
        {
            SetTrialItemsClickable(false);
            if (trialEvents.TrialEndingEvent != null)
            {
                trialEvents.TrialEndingEvent();
            }
            baseModule.TrialEnded();
            yield return PlayTrialEndAnimationRoutine();
            if (trialEvents.TrialFinishedEvent != null)
            {
                trialEvents.TrialFinishedEvent();
            }
            baseModule.NextTrial();
        }

        protected virtual IEnumerator PlayTrialEndAnimationRoutine()
        {
            yield return new WaitForSeconds(0.5f);
            baseModule.trialItemFactory.ResetTrialItems();
        }

        public void SetTrialItemsClickable(bool value)
        {
            foreach (BaseTrialObject trialObject in baseModule.trialItemFactory.activeTrialObjects)
            {
                trialObject.Clickable = value;
            }
        }

        /// <summary>
        /// A target (or a distractor) of the trial, one that can be clicked when testClickability.
        /// </summary>
        public virtual BaseTrialObject GetTargetAnswerObject(bool target, bool testClickability)
        {
            foreach (BaseTrialObject trialObject in baseModule.trialItemFactory.activeTrialObjects)
            {
                if (trialObject.Item.isTarget == target && (!testClickability || trialObject.Clickable))
                {
                    return trialObject;
                }
            }
            return null;
        }
    }
}
