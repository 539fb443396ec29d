/*
 * Plays the example's levels through the same text commands a player would type, reading back the
 * rendered screen, the MetaGame state and the saved prefs. The tests cover starting a new game,
 * winning through every section to the end, dying and retrying, continuing after a restart, level
 * select, pausing, fast-forward and the editor-only keys. StartTest helpers carry state across
 * steps: WinTutorial clears WiresIntro and stops at FirstBombWithAndGates' ready message, and
 * Restart keeps PlayerPrefs between runs. Within this board, Switch 1 then 2 defuses and Switch 3
 * detonates.
 */
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Playing the example's levels from the MetaGame scene, as a player does.</summary>
    public class StartLevelTests : StartTest
    {
        [Fact]
        public void NewGameResetsProgressAndPlaysTheFirstLevelAfterItsReadyMessage()
        {
            // Seeds an Aced WiresIntro before start, so the Defused check proves the stats were
            // loaded and the later check proves New Game wiped them.
            var saved = new Levels.FlatLevelStats();
            saved.AllStats.Add(new Levels.FlatLevelStats.NameAndStats { SceneName = Scenes.WiresIntro, Stats = new PersistentLevelInfo { CurrentAccess = PersistentLevelInfo.Access.Aced } });
            PlayerPrefs.SetString("LevelStats", JsonUtility.ToJson(saved));
            Player.Start();
            Assert.True(Stats(Scenes.WiresIntro).Defused);

            var screen = Do("click New Game");
            Assert.False(Stats(Scenes.WiresIntro).Defused);
            Assert.Contains("== Board: WiresIntro (clock stopped) ==", screen);
            Assert.Contains("== Get Ready ==", screen);
            Assert.Contains("== Ready? ==", screen);
            ShowsALineOf("ReadyMessages.txt", screen);
            // While the ready message is up the board is shown with its clock stopped and clicks
            // on it do nothing.
            Assert.False(Meta.PlayerCanInteract);

            // Ready is what counts an attempt, taking TotalAttempts from 0 to 1 and starting the
            // clock.
            screen = Do("click Ready");
            Assert.Equal(1, Stats(Scenes.WiresIntro).TotalAttempts);
            Assert.Contains("== Tutorial ==\n  Sometimes you'll see boards with WIRES!", screen);
            Assert.True(Board.Heartbeats);
            Assert.True(Meta.PlayerCanInteract);
        }

        [Fact]
        public void WinningShowsAVictoryAndPlaysOnThroughTheSectionsToTheEnd()
        {
            Player.Start();
            Do("click New Game");
            Assert.Contains("== Board: FirstBombWithAndGates (clock stopped) ==", WinTutorial());
            Do("click Ready");
            Do("click Switch 1");
            var screen = Do("click Switch 2");
            Assert.Contains("== Defused ==", screen);
            ShowsALineOf("VictoryMessages.txt", screen);
            Assert.Equal(PersistentLevelInfo.Access.Aced, Stats(Scenes.FirstBombWithAndGates).CurrentAccess);
            // Winning saves FurthestLevel as JSON; Group 1 is the second group of the first
            // section, the one after the tutorial.
            Assert.Equal(1, JsonUtility.FromJson<MetaGame.SaveLevelIndex>(PlayerPrefs.GetString("FurthestLevel")).Group);

            screen = Do("click Next");
            Assert.Contains("== Board: ClockBomb2 (clock stopped) ==", screen);
            Assert.Contains("== Last Board Of The Section: Ready? ==", screen);
            Do("click Ready");
            Do("click Clock Switch");
            // Section Complete comes only after a wait, not on the click that defuses the last
            // board.
            Assert.Contains("== Section Complete ==", Do("wait 3"));
            Assert.Contains("(Completed)\n  Basic Training", Do("click Next Section"));
            Do("wait 3");
            Assert.Contains("== Board: ClockBomb (clock stopped) ==", Do("click Start Section"));
            Do("click Ready");
            Assert.Contains("== Section Complete ==", Do("click Red Wire"));
            // After the final section the progress screen offers only Continue, which leads to The
            // End and sets GameFinished.
            Assert.Contains("[Progress Main Menu: Continue]", Do("click Next Section"));
            Assert.Contains("== The End ==", Do("click Continue"));
            Assert.True(Meta.GameFinished);

            // A section index past the last shows every section completed, as one at the count does.
            MainUI.Instance.SectionProgressAppear(Meta.Levels.Sections.Count + 1);
            Assert.StartsWith("You've finished the game!", Find<Text>("Progress Title").text);
        }

        [Fact]
        public void LosingShowsADeathMessageCountsTheDeathAndRetryOrMainMenuFollow()
        {
            Player.Start();
            Do("click New Game");
            WinTutorial();
            Do("click Ready");

            var screen = Do("click Switch 3");
            Assert.Contains("(Detonated)", screen);
            Assert.Contains("== Boom ==", screen);
            ShowsALineOf("DeathMessages.txt", screen);
            Assert.Equal(1, Stats(Scenes.FirstBombWithAndGates).TotalDeaths);

            // Retry goes back to the same board's ready message, with its clock stopped again.
            Assert.Contains("== Board: FirstBombWithAndGates (clock stopped) ==", Do("click Retry"));
            Do("click Ready");
            // Doing nothing for 7 seconds runs the timer to 00:00, and the detonation counts a
            // second death.
            Assert.Contains("Detonation Box: 00:00 (Detonated)", Do("wait 7"));
            Assert.Equal(2, Stats(Scenes.FirstBombWithAndGates).TotalDeaths);

            Assert.Contains("== Main Menu ==", Do("click Lose Main Menu"));
            // Leaving from the lose screen removes the board from the world.
            Assert.Null(Board);
        }

        [Fact]
        public void ContinueAfterQuittingResumesAtTheFurthestLevelFromTheSectionProgress()
        {
            Player.Start();
            Do("click New Game");
            WinTutorial();
            Do("click Ready");
            Do("click Switch 1");
            Do("click Switch 2");

            // Restart first asserts that no exceptions were logged, then starts over on the same
            // prefs folder.
            Restart();
            // Section 0, group 1, level 0 is FirstBombWithAndGates, the level after the one just
            // won.
            Assert.Equal((0, 1, 0), (Meta.FurthestLevelIndex.Section, Meta.FurthestLevelIndex.Group, Meta.FurthestLevelIndex.Level));
            var screen = Do("click Continue");
            Assert.Contains("== Section Progress ==", screen);
            // The button names the resume point as the second of the section's three levels.
            Assert.Contains("[Start Section: Continue Section (2/3)]", screen);
            Assert.Contains("== Board: ClockBomb2 (clock stopped) ==", Do("click Continue Section (2/3)"));
        }

        [Fact]
        public void LevelSelectShowsEveryLevelLockedNextOrSolvedAndPlaysAPlayableOne()
        {
            Player.Start();
            Do("click New Game");
            WinTutorial();
            Do("click Ready");
            // Reaches the main menu mid-level through the pause menu, leaving WiresIntro solved
            // and FirstBombWithAndGates unsolved.
            Do("press Escape");
            Do("click Pause Main Menu");

            var screen = Do("click Level Select");
            Assert.Contains("[WiresIntro: solved] [FirstBombWithAndGates: next] [ClockBomb2: locked]", screen);
            Assert.Contains("[ClockBomb: locked]", screen);
            // A locked level does nothing when clicked, so the screen stays on Level Select.
            Assert.Contains("== Level Select ==", Do("click ClockBomb2"));
            Assert.Contains("== Board: WiresIntro (clock stopped) ==", Do("click WiresIntro"));
        }

        [Fact]
        public void EscapePausesTheBoardAndBlocksInteractionUntilResumed()
        {
            Player.Start();
            Do("click New Game");
            Do("click Ready");
            var wire = Find<Wire>("Wire 1");

            Assert.Contains("== Paused ==", Do("press Escape"));
            // Counts ticks while paused; a wait and a click must leave both the count and the wire
            // unchanged.
            int ticks = Board.TickCount;
            Do("wait 1");
            Do("click Wire 1");
            Assert.Equal(ticks, Board.TickCount);
            Assert.False(wire.IsCut);

            Assert.DoesNotContain("== Paused ==", Do("press Escape"));
            Do("click Wire 1");
            // After unpausing, the same click now cuts the wire and the clock has moved on again.
            Assert.True(Board.TickCount > ticks);
            Assert.True(wire.IsCut);
        }

        [Fact]
        public void FastForwardSpeedsTheBoardsClock()
        {
            Player.Start();
            Do("click New Game");
            Do("click Ready");

            Assert.Contains("(fast forward)", Do("click I'm Done!"));
            int ticks = Board.TickCount;
            Do("wait 1");
            // One second of fast forward must give close to 100 ticks, with 5 either way allowed
            // for frame timing.
            Assert.InRange(Board.TickCount - ticks, 95, 105);
        }

        [Fact]
        public void DeveloperKeysWorkWhenRunAsTheEditor()
        {
            // These keys only respond when the game is started as the editor.
            Player.Start(editor: true);
            Do("press F7");
            // F7 marks three levels defused; F5 then clears them all and resets the furthest level
            // to the first.
            Assert.Equal(3, Meta.Levels.AllLevels().Count(l => l.Stats.Defused));
            Do("press F5");
            Assert.Equal(0, Meta.Levels.AllLevels().Count(l => l.Stats.Defused));
            Assert.True(Meta.FurthestLevelIndex == Meta.Levels.First);
            Do("press F6");
            // F6 marks everything up to the current furthest point, so the first two levels are
            // done and ClockBomb2 is not.
            Assert.Equal((true, true, false), (Stats(Scenes.WiresIntro).Defused, Stats(Scenes.FirstBombWithAndGates).Defused, Stats(Scenes.ClockBomb2).Defused));

            Do("click Level Select");
            Do("click FirstBombWithAndGates");
            Do("click Ready");
            // F3 skips the level being played and shows the next board's ready message.
            Assert.Contains("== Board: ClockBomb2 (clock stopped) ==", Do("press F3"));
            Do("click Ready");
            Assert.Contains("Current shown on", Player.Screen());
            // F8 turns current display off, both on the screen and in MetaGame.ShowCurrents.
            Assert.DoesNotContain("Current shown on", Do("press F8"));
            Assert.False(Meta.ShowCurrents);
            Do("press F12");
            Assert.True(Meta.CaptureMode);
        }
    }
}
