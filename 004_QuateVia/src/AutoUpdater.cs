using UnityEngine;
using QuateVia;

public class AutoUpdater : MonoBehaviour
{
    static bool added = false;

    private void Start()
    {
        if (!added && QuateVia.game.GameSettings.usePCAutoUpdater)
        {
            added = false;
            AutoUpdaterFactory.Init(gameObject);
        }
    }

    private void OnDestroy()
    {
        if (!QuateVia.Game.Exited && PCUpdateHandler.instance != null)
        {
            PCUpdateHandler.instance.enabled = false;
        }
    }
}
