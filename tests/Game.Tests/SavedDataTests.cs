/*
 * Tests that options and per-level stats written to PlayerPrefs survive a Host.Reset, which clears
 * the world but keeps the test's prefs folder. Options are checked against their defaults and then
 * reloaded after every flag is flipped. Level stats are saved from one scene list and read into a
 * reordered one, so matching must go by scene name. A truncated save must leave the defaults in
 * place without any logged exception.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Options and level stats kept in the PlayerPrefs file and read back after a restart.</summary>
    public class SavedDataTests : WorldTest
    {
        [Fact]
        public void OptionsComeBackFromThePrefsFileAndDefaultWhenNothingWasSaved()
        {
            var fresh = Options.Load();
            Assert.Equal(new[] { true, true, true, true, false },
                new[] { fresh.BackgroundMusic, fresh.TimerFX, fresh.ExplosionFX, fresh.ShowCurrents, fresh.LongTimers });

            // Nothing saves explicitly before the reset, so the asserts below only pass if each
            // setter writes its flag straight to PlayerPrefs.
            fresh.BackgroundMusic = false;
            fresh.TimerFX = false;
            fresh.ExplosionFX = false;
            fresh.ShowCurrents = false;
            fresh.LongTimers = true;
            Host.Reset();

            var loaded = Options.Load();
            Assert.Equal(new[] { false, false, false, false, true },
                new[] { loaded.BackgroundMusic, loaded.TimerFX, loaded.ExplosionFX, loaded.ShowCurrents, loaded.LongTimers });
        }

        /// <summary>
        /// Build indexes start at 1, so "A", "B", "Gone" get 1, 2 and 3; the one section has one
        /// group starting at the first name, and an empty list throws on scenes[0].
        /// </summary>
        static Levels Build(params string[] scenes)
        {
            var info = new LevelsBuildInfo
            {
                Levels = scenes.Select((s, i) => new LevelsBuildInfo.Level { SceneName = s, SceneBuildIndex = i + 1 }).ToArray()
            };
            var curriculum = new Curriculum
            {
                Sections = new[] { new Curriculum.SectionInfo { Groups = new[] { new Curriculum.SectionInfo.GroupInfo { FirstSceneName = scenes[0] } } } }
            };
            return Levels.CreateFromBuildInfo(info, curriculum);
        }

        [Fact]
        public void LevelStatsComeBackBySceneNameAndStaleOrUnreadableOnesAreDropped()
        {
            var saved = Build("A", "B", "Gone");
            var b = saved.AllLevels().First(l => l.SceneName == "B").Stats;
            b.CurrentAccess = PersistentLevelInfo.Access.Aced;
            b.TotalAttempts = 3;
            b.TotalDeaths = 2;
            b.Rewarded = true;
            // The reload has no "Gone" and puts "New" in its place, so "New" reading 0 deaths
            // shows these 9 were not carried over by position.
            saved.AllLevels().Last().Stats.TotalDeaths = 9;
            saved.SavePersistentData();
            Host.Reset();

            var loaded = Build("B", "A", "New");
            loaded.LoadPersistentData();
            var stats = loaded.AllLevels().ToDictionary(l => l.SceneName, l => l.Stats);
            Assert.Equal(PersistentLevelInfo.Access.Aced, stats["B"].CurrentAccess);
            Assert.Equal(3, stats["B"].TotalAttempts);
            Assert.Equal(2, stats["B"].TotalDeaths);
            Assert.True(stats["B"].Rewarded);
            Assert.False(stats["A"].Defused);
            Assert.Equal(0, stats["New"].TotalDeaths);

            // A cut-off JSON string: loading it must keep the default Unavailable access and log
            // nothing, or Dispose fails on Host.Exceptions.
            PlayerPrefs.SetString("LevelStats", "{\"AllStats\":[{\"SceneName\":");
            var unreadable = Build("B");
            unreadable.LoadPersistentData();
            Assert.Equal(PersistentLevelInfo.Access.Unavailable, unreadable.AllLevels().Single().Stats.CurrentAccess);
        }
    }
}
