// Stand-in for UnityEngine's small types (Vector2, Vector3, Color, Color32, Rect, Mathf, Time, Debug,
// Input, KeyCode, inspector attributes), written for the project's scripts to run on plain .NET.
using System;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y) => (this.x, this.y) = (x, y);

        public static Vector2 zero => new Vector2(0f, 0f);
        public static Vector2 one => new Vector2(1f, 1f);

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        /// <summary>
        /// Drops trailing zeros, so (1.5, 2) prints as (1.5, 2), while Unity pads each part to a
        /// fixed number of decimals.
        /// </summary>
        public override string ToString() => "(" + Mathf.Show(x) + ", " + Mathf.Show(y) + ")";
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);

        public override string ToString() => "(" + Mathf.Show(x) + ", " + Mathf.Show(y) + ", " + Mathf.Show(z) + ")";
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f) => (this.r, this.g, this.b, this.a) = (r, g, b, a);

        public static Color white => new Color(1f, 1f, 1f);

        /// <summary>
        /// Prints hex as #RRGGBBAA, so white is #FFFFFFFF, while Unity prints RGBA(...) with
        /// decimals.
        /// </summary>
        public override string ToString() => "#" + string.Concat(new[] { r, g, b, a }.Select(v => ((int)Math.Round(Mathf.Clamp01(v) * 255f)).ToString("X2")));
    }

    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a) => (this.r, this.g, this.b, this.a) = (r, g, b, a);

        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height) => (this.x, this.y, this.width, this.height) = (x, y, width, height);

        public Vector2 size => new Vector2(width, height);
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180.0);

        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);

        // Not Unity's: how the stand-ins print a number (screen, vectors).
        internal static string Show(float v) => (Math.Round(v, 2) + 0.0).ToString("0.##", CultureInfo.InvariantCulture);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; } = Engine.FrameTime;
        public static float unscaledTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    // Log lines go to standard error, so they do not mix with the screen and the reports on standard output.
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine("[log] " + message);
        public static void LogWarning(object message) => Console.Error.WriteLine("[warning] " + message);
        public static void LogError(object message) => Console.Error.WriteLine("[error] " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("[exception] " + exception);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public enum KeyCode
    {
        /// <summary>
        /// Members are numbered 0, 1, 2 in order, unlike Unity, where Space is 32 and A is 97, so
        /// casts between KeyCode and int differ.
        /// </summary>
        None, Backspace, Tab, Return, Escape, Space,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public static class Input
    {
        internal static KeyCode? down;

        public static bool GetKeyDown(KeyCode key) => down == key;
    }
}
