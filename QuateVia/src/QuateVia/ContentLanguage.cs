using System;
using UnityEngine;

namespace QuateVia
{
    /// <summary>
    /// A content language of a language list, as its button shows it.
    /// </summary>
    [Serializable]
    public class ContentLanguage
    {
        public string code;
        public string name;
        public Sprite icon;
        public string description;
    }
}
