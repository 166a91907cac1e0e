// Stand-in for the device's native message box: shown as a screen object with a label and a button per answer; the player taps one.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace StandIn.Dialogs
{
    public static class NativeDialog
    {
        /// <summary>Shows the box; the tapped button's caption goes to onClose and the box closes.</summary>
        public static void Show(string title, string message, string[] buttons, Action<string> onClose)
        {
            Console.WriteLine("[dialog] " + title + ": " + message + " [" + string.Join("] [", buttons) + "]");
            GameObject box = new GameObject("MessageBox", typeof(RectTransform));
            new GameObject("Text", typeof(RectTransform), typeof(Text)).transform.SetParent(box.transform, false);
            box.GetComponentInChildren<Text>().text = title + ": " + message;
            foreach (string caption in buttons)
            {
                GameObject button = new GameObject(caption, typeof(RectTransform), typeof(Button));
                button.transform.SetParent(box.transform, false);
                string answer = caption;
                button.GetComponent<Button>().onClick.AddListener(() =>
                {
                    UnityEngine.Object.Destroy(box);
                    if (onClose != null)
                        onClose(answer);
                });
            }
        }
    }
}
