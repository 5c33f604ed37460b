/*
 * A download coroutine that ends on its first step without calling the listener.
 */
using UnityEngine;
using System.Collections;

public class OBBDownloader : MonoBehaviour {

    [SerializeField] private TextAsset keyFile;

    public IEnumerator DownloadOBBRoutine(QuateVia.BoolDelegate listener)
    {
        yield break;
    }
}
