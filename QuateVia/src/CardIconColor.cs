using UnityEngine;

/// <summary>
/// The colour a card stands for, shown on its icon
/// </summary>
public class CardIconColor : MonoBehaviour
{
    public Color iconColor = Color.white;
}
