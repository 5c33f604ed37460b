/*
 * Holds the sentence being formed and moves words between the item area and the holder slots in
 * its flow layout. Slot lookups work on the wordHolders array cached by SetupWordHolders. Building
 * the sentence strings and removing wrong words walk the layout's children directly. Drag drops
 * and clicks place or remove words by assigning WordPosition.CurrentText, then raise
 * sentenceUpdatedEvent. The panel also plays the bubble fade-in that opens a trial and hides the
 * bubbles when a trial is solved.
 */
using System.Collections;
using System.Text;
using Prime31.GoKitLite;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace QuateVia.ingame.sentenceforming
{
    public class SentencePanel : MonoBehaviour
    {
        #region Serialize fields
        [SerializeField]
        private Camera guiCam;

        [SerializeField]
        private GameObject[] thoughtBubbles;
        [SerializeField]
        private GameObject speechBubbleArrow;

        [SerializeField]
        private Color wrongColor = Color.red;
        #endregion

        #region Properties
        /// <summary>
        /// Filled only by SetupWordHolders and null before that. GetFirstFreePosIndex and
        /// SentenceReady allow for null; the other lookups do not.
        /// </summary>
        public WordPosition[] wordHolders { get; private set; }
        #endregion

        #region References
        public FlowLayoutGroup sentenceLayout;
        public RectTransform itemsHolder;

        public DraggableClone cloneObj;
        #endregion

        #region Variables
        private RectTransform rectTrans;
        #endregion

        #region Unity references
        [SerializeField]
        private AudioSource whooshSource;
        #endregion

        #region Unity methods
		private void Awake()
        {
            rectTrans = (RectTransform)transform;
        }

        private void Start()
        {
            // rightToLeft is set in SentenceForming.Awake and read only here, so changing it after
            // Start has no effect on the layout.
            if (rightToLeft)
            {
                sentenceLayout.childAlignment = TextAnchor.MiddleRight;
                sentenceLayout.rightToLeft = true;
            }
        }

        public void SetupWordHolders()
        {
            wordHolders = sentenceLayout.GetComponentsInChildren<WordPosition>();
        }
        #endregion

        #region public methods and other
        public WordPosition PosOnHolder(Vector2 pos)
        {
            foreach (var pH in wordHolders)
            {
                // Predetermined slots are skipped, so preview words can never be replaced. The
                // first holder whose screen rectangle contains pos is returned.
                if (pH.status != WordPosition.WordPositionStatus.Predetermined && RectTransformUtility.RectangleContainsScreenPoint(pH.transform as RectTransform, pos, guiCam))
                {
                    return pH;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the array index of the first Free holder. Returns -1 when none is free or
        /// holders are not set up yet.
        /// </summary>
        public int GetFirstFreePosIndex()
        {
            if (wordHolders != null)
            {
                for (int i = 0; i < wordHolders.Length; i++)
                {
                    WordPosition p = wordHolders[i];
                    if (p.status == WordPosition.WordPositionStatus.Free)
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        public WordPosition GetFirstFreePos()
        {
            // Same search as GetFirstFreePosIndex but returns the holder itself. It requires
            // SetupWordHolders to have run.
            for (int i = 0; i < wordHolders.Length; i++)
            {
                WordPosition p = wordHolders[i];
                if (p.status == WordPosition.WordPositionStatus.Free)
                {
                    return p;
                }
            }

            return null;
        }

        public bool SentenceReady()
        {
            // A missing or empty holder array counts as not ready, so a trial cannot be submitted
            // before its holders exist.
            if (wordHolders != null && wordHolders.Length > 0)
            {
                foreach (WordPosition p in wordHolders)
                {
                    if (p.status == WordPosition.WordPositionStatus.Free)
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        internal string GetCurrentLoggingSentence()
        {
            // Each layout child gives one entry: the loggingName of the word found in it or below
            // it, or an empty string. Entries are joined with '|'. For example, words a and b with
            // an empty middle slot give "a||b".
            Transform trans = sentenceLayout.transform;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < trans.childCount; i++)
            {
                Transform childTrans = trans.GetChild(i);
                SentenceTrialObject trialObject = childTrans.GetComponentInChildren<SentenceTrialObject>();
                string text = null;
                if (trialObject != null)
                {
                    text = trialObject.Item.loggingName;
                }
                else
                {
                    text = string.Empty;
                }

                if (i > 0)
                {
                    sb.Append('|');
                }
                sb.Append(text);
            }
            return sb.ToString();

        }

        internal string GetCurrentSentence(out bool allTargets)
        {
            Transform trans = sentenceLayout.transform;
            StringBuilder sb = new StringBuilder();
            // Same layout walk as the logging string, but it uses PlainText. allTargets turns
            // false as soon as any slot has no word.
            allTargets = true;
            for (int i = 0; i < trans.childCount; i++)
            {
                Transform childTrans = trans.GetChild(i);
                SentenceTrialObject trialObject = childTrans.GetComponentInChildren<SentenceTrialObject>();
                string text = null;
                if (trialObject != null)
                {
                    text = trialObject.Item.PlainText;
                }
                else
                {
                    allTargets = false;
                    text = string.Empty;
                }

                if (i > 0)
                {
                    sb.Append("|");
                }
                sb.Append(text);
            }
            return sb.ToString();
        }

        internal IEnumerator RemoveIncorrect(string modelSentence, DefaultDelegate completeListener)
        {
            // modelSentence must split into exactly one part per layout child, or an exception is
            // thrown before anything changes. The first pass tints mismatching words red through
            // their disabled color. After one second, the second pass restores white, empties
            // those holders and any wordless holder, then calls completeListener.
            Transform trans = sentenceLayout.transform;
            string[] modelParts = modelSentence.Split('|');
            if (modelParts.Length != trans.childCount)
            {
                throw new System.InvalidOperationException("Model word count does not match transform child count");
            }
            for (int i = trans.childCount - 1; i >= 0; i--)
            {
                Transform childTrans = trans.GetChild(i);
                SentenceTrialObject trialObject = childTrans.GetComponentInChildren<SentenceTrialObject>();
                // Compares PlainText without regard to case, as ApplySentence does.
                if (trialObject != null && !trialObject.Item.PlainText.Equals(modelParts[i], System.StringComparison.InvariantCultureIgnoreCase))
                {
                    SetDisabledColor(trialObject.draggableText, wrongColor);
                }
            }

            // The second pass re-reads each child, because the layout's contents may change during
            // the one-second wait.
            yield return new  WaitForSeconds(1f);

            for (int i = trans.childCount - 1; i >= 0; i--)
            {
                Transform childTrans = trans.GetChild(i);

                WordPosition wordPos = childTrans.GetComponent<WordPosition>();
                SentenceTrialObject trialObject = childTrans.GetComponentInChildren<SentenceTrialObject>();

                if (trialObject != null)
                {
                    if (!trialObject.Item.PlainText.Equals(modelParts[i], System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        SetDisabledColor(trialObject.draggableText, Color.white);
                        // Emptying through CurrentText resets the word and marks the holder Free,
                        // so only correct words stay in place.
                        wordPos.CurrentText = null;
                    }
                }
                else
                {
                    // An empty holder is cleared again, which keeps it Free and its placeholder
                    // image shown.
                    wordPos.CurrentText = null;
                }
            }

            completeListener();
        }

        private void SetDisabledColor(DraggableText draggableText, Color color)
        {
            // ColorBlock is a struct, so it is copied, changed and assigned back; changing the
            // copy alone would have no effect.
            ColorBlock colorBlock = draggableText.colors;
            colorBlock.disabledColor = color;
            draggableText.colors = colorBlock;
        }

        internal void ShowClone(SentenceTrialObject trialObject, PointerEventData eventData)
        {
            cloneObj.gameObject.SetActive(true);
            cloneObj.SetOriginalObject(trialObject, eventData);
        }

        internal void EndCloneDrag(Vector2 position)
        {
            // There are three outcomes. If the word is dropped on a holder, it moves there and the
            // word it displaces goes to its old holder. If it is dropped elsewhere inside the
            // panel, an unplaced word fills the first free holder. If it is dropped outside the
            // panel, a placed word leaves its holder. In every case the clone is hidden and
            // sentenceUpdatedEvent is raised.
            SentenceTrialObject originalObject = cloneObj.originalObject;
            WordPosition wordPosition = cloneObj.newHolder;
            if (wordPosition != null)
            {
                SentenceTrialObject swappedObject = wordPosition.CurrentText;
                WordPosition oldHolder = originalObject.draggableText.Holder;
                if (oldHolder != null)
                {
                    // Both holders are emptied before reassigning, because assigning over an
                    // occupied holder would first reset the word there. Example: A in slot 1 is
                    // dropped on slot 2 holding B. Both slots are emptied, B goes to slot 1 and A
                    // to slot 2. If A had no holder, B is simply released.
                    oldHolder.CurrentText = null;
                }
                wordPosition.CurrentText = null;
                if (swappedObject != null && oldHolder != null)
                {
                    oldHolder.CurrentText = swappedObject;
                }
                wordPosition.CurrentText = originalObject;

                whooshSource.Play();
            }
            else
            {
                if (RectTransformUtility.RectangleContainsScreenPoint(rectTrans, position, guiCam))
                {
                    // Inside the panel, only words not yet in a holder are placed. A placed word
                    // dropped there stays where it was.
                    if (originalObject.draggableText.Holder == null)
                    {
                        WordPosition freeHolder = GetFirstFreePos();
                        if (freeHolder == null)
                        {
                            Debug.LogWarning("No free positions!");
                        }
                        else
                        {
                            freeHolder.CurrentText = originalObject;
                            originalObject.draggableText.SetNormalColorAlpha(0);

                            whooshSource.Play();
                        }
                    }
                }
                else
                {
                    WordPosition oldHolder = originalObject.draggableText.Holder;
                    if (oldHolder != null) { 
                        oldHolder.CurrentText = null;

                        whooshSource.Play();
                    }   
                }
            }

            cloneObj.gameObject.SetActive(false);
            SentenceUpdated();
        }

        internal void ToggleObject(SentenceTrialObject trialObject)
        {
            // A click puts a word that is not in place into the first free holder, or takes a
            // placed word out of its holder. With no free holder it logs and returns without
            // raising the update event.
            if (!trialObject.draggableText.InPlace)
            {
                WordPosition freeHolder = GetFirstFreePos();
                if (freeHolder == null)
                {
                    Debug.LogWarning("No free positions!");
                    return;
                }
                freeHolder.CurrentText = trialObject;
            }
            else if (trialObject.draggableText.Holder != null)
            {
                trialObject.draggableText.Holder.CurrentText = null;
            }

            SentenceUpdated();
        }
        #endregion

        #region Events
        internal bool rightToLeft;
        public UnityEvent sentenceUpdatedEvent;
        /// <summary>
        /// Raised after each placement change made by dragging or clicking.
        /// </summary>
        private void SentenceUpdated()
        {
            if (sentenceUpdatedEvent != null)
            {
                sentenceUpdatedEvent.Invoke();
            }
        }
        #endregion

        #region Animation

        public void ShowThoughtBubbles(UnityAction onCompleteCall)
        {
            speechBubbleArrow.SetActive(false);
            float stepWait = 0.25f;
            float fadeDuration = 0.5f;
            // Each bubble starts transparent and fades to white over 0.5s, starting 0.25s after
            // the one before. The layout fade receives the accumulated delay and onCompleteCall.
            // With three bubbles starting at 0, 0.25 and 0.5s, the layout gets a delay of 0.75s.
            float delay = 0;
            for (int i = 0; i < thoughtBubbles.Length; i++)
            {
                var bubble = thoughtBubbles[i];
                bubble.SetActive(true);

                Image img = bubble.GetComponent<Image>();
                img.color = new Color(1, 1, 1, 0);
				GoKitLite.instance.GraphicColorTo(img, fadeDuration, Color.white)
                    .setDelay(delay)
                    .setEaseFunction(GoKitLiteEasing.Linear.EaseNone);

                delay = delay + stepWait;
            }

            sentenceLayout.gameObject.SetActive(true);
            ((RectTransform)sentenceLayout.transform).UIFade(fadeDuration, 0, 1, delay, onCompleteCall);
        }

        /// <summary>
        /// Used after a correct answer. ShowThoughtBubbles reactivates the bubbles and the layout
        /// for the next trial.
        /// </summary>
        public void HideSpeechBubbles()
        {
            for (int i = 0; i < thoughtBubbles.Length; i++)
            {
                var bubble = thoughtBubbles[i];
                bubble.SetActive(false);
            }

            sentenceLayout.gameObject.SetActive(false);
        }

        #endregion
    }
}
