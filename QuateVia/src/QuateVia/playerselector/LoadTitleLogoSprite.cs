/*
 * Loads a sprite by file name from Resources into this object's Image; if the sprite is missing,
 * the Image keeps its sprite and a message is logged.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace QuateVia.playerselector
{
    public class LoadTitleLogoSprite : MonoBehaviour {

        public string filename = "logo_wide";
        public bool replaceImage = false;

        void Awake () {

            Sprite titleSprite = Resources.Load<Sprite>(filename);

            if (titleSprite != null)
            {
                GetComponent<Image>().sprite = titleSprite;
            }
            else
            {
                Debug.Log("TitleSprite not found?!");
            }
        }
    }

}
