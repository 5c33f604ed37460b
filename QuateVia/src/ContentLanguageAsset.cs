/*
 * Asset listing content languages, creatable from the editor's Create menu.
 */
using UnityEngine;
using QuateVia;

[CreateAssetMenu()]
public class ContentLanguageAsset : ScriptableObject {
    public ContentLanguage[] languages;
}
