using QuateVia;
using QuateVia.ingame;

/// <summary>
/// Level card that gives the player a head start: the first words of the next level are answered
/// right for the player, as if the target were chosen.
/// </summary>
public class HeadStartCardBehaviour : BaseLevelCardBehaviour
{
    /// <summary>
    /// How many of the level's first trials are answered
    /// </summary>
    public int headStartWords = 6;

    /// <inheritdoc />
    protected override System.Action LevelStartedAction()
    {
        int wordsLeft = headStartWords;
        return () =>
        {
            BaseTrialGame game = FindObjectOfType<BaseTrialGame>();
            BaseTrialBehaviour.TrialEvents events = game.trialBehaviour.trialEvents;
            DefaultDelegate answer = null;
            answer = () =>
            {
                BaseTrialObject target = game.trialBehaviour.GetTargetAnswerObject(true, true);
                if (wordsLeft-- <= 0 || target == null)
                {
                    events.TrialActiveEvent -= answer;
                    return;
                }
                game.ItemSelected(target);
            };
            events.TrialActiveEvent += answer;
        };
    }
}
