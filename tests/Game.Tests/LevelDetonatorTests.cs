/*
 * Plays detonator levels from a move string. Play arms the script's parts through Arm, then Moves
 * walks the space-separated tokens, and Move applies each "Field=v" token to the part named by
 * that field. Arm stores the pins it creates in _Pins and the fuse LEDs in _Fuses; Move and "@"
 * moves read them later. _Deaths counts the losses the string expects, so Expect can compare both
 * Defused and TotalDeaths at each checkpoint. Until polls in 0.1 s steps for at most 200 steps,
 * which is 20 s of game time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Detonator levels with their own defuse rule, played through MetaGame. Moves: "Field=v" sets a part the
    /// script names (switch, rotary, cut wire, or the pin driving a detonator's fuse, a timer's clock or a gate's
    /// input 1); "@Field=v" sets it on the tick a fuse lights; "?" no result yet; "!" lost, then Retry; "+" won.
    /// </summary>
    public class LevelDetonatorTests : LevelTest
    {
        /// <summary>
        /// Set by Arm, and used by Move to look up fields by name.
        /// </summary>
        object _Script;
        /// <summary>
        /// Keyed by the script's field name: a detonator's fuse pin, a timer's clock pin, or a
        /// gate's input 1.
        /// </summary>
        readonly Dictionary<string, ControlablePin> _Pins = new Dictionary<string, ControlablePin>();
        readonly List<Led> _Fuses = new List<Led>();
        /// <summary>
        /// Incremented once per "!" move, so it tracks the deaths expected so far.
        /// </summary>
        int _Deaths;

        /// <summary>Detonators powered, timers (20 s) powered and unclocked, gates' input 1 high, wires cutable.</summary>
        void Arm(Board board, object script)
        {
            _Script = script;
            // Both collections are cleared so that arming a new board does not keep pins from an
            // earlier one.
            _Pins.Clear();
            _Fuses.Clear();
            // GetFields returns only public fields. Detonators, timers, AND/OR/XOR gates and wires
            // get set up; gates have their input 1 driven high and stored, and any other field is
            // ignored.
            foreach (var field in script.GetType().GetFields())
            {
                var part = field.GetValue(script);
                if (part is Detonator detonator)
                {
                    var leds = new[] { "Power", "Fuse" }.Select(n => board.Add<Led>(n, detonator.transform)).ToArray();
                    detonator.Set("_PowerLed", leds[0]).Set("_DetonateLed", leds[1]);
                    // The power pin is driven high and not stored. The fuse pin is stored under
                    // the field name, so "Detonator=1" lights the fuse.
                    Drive(board, leds[0]).SetState(true);
                    _Pins[field.Name] = Drive(board, leds[1]);
                    _Fuses.Add(leds[1]);
                }
                else if (part is Timer timer)
                {
                    // The timer gets a 20-second duration and a one-element beep array, and is
                    // powered through a pin driven high.
                    Drive(board, timer.Set("_Duration", 20).Set("_BeepSounds", new AudioClip[1])).SetState(true);
                    // This pin on input 1 is the clock, left low until a move sets it.
                    _Pins[field.Name] = Drive(board, timer, 1);
                }
                else if (part is AndGate || part is OrGate || part is XORGate)
                    (_Pins[field.Name] = Drive(board, (CircuitElement)part, 1)).SetState(true);
                else if (part is Wire wire) wire.Cutable = true;
            }
        }

        void Play(Type level, string moves, Action<Board, object> wire = null)
        {
            // Arm runs before the caller's extra wiring, so that wiring can override it. For
            // example, OffBoardWiresBomb's 300-second duration replaces Arm's 20 seconds.
            Action<Board, object> all = (board, script) => { Arm(board, script); wire?.Invoke(board, script); };
            typeof(LevelTest).GetMethod("Play", BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(level).Invoke(null, new object[] { all });
            Moves(moves);
        }

        void Moves(string moves)
        {
            foreach (var move in moves.Split(' '))
            {
                if (move == "?")
                {
                    Do("wait 1");
                    // "?" waits one second, then requires the level to be neither defused nor to
                    // have gained a death.
                    Expect(false);
                }
                else if (move == "!")
                {
                    // Waits until the death count passes the expected count, then records the
                    // death and restarts through Retry and Ready.
                    Until(() => Level.TotalDeaths > _Deaths);
                    _Deaths++;
                    Expect(false);
                    Do("click Retry");
                    Do("click Ready");
                }
                else if (move == "+")
                {
                    Until(() => Level.Defused);
                    Expect(true);
                }
                else if (move[0] == '@')
                {
                    // The fuse list is copied now, so the handler watches the fuses armed at the
                    // time of this move.
                    var fuses = _Fuses.ToList();
                    var late = move.Substring(1);
                    // The handler fires at the end of the first tick on which any watched fuse LED
                    // is on. After that, late is null, so the move applies once. In ClockBomb,
                    // "Detonator=1 @RedWire=1 !" cuts the red wire only once the fuse is lit, and
                    // the level is still lost.
                    Board.EndOfTick += () =>
                    {
                        if (late == null || !fuses.Any(l => l.OutputState)) return;
                        Move(late);
                        late = null;
                    };
                }
                else Move(move);
            }
        }

        void Move(string move)
        {
            var parts = move.Split('=');
            // The value after "=" is parsed as an integer. 1 means high, on or cut; for rotary
            // switches it is the input index.
            int value = int.Parse(parts[1]);
            var part = _Script.GetType().GetField(parts[0]).GetValue(_Script);
            // A stored pin takes precedence over the part's own type. Otherwise a switch is set, a
            // rotary switch selects the input, and a wire is cut only when the value is 1; 0 does
            // nothing to a wire.
            if (_Pins.TryGetValue(parts[0], out var pin)) pin.SetState(value == 1);
            else if (part is Switch flip) flip.SetState(value == 1);
            else if (part is RotarySwitchIn rotaryIn) rotaryIn.SelectInput(value);
            else if (part is RotarySwitchOut rotaryOut) rotaryOut.SelectInput(value);
            else if (value == 1) ((Wire)part).Cut();
        }

        /// <summary>
        /// Reads the stats of the first level in AllLevels.
        /// </summary>
        static PersistentLevelInfo Level { get { return Meta.Levels.AllLevels().First().Stats; } }

        static void Until(Func<bool> done)
        {
            // If the condition never holds, the loop simply stops after 200 steps and the
            // following Expect reports the mismatch.
            for (int i = 0; i < 200 && !done(); i++) Host.Run(0.1f);
        }

        void Expect(bool won)
        {
            // Comparing tuples puts both the defused flag and the death count in a single failure
            // message.
            Assert.Equal((won, _Deaths), (Level.Defused, Level.TotalDeaths));
        }

        [Theory]
        [InlineData(typeof(ClockBomb2))]
        [InlineData(typeof(ClockBomb7))]
        [InlineData(typeof(ClockBomb8))]
        [InlineData(typeof(LoopBomb1))]
        public void TimerOutputHighWins(Type level)
        {
            // The timer's clock alone does not end the level. Lighting the fuse loses it, and
            // after Retry, clocking the timer again wins.
            Play(level, "Timer=1 ? Detonator=1 ! Timer=1 +");
        }

        [Fact]
        public void DualDetonatorTimerOutputHighWinsAndEitherDetonatorLoses()
        {
            // Each of the two detonators costs one death before the timer win, so two deaths are
            // expected.
            Play(typeof(DualDetonatorBomb), "Timer=1 ? Detonator1=1 ! Detonator2=1 ! Timer=1 +");
        }

        [Fact]
        public void ClockBombCuttingTheRedWireWins()
        {
            Play(typeof(ClockBomb), "? Detonator=1 @RedWire=1 ! RedWire=1 +");
        }

        [Fact]
        public void Board809Switch1OnAnd2And3OffWins()
        {
            Play(typeof(Board809), "Switch1=1 Switch2=1 ? Switch2=0 Switch3=1 ? Switch3=0 Switch1=0 ? Detonator=1 @Switch1=1 ! Switch1=1 +");
        }

        [Fact]
        public void ClockBomb5Switch1OffAnd2To4OnWins()
        {
            Play(typeof(ClockBomb5), "Sw1=1 Sw2=1 Sw3=1 Sw4=1 ? Sw1=0 Sw2=0 ? Sw2=1 Sw3=0 ? Sw3=1 Sw4=0 ? Detonator=1 @Sw4=1 ! Sw2=1 Sw3=1 Sw4=1 +");
        }

        [Fact]
        public void ClockBomb3InputsOn1And0AndOutputOn0Wins()
        {
            Play(typeof(ClockBomb3), "InSwitch1=1 InSwitch2=1 ? InSwitch2=0 OutSwitch=1 ? OutSwitch=0 InSwitch1=0 ? Detonator=1 @InSwitch1=1 ! InSwitch1=1 +");
        }

        [Fact]
        public void ClockBomb4AllOutputsOn1WithWires1And3WholeWins()
        {
            const string all = "OutSwitch1=1 OutSwitch2=1 OutSwitch3=1 OutSwitch4=1";
            // all sets the four output switches high, and it is reused after each of the last two
            // deaths.
            Play(typeof(ClockBomb4), "OutSwitch2=1 OutSwitch3=1 OutSwitch4=1 ? OutSwitch1=1 OutSwitch2=0 ? OutSwitch2=1 OutSwitch3=0 ? OutSwitch3=1 OutSwitch4=0 ? "
                + "Wire1=1 OutSwitch4=1 ? Detonator=1 @OutSwitch4=1 ! Wire3=1 " + all + " ? Detonator=1 ! " + all + " +");
        }

        [Fact]
        public void ClockBomb6Wires1And2CutWithWire3WholeWins()
        {
            // The move "@Wire2=1" cuts Wire2 on the tick the fuse lights, together with
            // Detonator=1, and that run still ends in a death.
            Play(typeof(ClockBomb6), "Wire1=1 ? Detonator=1 ! Wire2=1 ? Wire3=1 Wire1=1 ? Detonator=1 ! Wire1=1 @Wire2=1 Detonator=1 ! Wire1=1 Wire2=1 +");
        }

        [Fact]
        public void Board901TimerAndGatesInput1LowWins()
        {
            Play(typeof(Board901), "? Detonator=1 ! TimerAndGate=0 +");
        }

        [Fact]
        public void LoopBomb2TimerStallingWins()
        {
            Play(typeof(LoopBomb2), "Timer=1 ? Detonator=1 ! Timer=1 ? Timer=0 +");
        }

        [Fact]
        public void LoopBomb3TimerOrGateDroppingEndsItWonUnlessDetonated()
        {
            Play(typeof(LoopBomb3), "? Detonator=1 TimerORGate=0 ! TimerORGate=0 +");
        }

        [Fact]
        public void OffBoardWiresBombTimerTurnedOffAfterTheAgentsWordsWins()
        {
            // The 300-second duration, set after Arm's 20 seconds, keeps the timer from running
            // out during the agent's dialogue.
            Play(typeof(OffBoardWiresBomb), "Timer=1", (board, script) => ((OffBoardWiresBomb)script).Timer.Set("_Duration", 300));
            // Three skips, one for each line the agent speaks.
            for (int i = 0; i < 3; i++) Do("click Agent Dialog Skip");
            Do("wait 7");
            // The remaining moves continue on the same level, with no new Play.
            Moves("? Timer=0 +");
        }
    }
}
