/*
 * Plays the second group of tutorial levels through LevelTest.Play. In each test, the wire
 * callback builds the board the script expects, and Player commands then drive the tutorial. Steps
 * runs the commands, checking before each one that the level has no result and after each one that
 * it found its target. Won adds a final check that the level was won. Power, Click, Beeps,
 * Detonator and Gate are shared board builders. The last theory enters capture mode from inside
 * the wire callback and checks that the board keeps running with no tutorial box and no result.
 */
using System;
using System.Reflection;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Tutorials of pulse generators, timers, gates and rotary switches, played through MetaGame.</summary>
    public class LevelTutorial2Tests : LevelTest
    {
        /// <summary>Each line must find what it clicks, with the level still open; gives the last screen.</summary>
        static string Steps(params string[] lines)
        {
            string screen = null;
            foreach (var line in lines)
            {
                // Checked before every line, so a level that ends early, won or lost, fails at the
                // next line; the state after the last line is left to the caller.
                Assert.Null(Result);
                screen = Do(line);
                // A screen mentioning "There is nothing" is taken as a command that missed its
                // target; the failing line and its screen go into the message.
                Assert.False(screen.Contains("There is nothing"), line + ": " + screen);
            }
            return screen;
        }

        /// <summary>
        /// Every line must leave the level open, as Steps requires, and the last one must then have
        /// won it.
        /// </summary>
        static void Won(params string[] lines)
        {
            Steps(lines);
            Assert.Equal(WinLoseState.Win, Result);
        }

        /// <summary>
        /// Each call adds a new battery traced to a new pin named "Power"; the caller fans the
        /// wiring out from that pin.
        /// </summary>
        static Pin Power(Board b)
        {
            var pin = b.Add<Pin>("Power");
            b.Trace(b.Add<Battery>("Battery"), pin);
            return pin;
        }

        /// <summary>
        /// The BoxCollider lets the part take clicks; the same part is returned so the call can sit
        /// inside a Trace or Set.
        /// </summary>
        static T Click<T>(T part) where T : Component
        {
            part.gameObject.AddComponent<BoxCollider>();
            return part;
        }

        static void Beeps(Timer timer, int duration)
        {
            // The beep clip is created on the fly with 1 sample, 1 channel and 22050 Hz, so no
            // audio asset is needed.
            timer.Set("_Duration", duration).Set("_BeepSounds", new[] { AudioClip.Create("Beep", 1, 1, 22050, false) });
        }

        /// <summary>The detonator's LEDs, its power fed from power; gives the Detonate LED.</summary>
        static Led Detonator(Board b, Detonator d, CircuitElement power)
        {
            var powerLed = b.Add<Led>("Power LED", d.transform);
            var detonateLed = b.Add<Led>("Detonate LED", d.transform);
            // Both LEDs are parented under the detonator and stored in its private LED fields.
            d.Set("_PowerLed", powerLed).Set("_DetonateLed", detonateLed);
            // A wire made by Board.Wire is joined with Connect, and any other feed with Trace.
            // IntroToTimer3 passes its Red Wire here, so cutting that wire takes power from the
            // power LED.
            if (power is Wire) b.Connect(power, powerLed); else b.Trace(power, powerLed);
            return detonateLed;
        }

        [Fact]
        public void PulseGeneratorIsWonOnceTheSwitchFeedsItAndAPulseShows()
        {
            // Play made the script's Switch and Crystal unwired. Here the switch is fed from power
            // and feeds the crystal.
            Play<IntroToPulseGenerator>((b, s) => { b.Trace(Power(b), Click(s.Switch)); b.Trace(s.Switch, s.Crystal); });
            Won("click Next", "click Next", "click Switch", "wait 1", "click Next");
        }

        [Fact]
        public void SecondPulseGeneratorWaitsForTheSwitchAfterItsOkBox()
        {
            // Same board as the first pulse level; this script needs one more Next, its OK box,
            // before the switch is clicked.
            Play<IntroToPulseGenerator2>((b, s) => { b.Trace(Power(b), Click(s.Switch)); b.Trace(s.Switch, s.Crystal); });
            Won("click Next", "click Next", "click Next", "click Switch", "wait 1", "click Next");
        }

        [Fact]
        public void TimerIsWonByTurningItsClockToConstantCurrentUntilTheBuzzerSounds()
        {
            Play<IntroToTimer>((b, s) =>
            {
                var power = Power(b);
                Beeps(s.Timer, 30);
                // The timer takes power on input 0 and its clock on input 1. The clock switch
                // takes the crystal's pulses on input 0 and steady power on input 1, and its
                // output becomes the timer's clock.
                b.Trace(power, s.Timer, 0);
                b.Trace(power, s.Crystal);
                b.Trace(s.Crystal, Click(s.ClockSwitch), 0);
                b.Trace(power, s.ClockSwitch, 1);
                b.Trace(s.ClockSwitch, s.Timer, 1);
                b.Trace(s.Timer, s.Buzzer);
            });
            // Five boxes come before the clock switch is clicked; three seconds of waiting then
            // bring the final box.
            Won("click Next", "click Next", "click Next", "click Next", "click Next", "click ClockSwitch", "wait 3", "click Next");
        }

        [Fact]
        public void DetonatorTimerFiresWhenSwitchedOnAndIsWonOnceSwitchedOff()
        {
            Play<IntroToTimer2>((b, s) =>
            {
                var power = Power(b);
                // The power LED is traced straight from power. The detonate LED is fed by the
                // 3-second timer, which the player's switch powers.
                var detonate = Detonator(b, s.Detonator, power);
                Beeps(s.Timer, 3);
                b.Trace(power, Click(s.Switch));
                b.Trace(s.Switch, s.Timer, 0);
                b.Trace(power, s.Timer, 1);
                b.Trace(s.Timer, detonate);
            });
            // Switching on lets the timer fire the detonator, and the screen must then show
            // "Whoops". The Null check at the start of the next Steps call proves the level is
            // still open.
            Assert.Contains("Whoops", Steps("click Next", "click Next", "click Next", "click Switch", "wait 1"));
            Won("click Next", "click Switch", "wait 1");
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void UnstoppableTimerIsWonByCuttingTheDetonatorsPowerAndWaitingItOut(bool hint)
        {
            // The detonator's power runs through a cuttable "Red Wire". The timer is powered and
            // clocked by its own crystal, with no switch in the way.
            Play<IntroToTimer3>((b, s) =>
            {
                var power = Power(b);
                Beeps(s.Timer, 25);
                var detonate = Detonator(b, s.Detonator, b.Wire(power, s.Detonator, name: "Red Wire"));
                var crystal = b.Add<Crystal>("Crystal");
                b.Trace(power, crystal);
                b.Trace(power, s.Timer, 0);
                b.Trace(crystal, s.Timer, 1);
                b.Trace(s.Timer, detonate);
            });
            // With hint, 15 seconds of waiting must bring "Try cutting the red cable."; without
            // it, cutting the wire first must keep that box from appearing.
            Assert.Equal(hint, Steps("click Next", "click Next", hint ? "wait 15" : "click Red Wire").Contains("Try cutting the red cable."));
            Won(hint ? new[] { "click Red Wire", "click Next", "wait 8", "click Next" } : new[] { "click I'm Done!", "wait 2", "click Next" });
        }

        [Theory]
        [InlineData("TopSwitch", "BottomSwitch", "bottom")]
        [InlineData("BottomSwitch", "TopSwitch", "top")]
        public void XorGateAsksForTheOtherSwitchAfterTheFirst(string first, string second, string other)
        {
            // Each switch feeds one XOR input and the XOR lights an LED. The theory picks which
            // switch is flipped first.
            Play<IntroToXORGate>((b, s) =>
            {
                var power = Power(b);
                var xor = b.Add<XORGate>("XOR");
                b.Trace(power, Click(s.TopSwitch));
                b.Trace(power, Click(s.BottomSwitch));
                b.Trace(s.TopSwitch, xor, 0);
                b.Trace(s.BottomSwitch, xor, 1);
                b.Trace(xor, b.Add<Led>("Led"));
            });
            // The box after the first flip must name the switch not yet flipped: starting with
            // TopSwitch gives "bottom".
            Assert.Contains("flip the " + other + " switch!", Steps("click Next", "click Next", "click Next", "click " + first));
            Won("click " + second, "click Next", "click Next", "click Next", "click Next");
        }

        /// <summary>
        /// Adds clickable switches "Switch 0" and "Switch 1", each powered and traced to gate input
        /// i, with the gate's output on the level's buzzer. Both the AND and the OR level use it.
        /// </summary>
        static void Gate<TGate>(Board b, Buzzer buzzer) where TGate : CircuitElement
        {
            var power = Power(b);
            var gate = b.Add<TGate>("Gate");
            for (int i = 0; i < 2; i++)
            {
                var flip = Click(b.Add<Switch>("Switch " + i));
                b.Trace(power, flip);
                b.Trace(flip, gate, i);
            }
            b.Trace(gate, buzzer);
        }

        [Fact]
        public void AndGateIsWonOnceBothSwitchesSoundTheBuzzer()
        {
            Play<ANDGatesIntro>((b, s) => Gate<AndGate>(b, s.Buzzer));
            // Both switches must be on for the AND gate to sound the buzzer; the wait leaves time
            // before the closing box.
            Won("click Next", "click Next", "click Next", "click Switch 0", "click Switch 1", "wait 2", "click Next");
        }

        [Fact]
        public void OrGateIsWonOnceTheBuzzerSoundsAndStopsAgain()
        {
            Play<ORGateIntro>((b, s) => Gate<OrGate>(b, s.Buzzer));
            // Switch 1 alone sounds the OR buzzer with no box open. Clicking it again stops the
            // buzzer and brings the last box.
            Assert.DoesNotContain("== Tutorial ==", Steps("click Next", "click Next", "click Next", "click Switch 1"));
            Won("click Switch 1", "click Next");
        }

        [Fact]
        public void RotarySwitchIsWonOnceItLightsTheDisplay()
        {
            Play<RotarySwitchIntro>((b, s) =>
            {
                var rotary = Click(b.Add<RotarySwitchIn>("Rotary"));
                // Power reaches only the rotary's input 1, so the display LED stays dark until the
                // rotary is clicked.
                b.Trace(Power(b), rotary, 1);
                b.Trace(rotary, s.Led);
            });
            Won("click Next", "click Next", "click Next", "click Rotary", "wait 1", "click Next");
        }

        [Fact]
        public void XorAsInverterIsWonOnceTheSwitchIsTurnedOff()
        {
            Play<XORAsInverter>((b, s) =>
            {
                var power = Power(b);
                var xor = b.Add<XORGate>("XOR");
                // The switch starts on, so both XOR inputs are high. Turning it off leaves only
                // the power input high.
                Click(s.TheSwitch).Set("_State", true);
                b.Trace(power, xor, 0);
                b.Trace(power, s.TheSwitch);
                b.Trace(s.TheSwitch, xor, 1);
                b.Trace(xor, b.Add<Buzzer>("Buzzer"));
            });
            Won("click Next", "click Next", "click Next", "click Next", "click TheSwitch", "click Next", "click Next");
        }

        [Fact]
        public void WiresTutorialClosedBeforeTheWiresAreCutWaitsForTheLastOne()
        {
            // No board is built here: the level comes from starting a new game, and its wires are
            // clicked by their names Wire 1 to Wire 4.
            Player.Start();
            Do("click New Game");
            // The last Next closes the boxes before any wire is cut; cutting Wire 1 and waiting
            // must not bring a box back.
            Assert.DoesNotContain("== Tutorial ==", Steps("click Ready", "click Next", "click Next", "click Next", "click Next", "click Wire 1", "wait 2"));
            Won("click Wire 2", "click Wire 3", "click Wire 4", "wait 1", "click Next");
        }

        static void Capture<T>() where T : GameScriptBehaviour
        {
            Play<T>((b, s) =>
            {
                // Each detonator gets its LEDs from a fresh power source. F12 is pressed with
                // IsEditor set inside the callback, before the board activates.
                foreach (var d in b.Root.GetComponentsInChildren<Detonator>(true)) Detonator(b, d, Power(b));
                Host.IsEditor = true;
                Host.PressKey(KeyCode.F12);
            });
        }

        [Theory]
        [InlineData(typeof(IntroToPulseGenerator))]
        [InlineData(typeof(IntroToPulseGenerator2))]
        [InlineData(typeof(IntroToTimer))]
        [InlineData(typeof(IntroToTimer2))]
        [InlineData(typeof(IntroToTimer3))]
        [InlineData(typeof(RotarySwitchIntro))]
        [InlineData(typeof(XORAsInverter))]
        public void InCaptureModeTheBoardRunsWithoutBoxesAndTheLevelStaysOpen(Type script)
        {
            // Capture is private and generic, so reflection builds Capture of the theory's Type.
            GetType().GetMethod(nameof(Capture), BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(script).Invoke(null, null);
            Assert.True(Meta.CaptureMode);
            // Three seconds of running bring no tutorial box, the board's heartbeats run, and the
            // level stays unresolved.
            Assert.DoesNotContain("== Tutorial ==", Do("wait 3"));
            Assert.True(Board.Heartbeats);
            Assert.Null(Result);
        }
    }
}
