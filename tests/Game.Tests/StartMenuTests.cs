/*
 * Drives the MetaGame menus the way a player would, then checks the screen text together with the
 * MetaGame state behind it. Saved options and progress are seeded in PlayerPrefs before start and
 * must be picked up by Player.Start. Option toggles are checked again after a Restart. The quit
 * test instead runs Program.Main on a redirected console. Other tests cover the scrolling credits
 * and the registration form.
 */
using System;
using System.IO;
using Example;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The menus of the example's MetaGame scene, driven as a player does.</summary>
    public class StartMenuTests : StartTest
    {
        [Fact]
        public void StartShowsTheMainMenuWithMusicAndLoadsSavedOptionsAndProgress()
        {
            // The object is dropped at once; the LongTimers setter alone must persist the flag for
            // Player.Start to pick it up.
            new Options { LongTimers = true };
            // Seeding a furthest level past the first is what turns Continue on; with nothing
            // saved it stays disabled.
            PlayerPrefs.SetString("FurthestLevel", "{\"Section\":0,\"Group\":1,\"Level\":0}");

            Player.Start();

            var screen = Player.Screen();
            Assert.Contains("== Main Menu ==", screen);
            Assert.Contains("[Continue]", screen);
            var music = Find<AudioSource>("Music");
            Assert.True(music.isPlaying);
            Assert.Equal("Menu Music", music.clip.name);
            Assert.True(Meta.LongTimers);
            Assert.Equal((0, 1, 0), (Meta.FurthestLevelIndex.Section, Meta.FurthestLevelIndex.Group, Meta.FurthestLevelIndex.Level));
        }

        [Fact]
        public void NothingSavedStartsFromTheFirstLevel()
        {
            Player.Start();

            Assert.True(Meta.FurthestLevelIndex == Meta.Levels.First);
            Assert.True(Meta.IsNewGame);
            Assert.Contains("[Continue (disabled)]", Player.Screen());
        }

        [Fact]
        public void OptionsTogglesChangeTheSettingsAndAreThereOnTheNextStart()
        {
            Player.Start();
            // Opening Options shows the defaults, with only Long Timers off.
            Assert.Contains("[Music: on] [Timer Sounds: on] [Explosion Sounds: on] [Show Currents: on] [Long Timers: off]", Do("click Options"));
            // A pointer that leaves a button it never entered leaves the empty help alone.
            Find<OptionButton>("Timer Sounds").OnPointerExit(new PointerEventData());
            Assert.Equal("", Find<Text>("Help Text").text);

            // Music both sets BackgroundMusic and stops or restarts the Music AudioSource on each
            // click.
            Do("click Music");
            Assert.False(Meta.BackgroundMusic);
            Assert.False(Find<AudioSource>("Music").isPlaying);
            Do("click Music");
            Assert.True(Find<AudioSource>("Music").isPlaying);
            foreach (var toggle in new[] { "Timer Sounds", "Explosion Sounds", "Show Currents", "Long Timers" }) Do("click " + toggle);
            Assert.Equal((true, false, false, false, true), (Meta.BackgroundMusic, Meta.TimerFX, Meta.ExplosionFX, Meta.ShowCurrents, Meta.LongTimers));
            Assert.Contains("== Main Menu ==", Do("click Options Main Menu"));

            // The toggled values must come back from PlayerPrefs both in MetaGame and on the
            // Options screen.
            Restart();
            Assert.Equal((true, false, false, false, true), (Meta.BackgroundMusic, Meta.TimerFX, Meta.ExplosionFX, Meta.ShowCurrents, Meta.LongTimers));
            Assert.Contains("[Music: on] [Timer Sounds: off] [Explosion Sounds: off] [Show Currents: off] [Long Timers: on]", Do("click Options"));
        }

        [Fact]
        public void EscapeOnTheMainMenuAsksToQuitCancelKeepsTheGameAndQuitEndsTheProgram()
        {
            // The console is swapped for scripted input and captured output, then restored in
            // finally so a throw in Main cannot leave later tests redirected.
            var input = Console.In;
            var output = Console.Out;
            var screens = new StringWriter();
            try
            {
                Console.SetIn(new StringReader("press Escape\nclick Cancel\npress Escape\nclick Quit\nclick New Game\n"));
                Console.SetOut(screens);
                Program.Main(new string[0]);
            }
            finally
            {
                Console.SetIn(input);
                Console.SetOut(output);
            }

            // Splitting on the "> " prompt gives the text before the first command plus one piece
            // for each command read. Five pieces means four commands were read: the game quit on
            // "click Quit" and never read "click New Game".
            var shown = screens.ToString().Split("> ");
            Assert.Equal(5, shown.Length);
            // The first Escape brings up the quit prompt, and Cancel in the next piece removes it.
            Assert.Contains("== Message ==\n  Quit Game?\n  [OK: Quit] [Cancel]", shown[1]);
            Assert.DoesNotContain("Quit Game?", shown[2]);
            Assert.DoesNotContain("(the game has quit)", shown[3]);
            Assert.Contains("(the game has quit)", shown[4]);
            Assert.True(Host.QuitRequested);
        }

        [Fact]
        public void CreditsShowTheCreditsTextScrollingAndGoBackToTheMainMenu()
        {
            Player.Start();

            var screen = Do("click Credits");
            Assert.Contains("== Credits ==", screen);
            // The screen shows the first line of Credits.txt, read from the test's output folder.
            Assert.Contains(File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Credits.txt"))[0], screen);
            var scroll = Find<ScrollRect>("Credits");
            // The credits start at the top (1) and have to scroll to 0.9 or lower within 4
            // seconds.
            Assert.Equal(1f, scroll.verticalNormalizedPosition);
            Do("wait 4");
            Assert.InRange(scroll.verticalNormalizedPosition, 0f, 0.9f);
            Assert.Contains("== Main Menu ==", Do("click Credits Main Menu"));
        }

        [Fact]
        public void TheRegistrationFormGivesMetaGameTheNamesAndTheExclusiveGenderChosen()
        {
            Player.Start();
            Assert.Contains("== Registration Form ==", Do("click Register"));

            // Everything after the field name is typed in, so the first name keeps its space.
            Do("type First Name Jane Ann");
            Do("type Last Name Doe");
            Do("type Next Of Kin Sam");
            // The gender buttons exclude each other: the first click turns Male on, the second
            // turns it off and turns Female on, and the third leaves Male chosen.
            Assert.Contains("[Female: off] [Male: on]", Do("click Male"));
            Assert.Contains("[Female: on] [Male: off]", Do("click Male"));
            Do("click Male");
            Do("click Sign");

            Assert.Equal(("Jane Ann", "Doe", "Sam", MetaGame.Gender.Male), (Meta.PlayerFirstName, Meta.PlayerLastName, Meta.PlayerNextOfKin, Meta.PlayerGender));
        }
    }
}
