// Stand-in for the MobileNativePopups plug-in (TheNextFlow.UnityPlugins): native alert dialogs that stay open,
// are logged, and are answered by the host pressing a button by its label.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TheNextFlow.UnityPlugins
{
    public static class MobileNativePopups
    {
        public class Dialog
        {
            public string[] Buttons;
            internal Action[] Actions;
        }

        static readonly List<Dialog> open = new List<Dialog>();

        public static void OpenAlertDialog(string title, string message, string cancel, Action onCancel)
        {
            Open(title, message, new[] { cancel }, new[] { onCancel });
        }

        public static void OpenAlertDialog(string title, string message, string accept, string cancel, Action onAccept, Action onCancel)
        {
            Open(title, message, new[] { accept, cancel }, new[] { onAccept, onCancel });
        }

        public static void OpenAlertDialog(string title, string message, string accept, string neutral, string cancel,
            Action onAccept, Action onNeutral, Action onCancel)
        {
            Open(title, message, new[] { accept, neutral, cancel }, new[] { onAccept, onNeutral, onCancel });
        }

        static void Open(string title, string message, string[] buttons, Action[] actions)
        {
            open.Add(new Dialog { Buttons = buttons, Actions = actions });
            Debug.Log("[Dialog] " + title + ": " + message + " [" + string.Join("] [", buttons) + "]");
        }

        // Stand-in's own: presses the button with this label on the newest dialog that has one, which closes
        // that dialog and runs the button's action. False when no open dialog has such a button.
        public static bool Press(string label)
        {
            for (int i = open.Count - 1; i >= 0; i--)
            {
                int b = Array.IndexOf(open[i].Buttons, label);
                if (b >= 0)
                {
                    Dialog d = open[i];
                    open.RemoveAt(i);
                    Debug.Log("[Dialog] pressed " + label);
                    d.Actions[b]();
                    return true;
                }
            }
            return false;
        }
    }
}
