using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuateVia
{
    /// <summary>
    /// Runs actions that other threads queue on the main thread, in its next Update.
    /// </summary>
    public class Loom : MonoBehaviour
    {
        private static Loom current;

        private readonly List<Action> queued = new List<Action>();

        /// <summary>
        /// Makes the Loom object if there is none; called on the main thread.
        /// </summary>
        public static void Initialize()
        {
            if (current == null)
            {
                GameObject loomObject = new GameObject("Loom");
                DontDestroyOnLoad(loomObject);
                current = loomObject.AddComponent<Loom>();
            }
        }

        public static void QueueOnMainThread(Action action)
        {
            // A worker may outlive the Loom (the engine reset); its action is then dropped.
            Loom loom = current;
            if (loom != null)
            {
                lock (loom.queued)
                {
                    loom.queued.Add(action);
                }
            }
        }

        private void Update()
        {
            Action[] actions;
            lock (queued)
            {
                actions = queued.ToArray();
                queued.Clear();
            }
            foreach (Action action in actions)
            {
                action();
            }
        }
    }
}
