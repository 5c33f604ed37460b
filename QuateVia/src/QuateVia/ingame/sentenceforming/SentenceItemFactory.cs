/*
 * Builds the UI objects of a sentence trial: movable words, fixed preview words and the holder
 * slots they sit in. Holders are pooled. AddWordHolder reuses an inactive holder or instantiates a
 * new one, then appends it to the sentence layout. ResetWordHolders empties and deactivates every
 * holder and parks it in wordHoldersPool. Because holders are appended, their order in the layout
 * follows the order in which targets and previews are added, and AddPreviewItem depends on that
 * order.
 */
using System.Collections.Generic;
using QuateVia.adaptation;
using UnityEngine;

namespace QuateVia.ingame.sentenceforming
{
    /// <summary>
    /// Sentence item factory.
    /// </summary>
    public class SentenceItemFactory : UIItemFactory
    {
        #region Unity references
        [Header("SentenceItemFactory")]
        public SentencePanel sentencePanel;
        [SerializeField]
        private GameObject wordHolderPrefab;
        public Transform wordHoldersPool;
        [SerializeField]
        private Camera itemsCamera;
        #endregion

        #region Private fields
        public Color selectableColor;
        public Color previewTextColor;
        private List<GameObject> wordHolders = new List<GameObject>();
        #endregion

        #region Object methods
        /// <summary>
        /// Creates trial item
        /// </summary>
        /// <param name="item">Trial item</param>
        /// <returns>UI behaviour</returns>
        public override BaseTrialObject CreateItem(TrialItem item)
        {
            // Not allowed for preview
            if (item.itemType != ItemType.TARGET && item.itemType != ItemType.DISTRACTOR)
            {
                // Any other item type, such as PREVIEW, is refused with a warning and null;
                // previews go through AddPreviewItem instead.
                Debug.LogWarning("Cannot create item from ItemType " + item.itemType + "("+item.name+")");
                return null;
            }

            var newObject = (SentenceTrialObject)base.CreateItem(item);
            newObject.draggableText.Init(sentencePanel, (RectTransform)ActiveTrialItemsHolder, itemsCamera);
            // These are turned on explicitly because AddPreviewItem turns the same image, drag
            // component and selectable off.
            newObject.selectable.image.enabled = true;
            newObject.draggableText.enabled = true;
            newObject.selectable.enabled = true;
            newObject.name = item.name;
            newObject.text.color = Color.black;

            // A word that still reports InPlace is detached from its holder and reset to its start
            // position, so it begins the trial outside any slot.
            if (newObject.draggableText.InPlace)
            {
                newObject.draggableText.Holder = null;
                newObject.draggableText.ResetPos();
            }

            // Always add new position for new trial object
            if (item.itemType == ItemType.TARGET)
            {
                // Only TARGET words get a slot. Distractors add none, so a full sentence needs
                // exactly one word per target plus the previews.
                AddWordHolder();
            }

            return newObject;

        }

        public void AddPreviewItem(TrialItem item, int index)
        {
            var newObject = (SentenceTrialObject)base.CreateItem(item);
            
            newObject.draggableText.Init(sentencePanel, (RectTransform)ActiveTrialItemsHolder, itemsCamera);
            newObject.name = item.name;
            newObject.selectable.image.enabled = false;
            newObject.draggableText.enabled = false;
            newObject.selectable.enabled = false;
            newObject.text.color = previewTextColor;

            // index selects a layout child that must already be a holder. For example, index 1
            // puts the preview into the second holder of the layout.
            var wordHolder = sentencePanel.sentenceLayout.transform.GetChild(index).GetComponent<WordPosition>();
            wordHolder.CurrentText = newObject;

            // This is set after CurrentText because that setter marks the slot Used. Predetermined
            // then stops PosOnHolder from accepting drops on this slot.
            wordHolder.status = WordPosition.WordPositionStatus.Predetermined;
        }

        public void AddWordHolder()
        {
            GameObject newHolder = null;
            // The first inactive pooled holder is reused. A new one is instantiated and tracked
            // only when every pooled holder is active.
            foreach (var holder in wordHolders)
            {
                if (!holder.activeSelf)
                {
                    newHolder = holder;
                    break;
                }
            }
            if (newHolder == null)
            {
                newHolder = Instantiate(wordHolderPrefab);
                wordHolders.Add(newHolder);
            }

            // SetParent appends the holder as the layout's last child, so holder order matches
            // creation order. Passing false keeps its local layout values.
            newHolder.transform.SetParent(sentencePanel.sentenceLayout.transform, false);
            newHolder.SetActive(true);

            newHolder.transform.GetChild(0).gameObject.SetActive(true);
        }

        public void ResetWordHolders()
        {
            // Every tracked holder, active or not, is emptied before it is deactivated. Setting
            // CurrentText to null also detaches and resets any word it held and marks the slot
            // Free.
            for (int i = 0; i < wordHolders.Count; i++)
            {
                GameObject holder = wordHolders[i];
                var wordHolderBehaviour = holder.GetComponent<WordPosition>();
                wordHolderBehaviour.CurrentText = null;

                holder.SetActive(false);
                holder.transform.SetParent(wordHoldersPool, false);
            }
        }
        #endregion

        public void SetItemsHoldersEnabled(bool value)
        {
            // Hides or shows the whole container of active words. GenerateTrial uses this to block
            // interaction during the opening animation.
            ActiveTrialItemsHolder.gameObject.SetActive(value);
        }
    }
}
