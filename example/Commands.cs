// The typed commands, run on the player loop: click <Component>.<Method> [argument] (a method of the
// active instance, or a Button field of it, as the scene's button would call it; a Toggle field
// flips, a Slider field moves to the argument), click <GameObject> [n] (a Button of the scene that
// the inspector wired, a disabled one refuses; or a Toggle, the n-th of that name), type
// <Component>.<field> <text> (an input field), show (every active screen with its texts),
// wait <seconds>, quit.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using ValbeLia.UI;

namespace Example
{
    public static class Commands
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        // Returns the seconds to wait before the next command.
        public static float Run(string line)
        {
            var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return 0;
            switch (words[0])
            {
                case "click":
                    Click(words[1], words.Length > 2 ? words[2] : null);
                    break;
                case "type":
                    ((InputField)Field(words[1])).text = words[2];
                    break;
                case "show":
                    Console.Write(Show());
                    break;
                case "wait":
                    return float.Parse(words[1], CultureInfo.InvariantCulture);
                case "quit":
                    Application.Quit();
                    break;
                default:
                    Console.WriteLine("Commands: click <Component>.<Method> [argument], click <GameObject>, type <Component>.<field> <text>, show, wait <seconds>, quit");
                    break;
            }
            return 0;
        }

        static void Click(string target, string argument)
        {
            var field = target.Contains('.') ? Field(target) : null;
            if (field is Toggle toggle)
            {
                toggle.isOn = !toggle.isOn;
                return;
            }
            if (field is Slider slider)
            {
                slider.value = float.Parse(argument, CultureInfo.InvariantCulture);
                return;
            }
            // A toggle flips as a tap flips it, unless it is off limits; of toggles with one name,
            // the argument picks the n-th.
            var toggles = target.Contains('.') ? new Toggle[0]
                : UnityEngine.Object.FindObjectsOfType<Toggle>().Where(t => t.name == target && t.isActiveAndEnabled).ToArray();
            if (toggles.Length > 0)
            {
                var named = toggles[argument == null ? toggles.Length - 1 : int.Parse(argument) - 1];
                if (named.interactable)
                    named.isOn = !named.isOn;
                return;
            }
            var button = target.Contains('.') ? field as Button
                : UnityEngine.Object.FindObjectsOfType<Button>().LastOrDefault(b => b.name == target && b.isActiveAndEnabled)
                ?? throw new ArgumentException("No active " + target);
            if (!target.Contains('.') && !button.interactable)
                throw new ArgumentException(target + " is disabled");
            if (button != null)
            {
                button.onClick.Invoke();
                return;
            }
            var script = Member(target);
            var method = script.GetType().GetMethod(Name(target), Members);
            var parameters = method.GetParameters();
            method.Invoke(script, parameters.Length == 0 ? null : new[] { Argument(parameters[0].ParameterType, argument, script) });
        }

        static object Argument(Type type, string text, MonoBehaviour script)
        {
            if (type == typeof(GameObject))
                return text == null ? script.gameObject : GameObject.Find(text);
            return type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        // The active instance of the component named before the dot (the newest, e.g. of message boxes).
        static MonoBehaviour Member(string target)
        {
            string component = target.Substring(0, target.LastIndexOf('.'));
            var script = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().LastOrDefault(b => b.GetType().Name == component && b.isActiveAndEnabled);
            if (script == null)
                throw new ArgumentException("No active " + component);
            return script;
        }

        static object Field(string target)
        {
            var script = Member(target);
            return script.GetType().GetField(Name(target), Members)?.GetValue(script);
        }

        static string Name(string target)
        {
            return target.Substring(target.LastIndexOf('.') + 1);
        }

        // The screen: each active screen under the UI root that shows something, with its texts and bars.
        public static string Show()
        {
            var screen = new StringBuilder();
            if (Scenes.UI)
                foreach (Transform child in Scenes.UI)
                    if (child.gameObject.activeInHierarchy && child.GetComponentsInChildren<Graphic>().Any(g => g.enabled))
                    {
                        screen.AppendLine("[" + child.name + "]");
                        Texts(child, screen);
                    }
            return screen.ToString();
        }

        static void Texts(Transform parent, StringBuilder screen)
        {
            foreach (Transform child in parent)
            {
                if (!child.gameObject.activeSelf)
                    continue;
                var text = child.GetComponent<Text>();
                var bar = child.GetComponent<ProgressBar>();
                if (text != null && text.enabled && text.text != "")
                    screen.AppendLine("  " + child.name + ": " + text.text.Replace("\n", "\n    "));
                if (bar != null)
                    screen.AppendLine("  " + child.name + ": " + Mathf.RoundToInt(bar.Value * 100) + "%");
                var toggle = child.GetComponent<Toggle>();
                if (toggle != null)
                    screen.AppendLine("  " + child.name + ": " + (toggle.isOn ? "on" : "off"));
                var slider = child.GetComponent<Slider>();
                if (slider != null)
                    screen.AppendLine("  " + child.name + ": " + slider.value.ToString(CultureInfo.InvariantCulture));
                var input = child.GetComponent<InputField>();
                if (input != null)
                    screen.AppendLine("  " + child.name + ": " + input.text);
                // A multiline text's lines repeat its text.
                if (child.GetComponent<CustomMultilineText>() == null)
                    Texts(child, screen);
            }
        }
    }
}
