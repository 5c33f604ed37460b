/*
 * Turns a target between a hidden pose, tilted 90° about x, and a visible pose using GoKitLite
 * tweens, and tells one registered handler when a turn ends. Awake builds a single completion
 * listener and snaps the item to hidden. Rotate cancels earlier tweens, turns the plate back to
 * face forward if it is tilted, and starts a rotation tween whose length grows with the angle to
 * cover. When that tween completes, the listener calls the handler and then clears it, so a caller
 * has to add a handler again before each Rotate.
 */
using UnityEngine;
using Prime31.GoKitLite;
using System;
using QuateVia.ingame;

/// <summary>
/// Rotating item.
/// </summary>
public class RotatingItem : MonoBehaviour {
    
	#region Internal stuff 
    public delegate void RotatingObjectHandler(ShootingTrialObject trialObject);
    public delegate void RotationChangedHandler(RotatingItem target, RotationPosition from, RotationPosition to);

    /// <summary>
    /// ROTATING is what CurrentRotation reports when neither pose matches, and Rotate does not
    /// accept it as a target.
    /// </summary>
    public enum RotationPosition
    {
        HIDDEN,
        VISIBLE,
        ROTATING
    }

    private static readonly Vector3 hiddenRotation = new Vector3(90, 0, 0);
    private static readonly Vector3 visibleRotation = new Vector3(0, 0, 0);
    /// <summary>
    /// Degrees per second; Rotate divides the largest axis difference by this to get the tween
    /// duration.
    /// </summary>
    private static readonly float rotationSpeed = 180;
    #endregion

    #region Delegates
    private RotatingObjectHandler _rotationDoneEvent;
    public event RotatingObjectHandler rotationDoneEvent
    {
        add 
        {
            // A handler is only added when none is registered, so at most one listener is kept at
            // a time.
            if (_rotationDoneEvent == null)
            {
                _rotationDoneEvent -= value;
                _rotationDoneEvent += value;
            }
        }
        remove
        {
            _rotationDoneEvent -= value;
        }
    }
    #endregion

    #region Unity references
    public GameObject plate;
    [SerializeField]
    private ParticleSystem sparklesEffect;
    #endregion

    #region Event listeners
    /// <summary>
    /// Created once in Awake, so every rotation tween gets the same delegate as its completion
    /// handler.
    /// </summary>
    private Action<Transform> animListener;
    #endregion

    #region Hidden fields
    [HideInInspector]
    [SerializeField]
    private bool isHit;
    #endregion

    #region Fields
    public ShootingTrialObject trialObject;
    
	/// <summary>
	/// Both tween ids are kept only so that StopRotating can cancel them.
	/// </summary>
	private int rotationTweenId = -1;
    private int facingTweenId = -1;
    #endregion

    #region Properties
    public bool IsHit { get { return isHit; } }

    public RotationPosition CurrentRotation
    {
        get
        {
            // Compares Euler angles directly; an equivalent angle such as 360 reads as ROTATING.
            if ((transform.eulerAngles - visibleRotation).sqrMagnitude <= 0.0001f)
                return RotationPosition.VISIBLE;

            if ((transform.eulerAngles - hiddenRotation).sqrMagnitude <= 0.0001f)
                return RotationPosition.HIDDEN;

            return RotationPosition.ROTATING;
        }
    }
    public bool IsRotating { get { return CurrentRotation == RotationPosition.ROTATING; } }
    #endregion
    
    #region Behaviour
    // Use this for initialization
    void Awake () {
        animListener = (Transform trans) =>
        {
            if (_rotationDoneEvent != null)
            {
                // The handler receives whatever trialObject holds when the tween finishes, not the
                // value it held when Rotate was called.
                _rotationDoneEvent(trialObject);
            }
            // The handler fires once per rotation and then must be added again.
            _rotationDoneEvent = null;
        };

        ResetRotation();
    }

    public void ResetRotation()
    {
        StopRotating();
        // The hidden pose is set at once, without a tween, and the handler is cleared, so a
        // handler added before a reset never fires.
        transform.localRotation = Quaternion.Euler(hiddenRotation);
        plate.transform.localRotation = Quaternion.identity;
        isHit = false;

        _rotationDoneEvent = null;
    }

    void OnDestroy()
    {
        StopRotating();
    }

    public void PlayEffects()
    {
        sparklesEffect.Play();
    }

    public void Rotate(RotationPosition position)
    {
        // If already in place, the handler fires at once but stays registered.
        if (CurrentRotation == position)
        {
            if (_rotationDoneEvent != null)
            {
                _rotationDoneEvent(trialObject);
            }
            return;
        }

        // Physics is turned off so the plate can be turned back to face forward.
        plate.GetComponent<Rigidbody>().isKinematic = true;

        // Stops any earlier rotation and facing tween.
        StopRotating();

        // The facing tween runs for 0.5 s alongside the rotation tween and has no completion
        // handler.
        if (plate.transform.localEulerAngles.sqrMagnitude > 0.0001f)
        {
            GoKitLite.Tween facingTween = GoKitLite.instance.localRotationTo(plate.transform, 0.5f, Vector3.zero);
            facingTween.setEaseFunction(GoKitLiteEasing.Linear.EaseNone);
            facingTweenId = facingTween.getId();
        }

        Vector3 target;

        switch (position)
        {
            case RotationPosition.VISIBLE:
                target = visibleRotation;
                break;
            case RotationPosition.HIDDEN:
                target = hiddenRotation;
                break;
            // Only ROTATING reaches this case; the method returns before a rotation tween starts,
            // but a facing tween started above keeps running.
            default:
                Debug.LogWarning("Tried to start a plate rotating to an invalid state: " + CurrentRotation);
                return;
        }
            
        // For example, going from hidden (90,0,0) to visible (0,0,0) gives a delta of (90,0,0).
        Vector3 delta  = transform.eulerAngles - target;
        // Uses the largest axis difference, e.g. turning 90° at 180°/s takes 0.5 s.
        float abs = Mathf.Max(Mathf.Abs(delta.x), Mathf.Max(Mathf.Abs(delta.y), Mathf.Abs(delta.z)));
        float duration = abs / rotationSpeed;

        var tween = GoKitLite.instance.rotationTo(transform, duration, target);
        tween.setEaseFunction(GoKitLiteEasing.Cubic.EaseInOut);
        tween.setCompletionHandler(animListener);

        rotationTweenId = tween.getId();
    }

    public void StopRotating()
    {
        // Also stops any coroutines running on this component.
        StopAllCoroutines();
        if (GoKitLite.instance != null)
        {
            GoKitLite.instance.stopTween(rotationTweenId);
            GoKitLite.instance.stopTween(facingTweenId);
        }
    }
    #endregion
}
