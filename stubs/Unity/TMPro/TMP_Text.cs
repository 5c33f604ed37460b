// Stands in for TextMesh Pro (TMPro): TMP_Text, TextMeshPro, TextMeshProUGUI, TMP_FontAsset and the text info worked out from the text.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
        public Material material;
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index, vertexIndex, materialReferenceIndex;
        public bool isVisible;
        public Color32 color;
    }

    public struct TMP_WordInfo
    {
        public int firstCharacterIndex, lastCharacterIndex, characterCount;
    }

    public struct TMP_MeshInfo
    {
        public Vector3[] vertices;
        public Color32[] colors32;
    }

    // Arrays are longer than the counts (a power of two, at least 8 characters and 16 words), as in TMP.
    public class TMP_TextInfo
    {
        public int characterCount, wordCount;
        public TMP_CharacterInfo[] characterInfo;
        public TMP_WordInfo[] wordInfo;
        public TMP_MeshInfo[] meshInfo;
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";
        public float fontSize = 36, fontSizeMin = 18, fontSizeMax = 72;
        public bool enableAutoSizing;
        public TMP_FontAsset font;
        public Material fontMaterial;
        [NonSerialized] TMP_TextInfo info;

        public string text
        {
            get { return m_text; }
            // Setting a different text rebuilds textInfo at once in this stub, whereas TMP only
            // marks the text dirty, so its textInfo catches up at the next mesh update or on
            // ForceMeshUpdate.
            set { if (m_text != value) { m_text = value; ForceMeshUpdate(); } }
        }

        public override Color color
        {
            get { return base.color; }
            set { if (base.color != value) { base.color = value; ForceMeshUpdate(); } }
        }

        public TMP_TextInfo textInfo { get { return info ?? Build(); } }

        public void ForceMeshUpdate() { Build(); }

        // The mesh has no renderer here; colours written into textInfo.meshInfo stay as they are.
        public void UpdateVertexData() { }

        // Rich text tags (<...>) are skipped; each character advances half the font size; one quad per visible character.
        TMP_TextInfo Build()
        {
            string s = m_text ?? "";
            var chars = new List<TMP_CharacterInfo>();
            var words = new List<TMP_WordInfo>();
            int visible = 0, lineChars = 0, longest = 0, lines = 1;
            for (int i = 0; i < s.Length; i++)
            {
                int close = s[i] == '<' ? s.IndexOf('>', i) : -1;
                if (close > 0) { i = close; continue; }
                bool vis = !char.IsWhiteSpace(s[i]);
                if (s[i] == '\n') { lines++; lineChars = 0; } else longest = Math.Max(longest, ++lineChars);
                if (vis && (chars.Count == 0 || !chars[chars.Count - 1].isVisible))
                    words.Add(new TMP_WordInfo { firstCharacterIndex = chars.Count });
                if (vis)
                {
                    var w = words[words.Count - 1];
                    w.lastCharacterIndex = chars.Count;
                    w.characterCount++;
                    words[words.Count - 1] = w;
                }
                chars.Add(new TMP_CharacterInfo { character = s[i], index = i, isVisible = vis, vertexIndex = 4 * visible, color = color });
                if (vis) visible++;
            }
            if (enableAutoSizing)
            {
                Rect r = rectTransform != null ? rectTransform.rect : default(Rect);
                // Auto sizing here is a single estimate, not TMP's fitting by measured glyphs: it
                // takes the size that fits the longest line across the width and every line down
                // the height, then clamps it. For example, a 200 by 50 rect with one 10-character
                // line gives min(200/5, 50/1) = 40.
                fontSize = Mathf.Clamp(Mathf.Min(longest > 0 ? r.width / (0.5f * longest) : fontSizeMax, r.height / lines), fontSizeMin, fontSizeMax);
            }
            var mesh = new TMP_MeshInfo { vertices = new Vector3[4 * visible], colors32 = new Color32[4 * visible] };
            float adv = fontSize * 0.5f, x = 0, y = 0;
            foreach (var c in chars)
            {
                // A new line sits exactly one font size lower here, while TMP spaces lines by the
                // font's line height and the line spacing setting.
                if (c.character == '\n') { x = 0; y -= fontSize; continue; }
                if (c.isVisible)
                    for (int k = 0; k < 4; k++)
                    {
                        mesh.vertices[c.vertexIndex + k] = new Vector3(x + (k == 2 || k == 3 ? adv : 0), y + (k == 1 || k == 2 ? fontSize : 0), 0);
                        mesh.colors32[c.vertexIndex + k] = color;
                    }
                x += adv;
            }
            var ti = new TMP_TextInfo
            {
                characterCount = chars.Count,
                wordCount = words.Count,
                characterInfo = new TMP_CharacterInfo[Capacity(chars.Count, 8)],
                wordInfo = new TMP_WordInfo[Capacity(words.Count, 16)],
                meshInfo = new[] { mesh }
            };
            chars.CopyTo(ti.characterInfo);
            words.CopyTo(ti.wordInfo);
            return info = ti;
        }

        static int Capacity(int count, int min)
        {
            int n = min;
            while (n <= count) n *= 2;
            return n;
        }
    }

    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }
}
