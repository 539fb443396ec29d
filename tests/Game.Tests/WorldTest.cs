using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Each test starts from a fresh world with a PlayerPrefs folder of its own, and fails when the game's
    /// code threw an exception that the stand-in logged.
    /// </summary>
    public abstract class WorldTest : IDisposable
    {
        protected readonly string PrefsFolder = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N"));

        protected WorldTest()
        {
            Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", PrefsFolder);
            Host.LogWriter = null;
            Host.Reset();
        }

        public virtual void Dispose()
        {
            if (Directory.Exists(PrefsFolder)) Directory.Delete(PrefsFolder, true);
            Assert.True(Host.Exceptions.Count == 0, string.Join("\n", Host.Exceptions.Select(e => e.ToString())));
        }
    }
}
