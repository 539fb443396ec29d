/*
 * Plays level scripts through LevelTest's generic Play, reached by reflection when the type comes
 * from test data, and reads the scripts' public pin fields by name through Field. Most tests pass
 * Play a callback that adds an AudioSource or drives pins before the level runs, then advance time
 * with Do or Host and compare Result or the current scene. SwitchedLed builds a clickable switch
 * circuit that "click Switch" later closes. It feeds RotaryMaze's out LED, and it is also the
 * element the last theory waits on.
 */
using System;
using System.Reflection;
using Example;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Game.Tests
{
    /// <summary>Levels won by a pin or an LED of their board, and levels whose scene ends them once its elements are on.</summary>
    public class LevelPinTests : LevelTest
    {
        /// <summary>
        /// Reads a public field by name and casts it; a wrong name or type makes the test throw.
        /// </summary>
        static T Field<T>(object script, string name) { return (T)script.GetType().GetField(name).GetValue(script); }

        static GameScriptBehaviour Play(Type type, Action<Board, GameScriptBehaviour> wire)
        {
            return (GameScriptBehaviour)typeof(LevelTest).GetMethod("Play", BindingFlags.NonPublic | BindingFlags.Static)
                .MakeGenericMethod(type).Invoke(null, new object[] { wire });
        }

        /// <summary>A battery through a clickable "Switch" to an LED.</summary>
        static Led SwitchedLed(Board board, CircuitElement source = null)
        {
            var flip = board.Add<Switch>("Switch");
            // The BoxCollider is what lets "click Switch" hit the switch.
            flip.gameObject.AddComponent<BoxCollider>();
            // With no source given, a new battery powers the switch.
            board.Trace(source ?? board.Add<Battery>("Battery"), flip);
            return board.Connect(flip, board.Add<Led>("Led"));
        }

        [Theory]
        [InlineData(typeof(RotaryBomb), true)]
        [InlineData(typeof(RotaryBomb), false)]
        [InlineData(typeof(CutWireXORBomb), true)]
        [InlineData(typeof(CutWireXORBomb), false)]
        public void TheDisarmPinWinsAndTheDetonatePinLoses(Type type, bool disarm)
        {
            ControlablePin disarmDrive = null, detonateDrive = null;
            var script = Play(type, (board, s) =>
            {
                s.gameObject.AddComponent<AudioSource>();
                disarmDrive = Drive(board, Field<Pin>(s, "DisarmPin"));
                detonateDrive = Drive(board, Field<Pin>(s, "DetonatePin"));
            });
            // After five seconds with neither pin driven there is no result, and ArmedPin is still
            // high.
            Do("wait 5");
            Assert.Null(Result);
            Assert.True(Field<ControlablePin>(script, "ArmedPin").OutputState);
            (disarm ? disarmDrive : detonateDrive).SetState(true);
            // Only the pin for this case is set high, and 0.3 s is enough for the result to
            // follow.
            Do("wait 0.3");
            Assert.Equal(disarm ? WinLoseState.Win : WinLoseState.Lose, Result);
            // Exactly one of DisarmedPin and ArmedPin ends high: DisarmedPin on a win, ArmedPin on
            // a loss.
            Assert.Equal(disarm, Field<ControlablePin>(script, "DisarmedPin").OutputState);
            Assert.Equal(!disarm, Field<ControlablePin>(script, "ArmedPin").OutputState);
        }

        [Fact]
        public void CutWireXORBombsWireCanBeCutOnlyAfterTheAgentsThreeWarnings()
        {
            var script = Play<CutWireXORBomb>((board, s) => s.gameObject.AddComponent<AudioSource>());
            Do("wait 2");
            // The warnings appear in this order, and the wire stays uncuttable until the third one
            // has been skipped.
            foreach (var warning in new[] { "a way to DISARM", "cut one of those wires", "cut the wrong wire" })
            {
                Assert.False(script.Wire.Cutable);
                Assert.Contains(warning, Do("look"));
                Do("click Agent Dialog Skip");
            }
            Assert.True(script.Wire.Cutable);
        }

        [Fact]
        public void LatchBomb3ClocksItsSignalOutAndWinsOnItsDisarmPin()
        {
            ControlablePin disarm = null;
            var script = Play<LatchBomb3>((board, s) =>
            {
                s.gameObject.AddComponent<AudioSource>();
                disarm = Drive(board, s.DisarmPin);
            });
            var seen = new bool[2];
            // Thirty 0.1 s steps cover three seconds. Index 1 records a high clock and index 0 a
            // low one, so both being true shows the clock toggled.
            for (int i = 0; i < 30; i++)
            {
                Host.Run(0.1f);
                seen[script.ClockPin.OutputState ? 1 : 0] = true;
            }
            Assert.Equal(new[] { true, true }, seen);
            Assert.Null(Result);
            disarm.SetState(true);
            Do("wait 0.5");
            Assert.Equal(WinLoseState.Win, Result);
            Assert.True(script.DisarmedPin.OutputState);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void RotaryMazeIsWonOnceItsSignalLightsTheOutLedWithOrWithoutItsPrompt(bool closePrompt)
        {
            // The serial box gets an Animator so the test can read its Visible flag after the win.
            var square = new GameObject("Serial Box", typeof(Animator), typeof(FollowTransform)).AddComponent<TutorialSquare>();
            Play<RotaryMaze>((board, s) =>
            {
                s.SerialBoxes = new[] { square };
                // ControlPin feeds the switch, and the switched LED drives OutLed, so clicking the
                // switch carries the signal through.
                board.Connect(SwitchedLed(board, s.ControlPin), s.OutLed);
            });
            Assert.Contains("Try to get the signal across", Do("look"));
            // When closePrompt is false, the prompt is left open, and the level must still be won.
            if (closePrompt) Assert.DoesNotContain("== Tutorial ==", Do("click Ok"));
            Assert.Null(Result);
            Do("click Switch");
            Do("wait 2");
            Assert.Equal(WinLoseState.Win, Result);
            // After the win, the serial box's Visible flag is false.
            Assert.False(square.GetComponent<Animator>().GetBool("Visible"));
        }

        /// <summary>
        /// The scene wires its WaitForCircuitElementsOn to MetaGame.PlayNextLevel, as a won level without a win
        /// screen goes on; the tutorials show their boxes first.
        /// </summary>
        [Theory]
        [InlineData(typeof(EdgeBomb1), 0)]
        [InlineData(typeof(EdgeBomb2), 0)]
        [InlineData(typeof(EdgeBomb3), 0)]
        [InlineData(typeof(LatchBomb1), 0)]
        [InlineData(typeof(LatchBomb2), 0)]
        [InlineData(typeof(LatchBomb4), 0)]
        [InlineData(typeof(IntroToEdgeDetector), 0)]
        [InlineData(typeof(IntroToLatches), 6)]
        public void TheBoardRunsAndItsSceneEndsTheLevelOnceItsElementsAreOn(Type type, int boxes)
        {
            Play(type, (board, s) =>
            {
                // Pressing the end event calls MetaGame.PlayNextLevel, the same thing a won level
                // without a win screen does.
                var end = new UnityEvent();
                end.AddListener(Meta.PlayNextLevel);
                board.Add<WaitForCircuitElementsOn>("Wait").Set("_CircuitElements", new CircuitElement[] { SwitchedLed(board) })
                    .Set("_AllElementsOnEvent", end);
            });
            var screen = Do("look");
            // IntroToLatches needs six clicks on Next; the other levels show no tutorial box.
            for (int i = 0; i < boxes; i++)
            {
                Assert.Contains("== Tutorial ==", screen);
                screen = Do("click Next");
            }
            Assert.DoesNotContain("== Tutorial ==", screen);
            Do("wait 2");
            // The current level is WiresIntro while the LED is still off.
            Assert.Equal(Scenes.WiresIntro, Meta.CurrentLevel.SceneName);
            Do("click Switch");
            // Clicking the switch lights the LED, which fires the event and moves the game on to
            // FirstBombWithAndGates.
            Assert.Contains("== Board: " + Scenes.FirstBombWithAndGates, Do("wait 2"));
            Assert.Equal(Scenes.FirstBombWithAndGates, Meta.CurrentLevel.SceneName);
        }
    }
}
