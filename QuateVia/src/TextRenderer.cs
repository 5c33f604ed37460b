/*
 * Static helpers that load fonts from Resources, measure strings with one shared GUIStyle at a
 * font size of a sixth of the screen height, and set up TextMesh or TextMeshPro text on a child
 * named "Text". A measured pixel width becomes a world width by multiplying by the wanted text
 * size and dividing by that font size, which is how GetTextSize, GetFontSizeFit and the word wrap
 * in SetTextArea relate pixels to layout. Each measurement overwrites the shared style's font and
 * size first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TMPro;
using UnityEngine;

public class TextRenderer
{
    public static string defaultFont = "fonts/LiberationSans-Bold";
    private static GUIStyle tempStyle = new GUIStyle();
    public static float GetTextSize(float maxLogicalSize, IList<string> items,
        string font)
    {
        Font fontObj = GetFont(font);
        int maxLetterCount = 0;
        foreach (string t in items)
        {
            if (t == null)
            {
                continue;
            }
            if (t.Length > maxLetterCount)
            {
                maxLetterCount = t.Length;
            }
        }

        float maximumWidth;
        float maximumHeight;
        // Fill factor by longest string length: 5 or more letters 0.95, 4 letters 0.9, 3 letters
        // 0.7, and 0 to 2 letters 0.8.
        if (maxLetterCount >= 5)
        {
            maximumWidth = maxLogicalSize * 0.95f;
            maximumHeight = maxLogicalSize * 0.95f;
        }
        else if (maxLetterCount >= 4)
        {
            maximumWidth = maxLogicalSize * 0.9f;
            maximumHeight = maxLogicalSize * 0.9f;
        }
        else if (maxLetterCount >= 3)
        {
            maximumWidth = maxLogicalSize * 0.7f;
            maximumHeight = maxLogicalSize * 0.7f;
        }
        else
        {
            maximumWidth = maxLogicalSize * 0.8f;
            maximumHeight = maxLogicalSize * 0.8f;
        }
        tempStyle.font = fontObj;
        tempStyle.fontSize = GetFontTextureSize();

        float maxTextWidth = -1;
        float maxTextHeight = -1;
        // Null entries are skipped when counting letters but still measured here.
        for (int i = 0; i < items.Count; i++)
        {
            Vector2 value = tempStyle.CalcSize(new GUIContent(items[i]));
            if (maxTextWidth < 0 || value.x > maxTextWidth)
            {
                maxTextWidth = value.x;
            }
            if (maxTextHeight < 0 || value.y > maxTextHeight)
            {
                maxTextHeight = value.y;
            }
        }

        // Scales the texture font size so the widest and tallest strings both fit; e.g. font size
        // 100, maxLogicalSize 1, five letters (0.95), widest 250 px and tallest 120 px give
        // min(0.38, 0.79) = 0.38. An empty list leaves both maxima at -1, giving a negative
        // result.
        return Mathf.Min(tempStyle.fontSize * maximumWidth / maxTextWidth, tempStyle.fontSize * maximumHeight / maxTextHeight);
    }

    private static Vector2 CalculateTextSizePixels(string text, string font)
    {
        Font fontObj = GetFont(font);
        tempStyle.font = fontObj;
        tempStyle.fontSize = GetFontTextureSize();

        return tempStyle.CalcSize(new GUIContent(text));

    }

    public static int GetFontTextureSize()
    {
        // Integer division, e.g. 1080 px gives 180 and 600 px gives 100; heights under 6 give 0.
        return Screen.height / 6;
    }

    public static void ResetText(GameObject gameObject)
    {
        // Expects the Text child to carry a legacy TextMesh; with no such child there is nothing
        // to clear.
        Transform transform = gameObject.transform.FindChild("Text");
        if (transform != null)
        {
            TextMesh textMesh = transform.GetComponent<TextMesh>();
            textMesh.text = string.Empty;
        }
    }

    public static GameObject SetText(GameObject gameObject, string text,
        float offsetX = 0f, float offsetY = 0f,
        TextAnchor anchor = TextAnchor.MiddleCenter,
        TextAlignment alignment = TextAlignment.Center)
    {
        // This overload only writes text to an existing TextMeshPro child, activating it first;
        // with no "Text" child it returns null.
        Transform transform = gameObject.transform.FindChild("Text");
        if (transform != null)
        {
            transform.gameObject.SetActive(true);
            TextMeshPro textMesh = transform.GetComponent<TextMeshPro>();
            if (textMesh != null)
            {
                textMesh.text = text;
            }
            else
            {
                throw new InvalidOperationException("Only TextMeshPro is supported");
            }
            return transform.gameObject;
        }
        return null;
    }

    public static void ResetText(GameObject textObject, string text,
        Color textColor, float textSizeWorldUnits, string font,
        float offsetX = 0f, float offsetY = 0f,
        TextAnchor anchor = TextAnchor.MiddleCenter,
        TextAlignment alignment = TextAlignment.Center,
        MeshRenderer renderer = null, TextMesh mesh = null)
    {
        TextMesh textMesh = mesh;
        if (textMesh == null)
        {
            textMesh = textObject.GetComponent<TextMesh>();
        }
        // Color is applied after the shared setup, on the same resolved TextMesh.
        ResetText(textObject, text, textSizeWorldUnits, font, offsetX, offsetY, anchor, alignment, renderer, textMesh);
        textMesh.color = textColor;
    }

    public static void ResetText(GameObject textObject, string text,
       float textSizeWorldUnits, string font,
       float offsetX = 0f, float offsetY = 0f,
       TextAnchor anchor = TextAnchor.MiddleCenter,
       TextAlignment alignment = TextAlignment.Center,
       MeshRenderer renderer = null, TextMesh mesh = null)
    {
        if (textObject != null)
        {
            MeshRenderer meshRenderer = renderer;
            TextMesh textMesh = mesh;
            if (meshRenderer == null)
            {
                meshRenderer = textObject.GetComponent<MeshRenderer>();
            }
            if (textMesh == null)
            {
                textMesh = textObject.GetComponent<TextMesh>();
            }
            // The offset moves the object from wherever it is, with positive offsetY moving down,
            // so repeated calls add up.
            if ((offsetX != 0f) || (offsetY != 0f))
            {
                textObject.transform.position = textObject.transform.position + new Vector3(offsetX, -offsetY, 0f);
            }
            textMesh.font = GetFont(font);
            textMesh.anchor = anchor;
            textMesh.alignment = alignment;
            textMesh.fontSize = GetFontTextureSize();
            // characterSize offsets the screen-based fontSize: text size 0.5 with fontSize 100
            // gives 0.05, so fontSize times characterSize stays 10 times the text size at any
            // screen height.
            textMesh.characterSize = textSizeWorldUnits * 10f / textMesh.fontSize;
            textMesh.offsetZ = -0.001f;
            textMesh.GetComponent<Renderer>().sortingLayerID = 1;
            // The renderer takes the font's own material so the glyph texture of the font loaded
            // above is drawn.
            meshRenderer.material = textMesh.font.material;
            textMesh.text = text;
        }
    }

    public static GameObject SetText(GameObject gameObject, string text, Color textColor,
        float textSizeWorldUnits, string font, float offsetX = 0f,
        float offsetY = 0f, TextAnchor anchor = TextAnchor.MiddleCenter,
        TextAlignment alignment = TextAlignment.Center)
    {
        // Reuses an existing "Text" child; otherwise builds one with a MeshRenderer and TextMesh
        // under the given object.
        Transform transform = gameObject.transform.FindChild("Text");
        GameObject textObject;
        if (transform != null)
        {
            textObject = transform.gameObject;
        }
        else
        {
            textObject = new GameObject("Text " + text);
            textObject.transform.parent = gameObject.transform;
            textObject.AddComponent<MeshRenderer>();
            TextMesh textMesh = textObject.AddComponent<TextMesh>();
            textMesh.offsetZ = -0.001f;
        }
        // Positions from the parent's position, positive offsetY moving down, then passes zero
        // offsets on so they are not applied twice.
        textObject.transform.position = gameObject.transform.position + new Vector3(offsetX, -offsetY);
        ResetText(textObject, text, textColor, textSizeWorldUnits, font, 0f, 0f, anchor, alignment);
        return textObject;
    }

    public static void DrawTextCentered(GameObject gameObject, string text,
        Color frontColor, float textSizeWorldUnits, string fontName,
        float centerXOfWidth, float centerYOfHeight)
    {
        // Fractions 0 to 1 of the bounds become offsets from the centre; e.g. width 4 and
        // centerXOfWidth 0.75 give x = 1. SetText negates y, so centerYOfHeight 0 puts the text at
        // the top edge and 1 at the bottom.
        float x = gameObject.GetBounds().size.x * (centerXOfWidth - 0.5f);
        float y = gameObject.GetBounds().size.y * (centerYOfHeight - 0.5f);
        SetText(gameObject, text, frontColor, textSizeWorldUnits, fontName, x,
            y, TextAnchor.MiddleCenter, TextAlignment.Center);
    }

    public static void SetTextArea(GameObject gameObject, string text, Color frontColor,
        float textSizeWorldUnits, string font, float offsetX, float offsetY,
        float width, TextAnchor anchor = TextAnchor.MiddleCenter, TextAlignment alignment = TextAlignment.Left)
    {
        // Pixel widths become world units: a 40 px word at text size 0.5 and font size 100 is 0.2
        // units wide.
        float spaceWidth = CalculateTextSizePixels(" ", font).x * textSizeWorldUnits / GetFontTextureSize();
        string[] lines = text.Split('\n');
        StringBuilder newText = new StringBuilder();
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i];
            float lineWidth = 0f;
            string[] words = line.Split(' ');
            for (int j = 0; j < words.Length; j++)
            {
                string word = words[j];
                float wordWidth = CalculateTextSizePixels(word, font).x * textSizeWorldUnits / GetFontTextureSize();
                if (j > 0)
                {
                    // Greedy wrap: a word after the first on a line starts a new line when the
                    // width so far plus the word exceeds width; the space before it is not counted
                    // in the check, and a first word is never wrapped however wide.
                    if (lineWidth + wordWidth > width)
                    {
                        newText.Append('\n');
                        lineWidth = 0f;
                    }
                    else
                    {
                        newText.Append(' ');
                        lineWidth += spaceWidth;
                    }
                }
                newText.Append(word);
                lineWidth += wordWidth;
            }
            // Existing line breaks are kept, and each source line starts again at zero width.
            lineWidth = 0f;
            if (i < lines.Length - 1)
            {
                newText.Append('\n');
            }
        }
        SetText(gameObject, newText.ToString(), frontColor, textSizeWorldUnits, font, offsetX, offsetY, anchor, alignment);
    }

    internal static Font GetFont(string font)
    {
        // Null or empty names fall back to defaultFont; the font is loaded on every call, and a
        // missing resource throws IOException.
        if (string.IsNullOrEmpty(font))
        {
            font = defaultFont;
        }
        UnityEngine.Object fontResource = Resources.Load(font);
        if (fontResource == null)
        {
            throw new IOException("Font resource " + font + " not found");
        }
        return (Font)fontResource;
    }

    internal static float GetFontSizeFit(string text, float maximumWidth, string font = null)
    {
        float textPixelSize = CalculateTextSizePixels(text, font).x;
        // Font size at which the text spans maximumWidth: texture size 100, width 2 and a 400 px
        // string give 0.5.
        return GetFontTextureSize() * maximumWidth / textPixelSize;
    }
}
