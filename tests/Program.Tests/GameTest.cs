using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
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
        /// <summary>What the game published on its data bus (IVGameData) during the test, in order.</summary>
        protected readonly List<(IVGameData.GameDataEnum key, object value)> DataBus = new List<(IVGameData.GameDataEnum, object)>();

        protected GameTest()
        {
            Frames.Reset();
            Frames.Paced = false;
            ResetSession();
            IVGameData._gameDataDelegate += (key, value) => DataBus.Add((key, value));
            // A user's folder as on Windows (…\AppData\LocalLow\Company\Product): the session report goes to Downloads four levels up.
            DataPath = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"), "AppData", "LocalLow", "Company", "Product");
            Host.Start(DataPath);
        }

        public virtual void Dispose()
        {
            Frames.Reset();
            ResetSession();
            Host.StopServer();
            try { Directory.Delete(Path.GetFullPath(Path.Combine(DataPath, "../../../..")), true); } catch (IOException) { }
        }

        /// <summary>A new start of the player is a new process: the game's static fields (settings, the session, flags, the popup
        /// stack, event subscribers, cached objects) start from the values they had before the first test.</summary>
        static readonly List<(FieldInfo field, object value)> s_Initial = Capture();

        static List<(FieldInfo, object)> Capture()
        {
            var fields = new List<(FieldInfo, object)>();
            var seen = new HashSet<Type>();
            foreach (var type in typeof(IVConfig).Assembly.GetTypes())
                for (var t = type; t != null && t.Assembly == typeof(IVConfig).Assembly; t = t.BaseType)
                {
                    if (t.ContainsGenericParameters || !seen.Add(t)) continue;
                    foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsLiteral && !f.IsInitOnly) fields.Add((f, Copy(f.GetValue(null))));
                }
            return fields;
        }

        static object Copy(object value) =>
            value is Array a ? a.Clone()
            : value is System.Collections.ICollection && value.GetType().IsGenericType ? Activator.CreateInstance(value.GetType(), value)
            : value;

        protected static void ResetSession()
        {
            foreach (var (field, value) in s_Initial) field.SetValue(null, Copy(value));
        }

        /// <summary>The intro makes the database and loads the settings, then the main menu starts with its login popup; without
        /// the intro, the player starts at the main menu (the README's way to it).</summary>
        protected static IVMain OpenMainMenu(bool intro = true)
        {
            if (intro)
            {
                Scenes.Load("Intro");
                Frames.Step(5);
            }
            Scenes.Load("Main");
            RunUntil(() => UnityEngine.Object.FindObjectOfType<VELSALIO.IVLoginPopup>() != null, 10f, "the login popup");
            Frames.Step(2);
            return IVUtil.GetIVMain();
        }

        protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

        /// <summary>Runs frames at the real pace until the condition holds: the server, the sensor and image loading answer from
        /// other threads in real time.</summary>
        internal static void Wait(Func<bool> condition, string what, float seconds = 20f)
        {
            Frames.Paced = true;
            try { RunUntil(condition, seconds, what); }
            finally { Frames.Paced = false; }
        }

        /// <summary>Runs frames until the condition holds, failing the test when the game time runs out.</summary>
        protected static void RunUntil(Func<bool> condition, float seconds = 20f, string what = "condition")
        {
            Assert.True(Frames.RunUntil(condition, seconds), "timed out waiting for " + what);
        }
    }
}
