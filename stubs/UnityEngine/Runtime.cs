// Stand-in for the engine's Debug, Time, PlayerPrefs, attributes and list pool (UnityEngine).
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

        public static void LogError(object message) => Console.WriteLine("Error: " + message);

        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    public static class Time
    {
        private static readonly Stopwatch _clock = Stopwatch.StartNew();

        public static int frameCount { get; internal set; }

        public static float realtimeSinceStartup => (float)_clock.Elapsed.TotalSeconds;
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory for this run; Unity's PlayerPrefs keep them on disk between
        /// runs.
        /// </summary>
        private static readonly Dictionary<string, int> _ints = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => _ints.TryGetValue(key, out var value) ? value : defaultValue;

        public static void SetInt(string key, int value) => _ints[key] = value;
    }

    public class SerializeField : Attribute
    {
    }

    public class CreateAssetMenu : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    public class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
            RequiredComponent = requiredComponent;
        }

        public Type RequiredComponent { get; }
    }
}

namespace UnityEngine.Scripting
{
    public class PreserveAttribute : System.Attribute
    {
    }
}

namespace UnityEngine.Pool
{
    public static class ListPool<T>
    {
        /// <summary>
        /// A new list is made on every call, and Dispose pools nothing; Unity reuses cleared lists.
        /// </summary>
        public static System.IDisposable Get(out List<T> value)
        {
            value = new List<T>();
            return new PooledList();
        }

        private sealed class PooledList : System.IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
