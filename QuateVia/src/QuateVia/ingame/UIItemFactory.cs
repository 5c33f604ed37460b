using QuateVia.adaptation;
using UnityEngine;
using UnityEngine.UI;

namespace QuateVia.ingame
{
    /// <summary>
    /// Makes a copy of itemPrefab for each item, under the active items' holder; clicking a
    /// button item selects it in the module.
    /// </summary>
    public class UIItemFactory : ItemFactory
    {
        [SerializeField]
        private UITrialObject itemPrefab;
        [SerializeField]
        private Transform activeTrialItemsHolder;

        public Transform ActiveTrialItemsHolder
        {
            get { return activeTrialItemsHolder; }
        }

        public override BaseTrialObject CreateItem(TrialItem item)
        {
            UITrialObject trialObject = Instantiate(itemPrefab, activeTrialItemsHolder);
            trialObject.Item = item;
            trialObject.text.text = item.RichText;
            activeTrialObjects.Add(trialObject);
            Button button = trialObject.selectable as Button;
            if (button != null)
            {
                button.onClick.AddListener(() => module.ItemSelected(trialObject));
            }
            return trialObject;
        }
    }
}
