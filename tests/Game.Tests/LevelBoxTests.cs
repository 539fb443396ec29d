/*
 * Checks each listed level script's DetonationBox through the shared LevelTest play path. PlayBox
 * gives the box fresh Power, Disarm and Detonate LEDs and drives the first two from pins. Each
 * test then sets a pin, waits with Do, and compares Result.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Levels whose script hands its callback to the detonation box.</summary>
    public class LevelBoxTests : LevelTest
    {
        public static TheoryData<Type, bool> Boxes()
        {
            // The 21 script types, each with true and false, give 42 cases.
            var data = new TheoryData<Type, bool>();
            foreach (var type in new[] { typeof(GenericBoardLevel), typeof(BasicDetonatorBoardScript), typeof(Board304), typeof(Capacitor1),
                typeof(ClkAndDetonationBox), typeof(ClkAndDetonator2), typeof(FirstBombWithAndGates), typeof(SecondBombWithAndGates),
                typeof(SuitcaseBomb), typeof(XORCutWire), typeof(M01), typeof(SecondXORBoard), typeof(ThirdXORBoard), typeof(FourthXORBoard),
                typeof(FifthXORBoard), typeof(SixthXORBoard), typeof(SevenXORBoard), typeof(EigthXORBoard), typeof(FourthAndOrBoard),
                typeof(FifthAndOrBoard), typeof(GenericBoard2) })
                foreach (var disarm in new[] { true, false })
                    data.Add(type, disarm);
            return data;
        }

        [Theory, MemberData(nameof(Boxes))]
        public void DisarmingTheBoxWinsAndItsDetonationLoses(Type script, bool disarm)
        {
            // The type argument only comes from test data at run time, so PlayBox is closed over
            // it by reflection and called with a two-second duration.
            var pins = (ControlablePin[])GetType().GetMethod(nameof(PlayBox), BindingFlags.NonPublic | BindingFlags.Static)
                .MakeGenericMethod(script).Invoke(null, new object[] { 2 });
            Assert.Null(Result);
            // True lights the Disarm LED. False leaves it dark, so the box runs out its two
            // seconds, and the three-second wait lets that detonation happen.
            pins[1].SetState(disarm);
            Do("wait 3");
            Assert.Equal(disarm ? WinLoseState.Win : WinLoseState.Lose, Result);
        }

        [Fact]
        public void CuttingTheBoxsPowerBeforeZeroWins()
        {
            // With a five-second duration, the one-second and three-second waits add up to four
            // seconds. The win therefore comes from losing power, not from the box running out.
            var pins = PlayBox<GenericBoardLevel>(5);
            Do("wait 1");
            Assert.Null(Result);
            pins[0].SetState(false);
            Do("wait 3");
            Assert.Equal(WinLoseState.Win, Result);
        }

        /// <summary>Pins driving the box's Power LED (on) and Disarm LED.</summary>
        static ControlablePin[] PlayBox<T>(int duration = 2) where T : GameScriptBehaviour
        {
            ControlablePin[] pins = null;
            Play<T>((board, script) =>
            {
                // The script must expose exactly one public DetonationBox field, or Single throws.
                var box = (DetonationBox)typeof(T).GetFields().Single(f => f.FieldType == typeof(DetonationBox)).GetValue(script);
                var leds = new[] { "Power", "Disarm", "Detonate" }.Select(n => board.Add<Led>(n + " LED", box.transform)).ToArray();
                // Only Power and Disarm get driving pins; the Detonate LED has no pin.
                pins = leds.Take(2).Select(l => Drive(board, l)).ToArray();
                // Power starts high, which is the state the box is armed in.
                pins[0].SetState(true);
                box.Set("_PowerLed", leds[0]).Set("_Duration", duration).Set("_DisarmLeds", new[] { leds[1] }).Set("_DetonateLed", leds[2]);
            });
            // pins is assigned inside the callback, so it holds the array only once Play has
            // invoked that callback.
            return pins;
        }
    }
}
