using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Takes the object's graphics out of the UI raycasts, so the pointer goes through them.
/// </summary>
public class PreventRayCast : MonoBehaviour
{
    private void Awake()
    {
        foreach (Graphic graphic in GetComponentsInChildren<Graphic>(true))
        {
            graphic.raycastTarget = false;
        }
    }
}
