/*
 * Reports a submitted sentence and whether it was correct through the trial-selected item event.
 */
using UnityEngine;

namespace QuateVia.ingame.sentenceforming
{
    public class SentenceItemBehaviour : BaseItemBehaviour
    {
        internal void SentenceFormed(string formedSentence, bool correct)
        {
            itemEvents.InvokeTrialSelectedEvent(formedSentence, correct);
        }
    }
}
