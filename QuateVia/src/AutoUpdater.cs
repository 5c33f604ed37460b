/*
 * Sets up the PC updater once per process when its setting is on, and disables the checker on
 * destroy unless the game is exiting.
 */
using UnityEngine;
using QuateVia;

public class AutoUpdater : MonoBehaviour
{
    static bool added = false;

    private void Start()
    {
        if (!added && QuateVia.game.GameSettings.usePCAutoUpdater)
        {
            added = true;
            AutoUpdaterFactory.Init(gameObject);
        }
    }

    private void OnDestroy()
    {
        if (!QuateVia.Game.Exited && PCUpdateChecker.instance != null)
        {
            PCUpdateChecker.instance.enabled = false;
        }
    }
}
