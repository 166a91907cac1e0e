using System;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Issue 9's first part in the scenes: the localized menu texts, the sound toggle with the audio volume controller,
    /// the more-games menu with its badge, the network ping (ConnectionManager, persistent once the menu made it),
    /// the ice truck's music button on the HUD, and the echo server a run may start for the ping.
    /// </summary>
    public static class SettingsAndNetworkParts
    {
        // ---- plain data ----

        /// <summary>The setting that makes the host start the echo server (stubs/EchoServer) on that port.</summary>
        const string kEchoServerSetting = "ECHO_SERVER_PORT";

        /// <summary>Keys of the default localization file; the menu title's English text is its own key (UGUITextTranslator).</summary>
        const string kSoundKey = "SoundSetting";
        const string kMoreGamesKey = "MoreGames";
        const string kTranslatedMenuLabel = "Title";

        /// <summary>Sound ids the sound toggle plays (AudioController).</summary>
        const string kMuteAudio = "SoundOff";
        const string kUnmuteAudio = "SoundOn";
        /// <summary>The more-games menu's buttons play it when pressed.</summary>
        const string kClickAudio = "ButtonClick";

        /// <summary>The music button's icons (blank art, told apart by name).</summary>
        const string kMusicOnSprite = "MusicOn";
        const string kMusicOffSprite = "MusicOff";

        /// <summary>Starts the echo server when the setting names a port (before the first scene, so the first ping finds it).</summary>
        public static void StartEchoServer()
        {
            int port;
            if (!int.TryParse(Environment.GetEnvironmentVariable(kEchoServerSetting), out port))
                return;
            EchoServer.Start(port);
            Console.WriteLine("[host] echo server on port " + port);
        }

        /// <summary>
        /// The menu scene's parts: ConnectionManager (a root; it keeps itself over scene loads and a later copy
        /// removes itself), the audio volume controller, the sound toggle and the more-games button on the main
        /// screen, and the more-games menu over the screens (shown by its canvas group).
        /// </summary>
        public static void AddToMenu(Transform canvas, Transform mainMenu)
        {
            Make.Object("ConnectionManager", null, typeof(ConnectionManager));
            Make.Object("AudioVolumeController", null, typeof(AudioVolumeController));

            mainMenu.Find(kTranslatedMenuLabel).gameObject.AddComponent<UGUITextTranslator>();

            NewSoundToggle("SoundToggle", mainMenu);

            GameObject menu = Make.Ui("MoreGames", canvas, typeof(CanvasGroup), typeof(TimeLock), typeof(MoreGamesMenu));
            CanvasGroup group = menu.GetComponent<CanvasGroup>();
            group.alpha = 0f;
            group.interactable = false;
            group.blocksRaycasts = false;
            MoreGamesMenu games = menu.GetComponent<MoreGamesMenu>();
            Localized("Title", menu.transform, kMoreGamesKey);
            Image display = Make.Ui("Display", menu.transform, typeof(Image)).GetComponent<Image>();
            display.gameObject.AddComponent<PictureLabel>().Set("image", display).Set("label", Label("Picture", display.transform, ""));
            NewButton("MoreGamesPrev", menu.transform, "<").onClick.AddListener(games.Previous);
            NewButton("MoreGamesNext", menu.transform, ">").onClick.AddListener(games.Next);
            NewButton("MoreGamesClose", menu.transform, "Close").onClick.AddListener(games.Hide);
            foreach (Button button in menu.GetComponentsInChildren<Button>())
                button.gameObject.AddComponent<PlayAudioOnButtonPress>().audioID = kClickAudio;

            Button open = NewButton("MoreGamesButton", mainMenu, kMoreGamesKey);
            open.transform.Find("Label").gameObject.AddComponent<UGUITextTranslator>();
            open.onClick.AddListener(games.Show);
            GameObject badge = Make.Ui("Badge", open.transform, typeof(Image));

            games.MoreGamesMenuGroup = group;
            games.Display = display;
            games.NotificationButton = open;
            games.Caption = Label("Caption", menu.transform, "");
            games.News = Label("News", badge.transform, "");
        }

        /// <summary>A sound on/off toggle (SoundToggle) with its localized label.</summary>
        public static GameObject NewSoundToggle(string name, Transform parent)
        {
            GameObject sound = Make.Ui(name, parent, typeof(Image), typeof(Toggle), typeof(SoundToggle));
            sound.GetComponent<SoundToggle>().Set("soundOnMute", kMuteAudio).Set("soundOnUnMute", kUnmuteAudio);
            Localized("Label", sound.transform, kSoundKey);
            return sound;
        }

        /// <summary>The HUD's ice truck music button (PlayerHUD_uGUI shows it only for the ice truck, once it drives).</summary>
        public static void AddToHud(Transform hud, PlayerHUD_uGUI player)
        {
            Button button = NewButton("SoundIceButton", hud, "Music");
            SoundBtnPlayer music = button.gameObject.AddComponent<SoundBtnPlayer>();
            Image icon = button.GetComponent<Image>();
            music.mImage = icon;
            music.SoundOnBtn = Picture(kMusicOnSprite);
            music.SoundOffBtn = Picture(kMusicOffSprite);
            button.onClick.AddListener(music.Clicked);
            button.gameObject.AddComponent<PictureLabel>().Set("image", icon).Set("label", Label("Icon", button.transform, ""));
            button.gameObject.SetActive(false);
            player.SoundIceButton = button.gameObject;
        }

        static Text Label(string name, Transform parent, string text)
        {
            return Make.Ui(name, parent, typeof(Text)).GetComponent<Text>().Set("m_Text", text);
        }

        static void Localized(string name, Transform parent, string key)
        {
            Make.Ui(name, parent, typeof(Text), typeof(LocalizedText)).GetComponent<LocalizedText>().Set("m_StringKey", key);
        }

        static Button NewButton(string name, Transform parent, string label)
        {
            GameObject go = Make.Ui(name, parent, typeof(Image), typeof(Button));
            Label("Label", go.transform, label);
            return go.GetComponent<Button>();
        }

        static Sprite Picture(string name)
        {
            Sprite sprite = Sprite.Create(new Texture2D(64, 64), new Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }
    }

    /// <summary>
    /// The host's stand-in for looking at an image (its art is blank or downloaded): a label shows the image's sprite
    /// by name, or by its texture's size when it has no name (a downloaded picture), or "none".
    /// </summary>
    public class PictureLabel : MonoBehaviour
    {
        public Image image;
        public Text label;

        void LateUpdate()
        {
            Sprite sprite = image.sprite;
            string text = sprite == null ? "none"
                : !string.IsNullOrEmpty(sprite.name) ? sprite.name
                : sprite.texture.width + "x" + sprite.texture.height;
            if (label.text != text)
                label.text = text;
        }
    }
}
