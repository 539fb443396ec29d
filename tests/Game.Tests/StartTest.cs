using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Drives the example's MetaGame scene as a player does, one input line at a time.</summary>
    public abstract class StartTest : WorldTest
    {
        protected static MetaGame Meta { get { return MetaGame.Instance; } }

        protected static string Do(string line) { return Player.Do(line); }

        protected static Circuit Board { get { return UnityEngine.Object.FindObjectOfType<Circuit>(); } }

        protected static T Find<T>(string name) where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().Single(c => c.name == name);
        }

        protected static PersistentLevelInfo Stats(string scene)
        {
            return Meta.Levels.AllLevels().Single(l => l.SceneName == scene).Stats;
        }

        /// <summary>One of the lines of a text asset, as shown on the screen.</summary>
        protected static void ShowsALineOf(string file, string screen)
        {
            var lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, file)).Where(l => l.Trim().Length > 0);
            Assert.Contains(lines, l => screen.Contains("  " + l + "\n"));
        }

        /// <summary>Quits and starts again with the same saved preferences.</summary>
        protected static void Restart(bool editor = false)
        {
            Assert.Empty(Host.Exceptions);
            Host.Reset();
            Player.Start(editor);
        }

        /// <summary>From the first level's ready message: the wires tutorial, to the next level's ready message.</summary>
        protected static string WinTutorial()
        {
            foreach (var line in new[] { "click Ready", "click Next", "click Next", "click Next", "click Wire 1", "click Wire 2", "click Wire 3", "click Wire 4" })
                Do(line);
            return Do("click Next");
        }
    }
}
