using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Fruitomation.Game;
using Fruitomation.Game.Items;
using Fruitomation.Global;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Fruitomation.Example
{
    /// <summary>
    /// Boots the game and plays it from typed commands, doing the engine's part: input, frames and the screen.
    /// </summary>
    public static class Commands
    {
        public static bool HasQuit { get; private set; }

        public static void Start(string dataPath)
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            HasQuit = false;
            Application.persistentDataPath = dataPath;
            Scenes.Register();
            Engine.Boot("MainMenu");
        }

        /// <summary>
        /// Runs one command and answers the lines it prints.
        /// </summary>
        public static IEnumerable<string> Run(string command)
        {
            var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return Array.Empty<string>();
            }

            var arguments = words[1..];
            switch (words[0])
            {
                case "click":
                    return Click(arguments);
                case "mouse" when arguments.Length == 2 && float.TryParse(arguments[0], out var x) && float.TryParse(arguments[1], out var y):
                    Input.mousePosition = new Vector3(x, y, 0);
                    return Array.Empty<string>();
                case "down":
                case "up":
                    Input.SetMouseButton(words[0] == "down");
                    return Array.Empty<string>();
                case "key" when arguments.Length == 1 && Enum.TryParse<KeyCode>(arguments[0], true, out var key):
                    Input.PressKey(key);
                    return Array.Empty<string>();
                case "wait" when arguments.Length == 1 && int.TryParse(arguments[0], out var frames):
                    Engine.RunFrames(frames);
                    return Array.Empty<string>();
                case "show":
                    return Show();
                case "quit":
                    Engine.Quit();
                    HasQuit = true;
                    return Array.Empty<string>();
                default:
                    return new[] { $"unknown command: {command}" };
            }
        }

        /// <summary>
        /// Clicks the Nth active, interactable button whose object name or label's first line is the label.
        /// </summary>
        private static IEnumerable<string> Click(string[] arguments)
        {
            var count = 1;
            if (arguments.Length > 1 && int.TryParse(arguments[^1], out var given))
            {
                count = given;
                arguments = arguments[..^1];
            }
            var label = string.Join(' ', arguments);
            var matches = UnityEngine.Object.FindObjectsOfType<Button>()
                .Where(b => b.enabled && b.interactable && (b.name == label || FirstLine(b.gameObject.GetComponentInChildren<Text>()) == label))
                .ToList();
            if (count < 1 || matches.Count < count)
            {
                return new[] { $"no button: {label}" };
            }
            matches[count - 1].onClick.Invoke();
            return Array.Empty<string>();
        }

        private static string FirstLine(Text text) => text?.text.Split('\n')[0];

        private static IEnumerable<string> Show()
        {
            yield return $"scene {SceneManager.GetActiveScene().name}";
            yield return $"state {GameStateController.State}";
            yield return $"money {MoneyController.Current:F1}";
            yield return $"cursor {(Cursor.visible ? "shown" : "hidden")}";
            foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled))
            {
                yield return $"text {text.name}: {text.text.Replace("\n", " | ")}";
            }
            foreach (var building in UnityEngine.Object.FindObjectsOfType<Building>())
            {
                yield return $"building {building.name} {building.GridPosition.x},{building.GridPosition.y}{(building.IsFlipped ? " flipped" : "")}";
            }
            foreach (var item in UnityEngine.Object.FindObjectsOfType<ItemBehaviour>())
            {
                var position = item.transform.position;
                yield return $"item {item.CurrentType} {Scenes.Get(item, "InternalItemValue"):F1} {(int)Math.Round(position.x)},{(int)Math.Round(position.y)}";
            }
        }
    }
}
