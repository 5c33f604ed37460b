/*
 * Puts the title logo from the TitleSprite resource prefab on this object, either as a child
 * instance or, with replaceImage, by copying the sprite of the first Image found in the instance
 * into this object's Image.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace QuateVia.playerselector
{
    public class LoadTitleLogo : MonoBehaviour {

        public bool replaceImage = false;

        void Awake () {

            GameObject prefab = (Resources.Load("TitleSprite") as GameObject);
            if (prefab != null)
            {
                GameObject sprite = GameObject.Instantiate(prefab);
                if(!replaceImage)
                {
                    sprite.transform.SetParent(transform, false);
                }
                else
                {
                    GetComponent<Image>().sprite = sprite.GetComponentInChildren<Image>().sprite;
                    // The instance only supplied the sprite, so it is removed at once.
                    DestroyImmediate(sprite);
                }
            }
            else
            {
                Debug.Log("TitleSprite not found?!");
            }
        }
    }

}
