using System.Collections;
using System.Collections.Generic;
using QuateVia.ingame;
using UnityEngine;

/// <summary>
/// Shortens the trial by making x wrong answers fade away, without counting the misses
/// </summary>
public class DisableDistractorsCardBehaviour : ExpiringTrialCardBehaviour
{
    /// <summary>
    /// Static, so it is shared by every instance of this card. StopDisableRoutines stops routines
    /// started by all of them.
    /// </summary>
    private static readonly List<IEnumerator> disableRoutines = new List<IEnumerator>();
    
    /// <summary>
    /// How many distractors are disabled
    /// </summary>
    public int disableDistractors = 1;

    /// <summary>
    /// The amount of time it takes until the first distractor will fade away. Note
    /// that the response time of the trial won't be counted at all, even if the distractor
    /// is disabled before the user clicks a wrong answer
    /// </summary>
    public float disableDelay = 1;
    
    private bool cardUsed;
    private readonly List<BaseTrialObject> disabledDistractors = new List<BaseTrialObject>();

    /// <inheritdoc />
    protected override bool CardUsed => cardUsed;

    private void Awake()
    {
    }

    /// <inheritdoc />
    public override bool Use()
    {
        bool result = CanUse();

        if (result)
        {
            cardUsed = true;
            // Acts on the current trial at once, without waiting for the next trial to start.
            DisableDistractors();
        }

        return result;
    }

    /// <inheritdoc />
    protected override void OnTrialStarted()
    {
        // Runs before base, so distractors are scheduled before Card.NotifyUse is called.
        DisableDistractors();
        base.OnTrialStarted();
    }

    /// <inheritdoc />
    protected override void OnTrialEnding()
    {
        base.OnTrialEnding();
        StopDisableRoutines();
    }

    /// <inheritdoc />
    protected override void OnTrialEnded(out bool reduceDurationOnTrial)
    {
        base.OnTrialEnded(out reduceDurationOnTrial);
        //Only reduce the number of trials if a distractor was disabled during the trial
        reduceDurationOnTrial = disabledDistractors.Count > 0;
        disabledDistractors.Clear();
    }

    private void StopDisableRoutines()
    {
        for (int i = 0; i < disableRoutines.Count; i++)
        {
            gameModule.StopCoroutine(disableRoutines[i]);
        }

        disableRoutines.Clear();
    }
    private void DisableDistractors()
    {
        // Cancels routines that are still pending from an earlier call, so the same distractor is
        // not scheduled twice.
        StopDisableRoutines();
        disabledDistractors.Clear();
        
        //Find enabled distractors
        for (int i = 0; i < gameModule.trialItemFactory.activeTrialObjects.Count; i++)
        {
            BaseTrialObject trialObject = gameModule.trialItemFactory.activeTrialObjects[i];

            DelayedTrialItemResetter resetter = trialObject.GetComponent<DelayedTrialItemResetter>();
            if (resetter != null && resetter.IsResetting)
            {
                // Items that are in the middle of a reset are skipped and do not count toward the
                // limit.
                continue;
            }
            //Game skipper behaviour might be disabled while it waits for enabling -> start coroutine anyway
            if (!trialObject.Item.isTarget)
            {
                var routine = DisableTrialObject(trialObject, disableDelay);
                disableRoutines.Add(routine);
                gameModule.StartCoroutine(routine);
                disabledDistractors.Add(trialObject);
                // Stops once disableDistractors targets have been found. An item counts as soon as
                // it is scheduled, even before it fades.
                if (disabledDistractors.Count >= disableDistractors)
                {
                    break;
                }
            }
        }
    }

    private IEnumerator DisableTrialObject(BaseTrialObject trialObject, float delay)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        trialObject.ItemState = BaseTrialObject.TrialItemState.DISABLED;
        var fadeRoutine = trialObject.Fade();
        // The fade routine is also tracked, so ending the trial stops any fade still running.
        disableRoutines.Add(fadeRoutine);
        gameModule.StartCoroutine(fadeRoutine);
    }
}
