/*
 * Plays a text script of player actions into the engine host, one command per line. Run hands each
 * line to Execute until the input ends or a quit command arrives. Execute trims the line, skips
 * blank and '#' lines, echoes the rest and dispatches on its first word. Each input command sets
 * the key or touch state and then steps one or more frames, so the scene sees the input before the
 * next line runs.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Host
{
    /// <summary>The player's device: one typed command a line (../shared/HOST.md section 3).</summary>
    public static class Commands
    {
        /// <summary>
        /// The centre is computed once, from the screen size at the class's first use; later size
        /// changes do not move it.
        /// </summary>
        static readonly Vector2 kScreenCentre = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);

        public static void Run(TextReader input)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                // On quit, Execute has already called EngineHost.Quit, so Run returns here without
                // a second call.
                if (!Execute(line))
                    return;
            }
            // The host quits only when the input runs out.
            EngineHost.Quit();
        }

        /// <summary>Runs one command; false once the player quit.</summary>
        public static bool Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                return true;
            Console.WriteLine("> " + line);
            // Null separators split on any whitespace. words[0] always exists, because blank lines
            // returned above.
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            switch (words[0])
            {
                case "wait":
                    // A missing or unparsable duration runs 0 seconds.
                    EngineHost.Run(Number(words, 1, 0f));
                    break;
                case "tap":
                    // Substring(3) takes the rest of the trimmed line after "tap", so names or
                    // paths containing spaces stay whole.
                    Tap(line.Substring(3).Trim());
                    break;
                case "key":
                    KeyCode key;
                    // Parsing ignores case, so "key space" matches KeyCode.Space.
                    if (words.Length < 2 || !Enum.TryParse(words[1], true, out key))
                    {
                        Console.WriteLine("[host] no key " + (words.Length < 2 ? "given" : words[1]));
                        break;
                    }
                    EngineHost.SetKey(key, true);
                    // The key is held at least 1/60 s: "key escape" holds it 1/60 s and "key space
                    // 0.5" holds it 0.5 s. After the release, one more frame lets the release be
                    // seen.
                    EngineHost.Run(Math.Max(Number(words, 2, 0f), 1f / 60f));
                    EngineHost.SetKey(key, false);
                    EngineHost.Frame();
                    break;
                case "swipe":
                    Swipe(words.Length > 1 ? words[1] : "");
                    break;
                case "touch":
                    // Each missing coordinate falls back to the screen centre.
                    Touch(new Vector2(Number(words, 1, kScreenCentre.x), Number(words, 2, kScreenCentre.y)));
                    break;
                case "screen":
                    foreach (string text in EngineHost.ScreenTexts())
                        Console.WriteLine("[screen] " + text);
                    break;
                case "quit":
                    EngineHost.Quit();
                    return false;
                default:
                    Console.WriteLine("[host] unknown command " + words[0]);
                    break;
            }
            return true;
        }

        static float Number(string[] words, int index, float fallback)
        {
            float value;
            // Invariant culture makes "0.5" parse the same on every locale; a bad or missing word
            // returns the fallback.
            return words.Length > index && float.TryParse(words[index], NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : fallback;
        }

        /// <summary>Taps the active object of that name (or path), then lets a frame pass.</summary>
        static void Tap(string name)
        {
            // GameObject.Find returns only active objects and accepts a '/' path.
            GameObject target = GameObject.Find(name);
            if (target == null)
            {
                Console.WriteLine("[host] nothing active named " + name);
                return;
            }
            EngineHost.Tap(target);
            EngineHost.Frame();
        }

        /// <summary>A one-finger touch from the screen's centre, a fifth of the screen's height in that direction.</summary>
        static void Swipe(string direction)
        {
            Vector2 way;
            switch (direction)
            {
                case "up": way = new Vector2(0f, 1f); break;
                case "down": way = new Vector2(0f, -1f); break;
                case "left": way = new Vector2(-1f, 0f); break;
                case "right": way = new Vector2(1f, 0f); break;
                default:
                    Console.WriteLine("[host] swipe up, down, left or right");
                    return;
            }
            // On a screen 1000 pixels high, the swipe ends 200 pixels from the centre, and the
            // middle step is at 100.
            Vector2 end = kScreenCentre + way * (Screen.height * 0.2f);
            EngineHost.SetTouch(kScreenCentre, TouchPhase.Began);
            EngineHost.Frame();
            EngineHost.SetTouch(Vector2.Lerp(kScreenCentre, end, 0.5f), TouchPhase.Moved);
            EngineHost.Frame();
            EngineHost.SetTouch(end, TouchPhase.Moved);
            EngineHost.Frame();
            EngineHost.SetTouch(end, TouchPhase.Ended);
            EngineHost.Frame();
            // The extra frame lets scripts react to the Ended touch before the next command.
            EngineHost.Frame();
        }

        static void Touch(Vector2 position)
        {
            // Began and Ended at the same point, with a frame after each, make a tap with no
            // movement.
            EngineHost.SetTouch(position, TouchPhase.Began);
            EngineHost.Frame();
            EngineHost.SetTouch(position, TouchPhase.Ended);
            EngineHost.Frame();
        }
    }
}
