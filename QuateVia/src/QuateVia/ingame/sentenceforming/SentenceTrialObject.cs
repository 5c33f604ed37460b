/*
 * Trial object for one word, whose selectable also serves as its drag component.
 */
using UnityEngine;

namespace QuateVia.ingame.sentenceforming
{
    /// <summary>
    /// Sentence trial object.
    /// </summary>
    public class SentenceTrialObject : UITrialObject
    {
        #region Properties
        /// <summary>
        /// The cast throws if the selectable is not a DraggableText.
        /// </summary>
        public DraggableText draggableText { get { return (DraggableText)selectable; } }
        #endregion
    }
}
