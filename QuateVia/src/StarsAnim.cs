using System.Collections;
using QuateVia.ingame;
using TMPro;
using UnityEngine;

/// <summary>
/// Animation to show when the player has collected stars from a level. 
/// </summary>
public class StarsAnim : MonoBehaviour
{
    /// <summary>
    /// An array of empty stars.
    /// </summary>
    public GameObject[] stars;

    /// <summary>
    /// The material used for the empty star dissolving
    /// </summary>
    public Material dissolveStarMat;

    private AudioSource audioSource;

    /// <summary>
    /// The light's animation which highlights the stars
    /// </summary>
    public Animation lightAnim;

    /// <summary>
    /// The coin prefab which is going to be shown after all the stars are shown
    /// </summary>
    public GameObject coin;

    /// <summary>
    /// Text which prints how many coins the player collected
    /// </summary>
    public TextMeshPro coinCount;

    // Start is called before the first frame update
    private void Start()
    {
        audioSource = GetComponent<AudioSource>();

        //2 stars are shown as default
        StartCoroutine(GiveStars(2, 30));
    }

    /// <summary>
    /// Coroutine to show all the stars with a delay between each so they wont
    /// show up all at once
    /// </summary>
    /// <param name="count">The number of stars</param>
    /// <param name="coins">The number of coins</param>
    /// <returns></returns>
    public IEnumerator GiveStars(int count, int coins)
    {
        var wait = new WaitForSeconds(.5f);
        yield return wait;

        //Prepare all the empty stars with a dissolve shader
        for (int i = count; i < stars.Length; i++)
        {
            // Always true inside this loop.
            if (i >= count)
            {
                stars[i].GetComponent<MeshRenderer>().material = dissolveStarMat;
                Dissolve dissolve = stars[i].AddComponent<Dissolve>();
                dissolve.time = 2f;
            }
        }

        //Show all the stars with a light animation on top
        for (int i = 0; i < count && i < stars.Length; i++)
        {
            stars[i].GetComponent<Animation>().Play();
            yield return wait;
            // Requires an AudioSource on the same GameObject, fetched in Start.
            audioSource.pitch = 1 + (i * .1f);
            audioSource.Play();
        }
    }

    /// <summary>
    /// Shows up the coins that the player collected.
    /// </summary>
    /// <param name="count"></param>
    public void GiveCoins(int count)
    {
        coinCount.text = count.ToString();
        coinCount.gameObject.SetActive(true);
    }
}
