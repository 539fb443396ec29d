/*
 * Tests for circuit parts on a Board. Each test adds sources and parts, wires them with Connect or
 * Trace, calls Activate, then advances frames through Host and checks output states. Changes are
 * made with SetState between steps. The Parts helpers build inputs, audio clips and event
 * counters. Their Ticks helper records a probe once per circuit tick as a string of '0' and '1',
 * so a test can assert a whole timeline at once. Ticks hooks Circuit.EndOfTick only for the
 * duration of its own call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Example;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Game.Tests
{
    /// <summary>Helpers for boards of real parts stepped frame by frame.</summary>
    static class Parts
    {
        public static AudioClip Clip(string name)
        {
            // 4410 samples at 44100 Hz on one channel is a 0.1-second clip. The final false makes
            // it a non-streamed clip. Parts that play one-shots get a clip from here, so tests can
            // count oneShotsPlayed.
            return AudioClip.Create(name, 4410, 1, 44100, false);
        }

        public static ControlablePin Source(this Board board, string name, bool state = false)
        {
            // The state is set right after the pin is added, so the pin already holds its starting
            // value when the board is activated.
            var pin = board.Add<ControlablePin>(name);
            pin.SetState(state);
            return pin;
        }

        /// <summary>A Led under the part, fed by the source through a trace.</summary>
        public static Led LedFrom(this Board board, string name, CircuitElement source, Component part)
        {
            var led = board.Add<Led>(name, part.transform);
            board.Trace(source, led);
            return led;
        }

        /// <summary>Steps frames for this many ticks and gives the probe's value at the end of each, as "0110".</summary>
        public static string Ticks(this Board board, int count, Func<bool> probe)
        {
            // The handler writes into this builder on every EndOfTick while it is subscribed. One
            // character is appended per tick, read at the end of that tick.
            var seen = new StringBuilder();
            SimpleHandler record = () => seen.Append(probe() ? '1' : '0');
            board.Circuit.EndOfTick += record;
            // The end is absolute: with TickCount 10 and count 3 it is 13. The loop then steps
            // frames until three more ticks have fired, however many frames that takes.
            int end = board.Circuit.TickCount + count;
            while (board.Circuit.TickCount < end) Host.Step();
            // The handler is removed so that later ticks, including those from other Ticks calls,
            // do not append to this builder.
            board.Circuit.EndOfTick -= record;
            return seen.ToString();
        }

        /// <summary>
        /// The returned event calls the given action on each Invoke. Tests store it in a part's
        /// event field with Set and then count how often the part raises it.
        /// </summary>
        public static UnityEvent Counter(Action count)
        {
            var e = new UnityEvent();
            e.AddListener(() => count());
            return e;
        }
    }

    public class PartsTests : WorldTest
    {
        [Theory]
        [InlineData(false, false)]
        [InlineData(false, true)]
        [InlineData(true, false)]
        [InlineData(true, true)]
        public void GatesFollowTheirTruthTables(bool a, bool b)
        {
            // The sources start at the opposite of the tested values. The later SetState calls
            // therefore change both inputs, and the gates must react to a change rather than to
            // their first state.
            var board = new Board();
            var inA = board.Source("A", !a);
            var inB = board.Source("B", !b);
            // Connect returns the added pin. Each input goes through one pin that then feeds every
            // gate, rather than through one source trace per gate.
            var fanA = board.Connect(inA, board.Add<Pin>("FanA"));
            var fanB = board.Connect(inB, board.Add<Pin>("FanB"));
            var and = board.Add<AndGate>("And");
            var or = board.Add<OrGate>("Or");
            var xor = board.Add<XORGate>("Xor");
            var not = board.Add<Inverter>("Not");
            foreach (var gate in new PartBase[] { and, or, xor })
            {
                // The last argument picks the gate's input slot: A goes to slot 0 and B to slot 1
                // on each two-input gate.
                board.Trace(fanA, gate, 0);
                board.Trace(fanB, gate, 1);
            }
            board.Trace(fanA, not);
            board.Activate();
            // This half second lets the board settle on the inverted inputs before the real values
            // are applied.
            Host.Run(0.5f);

            inA.SetState(a);
            inB.SetState(b);
            Host.Run(0.3f);
            Assert.Equal(a && b, and.OutputState);
            Assert.Equal(a || b, or.OutputState);
            Assert.Equal(a != b, xor.OutputState);
            Assert.Equal(!a, not.OutputState);
        }

        [Fact]
        public void CrystalPulsesEveryDividerHighTicksFromItsOffset()
        {
            var board = new Board();
            var input = board.Source("In", true);
            // The Set chain writes the private fields _Divider and _Offset before Activate, so the
            // crystal starts with divider 4 and offset 1.
            var crystal = board.Connect(input, board.Add<Crystal>("Crystal").Set("_Divider", 4).Set("_Offset", 1));
            board.Activate();

            // With input high, the output is high only on the 4th and 8th recorded ticks, four
            // ticks apart.
            Assert.Equal("000100010", board.Ticks(9, () => crystal.OutputState));
            input.SetState(false);
            // While the input is low the crystal gives no pulse at all.
            Assert.Equal("000", board.Ticks(3, () => crystal.OutputState));
            input.SetState(true);
            // After the input returns high, the first pulse comes on the third recorded tick, not
            // the fourth.
            Assert.Equal("00100", board.Ticks(5, () => crystal.OutputState));
        }

        [Fact]
        public void EdgeDetectorPulsesForOneTickOnEachRisingEdge()
        {
            var board = new Board();
            var input = board.Source("In");
            var edge = board.Connect(input, board.Add<EdgeDetector>("Edge"));
            board.Activate();

            // With the input steadily low there is no edge, so the output stays low.
            Assert.Equal("00", board.Ticks(2, () => edge.OutputState));
            input.SetState(true);
            // A rising edge drives the output high for exactly the first tick after it, and it
            // falls on the next tick even though the input stays high.
            Assert.Equal("1000", board.Ticks(4, () => edge.OutputState));
            input.SetState(false);
            // A falling edge gives no pulse.
            Assert.Equal("00", board.Ticks(2, () => edge.OutputState));
            input.SetState(true);
            // A second rising edge pulses again, so the detector re-arms after the input has gone
            // low.
            Assert.Equal("100", board.Ticks(3, () => edge.OutputState));
        }

        [Fact]
        public void FlipFlopSetsOnAClockWithSetHighAndResetsOnReset()
        {
            var board = new Board();
            var set = board.Source("Set", true);
            var clock = board.Source("Clock");
            var reset = board.Source("Reset");
            // A click clip is set so that the state changes can be counted as one-shots at the end
            // of the test.
            var ff = board.Add<FlipFlop>("FlipFlop").Set("_ClickSound", Parts.Clip("click"));
            board.Connect(set, ff, 0);
            board.Connect(clock, ff, 1);
            board.Connect(reset, ff, 2);
            board.Activate();
            Func<bool> output = () => ff.OutputState;

            // Set is high but no clock has come, so the output stays low.
            Assert.Equal("000", board.Ticks(3, output));
            clock.SetState(true);
            // The output is still low during the tick in which the clock is high.
            Assert.Equal("0", board.Ticks(1, output));
            clock.SetState(false);
            // The output first reads high in the tick after the clock drops back low, and it then
            // holds.
            Assert.Equal("111", board.Ticks(3, output));
            Assert.True(ff.transform.FindChild("OnMesh").gameObject.activeSelf);
            reset.SetState(true);
            // After reset goes high, the output stays high for one more tick and then clears.
            Assert.Equal("10", board.Ticks(2, output));
            reset.SetState(false);
            Assert.Equal("000", board.Ticks(3, output));
            Assert.False(ff.transform.FindChild("OnMesh").gameObject.activeSelf);
            // Two one-shots were played, matching the two output changes: one on set and one on
            // reset.
            Assert.Equal(2, ff.GetComponent<AudioSource>().oneShotsPlayed.Count);
        }

        [Fact]
        public void LatchFollowsClockWhileResetIsHighAndHoldsOtherwise()
        {
            var board = new Board();
            var set = board.Source("Set", true);
            var clock = board.Source("Clock", true);
            var reset = board.Source("Reset", true);
            var latch = board.Add<Latch>("Latch");
            board.Connect(set, latch, 0);
            board.Connect(clock, latch, 1);
            board.Connect(reset, latch, 2);
            board.Activate();
            Func<bool> output = () => latch.OutputState;

            // With set, clock and reset all high, the output is high from the first tick.
            Assert.Equal("11", board.Ticks(2, output));
            reset.SetState(false);
            // Dropping reset keeps the output where it was.
            Assert.Equal("11", board.Ticks(2, output));
            clock.SetState(false);
            // With reset low, dropping the clock also leaves the output unchanged.
            Assert.Equal("11", board.Ticks(2, output));
            reset.SetState(true);
            // With reset high again and the clock low, the output drops.
            Assert.Equal("00", board.Ticks(2, output));
            clock.SetState(true);
            // Raising the clock while reset is high brings the output back high.
            Assert.Equal("11", board.Ticks(2, output));
            set.SetState(false);
            // Dropping set also drops the output while reset and clock are high.
            Assert.Equal("00", board.Ticks(2, output));
        }

        [Fact]
        public void ELatchSetWinsOverResetAndPassesDataWhileOn()
        {
            var board = new Board();
            var set = board.Source("Set", true);
            var reset = board.Source("Reset", true);
            var data = board.Source("Data", true);
            var latch = board.Add<ELatch>("ELatch");
            board.Connect(set, latch, 0);
            board.Connect(reset, latch, 1);
            board.Connect(data, latch, 2);
            board.Activate();
            Func<bool> output = () => latch.OutputState;

            // With set, reset and data all high, the output is low on the first tick and high from
            // the second on. State reports that the latch is on.
            Assert.Equal("01111", board.Ticks(5, output));
            Assert.True(latch.State);
            set.SetState(false);
            // Once set is low and reset is high, the output stays high for one tick and then
            // clears, and State turns false.
            Assert.Equal("100", board.Ticks(3, output));
            Assert.False(latch.State);
            reset.SetState(false);
            set.SetState(true);
            data.SetState(false);
            // With the latch set again but data low, the output stays low.
            Assert.Equal("00", board.Ticks(2, output));
            data.SetState(true);
            // Raising data brings the output high after a one-tick delay.
            Assert.Equal("011", board.Ticks(3, output));
        }

        [Fact]
        public void AccumulatorFillsAndDrainsItsBars()
        {
            var board = new Board();
            var input = board.Source("In", true);
            var lit = new Material("Lit");
            var unlit = new Material("Unlit");
            int gained = 0, lost = 0;
            // The lit and unlit materials, and the events for gaining and losing a bar, are
            // written into the accumulator's private fields before Activate.
            var acc = board.Add<Accumulator>("Accumulator")
                .Set("_LitBarMaterial", lit).Set("_UnlitBarMaterial", unlit)
                .Set("_Gained1BarEvent", Parts.Counter(() => gained++))
                .Set("_Lost1BarEvent", Parts.Counter(() => lost++));
            var bars = acc.transform.FindChild("BarsRoot");
            // One more bar with a MeshRenderer is added under BarsRoot. The check below expects
            // BarsRoot to hold two children.
            new GameObject("Bar").AddComponent<MeshRenderer>().transform.SetParent(bars, false);
            board.Connect(input, acc);
            board.Activate();
            var counts = new StringBuilder();
            // This handler is never removed. It records LitBarCount at the end of every tick for
            // the rest of the test, and counts is cleared before the drain phase.
            board.Circuit.EndOfTick += () => counts.Append(acc.LitBarCount);

            Assert.Equal("111", board.Ticks(3, () => acc.OutputState));
            // "122" means one bar is lit after the first tick and both after the second. The count
            // stops at two, the number of bars.
            Assert.Equal("122", counts.ToString());
            Assert.Equal(2, bars.childCount);
            Assert.All(new[] { bars.GetChild(0), bars.GetChild(1) }, b => Assert.Same(lit, b.GetComponent<MeshRenderer>().sharedMaterial));

            input.SetState(false);
            counts.Clear();
            // While draining, the output stays high for 14 ticks and goes low on the 15th.
            Assert.Equal(new string('1', 14) + "0", board.Ticks(15, () => acc.OutputState));
            // The lit count holds at 2 for 4 ticks, at 1 for 9 ticks, and reaches 0 on tick 14.
            // The output falls one tick after the count reaches zero.
            Assert.Equal("2222" + new string('1', 9) + "00", counts.ToString());
            Assert.All(new[] { bars.GetChild(0), bars.GetChild(1) }, b => Assert.Same(unlit, b.GetComponent<MeshRenderer>().sharedMaterial));
            // Each bar raised its gained event once and its lost event once.
            Assert.Equal((2, 2), (gained, lost));
        }

        [Fact]
        public void DetonatorSparksOnlyWhenPoweredAndTriggeredAndItsExplosiveStopsTheBoard()
        {
            var board = new Board();
            var power = board.Source("Power");
            var trigger = board.Source("Trigger");
            var detonator = board.Add<Detonator>("Detonator");
            // Each LED is placed under the detonator and fed by its own source: one shows power,
            // the other shows the trigger.
            detonator.Set("_PowerLed", board.LedFrom("PowerLed", power, detonator))
                .Set("_DetonateLed", board.LedFrom("DetonateLed", trigger, detonator));
            var explosive = board.Add<Explosive>("Explosive");
            board.Trace(detonator, explosive);
            int losses = 0;
            // The lose callback counts the explosion reaching the circuit, which is checked to
            // happen once.
            board.Circuit.LoseCallback += () => losses++;
            board.Activate();
            var results = new List<WinLoseState>();
            // The callback receives the outcome and appends it to results, so the order of
            // outcomes can be asserted.
            detonator.WaitUntilDisarmedOrDetonated(results.Add);

            foreach (var (p, t) in new[] { (true, false), (false, true) })
            {
                // The loop tries power alone and then trigger alone. In the second pass power goes
                // from high to low.
                power.SetState(p);
                trigger.SetState(t);
                Host.Run(0.5f);
                Assert.False(detonator.Detonated);
                Assert.Equal(Explosive.BoomState.Idle, explosive.State);
            }
            // Losing power before a detonation wins; a detonation loses.
            Assert.Equal(new[] { WinLoseState.Win }, results);
            // A new wait is registered because the first one has already delivered Win.
            detonator.WaitUntilDisarmedOrDetonated(results.Add);

            // The trigger is still high from the loop, so raising power gives both at once.
            power.SetState(true);
            Host.Run(0.5f);
            Assert.Equal(new[] { WinLoseState.Win, WinLoseState.Lose }, results);
            Assert.True(detonator.Detonated);
            Assert.True(detonator.OutputState);
            Assert.Equal(Explosive.BoomState.Boom, explosive.State);
            Assert.Equal(1, losses);
            // After the explosion the circuit's Heartbeats flag is off, and the next half second
            // leaves TickCount unchanged.
            Assert.False(board.Circuit.Heartbeats);
            int ticks = board.Circuit.TickCount;
            Host.Run(0.5f);
            Assert.Equal(ticks, board.Circuit.TickCount);
        }

        [Fact]
        public void CellPhoneRingsThenConnectsAndHandsItsOutputOnUnlessItErrs()
        {
            var board = new Board();
            var phones = new CellPhone[2];
            var leds = new Led[2];
            for (int i = 0; i < 2; i++)
            {
                // Each phone gets a duration of 1 and a beep clip. Its output drives its own LED,
                // and the LED's state is then checked.
                phones[i] = board.Add<CellPhone>("Phone" + i).Set("_Duration", 1).Set("_Beep", Parts.Clip("beep"));
                leds[i] = board.Add<Led>("Led" + i);
                board.Trace(phones[i], leds[i]);
            }
            // The phone's text is read from the TextMesh on its DisplayText child.
            Func<int, string> display = i => phones[i].transform.FindChild("DisplayText").GetComponent<TextMesh>().text;
            board.Activate();

            Host.Run(1.2f);
            Assert.Equal("Incoming Call", display(0));
            // Only phone 1 runs the error coroutine, so phone 0 shows the normal sequence beside
            // it.
            phones[1].StartCoroutine(phones[1].SetConnectionError());
            Host.Run(1.5f);
            Assert.Equal("Incoming Call", display(0));
            Assert.Equal("Device Error...", display(1));
            // At 2.7 seconds phone 0 still shows Incoming Call, and its LED is off.
            Assert.False(leds[0].OutputState);

            Host.Run(0.5f);
            // By 3.2 seconds phone 0 shows Connected, its output is on, and its LED follows it.
            // Phone 1's LED stays off.
            Assert.Equal("Connected", display(0));
            Assert.True(phones[0].OutputState);
            Assert.True(leds[0].OutputState);
            Assert.False(leds[1].OutputState);
            Host.Run(1.5f);
            Assert.Equal("Device Lost...", display(1));
            // By 4.7 seconds phone 1 shows Device Lost... and has played two beeps.
            Assert.Equal(2, phones[1].GetComponent<AudioSource>().oneShotsPlayed.Count);
        }

        [Fact]
        public void LedAndBuzzerRaiseTheirEventsOnEdgesOnly()
        {
            var board = new Board();
            var input = board.Source("In", true);
            var fan = board.Connect(input, board.Add<Pin>("Fan"));
            var led = board.Add<Led>("Led");
            var buzzer = board.Add<Buzzer>("Buzzer");
            // The indices are 0 for the LED's rising edge, 1 for the LED's falling edge, 2 for the
            // buzzer's rising edge and 3 for the buzzer's falling edge.
            var counts = new int[4];
            led.Set("_RisingEdgeEvent", Parts.Counter(() => counts[0]++)).Set("_FallingEdgeEvent", Parts.Counter(() => counts[1]++));
            buzzer.Set("_RisingEdgeEvent", Parts.Counter(() => counts[2]++)).Set("_FallingEdgeEvent", Parts.Counter(() => counts[3]++));
            board.Trace(fan, led);
            board.Trace(fan, buzzer);
            board.Activate();
            var buzz = buzzer.GetComponent<Animator>();

            // The probe always returns true and its string is ignored, so this call is used only
            // to step three ticks.
            board.Ticks(3, () => true);
            // The input starts high, so the first ticks give a single rising edge on both parts.
            // Holding high for the other ticks raises nothing more.
            Assert.Equal(new[] { 1, 0, 1, 0 }, counts);
            Assert.True(led.transform.FindChild("OnMesh").gameObject.activeSelf);
            Assert.False(led.transform.FindChild("OffMesh").gameObject.activeSelf);
            Assert.True(buzz.GetBool("Buzz"));

            input.SetState(false);
            board.Ticks(3, () => true);
            // The falling edge is raised once for each part.
            Assert.Equal(new[] { 1, 1, 1, 1 }, counts);
            Assert.False(led.transform.FindChild("OnMesh").gameObject.activeSelf);
            Assert.False(buzz.GetBool("Buzz"));

            input.SetState(true);
            board.Ticks(2, () => true);
            Assert.Equal(new[] { 2, 1, 2, 1 }, counts);
            // Turning the circuit's Heartbeats off stops the buzzer, and its falling event is
            // raised again, bringing counts[3] to 2.
            board.Circuit.Heartbeats = false;
            Assert.False(buzz.GetBool("Buzz"));
            Assert.Equal(2, counts[3]);
        }

        [Fact]
        public void WaitForCircuitElementsOnInvokesOnceAfterTheDelay()
        {
            var board = new Board();
            var led = board.Add<Led>("Led");
            // The battery powers the LED, so it is already on while the pin waits for its source.
            board.Trace(board.Add<Battery>("Battery"), led);
            var input = board.Source("In");
            var pin = board.Connect(input, board.Add<Pin>("Pin"));
            int invoked = 0;
            board.Add<WaitForCircuitElementsOn>("Wait")
                .Set("_CircuitElements", new CircuitElement[] { led, pin })
                .Set("_Delay", 1f)
                .Set("_AllElementsOnEvent", Parts.Counter(() => invoked++));
            board.Activate();

            // After two seconds the LED is on but the pin is low, so the event has not fired.
            Host.Run(2f);
            Assert.True(led.OutputState);
            Assert.Equal(0, invoked);
            input.SetState(true);
            // 0.9 seconds after the pin goes high is still short of the one-second delay.
            Host.Run(0.9f);
            Assert.Equal(0, invoked);
            // At 1.3 seconds the delay has passed and the event has fired once.
            Host.Run(0.4f);
            Assert.Equal(1, invoked);
            // The elements stay on for two more seconds, yet the event does not fire again.
            Host.Run(2f);
            Assert.Equal(1, invoked);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void WaitForCircuitElementsOnCountsAPulseBetweenChecksOnlyWhenPulseIsOk(bool pulseIsOk)
        {
            var board = new Board();
            var input = board.Source("In");
            var edge = board.Connect(input, board.Add<EdgeDetector>("Edge"));
            // The LED is fed by the edge detector, so it is on for only a single tick after the
            // input rises.
            var led = board.Connect(edge, board.Add<Led>("Led"));
            int invoked = 0;
            board.Add<WaitForCircuitElementsOn>("Wait")
                .Set("_CircuitElements", new CircuitElement[] { led })
                .Set("_Delay", 0.5f)
                .Set("_PulseIsOk", pulseIsOk)
                .Set("_AllElementsOnEvent", Parts.Counter(() => invoked++));
            var pulses = new StringBuilder();
            board.Circuit.EndOfTick += () => pulses.Append(led.OutputState ? '1' : '0');
            board.Activate();
            Host.Run(1f);

            input.SetState(true);
            // The record is cleared after the settling second, so it holds only the ticks after
            // the rise.
            pulses.Clear();
            // A single 0.35-second frame runs three ticks, and the LED is on in the first one
            // only.
            Host.Step(0.35f);
            Assert.Equal("100", pulses.ToString());
            Host.Run(2f);
            // Whether the short pulse counts as all elements on depends only on _PulseIsOk.
            Assert.Equal(pulseIsOk ? 1 : 0, invoked);
        }
    }
}
