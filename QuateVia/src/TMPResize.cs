using System;
using QuateVia.ingame;
using TMPro;
using UnityEngine;

/// <summary>
/// Testing component used to resize the child TMP_Text components under this script.
/// Once needed, this could be ported to a script instrumentation tool which would alter
/// all the components automatically, and call the ItemTextResizer for the beginning
/// of the games
/// </summary>
public class TMPResize : MonoBehaviour
{
    /// <summary>
    /// Resizes all TMP_Text components under this game object to 
    /// match the size of the smallest item
    /// </summary>
    [ContextMenu("Resize items")]
    public void Resize()
    {
        //Too lazy to make a proper link, so we will use FindObjectsOfType for now
        var items = FindObjectsOfType<TMP_Text>();
        Debug.Log(items.Length + " objects");
        // Measures only how long the resize takes, for the log line below.
        var t1 = DateTime.Now;
        ItemTextResizer.NormalizeTextSize(items);

        var t2 = DateTime.Now;
        TimeSpan t = t2 - t1;
        Debug.Log($"Resize took {t.TotalMilliseconds:0.00} ms");
    }
}
