using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace QuateVia.ingame.sentenceforming
{
    /// <summary>
    /// The copy of a dragged word: it follows the pointer, lights the holder under it and on the
    /// drop hands the word to the panel.
    /// </summary>
    public class DraggableClone : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text text;
        [SerializeField]
        private Camera guiCam;

        public SentenceTrialObject originalObject { get; private set; }

        /// <summary>
        /// The holder under the pointer, null when there is none.
        /// </summary>
        public WordPosition newHolder { get; private set; }

        public void SetOriginalObject(SentenceTrialObject trialObject, PointerEventData eventData)
        {
            originalObject = trialObject;
            newHolder = null;
            text.text = trialObject.text.text;
            Follow(eventData.position);
        }

        internal void Follow(Vector2 position)
        {
            Vector3 world;
            RectTransformUtility.ScreenPointToWorldPointInRectangle((RectTransform)transform, position, guiCam, out world);
            transform.position = world;
            WordPosition holder = originalObject.draggableText.panel.PosOnHolder(position);
            if (holder != newHolder)
            {
                if (newHolder != null)
                {
                    newHolder.SetPotential(false);
                }
                newHolder = holder;
                if (holder != null)
                {
                    holder.SetPotential(true);
                }
            }
        }

        internal void Drop(Vector2 position)
        {
            Follow(position);
            if (newHolder != null)
            {
                newHolder.SetPotential(false);
            }
            originalObject.draggableText.panel.EndCloneDrag(position);
        }
    }
}
