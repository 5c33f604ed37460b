using TMPro;
using UnityEngine.UI;

namespace QuateVia.ingame
{
    /// <summary>
    /// A trial item shown as a UI element: a selectable with a text.
    /// </summary>
    public class UITrialObject : BaseTrialObject
    {
        public Selectable selectable;
        public TMP_Text text;

        protected override void UpdateClickable()
        {
            selectable.interactable = Clickable;
        }
    }
}
