/*
 * Each frame, when servers are in use, shows the internet warning if the player selector failed to
 * load player profiles or to send player data, and hides it otherwise.
 */
using QuateVia.playerselector;
using UnityEngine;

public class ConnectionWarnings : MonoBehaviour {
    public GameObject internetWarning;
    public GameObject authServerWarning;
    public GameObject gameServerWarning;
    public GameObject logServerWarning;
    public GameObject dataPingButton;

    private QuateVia.playerselector.PlayerSelector playerSelector;

    void Start()
    {
        // Found once at start, so that Update can read its two failure flags every frame.
        playerSelector = FindObjectOfType<QuateVia.playerselector.PlayerSelector>();
    }

    void Update () {

        // With servers off, the warning keeps whatever state it had.
        if (QuateVia.game.GameSettings.useServers)
        {
            bool connectionFailed = playerSelector.UnableToLoadPlayerProfilesFromServer || playerSelector.UnableToSendPlayerDataToServer;
            if (connectionFailed)
            {
                internetWarning.SetActive(true);
            }
            else
            {
                internetWarning.SetActive(false);
            }
        }
    }
}
