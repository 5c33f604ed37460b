using System.Collections.Generic;
using UnityEngine;

namespace QuateVia.ui
{
    /// <summary>
    /// The game's GUI overlays: message dialogs (open until closed, from any thread) and the modal
    /// object, a popup that a press and release off the UI notify about.
    /// </summary>
    public static class GUIHandler
    {
        static readonly object dialogLock = new object();
        static List<string> dialogs;

        public static GameObject ModalObject { get; set; }

        public static event DefaultDelegate ModalObjectListeners;

        /// <summary>
        /// True while a GUI overlay (a dialog) is open; game objects get no input meanwhile.
        /// </summary>
        public static bool IsEnabled
        {
            get
            {
                lock (dialogLock)
                {
                    return dialogs != null && dialogs.Count > 0;
                }
            }
        }

        public static bool HasModalObject
        {
            get { return ModalObject != null && ModalObject.activeInHierarchy; }
        }

        /// <summary>
        /// The open dialogs, oldest first, as "title: message".
        /// </summary>
        public static string[] OpenDialogs
        {
            get
            {
                lock (dialogLock)
                {
                    return dialogs == null ? new string[0] : dialogs.ToArray();
                }
            }
        }

        public static void NotifyModalObjectListeners()
        {
            DefaultDelegate listeners = ModalObjectListeners;
            if (listeners != null)
            {
                listeners();
            }
        }

        public static void ShowMessageDialog(string title, string message, DialogType type)
        {
            string dialog = title + ": " + message;
            lock (dialogLock)
            {
                if (dialogs == null)
                {
                    dialogs = new List<string>();
                }
                dialogs.Add(dialog);
            }
            Debug.Log("Dialog (" + type + ") " + dialog);
        }

        /// <summary>
        /// Closes the oldest open dialog, as its button does.
        /// </summary>
        public static void CloseDialog()
        {
            lock (dialogLock)
            {
                if (dialogs != null && dialogs.Count > 0)
                {
                    dialogs.RemoveAt(0);
                }
            }
        }
    }
}
