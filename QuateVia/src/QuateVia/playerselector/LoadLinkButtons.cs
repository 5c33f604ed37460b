/*
 * When the object wakes, loads the "LinkButtons" prefab from Resources, if present, and places a
 * copy under this object.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace QuateVia.playerselector
{
    public class LoadLinkButtons : MonoBehaviour
    {

        private void Awake()
        {

            // The prefab is optional; without it nothing is added.
            GameObject prefab = (Resources.Load("LinkButtons") as GameObject);
            if (prefab != null)
            {
                GameObject linkButtons = GameObject.Instantiate(prefab);
                // Passing false keeps the prefab's local layout values under this parent rather
                // than its world position.
                linkButtons.transform.SetParent(transform, false);
            }
        }
    }

}
