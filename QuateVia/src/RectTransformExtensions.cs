using Prime31.GoKitLite;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Fading of UI elements.
/// </summary>
public static class RectTransformExtensions
{
    /// <summary>
    /// Fades the element (through a CanvasGroup on it) from one alpha to another over duration
    /// after delay, then calls onComplete.
    /// </summary>
    public static void UIFade(this RectTransform rectTransform, float duration, float from, float to, float delay, UnityAction onComplete)
    {
        CanvasGroup group = GameObjectExtensions.AddOrGetComponent<CanvasGroup>(rectTransform.gameObject);
        group.alpha = from;
        GoKitLite.instance.propertyTween(new FloatTweenProperty(group, "alpha", to, false), duration)
            .setDelay(delay)
            .setCompletionHandler(transform =>
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            });
    }
}
