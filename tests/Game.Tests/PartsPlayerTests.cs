/*
 * Checks single parts on a Board, with player input turned on before each test. Each test builds a
 * small circuit and activates it. It then advances time with Host.Run or Board.Ticks and reads
 * part state, LEDs, meshes, animator flags and played sounds. Click sends a mouse press and
 * release in one frame. Bomb builds a detonation box fed by controllable sources for the three
 * detonation-box tests.
 */
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Parts that the player operates or that read MetaGame's settings, on a board in the MetaGame scene.</summary>
    public class PartsPlayerTests : WorldTest
    {
        public PartsPlayerTests()
        {
            Player.Start();
            // Set before every test so the mouse messages below reach the parts.
            MetaGame.Instance.PlayerCanInteract = true;
        }

        static void Click(Component part)
        {
            // Down then up with no time between; SwitchFlipsOnEachClick sends only the down.
            Host.SendMouse(part.gameObject, "OnMouseDown");
            Host.SendMouse(part.gameObject, "OnMouseUp");
        }

        [Fact]
        public void BatteryFeedsTracesAndPinFanOutAndAWireCarriesItUntilItIsCut()
        {
            var board = new Board();
            // The fan pin splits the battery to three LEDs: one traced, one on a cuttable wire,
            // and one on a wire made with cutable false.
            var fan = board.Add<Pin>("Fan");
            board.Trace(board.Add<Battery>("Battery"), fan);
            var leds = new[] { "Traced", "Cut", "Whole" }.Select(n => board.Add<Led>(n)).ToArray();
            board.Trace(fan, leds[0]);
            var cut = board.Wire(fan, leds[1]);
            var whole = board.Wire(fan, leds[2], cutable: false);
            board.Activate();

            Host.Run(0.5f);
            Assert.Equal(new[] { true, true, true }, leds.Select(l => l.OutputState));
            // Both wires get a click on CutButton, but only the cuttable one is cut. Its LED goes
            // dark and its button turns fully transparent.
            foreach (var wire in new[] { cut, whole })
                wire.transform.FindChild("CutButton").GetComponent<Button>().OnPointerClick(new PointerEventData());
            Host.Run(0.3f);
            Assert.Equal(new[] { true, false, true }, leds.Select(l => l.OutputState));
            Assert.Equal((true, false), (cut.IsCut, whole.IsCut));
            Assert.Equal(0f, cut.transform.FindChild("CutButton").GetComponent<Image>().color.a);
        }

        [Fact]
        public void SwitchFlipsOnEachClick()
        {
            var board = new Board();
            var sw = board.Add<Switch>("Switch");
            board.Trace(board.Add<Battery>("Battery"), sw);
            var led = board.Connect(sw, board.Add<Led>("Led"));
            board.Activate();

            Host.Run(0.3f);
            Assert.False(led.OutputState);
            foreach (var on in new[] { true, false })
            {
                // A mouse down alone toggles the switch; each press flips State, the LED and
                // OnMesh together.
                Host.SendMouse(sw.gameObject, "OnMouseDown");
                Host.Run(0.3f);
                Assert.Equal(on, sw.State);
                Assert.Equal(on, led.OutputState);
                Assert.Equal(on, sw.transform.FindChild("OnMesh").gameObject.activeSelf);
            }
        }

        [Fact]
        public void PushButtonPassesWhileHeldAndForTheTickOfAShortClick()
        {
            var board = new Board();
            var button = board.Add<PushButton>("Button");
            board.Trace(board.Add<Battery>("Battery"), button);
            var led = board.Connect(button, board.Add<Led>("Led"));
            board.Activate();
            Host.Run(0.3f);

            Host.SendMouse(button.gameObject, "OnMouseDown");
            Host.Run(0.5f);
            Assert.True(led.OutputState);
            Assert.True(button.transform.FindChild("OnMesh").gameObject.activeSelf);
            Host.SendMouse(button.gameObject, "OnMouseUp");
            Host.Run(0.3f);
            Assert.False(led.OutputState);
            Assert.True(button.transform.FindChild("OffMesh").gameObject.activeSelf);

            // A click in one frame still passes current for one tick, so three ticks read the LED
            // as "100".
            Click(button);
            Assert.Equal("100", board.Ticks(3, () => led.OutputState));
        }

        [Fact]
        public void RotarySwitchesStepThroughTheirPositionsOnClicks()
        {
            var board = new Board();
            var rin = board.Add<RotarySwitchIn>("RotaryIn");
            board.Connect(board.Source("A", true), rin, 0);
            board.Connect(board.Source("B", false), rin, 1);
            var rout = board.Connect(rin, board.Add<RotarySwitchOut>("RotaryOut"));
            var leds = new[] { board.Add<Led>("Led0"), board.Add<Led>("Led1") };
            board.Trace(rout, leds[0]);
            board.Trace(rout, leds[1]);
            board.Activate();

            // Each step clicks the part, if any, then reads Led0 and Led1. The board starts at
            // "10". RotaryOut gives "01". RotaryIn selects unpowered input B for "00", and again
            // selects A for "01". RotaryOut returns to "10".
            foreach (var (part, lit) in new (Component, string)[] { (null, "10"), (rout, "01"), (rin, "00"), (rin, "01"), (rout, "10") })
            {
                if (part != null) Click(part);
                Host.Run(0.3f);
                Assert.Equal(lit, string.Concat(leds.Select(l => l.OutputState ? "1" : "0")));
            }
            // Two clicks on each switch bring both back to position 0, matching the StateMeshes
            // shown.
            Assert.Equal((0, 0), (rin.SelectedInput, rout.SelectedOutput));
            Assert.True(rin.transform.FindChild("StateMeshes0").gameObject.activeSelf);
            Assert.False(rin.transform.FindChild("StateMeshes1").gameObject.activeSelf);
        }

        [Fact]
        public void TimerCountsWhilePoweredAndClockedFinishesWithItsBeepAndTurnsOffWithoutPower()
        {
            var board = new Board();
            var power = board.Source("Power");
            var clock = board.Source("Clock", true);
            var clips = new[] { "init", "beep", "click", "continuous" }.Select(Parts.Clip).ToArray();
            var timer = board.Add<Timer>("Timer").Set("_Duration", 3)
                .Set("_InitializationSound", clips[0]).Set("_BeepSounds", new[] { clips[1] })
                .Set("_ClickSound", clips[2]).Set("_ContinuousBeepSound", clips[3]);
            board.Connect(power, timer, 0);
            board.Connect(clock, timer, 1);
            var led = board.Connect(timer, board.Add<Led>("Led"));
            var source = timer.GetComponent<AudioSource>();
            var animator = timer.GetComponent<Animator>();
            board.Activate();

            // Nothing plays before the power source is set on.
            Host.Run(0.5f);
            Assert.Empty(source.oneShotsPlayed);
            power.SetState(true);
            // Powered with the clock low, the timer is on but still holds 3 after a full second,
            // so it counts only on the clock.
            clock.SetState(false);
            Host.Run(1f);
            Assert.Equal(3, timer.TimeLeft);
            Assert.True(animator.GetBool("On"));

            clock.SetState(true);
            // With the clock high, each tick takes one off: two ticks leave 1, with no looped
            // sound yet.
            board.Ticks(2, () => true);
            Assert.Equal(1, timer.TimeLeft);
            Assert.False(source.isPlaying);
            // The third tick reaches 0. The output and LED turn on, Finished is set, the one-shots
            // are init, beep, beep and click, and the continuous clip loops.
            board.Ticks(1, () => true);
            Host.Run(0.3f);
            Assert.Equal(0, timer.TimeLeft);
            Assert.True(timer.OutputState);
            Assert.True(led.OutputState);
            Assert.True(animator.GetBool("Finished"));
            Assert.Equal(new[] { clips[0], clips[1], clips[1], clips[2] }, source.oneShotsPlayed);
            Assert.True(source.isPlaying && source.loop);
            Assert.Same(clips[3], source.clip);

            // Cutting power clears the output, the LED and both animator flags.
            power.SetState(false);
            Host.Run(0.3f);
            Assert.False(timer.OutputState);
            Assert.False(led.OutputState);
            Assert.False(animator.GetBool("On"));
            Assert.False(animator.GetBool("Finished"));
        }

        /// <summary>A detonation box whose power, detonate and two disarm LEDs are fed by sources, its output traced to an Explosive.</summary>
        static (DetonationBox box, ControlablePin power, ControlablePin detonate, ControlablePin[] disarm, Explosive explosive) Bomb(Board board, int duration)
        {
            var box = board.Add<DetonationBox>("Box").Set("_Duration", duration);
            foreach (var clip in new[] { "_PowerUp", "_Beep", "_DisarmBeep", "_TurnOffBeeps" })
                box.Set(clip, Parts.Clip(clip));
            var power = board.Source("Power");
            var detonate = board.Source("Detonate");
            var disarm = new[] { board.Source("Disarm0"), board.Source("Disarm1") };
            box.Set("_PowerLed", board.LedFrom("PowerLed", power, box))
                .Set("_DetonateLed", board.LedFrom("DetonateLed", detonate, box))
                .Set("_DisarmLeds", disarm.Select(d => board.LedFrom(d.name + "Led", d, box)).ToArray());
            var explosive = board.Add<Explosive>("Explosive");
            board.Trace(box, explosive);
            // Activated here, so callers only set sources and run time.
            board.Activate();
            return (box, power, detonate, disarm, explosive);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DetonationBoxDetonatesAtZeroOrByItsDetonateLedAndItsOutputSetsOffTheExplosive(bool byLed)
        {
            var board = new Board();
            var bomb = Bomb(board, 3);
            bomb.power.SetState(true);
            Host.Run(0.5f);
            Assert.Equal(DetonationBox.State.CountingDown, bomb.box.CurrentState);
            Assert.True(bomb.box.GetComponent<Animator>().GetBool("Armed"));

            // With byLed, the detonate LED detonates at once with "00:03" still shown; otherwise
            // 3.5 seconds run the count to "00:00". Either way the output sets off the Explosive
            // and heartbeats stop.
            if (byLed) bomb.detonate.SetState(true);
            Host.Run(byLed ? 0.3f : 3.5f);
            Assert.Equal(DetonationBox.State.Detonated, bomb.box.CurrentState);
            Assert.Equal(byLed ? 3 : 0, bomb.box.Seconds);
            Assert.Equal(byLed ? "00:03" : "00:00", bomb.box.transform.FindChild("Timer").GetComponent<TextMesh>().text);
            Assert.True(bomb.box.OutputState);
            Assert.Equal(Explosive.BoomState.Boom, bomb.explosive.State);
            Assert.False(board.Circuit.Heartbeats);
        }

        [Fact]
        public void DetonationBoxIsDisarmedOnlyOnceAllItsDisarmLedsAreLit()
        {
            var board = new Board();
            var bomb = Bomb(board, 3);
            var animator = bomb.box.GetComponent<Animator>();
            bomb.power.SetState(true);
            // One lit disarm LED out of two leaves the box counting.
            bomb.disarm[0].SetState(true);
            Host.Run(0.5f);
            Assert.Equal(DetonationBox.State.CountingDown, bomb.box.CurrentState);

            // Both lit disarm it, clear Armed and play _DisarmBeep last. Four more seconds, past
            // the 3-second duration, still don't detonate.
            bomb.disarm[1].SetState(true);
            Host.Run(0.3f);
            Assert.Equal(DetonationBox.State.Disarmed, bomb.box.CurrentState);
            Assert.False(animator.GetBool("Armed"));
            Assert.Equal("_DisarmBeep", bomb.box.GetComponent<AudioSource>().oneShotsPlayed.Last().name);
            Host.Run(4f);
            Assert.Equal(DetonationBox.State.Disarmed, bomb.box.CurrentState);
            Assert.Equal(Explosive.BoomState.Idle, bomb.explosive.State);

            // Losing power after the disarm turns the box Off.
            bomb.power.SetState(false);
            Host.Run(0.3f);
            Assert.Equal(DetonationBox.State.Off, bomb.box.CurrentState);
            Assert.False(animator.GetBool("Power"));
        }

        [Theory]
        [InlineData(60, DetonationBox.State.Off, 58)]
        [InlineData(2, DetonationBox.State.Detonated, 0)]
        public void DetonationBoxCountsOneMoreSecondAfterPowerLossThenDiesOrDetonatesAtZero(int duration, DetonationBox.State end, int seconds)
        {
            var board = new Board();
            var bomb = Bomb(board, duration);
            bomb.power.SetState(true);
            Host.Run(1.2f);
            // After 1.2 seconds one second has been counted, so 60 shows 59.
            Assert.Equal(duration - 1, bomb.box.Seconds);

            // The Power flag clears within 0.2 s, yet one more second is counted. From 60 the box
            // stops at 58 and goes Off; from 2 it reaches 0 first and detonates.
            bomb.power.SetState(false);
            Host.Run(0.2f);
            Assert.False(bomb.box.GetComponent<Animator>().GetBool("Power"));
            Host.Run(2.5f);
            Assert.Equal(end, bomb.box.CurrentState);
            Assert.Equal(seconds, bomb.box.Seconds);
            Assert.Equal(end == DetonationBox.State.Detonated, bomb.box.OutputState);
            Assert.Equal(end == DetonationBox.State.Detonated ? Explosive.BoomState.Boom : Explosive.BoomState.Idle, bomb.explosive.State);
        }
    }
}
