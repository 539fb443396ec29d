/*
 * Plays the first group of tutorial levels through LevelTest.Play and checks the text of each box
 * as the player answers it. Each test builds the board its script expects in the wire callback and
 * fills script arrays such as Traces, Leds and LedSquares, which Play leaves unset. It then pages
 * through with Next and acts with clicks and waits. Power, Powered, Bars, Bomb, FlipFlop and Loop
 * are shared board builders. The last tests cover capture mode, entered inside the wire callback,
 * and the Capacitor2 hint that depends on the time left.
 */
using System;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Tutorial levels played through MetaGame: the player clicks through the boxes and does what each asks.</summary>
    public class LevelTutorialTests : LevelTest
    {
        /// <summary>
        /// Returns the screen after the last click. When times is 0 or less, nothing is clicked and
        /// null is returned.
        /// </summary>
        static string Next(int times = 1)
        {
            string screen = null;
            while (times-- > 0) screen = Do("click Next");
            return screen;
        }

        static Pin Power(Board board)
        {
            var pin = board.Add<Pin>("Power");
            board.Trace(board.Add<Battery>("Battery"), pin);
            return pin;
        }

        /// <summary>A part the mouse clicks, fed by the power pin.</summary>
        static T Powered<T>(Board board, Pin power, T part) where T : CircuitElement
        {
            // The collider lets the part take clicks, and the power trace is added before any
            // wiring the caller adds.
            part.gameObject.AddComponent<BoxCollider>();
            board.Trace(power, part);
            return part;
        }

        static Accumulator Bars(Accumulator capacitor, int bars, int ticksPerBar = 9)
        {
            // Adds one bar mesh under the capacitor's "BarsRoot" child, then sets the bar count
            // and ticks per bar: Bars(c, 5, 30) asks for 5 bars of 30 ticks each.
            new GameObject("Bar").AddComponent<MeshRenderer>().transform.SetParent(capacitor.transform.FindChild("BarsRoot"), false);
            return capacitor.Set("_TotalBarCount", bars).Set("_TicksPerBar", ticksPerBar);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void IntroToCurrentsWaitsForTheSwitchOnThenOffAndShowsTheCurrentWhileOnUnlessAlwaysShown(bool shown)
        {
            // Captured in the callback so the test can read this trace's ShowCurrent as the boxes
            // go by.
            Trace trace = null;
            Play<IntroToCurrents>((board, s) =>
            {
                // Set inside the callback so the setting is in place before the level starts.
                Meta.ShowCurrents = shown;
                Powered(board, Power(board), s.Switch);
                s.Traces = new[] { trace = board.Trace(s.Switch, board.Add<Buzzer>("Buzzer")) };
            });
            // While boxes are up, the trace shows its current whatever the setting. Once the last
            // box closes, it follows ShowCurrents.
            Assert.Contains("Try flipping the SWITCH!", Next(5));
            Assert.True(trace.ShowCurrent);
            Assert.DoesNotContain("== Tutorial ==", Next());
            Assert.Equal(shown, trace.ShowCurrent);
            // Turning the switch on shows the current again in either case; turning it off after
            // the next box wins.
            Assert.Contains("Great! The current now flows to the BUZZER", Do("click Switch"));
            Assert.True(trace.ShowCurrent);
            Assert.Contains("Now turn the SWITCH off", Next());
            Assert.Null(Result);
            Do("click Switch");
            Assert.Equal(WinLoseState.Win, Result);
        }

        [Fact]
        public void IntroToLEDsTurnsTheTopLeftSwitchOnAndIsWonOnceEveryLedIsLit()
        {
            Play<IntroToLEDs>((board, s) =>
            {
                var power = Power(board);
                // Right Switch is made here, not by Play, so the script names only TopLeftSwitch.
                // Leds pairs each switch with an LED connected to it.
                var right = Powered(board, power, board.Add<Switch>("Right Switch"));
                Powered(board, power, s.TopLeftSwitch);
                s.Leds = new[] { s.TopLeftSwitch, right }.Select(sw => board.Connect(sw, board.Add<Led>("Led " + sw.name))).ToArray();
                // Given empty so the script gets arrays rather than null.
                s.Traces = new Trace[0];
                s.LedSquares = new TutorialSquare[0];
            });
            Next();
            // The first Next turns TopLeftSwitch on without a click; Find looks the part up by
            // name.
            Assert.True(Find<Switch>("TopLeftSwitch").State);
            Assert.Contains("See if you can turn all the LEDs ON!", Next());
            Assert.Contains("Great, you're getting the hang of this!", Do("click Right Switch"));
            Next();
            Assert.Equal(WinLoseState.Win, Result);
        }

        [Fact]
        public void IntroToCapacitorWaitsForFiveBarsBeforeAskingForTheSwitchOff()
        {
            // The switch feeds a capacitor of 5 bars at 30 ticks each.
            Play<IntroToCapacitor>((board, s) => board.Connect(Powered(board, Power(board), s.Switch), Bars(s.Capacitor, 5, 30)));
            Assert.Contains("Flip the switch to see what that looks like!", Next(3));
            // No box appears while charging. After 2 seconds all five bars are lit and the charged
            // box shows.
            Assert.DoesNotContain("== Tutorial ==", Do("click Switch"));
            Assert.Contains("Excellent, the capacitor is charged!", Do("wait 2"));
            Assert.Equal(5, Find<Accumulator>("Capacitor").LitBarCount);
            // Switching off starts the drain; one second later the box explains it.
            Do("click Switch");
            Assert.Contains("Once it stops receiving current", Do("wait 1"));
            Assert.Contains("It's like a tiny rechargeable BATTERY.", Next());
            Next();
            Assert.Equal(WinLoseState.Win, Result);
        }

        [Fact]
        public void IntroToDetonatorIsWonOnceTheTimerFiresTheDetonator()
        {
            Play<IntroToDetonator>((board, s) =>
            {
                var power = Power(board);
                // An 8-second timer with power on input 0 and a crystal clock on input 1.
                var timer = board.Add<Timer>("Timer").Set("_Duration", 8).Set("_BeepSounds", new[] { Parts.Clip("Beep") });
                board.Trace(power, timer, 0);
                var crystal = board.Add<Crystal>("Crystal");
                board.Trace(power, crystal);
                board.Trace(crystal, timer, 1);
                // The power LED is fed from power and the detonate LED from the timer, so the
                // finished timer lights it.
                s.Detonator.Set("_PowerLed", board.LedFrom("PowerLed", power, s.Detonator)).Set("_DetonateLed", board.LedFrom("DetonateLed", timer, s.Detonator));
                s.Traces = new Trace[0];
            });
            Assert.Contains("Let's wait for the TIMER to finish!", Next(2));
            Next();
            // Not yet detonated after the third Next. The 10-second wait covers the 8-second timer
            // and brings the death box, yet the level is won afterwards.
            Assert.False(Find<Detonator>("Detonator").Detonated);
            Assert.Contains("If this was a real bomb, we'd be dead.", Do("wait 10"));
            Next();
            Assert.Equal(WinLoseState.Win, Result);
        }

        /// <summary>Box powered from the battery; "Switch A" and "Switch B" light its disarm LEDs, "Switch C" its detonate LED.</summary>
        static void Bomb(Board board, DetonationBox box, int duration)
        {
            var power = Power(board);
            // Switches A, B and C in that order; Take(2) gives A and B to the disarm LEDs, and
            // sw[2], Switch C, feeds the detonate LED.
            var sw = "ABC".Select(c => Powered(board, power, board.Add<Switch>("Switch " + c))).ToArray();
            box.Set("_Duration", duration).Set("_PowerLed", board.LedFrom("PowerLed", power, box))
                .Set("_DisarmLeds", sw.Take(2).Select(s => board.LedFrom("Disarm " + s.name, s, box)).ToArray())
                .Set("_DetonateLed", board.LedFrom("DetonateLed", sw[2], box));
        }

        [Fact]
        public void IntroToDetonatorBoxIsWonByDisarmingIt()
        {
            Play<IntroToDetonatorBox>((board, s) => Bomb(board, s.DetonationBox, 60));
            // The alarm box is on screen as soon as Play has clicked Ready.
            Assert.Contains("Oh my god! What is this?", Player.Screen());
            Assert.Contains("Go ahead, try to disarm the bomb!", Next(9));
            Do("click Switch A");
            Assert.Contains("Fantastic! You didn't fall in the trap", Do("click Switch B"));
            Next();
            Assert.Equal(WinLoseState.Win, Result);
        }

        [Theory]
        [InlineData(60, "click Switch C", "Sorry, I think you might have missed a switch...")]
        [InlineData(3, "look", "Sorry, the timer expired... and you're dead!")]
        public void IntroToDetonatorBoxTellsHowItWasLostAndAfterADeathSkipsTheAlarmAndReminds(int duration, string loss, string message)
        {
            int plays = 0;
            // plays counts builds of the board. The first build uses the theory's duration, and
            // the build after Retry uses 60 seconds.
            Play<IntroToDetonatorBox>((board, s) => Bomb(board, s.DetonationBox, plays++ == 0 ? duration : 60));
            // Nine Nexts reach the disarm prompt, as in the win test; the tenth closes it.
            Next(10);
            // Switch C lights the detonate LED. With duration 3, the look finds the timer already
            // expired.
            Assert.Contains(message, Do(loss));
            Assert.Equal(WinLoseState.Lose, Result);
            Do("click Retry");
            // After a death the alarm box is skipped: Ready opens the controller box, and eight
            // Nexts reach the disarm prompt.
            Assert.Contains("This box is some kind of detonation controller.", Do("click Ready"));
            Assert.Contains("Go ahead, try to disarm the bomb!", Next(8));
            Do("click Switch A");
            Assert.Contains("Good Job! Just remember to always check the detonate pin.", Do("click Switch B"));
            Next();
            Assert.Equal(WinLoseState.Win, Result);
        }

        /// <summary>"Top Button" and "Bottom Button" push the powered flip-flop on and off.</summary>
        static void FlipFlop(Board board, FlipFlop flipFlop)
        {
            var power = Power(board);
            // The flip-flop takes power on input 0, Top Button on input 1 and Bottom Button on
            // input 2.
            board.Trace(power, flipFlop.Set("_ClickSound", Parts.Clip("Click")), 0);
            board.Trace(Powered(board, power, board.Add<PushButton>("Top Button")), flipFlop, 1);
            board.Trace(Powered(board, power, board.Add<PushButton>("Bottom Button")), flipFlop, 2);
        }

        [Fact]
        public void IntroToFlipFlopsIsWonAfterTheOutputGoesOnAndOff()
        {
            Play<IntroToFlipFlops>((board, s) => FlipFlop(board, s.FlipFlop));
            Assert.Contains("Give it a try, press the push buttons!", Next(2));
            // No box shows while the output is on. Turning it off and waiting brings the continue
            // box.
            Assert.DoesNotContain("== Tutorial ==", Do("click Top Button"));
            Do("click Bottom Button");
            Assert.Contains("Click here when you're ready to continue.", Do("wait 2"));
            Next();
            Assert.Equal(WinLoseState.Win, Result);
        }

        /// <summary>A loop of gates holds the buzzer on from "Top Button" until "Bottom Button" breaks it.</summary>
        static void Loop(Board board, Buzzer buzzer)
        {
            // OR feeds Q, which drives the buzzer and AND input 0. AND input 1 is Bottom Button
            // inverted, and AND feeds OR input 1. Q therefore holds after Top Button is released,
            // until Bottom Button breaks the loop.
            var power = Power(board);
            var or = board.Add<OrGate>("OR");
            var and = board.Add<AndGate>("AND");
            var q = board.Add<Pin>("Q");
            board.Trace(Powered(board, power, board.Add<PushButton>("Top Button")), or, 0);
            board.Trace(or, q);
            board.Trace(q, buzzer);
            board.Trace(q, and, 0);
            board.Trace(board.Connect(Powered(board, power, board.Add<PushButton>("Bottom Button")), board.Add<Inverter>("NOT")), and, 1);
            board.Trace(and, or, 1);
        }

        [Fact]
        public void IntroToLoopsIsWonAfterTheBuzzerIsHeldOnAndThenReset()
        {
            Play<IntroToLoops>((board, s) => Loop(board, s.Buzzer));
            Assert.Contains("Go ahead and flick the top push button!", Next(4));
            Next();
            Assert.Contains("Good, you see how the buzzer is staying on?", Do("click Top Button"));
            Next();
            Assert.Contains("This particular circuit is called a flip-flop.", Do("click Bottom Button"));
            Next(2);
            // The final wait lets the level record the win after the last boxes.
            Do("wait 2");
            Assert.Equal(WinLoseState.Win, Result);
        }

        /// <summary>
        /// Each entry presses capture mode inside the wire callback, before the board is activated.
        /// </summary>
        public static TheoryData<Action> CaptureModeLevels = new TheoryData<Action>
        {
            () => Play<IntroToFlipFlops>((board, s) => { CaptureMode(); FlipFlop(board, s.FlipFlop); }),
            () => Play<IntroToLoops>((board, s) => { CaptureMode(); Loop(board, s.Buzzer); }),
        };

        /// <summary>
        /// Marks the host as the editor, then presses F12.
        /// </summary>
        static void CaptureMode()
        {
            Host.IsEditor = true;
            Host.PressKey(KeyCode.F12);
        }

        [Theory]
        [MemberData(nameof(CaptureModeLevels))]
        public void InCaptureModeTheFlipFlopAndLoopTutorialsOnlyRunTheBoard(Action play)
        {
            play();
            Assert.True(Meta.CaptureMode);
            Assert.True(Board.Heartbeats);
            // The buttons still drive the board, but no tutorial box appears and the level gets no
            // result.
            Do("click Top Button");
            Do("click Bottom Button");
            Assert.DoesNotContain("== Tutorial ==", Do("wait 3"));
            Assert.Null(Result);
        }

        [Theory]
        [InlineData(60, true)]
        [InlineData(30, false)]
        public void Capacitor2HintsAtFastForwardOnceTheFirstCapacitorIsDrainedWithOverHalfAMinuteLeft(int duration, bool hint)
        {
            Play<Capacitor2>((board, s) =>
            {
                var box = s.DetonationBox;
                var second = Bars(board.Add<Accumulator>("Second"), 2, 100);
                // The switch starts on and feeds the first capacitor (2 bars of 9 ticks). That
                // capacitor feeds a second one (2 bars of 100 ticks) whose output lights the box's
                // power LED. The disarm and detonate LEDs are left unfed.
                board.Connect(board.Connect(Powered(board, Power(board), s.Switch.Set("_State", true)), Bars(s.FirstCapacitor, 2)), second);
                box.Set("_Duration", duration).Set("_PowerLed", board.LedFrom("PowerLed", second, box))
                    .Set("_DisarmLeds", new[] { board.Add<Led>("Disarm", box.transform) }).Set("_DetonateLed", board.Add<Led>("Detonate", box.transform));
            });
            Assert.DoesNotContain("== Tutorial ==", Do("wait 2"));
            Do("click Switch");
            // After the switch goes off, the speed-up hint must show only when over half a minute
            // is left: 60 gives it, 30 doesn't.
            Assert.Equal(hint, Do("wait 1").Contains("Use the \"I'm Done!\" button to speed up time"));
            Assert.Null(Result);
            Assert.DoesNotContain("== Tutorial ==", Do("click I'm Done!"));
            Do("wait 2");
            Assert.Equal(WinLoseState.Win, Result);
        }
    }
}
