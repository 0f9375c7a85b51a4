// Stand-in for the Unity engine, written for this project from the calls that its scripts make.

namespace UnityEngine
{
    using System;
    using System.Collections;

    /// <summary>
    /// A routine run by the engine, resumed once a frame after Update when what it waits for is
    /// done.
    /// </summary>
    public sealed class Coroutine
    {
        private object _waitFor;
        private double _resumeAt;

        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal bool IsDone { get; set; }
        internal int LastFrame { get; set; }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routine = routine;
        }

        internal void Wait(object waitFor)
        {
            _waitFor = waitFor;
            if (waitFor is WaitForSeconds scaled)
            {
                _resumeAt = Time.Scaled + scaled.Seconds;
            }
            else if (waitFor is WaitForSecondsRealtime unscaled)
            {
                _resumeAt = Time.Unscaled + unscaled.Seconds;
            }
        }

        /// <summary>
        /// Never in the frame it last ran; WaitForSeconds counts scaled time and
        /// WaitForSecondsRealtime unscaled time; anything else waits one frame.
        /// </summary>
        internal bool IsDue()
        {
            if (LastFrame >= Time.frameCount)
            {
                return false;
            }

            if (_waitFor is WaitForSeconds)
            {
                return Time.Scaled >= _resumeAt;
            }

            return !(_waitFor is WaitForSecondsRealtime) || Time.Unscaled >= _resumeAt;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSecondsRealtime(float time)
        {
            Seconds = time;
        }
    }

    /// <summary>
    /// Frame times, set by Engine.Frame.
    /// </summary>
    public static class Time
    {
        internal static double Scaled;
        internal static double Unscaled;

        public static float timeScale { get; set; } = 1.0f;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            Scaled = 0;
            Unscaled = 0;
            timeScale = 1.0f;
            deltaTime = 0;
            unscaledDeltaTime = 0;
            frameCount = 0;
        }
    }

    public enum KeyCode
    {
        LeftBracket = 91,
        RightBracket = 93
    }

    public static class Input
    {
        /// <summary>
        /// True during the frame for which the host pressed the key.
        /// </summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return Engine.IsKeyDown(key);
        }
    }

    /// <summary>
    /// Writes one line per message to the console, starting with its level.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Write("Log", message);
        }

        public static void Log(object message, Object context)
        {
            Write("Log", message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning", message);
        }

        public static void LogWarning(object message, Object context)
        {
            Write("Warning", message);
        }

        public static void LogError(object message)
        {
            Write("Error", message);
        }

        public static void LogError(object message, Object context)
        {
            Write("Error", message);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Write("Warning", string.Format(format, args));
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write("Error", string.Format(format, args));
        }

        internal static void Write(string level, object message)
        {
            Console.WriteLine("[" + level + "] " + message);
        }
    }

    public static class Mathf
    {
        /// <summary>
        /// True when the two differ by less than a millionth of the larger, or of one.
        /// </summary>
        public static bool Approximately(float a, float b)
        {
            return Math.Abs(a - b) < 1e-6f * Math.Max(1.0f, Math.Max(Math.Abs(a), Math.Abs(b)));
        }
    }

    [Serializable]
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 back
        {
            get { return new Vector3(0.0f, 0.0f, -1.0f); }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator *(float d, Vector3 a)
        {
            return new Vector3(d * a.x, d * a.y, d * a.z);
        }
    }

    /// <summary>
    /// Toggling enabled is all a canvas does here: the stand-in draws nothing.
    /// </summary>
    public sealed class Canvas : Behaviour
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true)]
    public abstract class PropertyAttribute : Attribute
    {
    }

    /// <summary>
    /// AddComponent adds the required component first when the object lacks it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
            RequiredType = requiredComponent;
        }

        internal Type RequiredType { get; }
    }
}

namespace UnityEngine.Serialization
{
    using System;

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}
