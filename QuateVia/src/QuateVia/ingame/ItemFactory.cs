using System.Collections.Generic;
using QuateVia.adaptation;
using UnityEngine;

namespace QuateVia.ingame
{
    /// <summary>
    /// Makes the objects of a trial's items.
    /// </summary>
    public abstract class ItemFactory : MonoBehaviour
    {
        public readonly List<BaseTrialObject> activeTrialObjects = new List<BaseTrialObject>();
        protected internal BaseTrialGame module;

        public abstract BaseTrialObject CreateItem(TrialItem item);

        /// <summary>
        /// Removes the trial's objects.
        /// </summary>
        public virtual void ResetTrialItems()
        {
            foreach (BaseTrialObject trialObject in activeTrialObjects)
            {
                Destroy(trialObject.gameObject);
            }
            activeTrialObjects.Clear();
        }
    }
}
