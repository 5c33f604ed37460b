using UnityEngine;

/// <summary>
/// Fun animation which dissolves the game object shrinking it vertically
/// </summary>
public class Dissolve : MonoBehaviour
{
    /// <summary>
    /// The mesh renderer of the object being dissolved,
    /// </summary>
    public MeshRenderer meshRenderer;
    
    private Material mat;
    private int sliceAmountID;
    private float value;

    private float speed;

    /// <summary>
    /// Time it takes for the dissolve
    /// </summary>
    public float time = 1f;

    private void Start()
    {
        // The shader must expose _SliceAmount, which runs from 0 (intact) to 1 (fully sliced).
        sliceAmountID = Shader.PropertyToID("_SliceAmount");
        if (meshRenderer == null)
        {
            meshRenderer = GetComponent<MeshRenderer>();
        }
        // Reading .material gives this renderer its own instance, so other objects that share the
        // material are not affected.
        mat = meshRenderer.material;
        mat.SetFloat(sliceAmountID, 0);
        // time must be non-zero. For example, time 2 gives a speed of 0.5 per second, which
        // reaches 1 after 2 seconds.
        speed = 1f / time;
    }

    private void Update()
    {
        value += Time.deltaTime * speed;
        if (value >= 1)
        {
            // Only this component is removed. The GameObject stays with the last slice value set,
            // just below 1.
            Destroy(this);
        }
        else
        {
            mat.SetFloat(sliceAmountID, value);
        }
    }
}
