using System;
using TMPro;
using UnityEngine;

/// <summary>
/// Changes the font of given TMPro object on runtime, used by testing only
/// </summary>
public class FontChange : MonoBehaviour
{
    [Serializable]
    public class TMProHolder
    {
        public TMP_FontAsset font;
        public Material material;
    }
    
    /// <summary>
    /// The TMPro objects, which font should be changed
    /// </summary>
    public TextMeshPro[] texts;
    
    /// <summary>
    /// Fonts to be used in a row, ultimately round robin
    /// </summary>
    public TMProHolder[] fonts;

    private int index;

    /// <summary>
    /// Changes the font of the TMP object
    /// </summary>
    public void ChangeFont()
    {
        foreach (TextMeshPro tmp in texts)
        {
            // The same entry in fonts is applied to every text, so all texts change together.
            TMProHolder h = fonts[index];
            tmp.font = h.font;
            // A material set on the holder takes priority. Otherwise the font's default material
            // is used, and if neither exists the current material is kept.
            if(h.material != null)
            {
                tmp.fontMaterial = h.material;
            }
            else if(h.font.material != null)
            {
                tmp.fontMaterial = h.font.material;
            }
        }

        index++;
        // Wraps around, so repeated calls cycle through fonts. For example, with 3 fonts the index
        // goes 0,1,2,0.
        if (index >= fonts.Length)
        {
            index = 0;
        }
    }
}
