/*
 * When servers are used, shows at start which kind of user is logged in. A local user gets the
 * local panel with no name, and the connection warnings and player group panel are hidden. An
 * online user gets the online panel, the user name, the warnings and the group panel.
 */
using UnityEngine;
using TMPro;
using QuateVia.user;

namespace QuateVia.playerselector
{
    public class LoggedUserName : MonoBehaviour {

        public GameObject onlinePanel;
        public GameObject localPanel;

        public TextMeshProUGUI userName;

        public ConnectionWarnings warnings;

        public GameObject playerGroupPanel;

        void Start () {
            // Without servers, the panels keep their scene state.
            if(QuateVia.game.GameSettings.useServers)
            {
                UpdateUserNamePanel();

            }
        }

        void UpdateUserNamePanel()
        {
            var currentUser = UserHandler.Instance.CurrentUser;

            if (currentUser.isLocal)
            {
                localPanel.SetActive(true);
                onlinePanel.SetActive(false);

                userName.text = null;
                warnings.gameObject.SetActive(false);

                // The group panel is optional, so it is checked for null.
                if (playerGroupPanel != null)
                {
                    playerGroupPanel.SetActive(false);
                }
            }
            else
            {
                userName.text = currentUser.UserName;
                onlinePanel.SetActive(true);
                localPanel.SetActive(false);
                warnings.gameObject.SetActive(true);

                if (playerGroupPanel != null)
                {
                    playerGroupPanel.SetActive(true);
                }
            }
        }
    }

}
