/*
 * Opens the player creation scene set in the game settings; the static method lets other code
 * start it without the button.
 */
using UnityEngine;
using UnityEngine.UI;
using QuateVia.player;

namespace QuateVia.playerselector
{

    public class NewPlayerButton : MonoBehaviour {
        public void OnClick() {
            StartNewPlayerCreation();
        }

        internal static void StartNewPlayerCreation()
        {
            Game.Instance.ActivateModule(game.GameSettings.PlayerCreation.playerCreationScene);
        }
    }

}
