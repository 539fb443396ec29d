/*
 * Plays the game through Player and the text command helper Do, then checks saved state in
 * PlayerPrefs and level stats, the animator flags on Level Select tiles, where Continue resumes,
 * and the audio mixer's snapshot in capture mode. WinTutorialAndGoToMainMenu is shared by two
 * tests and leaves the game on the main menu with the first level won.
 */
using System.Linq;
using System.Reflection;
using Example;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

namespace Game.Tests
{
    /// <summary>Rewards, New Game, the next level and capture mode, followed through the menus.</summary>
    public class GameFlowTests : StartTest
    {
        static Animator Tile(string scene)
        {
            // Single fails the test here unless exactly one tile carries that scene name.
            return Object.FindObjectsOfType<LevelSelectImage>().Single(t => t.Level.SceneName == scene).GetComponent<Animator>();
        }

        static void WinTutorialAndGoToMainMenu()
        {
            Do("click New Game");
            WinTutorial();
            // After Ready, Escape opens the pause menu, which is where Pause Main Menu is clicked.
            Do("click Ready");
            Do("press Escape");
            Do("click Pause Main Menu");
        }

        [Fact]
        public void LevelSelectPlaysTheRewardOfATileWonSinceTheLastVisitAndClearsItsFlag()
        {
            Player.Start();
            WinTutorialAndGoToMainMenu();
            // Rewarded is already set after the win, before Level Select has been visited.
            Assert.True(Stats(Scenes.WiresIntro).Rewarded);

            Do("click Level Select");
            // The one-second wait gives the tiles time to set their animator flags.
            Do("wait 1");
            var tile = Tile(Scenes.WiresIntro);
            Assert.True(tile.GetBool("TriggerReward"));
            Assert.True(tile.GetBool("Reward"));
            // Visiting Level Select clears the flag, so a tile plays its reward only on the first
            // visit after the win.
            Assert.False(Stats(Scenes.WiresIntro).Rewarded);
            Assert.False(Tile(Scenes.FirstBombWithAndGates).GetBool("TriggerReward"));
        }

        [Fact]
        public void NewGameSavesTheFirstLevelAsFurthestAndContinueAfterOneWinResumesAtTheSecond()
        {
            // A furthest level set to a later section is seeded first, so New Game must replace it
            // with the first level.
            PlayerPrefs.SetString("FurthestLevel", "{\"Section\":1,\"Group\":0,\"Level\":0}");
            Player.Start();
            Do("click New Game");
            // The check comes after Restart, so it reads the value that was saved.
            Restart();
            Assert.True(Meta.FurthestLevelIndex == Meta.Levels.First);

            WinTutorialAndGoToMainMenu();
            Assert.Contains("(Current)\n  Basic Training", Do("click Continue"));
            Assert.Contains("== Board: FirstBombWithAndGates (clock stopped) ==", Do("click Start Section"));
        }

        [Fact]
        public void OnAFreshSaveTheFirstTileIsThePlayableOne()
        {
            Player.Start();
            Assert.Contains("[WiresIntro: next] [FirstBombWithAndGates: locked]", Do("click Level Select"));
            Assert.Contains("== Board: WiresIntro (clock stopped) ==", Do("click WiresIntro"));
        }

        [Fact]
        public void CaptureModeKeepsTheMixerOnItsSnapshotThroughAMusicChange()
        {
            Player.Start(editor: true);
            // The mixer sits in a private instance field, so it is fetched by reflection from the
            // running MetaGame.
            var mixer = (AudioMixer)typeof(MetaGame).GetField("_MasterMixer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Meta);
            // F12 turns capture mode on, and the snapshot is expected to read Default from then
            // on.
            Do("press F12");
            Assert.Equal("Default", mixer.CurrentSnapshot.name);

            Do("click New Game");
            Do("click Ready");
            // The music clip has changed away from the menu music, yet the snapshot stays on
            // Default.
            Assert.NotEqual("Menu Music", Find<AudioSource>("Music").clip.name);
            Assert.Equal("Default", mixer.CurrentSnapshot.name);
            // An instant fade-out is a second music change that must not move the snapshot either.
            Meta.FadeOutMusicInstant();
            Assert.Equal("Default", mixer.CurrentSnapshot.name);
        }
    }
}
