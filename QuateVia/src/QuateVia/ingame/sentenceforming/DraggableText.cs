using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace QuateVia.ingame.sentenceforming
{
    /// <summary>
    /// A word of the sentence: tapping moves it into the first free holder or back; dragging shows
    /// the panel's clone, which drops it.
    /// </summary>
    public class DraggableText : Selectable, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        internal SentencePanel panel;
        private RectTransform itemsHolder;
        private bool dragged;
        private bool highlight;

        /// <summary>
        /// The holder the word is in, null in the pool.
        /// </summary>
        public WordPosition Holder { get; set; }

        public bool InPlace { get; set; }

        /// <summary>
        /// Tints the word with the highlighted colour while a dragged word is over its holder.
        /// </summary>
        public bool Highlight
        {
            get { return highlight; }
            set
            {
                highlight = value;
                targetGraphic.color = value ? colors.highlightedColor : Color.white;
            }
        }

        public void Init(SentencePanel panel, RectTransform itemsHolder, Camera itemsCamera)
        {
            this.panel = panel;
            this.itemsHolder = itemsHolder;
        }

        /// <summary>
        /// Puts the word back among the items, out of any holder.
        /// </summary>
        public void ResetPos()
        {
            transform.SetParent(itemsHolder, false);
            InPlace = false;
            Highlight = false;
            SetNormalColorAlpha(1);
        }

        public void SetNormalColorAlpha(float alpha)
        {
            ColorBlock block = colors;
            Color color = block.normalColor;
            color.a = alpha;
            block.normalColor = color;
            colors = block;
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            dragged = false;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!dragged && IsInteractable())
            {
                panel.ToggleObject(GetComponent<SentenceTrialObject>());
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            dragged = IsInteractable();
            if (dragged)
            {
                panel.ShowClone(GetComponent<SentenceTrialObject>(), eventData);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (dragged)
            {
                panel.cloneObj.Follow(eventData.position);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (dragged)
            {
                panel.cloneObj.Drop(eventData.position);
            }
        }
    }
}
