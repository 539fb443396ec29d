/*
 * Builds a board where one battery feeds input 0 of an AND gate through a switch and a second
 * battery feeds input 1. It then checks that the LED behind the gate stays off while the circuit
 * ticks, and lights once the switch is on.
 */
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BoardClockTests : WorldTest
    {
        [Fact]
        public void AndGatesLedLightsOnceTheSwitchIsSetOn()
        {
            var board = new Board();
            var battery1 = board.Add<Battery>("Battery1");
            var battery2 = board.Add<Battery>("Battery2");
            var sw = board.Add<Switch>("Switch");
            var and = board.Add<AndGate>("And");
            var led = board.Add<Led>("Led");
            board.Trace(battery1, sw);
            board.Trace(sw, and, 0);
            board.Trace(battery2, and, 1);
            board.Trace(and, led);
            board.Activate();

            Host.Run(1f);
            Assert.True(board.Circuit.TickCount >= 9);
            Assert.False(led.OutputState);

            // With both gate inputs now high, 0.35 s is enough for the LED to light and hide its
            // OffMesh child.
            sw.SetState(true);
            Host.Run(0.35f);
            Assert.True(led.OutputState);
            Assert.False(led.transform.FindChild("OffMesh").gameObject.activeSelf);
        }
    }
}
