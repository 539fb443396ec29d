using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The level scenes, one method each: a board of real parts (its clock stopped until the level script
    /// starts it) and the level script on an object tagged "GameScript". The stand-in calls them while the
    /// scene loads. Durations are short; the "Long timers" option makes them five times longer.
    /// </summary>
    public static class LevelScenes
    {
        /// <summary>
        /// Tutorial: a battery feeds four LEDs through four cuttable wires. Won by cutting the four wires
        /// ("Wire 1".."Wire 4") and following the tutorial ("Next"); its script has no way to lose.
        /// </summary>
        public static void WiresIntro()
        {
            var board = NewBoard("Wires Board");
            var battery = board.Add<Battery>("Battery");
            var pin = board.Add<Pin>("Pin");
            var trace = board.Trace(battery, pin);
            var wires = Enumerable.Range(1, 4).Select(i => board.Wire(pin, board.Add<Led>("LED " + i), name: "Wire " + i)).ToArray();

            var overlay = new GameObject("Wires Overlay");
            overlay.AddComponent<RectTransform>();
            var marker = new GameObject("Bottom Marker");
            marker.AddComponent<RectTransform>();
            marker.transform.SetParent(overlay.transform, false);
            var box = new GameObject("Wire Box");
            box.transform.SetParent(overlay.transform, false);
            box.AddComponent<Animator>();
            box.AddComponent<ScreenTitle>().Title = "Wire Box";
            var hint = new GameObject("Wire Box Text");
            hint.transform.SetParent(box.transform, false);
            hint.AddComponent<Text>().text = "These are the wires.";

            var script = Script<global::WiresIntro>();
            script.Board = board.Circuit;
            script.Wires = wires;
            script.WireBox = box.AddComponent<TutorialSquare>();
            script.BottomMarker = marker.GetComponent<RectTransform>();
            script.Traces = new[] { trace };
            Finish(board);
        }

        /// <summary>
        /// A detonation box counting 6 s once powered. Won by flipping "Switch 1" and "Switch 2": the AND gate
        /// lights the box's "Disarm LED". Lost when the count ends, or by flipping "Switch 3", which lights
        /// the box's "Detonate LED".
        /// </summary>
        public static void FirstBombWithAndGates()
        {
            var board = NewBoard("And Gates Board");
            var power = Power(board);
            var box = board.Add<DetonationBox>("Detonation Box");
            var powerLed = board.Add<Led>("Power LED", box.transform);
            var disarmLed = board.Add<Led>("Disarm LED", box.transform);
            var detonateLed = board.Add<Led>("Detonate LED", box.transform);
            box.Set("_Duration", 6).Set("_FastBeepDuration", 2).Set("_PowerLed", powerLed)
                .Set("_DisarmLeds", new[] { disarmLed }).Set("_DetonateLed", detonateLed);
            board.Trace(power, powerLed);

            var switches = Enumerable.Range(1, 3).Select(i => board.Add<Switch>("Switch " + i)).ToArray();
            foreach (var flip in switches) board.Trace(power, flip);
            var and = board.Add<AndGate>("AND Gate");
            board.Trace(switches[0], and, 0);
            board.Trace(switches[1], and, 1);
            board.Trace(and, disarmLed);
            board.Trace(switches[2], detonateLed);

            var script = Script<global::FirstBombWithAndGates>();
            script.Board = board.Circuit;
            script.Detonator = box;
            Finish(board);
        }

        /// <summary>
        /// A race of two timers on a 1 Hz crystal: the "Fuse Timer" (8 s) lights the detonator's "Detonate
        /// LED" when it ends; the "Disarm Timer" (3 s) counts only while the "Clock Switch" is on. Won by
        /// flipping the Clock Switch early (the Disarm Timer ends first); lost by waiting.
        /// </summary>
        public static void ClockBomb2()
        {
            var board = NewBoard("Clock Board");
            var power = Power(board);
            var detonator = Detonator(board, power, out var detonateLed);
            var crystal = board.Add<Crystal>("Crystal");
            var clock = board.Add<Pin>("Clock");
            board.Trace(power, crystal);
            board.Trace(crystal, clock);

            var disarm = board.Add<Timer>("Disarm Timer").Set("_Duration", 3);
            var clockSwitch = board.Add<Switch>("Clock Switch");
            board.Trace(power, disarm, 0);
            board.Trace(clock, clockSwitch);
            board.Trace(clockSwitch, disarm, 1);
            board.Trace(disarm, board.Add<Led>("Disarmed LED"));

            var fuse = board.Add<Timer>("Fuse Timer").Set("_Duration", 8);
            board.Trace(power, fuse, 0);
            board.Trace(clock, fuse, 1);
            board.Trace(fuse, detonateLed);

            var script = Script<global::ClockBomb2>();
            script.Board = board.Circuit;
            script.Detonator = detonator;
            script.Timer = disarm;
            Finish(board);
        }

        /// <summary>
        /// A 1 Hz crystal clocks the "Fuse Timer" (6 s) through the "Red Wire"; the "Blue Wire" holds an
        /// inverter low. Either the fuse ending or the inverter going high lights the detonator's "Detonate
        /// LED" (through an OR gate). Won by cutting the Red Wire; lost by waiting or by cutting the Blue Wire.
        /// </summary>
        public static void ClockBomb()
        {
            var board = NewBoard("Red Wire Board");
            var power = Power(board);
            var detonator = Detonator(board, power, out var detonateLed);
            var fuse = board.Add<Timer>("Fuse Timer").Set("_Duration", 6);
            var crystal = board.Add<Crystal>("Crystal");
            board.Trace(power, crystal);
            board.Trace(power, fuse, 0);
            var redWire = board.Wire(crystal, fuse, 1, name: "Red Wire");

            var or = board.Add<OrGate>("OR Gate");
            var inverter = board.Add<Inverter>("Inverter");
            board.Wire(power, inverter, name: "Blue Wire");
            board.Trace(fuse, or, 0);
            board.Trace(inverter, or, 1);
            board.Trace(or, detonateLed);

            var script = Script<global::ClockBomb>();
            script.Board = board.Circuit;
            script.Detonator = detonator;
            script.RedWire = redWire;
            Finish(board);
        }

        // ---- the pieces every board has ----

        static Board NewBoard(string name)
        {
            var board = new Board(name);
            board.Circuit.Set("_Heartbeats", false);
            return board;
        }

        /// <summary>A battery and the pin that hands its power to the rest of the board.</summary>
        static Pin Power(Board board)
        {
            var pin = board.Add<Pin>("Power");
            board.Trace(board.Add<Battery>("Battery"), pin);
            return pin;
        }

        /// <summary>A detonator whose "Power LED" is fed by the power pin; the caller feeds its "Detonate LED".</summary>
        static Detonator Detonator(Board board, Pin power, out Led detonateLed)
        {
            var detonator = board.Add<Detonator>("Detonator");
            var powerLed = board.Add<Led>("Power LED", detonator.transform);
            detonateLed = board.Add<Led>("Detonate LED", detonator.transform);
            detonator.Set("_PowerLed", powerLed).Set("_DetonateLed", detonateLed);
            board.Trace(power, powerLed);
            return detonator;
        }

        /// <summary>The level script on its own object tagged "GameScript"; a bomb shows the win screen.</summary>
        static T Script<T>() where T : GameScriptBehaviour
        {
            var go = new GameObject("Level Script") { tag = "GameScript" };
            var script = go.AddComponent<T>();
            if (!(script is global::WiresIntro)) script.Set("_DisplayWinScreen", true);
            return script;
        }

        /// <summary>
        /// As the scene file would leave the board: a silent clip in each part's empty sound slot, a current
        /// mesh on each trace (shown by "Show currents"), a collider on each part clicked with the mouse;
        /// then the board wakes with the scene.
        /// </summary>
        static void Finish(Board board)
        {
            var clip = MetaGameScene.Sound("Part Sound");
            foreach (var part in board.Root.GetComponentsInChildren<CircuitElement>(true))
            {
                for (var type = part.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.FieldType == typeof(AudioClip) && (AudioClip)field.GetValue(part) == null)
                            field.SetValue(part, clip);
                        else if (field.FieldType == typeof(AudioClip[]) && ((AudioClip[])field.GetValue(part)).Length == 0)
                            field.SetValue(part, new[] { clip });
                    }
                }
                if (part is Trace)
                {
                    var mesh = new GameObject("CurrentMesh");
                    mesh.transform.SetParent(part.transform, false);
                    mesh.AddComponent<MeshRenderer>().sharedMaterial = new Material("Current");
                }
                if (part is Switch || part is PushButton)
                    part.gameObject.AddComponent<BoxCollider>();
            }
            board.Activate();
        }
    }
}
