using System.Collections;
using Prime31.GoKitLite;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script that animates left and right curtains that are part of the loading screen.
/// </summary>
public class CurtainAnimation : MonoBehaviour
{
    private const float MINIMUM_SOUND_EFFECT_PLAYING_INTERVAL = 0.05f;

    public enum CurtainState
    {
        OPEN,
        CLOSED
    }

    /// <summary>
    /// Transition of the curtain
    /// </summary>
    public Vector3 transition;

    /// <summary>
    /// The transition speed. How many units the curtain moves per second.
    /// </summary>
    public float speed = 1;

    #region Unity references

    /// <summary>
    /// Sound played when the curtain starts moving
    /// </summary>
    public AudioClip sound;

    /// <summary>
    /// Current state of the animation.
    /// Can be set. In this case any running transition is stopped and the curtain jumps to the target position.
    /// </summary>
    public CurtainState State
    { 
        get 
        {
            return _state;
        }
        set
        {
            // A running transition is stopped even when it heads away from the state set.
            if (_state != value || IsAnimating)
            {
                // Setting the state jumps straight to the target position; transitionAborted stops
                // a running AnimateToState from overwriting the state.
                StopTransition();
                transitionAborted = true;
                // Positions are relative to the start position: initialState sits at it, the other
                // state is offset by transition.
                transform.localPosition = value == initialState ? initialPosition : initialPosition + transition;
                _state = value;
            }
        }
    }

    #endregion

    #region HideInInspector fields

    [SerializeField]
    private CurtainState initialState = CurtainState.CLOSED;
    #endregion

    #region Private fields

    private Vector3 initialPosition;
    private CurtainState _state;
    private int transitionTweenId = -1;
    private bool transitionAborted;
    private static float lastAudioPlayingTime = 0;
    #endregion

    public bool IsAnimating
    {
        get
        {
            return GoKitLite.instance.isTweenActive(transitionTweenId);
        }
    }

    private void Awake()
    {
        _state = initialState;
    }

    // Use this for initialization
    private void Start ()
    {
        // Taken in Start, so State should not be set before Start runs.
        initialPosition = transform.localPosition;
    }

    private void OnDestroy()
    {
        StopTransition();
    }

    /// <summary>
    /// Stops the curtain transition
    /// </summary>
    private void StopTransition()
    {
        if (GoKitLite.instance != null)
        {
            GoKitLite.instance.stopTween(transitionTweenId);
            transitionTweenId = -1;
        }
    }

    /// <summary>
    /// Starts a transition tween.
    /// </summary>
    private int StartTransitionTween(Vector3 from, Vector3 to, float duration)
    {
        if (GoKitLite.instance != null)
        {
            transform.localPosition = from;
            var tween = GoKitLite.instance.localPositionTo(transform, duration, to);
            tween.setEaseFunction(GoKitLiteEasing.Quadratic.EaseInOut);
            return tween.getId();
        }
        return -1;
    }

    /// <summary>
    /// Main animation coroutine.
    /// Moves the curtain to the target position, then sets the state
    /// </summary>
    private IEnumerator AnimateToState(CurtainState newState)
    {
        StopTransition();

        Vector3 targetPosition = initialState == newState ? initialPosition : initialPosition + transition;
        // Duration is distance over speed, e.g. a distance of 4 units at speed 2 lasts 2 s.
        float duration = (targetPosition - transform.localPosition).magnitude / speed;
        transitionTweenId = StartTransitionTween(transform.localPosition, targetPosition, duration);

        // A tween id of 0 or below counts as no tween, so no sound plays and the state does not
        // change.
        if (transitionTweenId > 0)
        {
            float currentTime = Time.time;
            // Shared by all curtains, so curtains starting together within 0.05 s play the sound
            // once.
            if (Mathf.Abs(currentTime - lastAudioPlayingTime) > MINIMUM_SOUND_EFFECT_PLAYING_INTERVAL)
            {
                lastAudioPlayingTime = currentTime;
                QuateVia.sound.SoundEngine.Instance.Play(sound);
            }

            transitionAborted = false;
            while (IsAnimating)
            {
                yield return null;
            }

            if (!transitionAborted)
            {
                _state = newState;
            }
        }
    }

    /// <summary>
    /// Opens the curtain
    /// </summary>
    public IEnumerator Open()
    {
        yield return StartCoroutine(AnimateToState(CurtainState.OPEN));
    }

    /// <summary>
    /// Closes the curtain
    /// </summary>
    public IEnumerator Close()
    {
        yield return StartCoroutine(AnimateToState(CurtainState.CLOSED));
    }
}
