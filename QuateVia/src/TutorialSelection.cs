using Prime31.GoKitLite;
using UnityEngine;

/// <summary>
/// Moves a UI object from a starting position, which is at its transform
/// to another position which is a target transform
/// </summary>
public class TutorialSelection : MonoBehaviour
{
    /// <summary>
    /// The movement target, this should be an empty game object so that the transform
    /// component can be used to calculate the end position. The transform is under
    /// e.g. umbrella object, which is hidden from the UI by masking
    /// </summary>
    public Transform target;

    /// <summary>
    /// How long will the movement take
    /// </summary>
    public float moveTime;

    /// <summary>
    /// The pointer object which is shown after the object has reached the target.
    /// The object is under the same parent component as the target
    /// </summary>
    public GameObject pointer;

    private void Start()
    {
        // The final position is taken from target.position once, at Start. If the target moves
        // later, the tween does not follow it.
        GoKitLite.instance.positionTo(transform, moveTime, target.position, false)
            .setCompletionHandler((trans) => { pointer.SetActive(true); });
    }
}
