/*
 * Forwards create-button clicks to a player creation form, either the assigned one or the first
 * one found under the game module, including inactive ones.
 */
using UnityEngine;
using UnityEngine.UI;
using QuateVia.player;
using UnityEngine.Events;
using QuateVia.ui;

namespace QuateVia.playerselector
{
    public class CreatePlayerButton : MonoBehaviour
    {

        public BasePlayerCreationForm module;

        private void Awake()
        {
            if (module == null)
            {
                BasePlayerCreationForm[] mods = GameModule.FindModule().GetComponentsInChildren<BasePlayerCreationForm>(true);
                if (mods != null && mods.Length > 0) {
                    module = mods[0];
                }
            }
        }

        public void OnClick() {
            module.CreatePlayer();
        }

    }

}
