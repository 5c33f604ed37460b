using TMPro;

namespace QuateVia.ingame
{
    public static class ItemTextResizer
    {
        /// <summary>
        /// Gives all texts the font size of the smallest, so items read alike.
        /// </summary>
        public static void NormalizeTextSize(TMP_Text[] texts)
        {
            float size = float.MaxValue;
            foreach (TMP_Text text in texts)
            {
                size = UnityEngine.Mathf.Min(size, text.fontSize);
            }
            foreach (TMP_Text text in texts)
            {
                text.enableAutoSizing = false;
                text.fontSize = size;
            }
        }
    }
}
