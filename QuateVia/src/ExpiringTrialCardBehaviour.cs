using UnityEngine;

/// <summary>
/// Base class for card behaviours that will expire after the card has been used
/// for a given number of trials
/// </summary>
public abstract class ExpiringTrialCardBehaviour : TrialCardBehaviour
{
    /// <summary>
    /// Return true if the card is already used. Card may need to be used
    /// after a token amount (e.g., end of the trial), and that needs
    /// to be checked before taking the desired action
    /// </summary>
    protected abstract bool CardUsed { get; }

    /// <summary>
    /// Number of trials after which the card ceases to be active
    /// </summary>
    public int durationInTrials;

    /// <summary>
    /// When the card has expired
    /// </summary>
    private bool hasExpired;

    private void Start()
    {
        if (gameModule != null && gameModule.trialBehaviour != null)
        {
            gameModule.trialBehaviour.trialEvents.TrialEndingEvent += OnTrialEnding;
            gameModule.trialBehaviour.trialEvents.TrialFinishedEvent += TrialFinished;
            gameModule.trialBehaviour.trialEvents.TrialActiveEvent += TrialStarted;
        }
    }

    private void OnDestroy()
    {
        if (gameModule != null && gameModule.trialBehaviour != null)
        {
            gameModule.trialBehaviour.trialEvents.TrialEndingEvent -= OnTrialEnding;
            gameModule.trialBehaviour.trialEvents.TrialFinishedEvent -= TrialFinished;
            gameModule.trialBehaviour.trialEvents.TrialActiveEvent -= TrialStarted;
        }
    }

    /// <summary>
    /// Called after the behaviour has expired (see <see cref="durationInTrials"/>
    /// </summary>
    protected virtual void OnExpire()
    {
        Card.NotifyUsingEnded();
    }

    /// <summary>
    /// Can be overridden by the inheriting behaviours to take custom action when the trial starts,
    /// remember to call the base function too
    /// </summary>
    protected virtual void OnTrialStarted()
    {
        Card.NotifyUse();
    }

    /// <summary>
    /// Called when the trial is ending
    /// </summary>
    protected virtual void OnTrialEnding()
    {
        
    }

    /// <summary>
    /// Called when the trial has ended
    /// </summary>
    /// <param name="reduceDurationOnTrial">Set to true if the trial and its effect is counted to duration</param>
    protected virtual void OnTrialEnded(out bool reduceDurationOnTrial)
    {
        reduceDurationOnTrial = true;
    }

    /// <summary>
    /// Registers the trial as started
    /// </summary>
    protected void TrialStarted()
    {
        // Only acts on cards that are used, not expired and in the INGAME category.
        if (!CardUsed || hasExpired || Card.Category != CardCategory.INGAME)
        {
            return;
        }

        OnTrialStarted();
    }

    /// <summary>
    /// Registers the trial as ended, check if the card has expired
    /// </summary>
    protected void TrialFinished()
    {
        if (!CardUsed || hasExpired || Card.Category != CardCategory.INGAME)
        {
            return;
        }

        bool reduceTrialsLeft;
        OnTrialEnded(out reduceTrialsLeft);
        if (reduceTrialsLeft)
        {
            // For example, with durationInTrials 3 the card expires after three counted trials.
            // Trials that do not count leave it unchanged.
            durationInTrials--;
        }

        if (durationInTrials <= 0)
        {
            hasExpired = true;
            OnExpire();
            // Only the finish handler is removed here. The start and ending handlers stay
            // subscribed until OnDestroy.
            gameModule.trialBehaviour.trialEvents.TrialFinishedEvent -= TrialFinished;
        }
    }
}
