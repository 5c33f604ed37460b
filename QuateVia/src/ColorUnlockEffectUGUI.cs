using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The effect shown when a colour is unlocked: the colour swatch grows in, stays a moment and the
/// effect removes itself
/// </summary>
public class ColorUnlockEffectUGUI : MonoBehaviour
{
    /// <summary>
    /// The image showing the unlocked colour
    /// </summary>
    public Image colorImage;

    public float growDuration = 0.5f;
    public float duration = 2f;

    private float startTime;

    /// <summary>
    /// The unlocked colour
    /// </summary>
    public Color Color
    {
        get { return colorImage.color; }
        set { colorImage.color = value; }
    }

    private void Start()
    {
        startTime = Time.time;
        colorImage.transform.localScale = Vector3.zero;
    }

    private void Update()
    {
        float t = Time.time - startTime;
        colorImage.transform.localScale = Vector3.one * Mathf.Clamp01(t / growDuration);
        if (t >= duration)
        {
            Destroy(transform.root.gameObject);
        }
    }
}
