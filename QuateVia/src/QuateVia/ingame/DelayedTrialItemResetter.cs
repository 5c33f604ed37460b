using System.Collections;
using UnityEngine;

namespace QuateVia.ingame
{
    /// <summary>
    /// Disables its trial object when it is chosen wrongly and enables it again after resetDelay.
    /// </summary>
    public class DelayedTrialItemResetter : MonoBehaviour
    {
        public float resetDelay = 1f;

        public bool IsResetting { get; private set; }

        public void ResetLater()
        {
            StartCoroutine(ResetRoutine(GetComponent<BaseTrialObject>()));
        }

        private IEnumerator ResetRoutine(BaseTrialObject trialObject)
        {
            IsResetting = true;
            trialObject.ItemState = BaseTrialObject.TrialItemState.DISABLED;
            yield return new WaitForSeconds(resetDelay);
            trialObject.ItemState = BaseTrialObject.TrialItemState.ENABLED;
            IsResetting = false;
        }
    }
}
