/*
 * Holds references to a language button's icon, name and description texts.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ContentLanguageButton : MonoBehaviour
{
    public Image icon;
    public TMP_Text nameText;
    public TMP_Text descriptionText;



}
