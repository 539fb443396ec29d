using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The player's input, one line at a time, and what the screen shows. Program reads these lines from
    /// standard input; tests call the same methods.
    ///
    /// A click finds the shown, active object with that name, or a clickable one whose label reads so;
    /// when several match, the one on the screen drawn last (on top) wins, and UI wins over board parts;
    /// nothing behind an opaque screen (a full-screen menu, the fader) can be clicked.
    /// Only what can be clicked counts: the pointer enters it and is pressed, as the mouse moves onto it;
    /// then a Button or Toggle gets OnPointerClick as the UI sends it; else any pointer click handler
    /// (a level tile) gets it; else a board part's own button (a wire's cut button);
    /// else an object with a collider gets OnMouseDown and OnMouseUp as a mouse click on it (the mouse button
    /// held between them, for one frame).
    /// After an action, frames run until the screens have not changed for QuietSeconds of game time (at
    /// most MaxSettleSeconds); the board ticks meanwhile.
    /// </summary>
    public static class Player
    {
        public const float QuietSeconds = 1.1f;
        public const float MaxSettleSeconds = 10f;

        public const string Help =
            "Commands: click NAME | press KEY | type FIELD TEXT | wait SECONDS | look | help\n" +
            "  click a button, toggle, level tile or board part by the name shown in [brackets] (or its label);\n" +
            "  press a key by its name (Escape, Space, F3, F5...); type into a form field; wait lets time pass.\n";

        /// <summary>Starts as the player does: the build list, the MetaGame scene, frames until the main menu is up.</summary>
        public static void Start(bool editor = false)
        {
            Host.IsEditor = editor;
            Host.MousePosition = new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0);
            Scenes.RegisterAll();
            Host.LoadFirstScene(0);
            Settle();
        }

        /// <summary>Runs one input line and returns what the screen shows after it.</summary>
        public static string Do(string line)
        {
            line = (line ?? "").Trim();
            int space = line.IndexOf(' ');
            string command = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            string note = "";
            switch (command)
            {
                case "":
                case "look":
                    break;
                case "click":
                    if (!Click(rest)) note = "There is nothing called \"" + rest + "\" to click.\n";
                    break;
                case "press":
                    if (Enum.TryParse(rest, true, out KeyCode key) && Enum.IsDefined(key) && key != KeyCode.None) Press(key);
                    else note = "There is no key called \"" + rest + "\".\n";
                    break;
                case "type":
                    var field = ShownObjects().Select(go => go.GetComponent<InputField>()).Where(f => f != null)
                        .Select(f => f.name).Where(n => rest.Equals(n, StringComparison.OrdinalIgnoreCase)
                            || rest.StartsWith(n + " ", StringComparison.OrdinalIgnoreCase))
                        .OrderByDescending(n => n.Length).FirstOrDefault();
                    if (field == null) note = "There is no field to type into in \"" + rest + "\".\n";
                    else Type(field, rest.Substring(field.Length).Trim());
                    break;
                case "wait":
                    if (float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) && seconds >= 0) Wait(seconds);
                    else note = "Wait how many seconds?\n";
                    break;
                case "help":
                    note = Help;
                    break;
                default:
                    note = "Unknown command \"" + command + "\".\n" + Help;
                    break;
            }
            return note + Screen();
        }

        /// <summary>Clicks the object of this name (see the class notes); false when there is nothing to click.</summary>
        public static bool Click(string name)
        {
            var target = Find(name);
            if (target == null) return false;
            Send(target);
            Settle();
            return true;
        }

        public static void Press(KeyCode key)
        {
            Host.PressKey(key);
            Settle();
        }

        /// <summary>Types into the shown input field of this name; false when there is none.</summary>
        public static bool Type(string field, string text)
        {
            var input = ShownObjects().Where(go => go.name.Equals(field, StringComparison.OrdinalIgnoreCase))
                .Select(go => go.GetComponent<InputField>()).FirstOrDefault(f => f != null && f.IsInteractable());
            if (input == null) return false;
            input.text = text;
            Host.Step();
            return true;
        }

        public static void Wait(float seconds)
        {
            Host.Run(seconds);
        }

        /// <summary>What the screen shows: the board (lit LEDs, displays, parts to click), then each screen shown, back to front.</summary>
        public static string Screen()
        {
            var text = new StringBuilder();
            if (!ShownScreens().Any(s => s.Opaque))
                foreach (var circuit in UnityEngine.Object.FindObjectsOfType<Circuit>()) BoardText(circuit, text);
            text.Append(Screens(true));
            if (Host.QuitRequested) text.AppendLine("(the game has quit)");
            return text.ToString();
        }

        // ---- steps ----

        /// <summary>Runs frames until the screens stay the same for QuietSeconds (at most MaxSettleSeconds), or the game quits.</summary>
        static void Settle()
        {
            string last = Signature();
            float quiet = 0, elapsed = 0;
            do
            {
                Host.Step();
                elapsed += Host.DefaultDeltaTime;
                string now = Signature();
                if (now == last) quiet += Host.DefaultDeltaTime;
                else
                {
                    last = now;
                    quiet = 0;
                }
            }
            while (quiet < QuietSeconds - 1e-4f && elapsed < MaxSettleSeconds && !Host.QuitRequested);
        }

        /// <summary>The screens without what moves on its own (scrolling, the board's clock and displays).</summary>
        static string Signature()
        {
            return string.Join(",", UnityEngine.Object.FindObjectsOfType<Circuit>().Select(c => c.gameObject.scene.name)) + Screens(false);
        }

        // ---- finding and clicking ----

        static IEnumerable<GameObject> ShownObjects()
        {
            return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(Shown);
        }

        /// <summary>Active, and every screen above it (itself included) shows.</summary>
        static bool Shown(GameObject go)
        {
            if (!go.activeInHierarchy) return false;
            for (var t = go.transform; t != null; t = t.parent)
            {
                var screen = t.GetComponent<ScreenTitle>();
                if (screen != null && !screen.Visible) return false;
            }
            return true;
        }

        /// <summary>The shown object of that name or label that can be clicked, on the screen drawn last (none behind an opaque screen).</summary>
        static GameObject Find(string name)
        {
            name = name.Trim();
            var screens = TitledScreens();
            var shown = ShownScreens();
            int floor = shown.Count > 0 && shown[0].Opaque ? screens.IndexOf(shown[0]) : -1;
            GameObject best = null;
            int bestRank = int.MinValue;
            foreach (var go in ShownObjects())
            {
                bool matches = go.name.Equals(name, StringComparison.OrdinalIgnoreCase)
                    || (Clickable(go) && Label(go).Equals(name, StringComparison.OrdinalIgnoreCase));
                if (!matches || (!Clickable(go) && CutButton(go) == null && Collider(go) == null)) continue;
                var screen = go.GetComponentInParent<ScreenTitle>();
                while (screen != null && string.IsNullOrEmpty(screen.Title)) screen = screen.transform.parent?.GetComponentInParent<ScreenTitle>();
                int rank = screen == null ? -1 : screens.IndexOf(screen);
                if (rank >= floor && rank > bestRank)
                {
                    best = go;
                    bestRank = rank;
                }
            }
            return best;
        }

        static bool Clickable(GameObject go)
        {
            return go.GetComponent<Selectable>() != null || go.GetComponent<IPointerClickHandler>() != null;
        }

        /// <summary>A board part's own button (a wire's cut button).</summary>
        static Button CutButton(GameObject go)
        {
            return go.GetComponent<CircuitElement>() == null ? null : go.GetComponentsInChildren<Button>().FirstOrDefault();
        }

        static Collider Collider(GameObject go)
        {
            var collider = go.GetComponent<Collider>();
            return collider != null && collider.enabled ? collider : null;
        }

        static GameObject s_Hovered;

        /// <summary>As the mouse does: the pointer leaves what it was over and enters this, is pressed, then clicks.</summary>
        static void Send(GameObject go)
        {
            var data = new PointerEventData();
            if (s_Hovered != go)
            {
                if (s_Hovered != null) foreach (var exit in s_Hovered.GetComponents<IPointerExitHandler>()) exit.OnPointerExit(data);
                s_Hovered = go;
                foreach (var enter in go.GetComponents<IPointerEnterHandler>()) enter.OnPointerEnter(data);
            }
            foreach (var down in go.GetComponents<IPointerDownHandler>()) down.OnPointerDown(data);
            var click = go.GetComponent<IPointerClickHandler>() ?? CutButton(go);
            if (click != null)
            {
                click.OnPointerClick(data);
                return;
            }
            Host.MouseHeld = true;
            Host.SendMouse(go, "OnMouseDown");
            Host.Step();
            Host.SendMouse(go, "OnMouseUp");
            Host.MouseHeld = false;
        }

        // ---- what the screen shows ----

        static List<ScreenTitle> TitledScreens()
        {
            return UnityEngine.Object.FindObjectsOfType<ScreenTitle>().Where(s => !string.IsNullOrEmpty(s.Title)).ToList();
        }

        /// <summary>The titled screens that show, from the last opaque one on (what is behind it is hidden).</summary>
        static List<ScreenTitle> ShownScreens()
        {
            var shown = TitledScreens().Where(s => Shown(s.gameObject)).ToList();
            return shown.Skip(Math.Max(0, shown.FindLastIndex(s => s.Opaque))).ToList();
        }

        static string Screens(bool withScroll)
        {
            var text = new StringBuilder();
            foreach (var screen in ShownScreens())
            {
                text.AppendLine("== " + screen.Title + " ==");
                var items = new List<KeyValuePair<bool, string>>();
                Walk(screen.transform, true, items, withScroll);
                for (int i = 0; i < items.Count; i++)
                {
                    if (!items[i].Key)
                    {
                        text.AppendLine("  " + items[i].Value.Replace("\n", "\n  "));
                        continue;
                    }
                    var line = new List<string>();
                    for (; i < items.Count && items[i].Key; i++) line.Add(items[i].Value);
                    i--;
                    text.AppendLine("  " + string.Join(" ", line));
                }
            }
            return text.ToString();
        }

        /// <summary>Texts (Key false) and clickables (Key true) under a screen, in hierarchy order.</summary>
        static void Walk(Transform node, bool isRoot, List<KeyValuePair<bool, string>> items, bool withScroll)
        {
            var go = node.gameObject;
            if (!go.activeInHierarchy) return;
            var screen = go.GetComponent<ScreenTitle>();
            if (!isRoot && screen != null && (!string.IsNullOrEmpty(screen.Title) || !screen.Visible)) return;

            var tile = go.GetComponent<LevelSelectImage>();
            if (tile != null)
            {
                string[] states = { "locked", "next", "solved" };
                int state = go.GetComponent<Animator>().GetInteger("SolveState");
                items.Add(Item(true, "[" + Label(go) + ": " + (state >= 0 && state < 3 ? states[state] : "?") + "]"));
                return;
            }
            var bar = go.GetComponent<LevelProgressBar>();
            if (bar != null)
            {
                var segments = go.GetComponentsInChildren<Image>().Where(i => i.transform.parent == node && i.name != "Progress Background")
                    .Select(i => i.color == Color.yellow ? "done" : i.color == Color.green ? "now" : "to do");
                items.Add(Item(false, "Progress: " + string.Join(", ", segments)));
                return;
            }
            if (go.GetComponent<ProgressSection>() != null)
                items.Add(Item(false, "(" + (ProgressSection.State)go.GetComponent<Animator>().GetInteger("State") + ")"));

            var selectable = go.GetComponent<Selectable>();
            if (selectable != null)
            {
                items.Add(Item(true, Describe(selectable)));
                return;
            }
            var label = go.GetComponent<Text>();
            if (label != null && label.text.Trim().Length > 0) items.Add(Item(false, label.text.Trim()));

            for (int i = 0; i < node.childCount; i++) Walk(node.GetChild(i), false, items, withScroll);

            var credits = go.GetComponent<CreditScreen>();
            if (credits != null && withScroll)
                items.Add(Item(false, "(scrolled " + Mathf.RoundToInt((1 - go.GetComponent<ScrollRect>().verticalNormalizedPosition) * 100) + "%)"));
        }

        static KeyValuePair<bool, string> Item(bool clickable, string text)
        {
            return new KeyValuePair<bool, string>(clickable, text);
        }

        static string Describe(Selectable selectable)
        {
            string name = selectable.name, state;
            if (selectable is Toggle toggle) state = toggle.isOn ? "on" : "off";
            else if (selectable is InputField field) state = "\"" + field.text + "\"";
            else
            {
                state = Label(selectable.gameObject);
                if (state.Length == 0 || state.Equals(name, StringComparison.OrdinalIgnoreCase)) state = null;
            }
            return "[" + name + (state == null ? "" : ": " + state) + (selectable.IsInteractable() ? "" : " (disabled)") + "]";
        }

        /// <summary>The first text under the object (a button's label, a tile's level name).</summary>
        static string Label(GameObject go)
        {
            return go.GetComponentsInChildren<Text>().Select(t => t.text.Trim()).FirstOrDefault(t => t.Length > 0) ?? "";
        }

        static void BoardText(Circuit circuit, StringBuilder text)
        {
            text.AppendLine("== Board: " + circuit.gameObject.scene.name
                + (circuit.Heartbeats ? "" : " (clock stopped)") + (circuit.FastForward ? " (fast forward)" : "") + " ==");
            var lit = circuit.GetComponentsInChildren<Led>().Where(l => l.OutputState).Select(l => l.name).ToList();
            text.AppendLine("  Lit: " + (lit.Count == 0 ? "none" : string.Join(", ", lit)));
            foreach (var box in circuit.GetComponentsInChildren<DetonationBox>())
                text.AppendLine("  " + box.name + ": " + Display(box) + " (" + box.CurrentState + ")");
            foreach (var timer in circuit.GetComponentsInChildren<Timer>())
                text.AppendLine("  " + timer.name + ": " + Display(timer));
            foreach (var detonator in circuit.GetComponentsInChildren<Detonator>())
                text.AppendLine("  " + detonator.name + ": " + (detonator.Detonated ? "DETONATED" : detonator.Powered ? "armed" : "off"));
            var parts = new List<string>();
            foreach (var part in circuit.GetComponentsInChildren<CircuitElement>())
            {
                if (part is Switch flip) parts.Add("[" + part.name + ": " + (flip.State ? "on" : "off") + "]");
                else if (part is Wire wire && wire.Cutable) parts.Add("[" + part.name + (wire.IsCut ? ": cut" : "") + "]");
                else if (part.GetComponent<Collider>() != null) parts.Add("[" + part.name + "]");
            }
            if (parts.Count > 0) text.AppendLine("  " + string.Join(" ", parts));
            int currents = circuit.GetComponentsInChildren<Trace>().Count(t => t.transform.FindChild("CurrentMesh")?.gameObject.activeSelf == true);
            if (currents > 0) text.AppendLine("  Current shown on " + currents + " trace" + (currents == 1 ? "" : "s"));
        }

        /// <summary>A part's display: the text mesh among its children.</summary>
        static string Display(Component part)
        {
            var display = part.GetComponentsInChildren<TextMesh>().FirstOrDefault();
            return display == null || display.text.Length == 0 ? "--:--" : display.text;
        }
    }
}
