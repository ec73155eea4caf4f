// Stands in for the Unity engine: what PowerSaver uses, and the engine's part of running its frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Each routine advances one step per frame whatever it yields, so a yielded
    /// WaitForSecondsRealtime waits only one frame here, unlike Unity, which resumes it after that
    /// many real seconds.
    /// </summary>
    public class MonoBehaviour
    {
        List<IEnumerator> _routines = new();
        List<string> _methods = new() { "Start", "Update", "FixedUpdate" };

        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
                _routines.Add(routine);
        }

        public void Frame()
        {
            foreach (var name in _methods)
                GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(this, null);
            _methods.Remove("Start");
            foreach (var routine in _routines.ToArray())
                if (!routine.MoveNext())
                    _routines.Remove(routine);
            System.Threading.Thread.Sleep(1000 / (Application.targetFrameRate == -1 ? 30 : Application.targetFrameRate));
        }
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }
    }

    public class Transform
    {
        public Vector3 eulerAngles;
    }

    public struct Color
    {
        public float a;
        public static readonly Color clear;
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Screen
    {
        static float _brightness = 1f;

        public static float brightness
        {
            get { return _brightness; }
            set { _brightness = Math.Clamp(value, 0f, 1f); }
        }
    }

    public record WaitForSecondsRealtime(float seconds);

    public record WaitForEndOfFrame;
}

namespace UnityEngine.UI
{
    public class Image
    {
        public Color color;
    }
}
