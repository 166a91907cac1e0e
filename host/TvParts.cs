using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// What the menu and game scenes hold for the TV remote (its pad is the arrow keys, OK is Return, back is Escape or
    /// Backspace; DEVICE_TV=1 makes GamePlatform.IsTV true): the event system's input modules, the remote's way through
    /// the main screen and the game-over buttons, the main screen's back-key dialog, the labels with a "_TV" text, and
    /// the object the head-tracking plugin reports to. TVUIButton, HideMeshWhenTouchEnabled (the highlight quads of a 3D
    /// menu) and ATVBorderManager (Apple TV only; GamePlatform.isAppleTV is always false) are in no scene.
    /// </summary>
    public static class TvParts
    {
        /// <summary>The game-over buttons from left to right: the remote's pad steps along this row.</summary>
        static readonly string[] kGameOverRow = { "PlayAgainButton", "BackButton", "MeButton" };
        const string kGameOverRowPath = "GameOverCanvas/Content/Bottom";

        /// <summary>Labels (root, path under it) whose key has a "_TV" text in the language file.</summary>
        static readonly (string root, string path)[] kTvTexts =
        {
            ("HUD", "Tooltip/SwitchLaneArrow/Hint"),
        };

        /// <summary>The object the native head-tracking plugin sends its reports to (CameraRotate reads them).</summary>
        const string kHeadTracking = "HeadTracking";

        /// <summary>
        /// The scene's event system with the input modules of its prefab: the standalone module (arrows move the
        /// selection, Return submits, Escape cancels), the touch module, the Apple TV remote's module
        /// (ATVRemoteInputModule) and InputModuleChanger, which removes that remote module and turns the touch module
        /// off as the scene wakes. So the standalone module serves the TV remote's pad and OK button too, as
        /// CarMenuScreen.SetSelected expects (it keeps a selection only under a standalone module in button mode).
        /// </summary>
        public static EventSystem NewEventSystem()
        {
            return Make.Object("EventSystem", null, typeof(EventSystem), typeof(StandaloneInputModule), typeof(TouchInputModule),
                typeof(ATVRemoteInputModule), typeof(InputModuleChanger)).GetComponent<EventSystem>();
        }

        /// <summary>
        /// The main screen: its buttons form a column the remote's pad moves along (top to bottom in their order; the
        /// stand-in's UI follows explicit neighbours only), the first is the event system's first selection, and back
        /// on this top screen asks whether to quit (BackKeyToCloseDialogue).
        /// </summary>
        public static void AddToMainScreen(Transform mainScreen, EventSystem events)
        {
            Selectable[] column = mainScreen.GetComponentsInChildren<Selectable>(true);
            for (int i = 0; i < column.Length; i++)
            {
                Navigation way = new Navigation();
                way.selectOnUp = i > 0 ? column[i - 1] : null;
                way.selectOnDown = i + 1 < column.Length ? column[i + 1] : null;
                column[i].navigation = way;
            }
            events.firstSelectedGameObject = column[0].gameObject;
            mainScreen.gameObject.AddComponent<BackKeyToCloseDialogue>();
        }

        /// <summary>
        /// The game scene: the game-over row's left/right neighbours (GameOverCanvas selects its first button), the
        /// "_TV" texts and the head-tracking receiver.
        /// </summary>
        public static void AddToGame()
        {
            Transform row = GameObject.Find("GameOverMenu").transform.Find(kGameOverRowPath);
            string[] buttons = System.Array.FindAll(kGameOverRow, name => row.Find(name).gameObject.activeSelf);
            for (int i = 0; i < buttons.Length; i++)
            {
                Navigation way = new Navigation();
                if (i > 0)
                    way.selectOnLeft = row.Find(buttons[i - 1]).GetComponent<Selectable>();
                if (i + 1 < buttons.Length)
                    way.selectOnRight = row.Find(buttons[i + 1]).GetComponent<Selectable>();
                row.Find(buttons[i]).GetComponent<Selectable>().navigation = way;
            }

            foreach (var text in kTvTexts)
                GameObject.Find(text.root).transform.Find(text.path).GetComponent<LocalizedText>().addTVSuffix = true;

            Make.Object(kHeadTracking, null, typeof(HeadTrackingReceiver));
        }
    }
}
