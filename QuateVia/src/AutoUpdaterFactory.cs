/*
 * Attaches a PCUpdateChecker to an "Updater" child of the persistent object, only on Windows and
 * Linux standalone builds, and only when that child does not exist yet.
 */
using System.Diagnostics;
using QuateVia;
using UnityEngine;

public class AutoUpdaterFactory {
    internal static void Init(GameObject gameObject) {
        InitPC(gameObject);
    }

    /// <summary>
    /// Calls to this method are compiled out unless one of these symbols is defined, so on other
    /// builds Init does nothing.
    /// </summary>
    [Conditional("UNITY_STANDALONE_WIN")]
    [Conditional("UNITY_STANDALONE_LINUX")]
    private static void InitPC(GameObject gameObject) {
        InitPCPlayer(gameObject);
    }

    static void InitPCPlayer(GameObject gameObject)
    {
        Transform transform = Game.PersistentObject.transform.FindChild("Updater");
        if (transform == null)
        {
            transform = new GameObject("Updater").transform;
            transform.parent = Game.PersistentObject.transform;
            transform.gameObject.AddComponent<PCUpdateChecker>();
        }
    }
}
