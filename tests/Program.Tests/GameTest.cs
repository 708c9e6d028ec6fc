using System;
using System.IO;
using System.Linq;
using StandIn.Player;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    /// <summary>Each test starts the player's world anew: a fresh persistent-data folder, the stand-in server and sensor, the scenes.</summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string DataPath;

        protected GameTest()
        {
            Frames.Reset();
            Frames.Paced = false;
            DataPath = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
            Host.Start(DataPath);
        }

        public virtual void Dispose()
        {
            Frames.Reset();
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }

        protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

        /// <summary>Runs frames until the condition holds, failing the test when the game time runs out.</summary>
        protected static void RunUntil(Func<bool> condition, float seconds = 20f, string what = "condition")
        {
            Assert.True(Frames.RunUntil(condition, seconds), "timed out waiting for " + what);
        }
    }
}
