using System.Collections;
using QuateVia.adaptation;
using UnityEngine;

namespace QuateVia.ingame
{
    /// <summary>
    /// The object that shows a trial item.
    /// </summary>
    public abstract class BaseTrialObject : MonoBehaviour
    {
        public enum TrialItemState
        {
            ENABLED,
            DISABLED
        }

        private TrialItemState itemState;
        private bool clickable;

        public TrialItem Item { get; set; }

        public TrialItemState ItemState
        {
            get { return itemState; }
            set
            {
                itemState = value;
                UpdateClickable();
            }
        }

        /// <summary>
        /// Whether the item can be chosen: clickable in the trial and not disabled.
        /// </summary>
        public bool Clickable
        {
            get { return clickable && itemState == TrialItemState.ENABLED; }
            set
            {
                clickable = value;
                UpdateClickable();
            }
        }

        protected virtual void UpdateClickable()
        {
        }

        /// <summary>
        /// Fades the object out in half a second (through a CanvasGroup).
        /// </summary>
        public IEnumerator Fade()
        {
            CanvasGroup group = GameObjectExtensions.AddOrGetComponent<CanvasGroup>(gameObject);
            while (group.alpha > 0)
            {
                group.alpha = Mathf.Max(0, group.alpha - 2 * Time.deltaTime);
                yield return null;
            }
        }
    }
}
