using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using ELNERA.XRSerializer;
using Newtonsoft.Json;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ELNERA.Tests
{
    /// <summary>
    /// Base of every test: a fresh stand-in world, a temporary persistentDataPath (the setting
    /// ELNERA_DATA_PATH) and the test's thread as Unity's main thread.
    /// </summary>
    public abstract class StandInTest : IDisposable
    {
        private readonly string _lang = Environment.GetEnvironmentVariable("LANG");

        protected StandInTest()
        {
            DataPath = Path.Combine(Path.GetTempPath(), "elnera-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("ELNERA_DATA_PATH", DataPath);
            StandInEngine.Reset();
        }

        protected string DataPath { get; }

        /// <summary>Creates an inactive object with the component, sets its serialized fields, then activates it, as a scene load does.</summary>
        protected static T Create<T>(string name, Action<T> setup = null, Transform parent = null) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            if (parent != null) go.transform.SetParent(parent, false);
            var component = go.AddComponent<T>();
            setup?.Invoke(component);
            go.SetActive(true);
            return component;
        }

        /// <summary>Sets a serialized (usually private) field, as the scene file does under Unity.</summary>
        protected static void SetField(object target, string field, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                if (f == null) continue;
                f.SetValue(target, value);
                return;
            }

            throw new MissingFieldException(target.GetType().Name, field);
        }

        public virtual void Dispose()
        {
            StandInEngine.Reset();
            Environment.SetEnvironmentVariable("LANG", _lang);
            try
            {
                Directory.Delete(DataPath, true);
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>
    /// Base of the tests that write and read project files: the JSON settings that the serializer
    /// reads are set as at the player's start, and the asset registry is emptied after each test.
    /// </summary>
    public abstract class ProjectFileTest : StandInTest
    {
        protected ProjectFileTest()
        {
            JsonConvert.DefaultSettings = null;
            RuntimeInitializeOnLoadMethodAttribute.InvokeAll(RuntimeInitializeLoadType.BeforeSceneLoad);
        }

        public override void Dispose()
        {
            XRAssetDatabase.Clear();
            JsonConvert.DefaultSettings = null;
            base.Dispose();
        }

        /// <summary>Runs frames until the task is done (reading a project may finish on the thread pool).</summary>
        protected static T Await<T>(UniTask<T> task)
        {
            var t = task.AsTask();
            Await(t);
            return t.Result;
        }

        protected static void Await(Task t)
        {
            for (var clock = Stopwatch.StartNew(); !t.IsCompleted && clock.Elapsed.TotalSeconds < 15;)
            {
                StandInEngine.Step();
                Thread.Sleep(1);
            }

            Assert.True(t.IsCompleted);
            t.GetAwaiter().GetResult();
        }
    }
}
