using UnityEngine;

/// <summary>
/// Gives the mesh a random colour when it wakes.
/// </summary>
public class RandomMeshColor : MonoBehaviour
{
    public Color32 color32;

    private void Awake()
    {
        color32 = new Color(Random.value, Random.value, Random.value);
        GetComponent<Renderer>().material.color = color32;
    }
}
