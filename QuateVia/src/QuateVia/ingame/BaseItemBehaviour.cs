using System;
using UnityEngine;

namespace QuateVia.ingame
{
    /// <summary>
    /// The item side of a trial game: tells when an answer is chosen.
    /// </summary>
    public class BaseItemBehaviour : MonoBehaviour
    {
        public class ItemEvents
        {
            /// <summary>
            /// The chosen answer's logging name and whether it was right.
            /// </summary>
            public Action<string, bool> TrialSelectedEvent;

            public void InvokeTrialSelectedEvent(string selected, bool correct)
            {
                if (TrialSelectedEvent != null)
                {
                    TrialSelectedEvent(selected, correct);
                }
            }
        }

        public readonly ItemEvents itemEvents = new ItemEvents();
    }
}
