// Stand-in for Unity's maths types: vectors, quaternions, colours, Mathf, Random and AnimationCurve.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Here Vector2 has only its two fields, without Unity's constructor, operators or constants.
    /// </summary>
    public struct Vector2
    {
        public float x;
        public float y;
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float a_X, float a_Y, float a_Z) { x = a_X; y = a_Y; z = a_Z; }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 right { get { return new Vector3(1, 0, 0); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

        public static Vector3 operator +(Vector3 a_A, Vector3 a_B) { return new Vector3(a_A.x + a_B.x, a_A.y + a_B.y, a_A.z + a_B.z); }
        public static Vector3 operator -(Vector3 a_A, Vector3 a_B) { return new Vector3(a_A.x - a_B.x, a_A.y - a_B.y, a_A.z - a_B.z); }
        public static Vector3 operator *(Vector3 a_V, float a_F) { return new Vector3(a_V.x * a_F, a_V.y * a_F, a_V.z * a_F); }
        public static Vector3 operator *(float a_F, Vector3 a_V) { return a_V * a_F; }

        public static Vector3 Lerp(Vector3 a_From, Vector3 a_To, float a_T)
        {
            return a_From + (a_To - a_From) * Mathf.Clamp01(a_T);
        }

        public static Vector3 MoveTowards(Vector3 a_Current, Vector3 a_Target, float a_MaxDelta)
        {
            Vector3 t_Step = a_Target - a_Current;
            float t_Length = t_Step.magnitude;
            if (t_Length <= a_MaxDelta || t_Length == 0) { return a_Target; }
            return a_Current + t_Step * (a_MaxDelta / t_Length);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
        }
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float a_X, float a_Y, float a_Z, float a_W) { x = a_X; y = a_Y; z = a_Z; w = a_W; }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        public static Quaternion operator *(Quaternion a_A, Quaternion a_B)
        {
            return new Quaternion(a_A.w * a_B.x + a_A.x * a_B.w + a_A.y * a_B.z - a_A.z * a_B.y,
                                  a_A.w * a_B.y + a_A.y * a_B.w + a_A.z * a_B.x - a_A.x * a_B.z,
                                  a_A.w * a_B.z + a_A.z * a_B.w + a_A.x * a_B.y - a_A.y * a_B.x,
                                  a_A.w * a_B.w - a_A.x * a_B.x - a_A.y * a_B.y - a_A.z * a_B.z);
        }

        /// <summary>
        /// Degrees about z, then x, then y.
        /// </summary>
        public static Quaternion Euler(float a_X, float a_Y, float a_Z)
        {
            return Axis(Vector3.up, a_Y) * Axis(Vector3.right, a_X) * Axis(Vector3.forward, a_Z);
        }

        private static Quaternion Axis(Vector3 a_Axis, float a_Degrees)
        {
            float t_Half = a_Degrees * Mathf.Deg2Rad / 2;
            Vector3 t_Sin = a_Axis * (float)Math.Sin(t_Half);
            return new Quaternion(t_Sin.x, t_Sin.y, t_Sin.z, (float)Math.Cos(t_Half));
        }

        private static float Dot(Quaternion a_A, Quaternion a_B)
        {
            return a_A.x * a_B.x + a_A.y * a_B.y + a_A.z * a_B.z + a_A.w * a_B.w;
        }

        private static Quaternion Blend(Quaternion a_A, Quaternion a_B, float a_WeightA, float a_WeightB)
        {
            Quaternion t_Q = new Quaternion(a_A.x * a_WeightA + a_B.x * a_WeightB, a_A.y * a_WeightA + a_B.y * a_WeightB,
                                            a_A.z * a_WeightA + a_B.z * a_WeightB, a_A.w * a_WeightA + a_B.w * a_WeightB);
            float t_Length = (float)Math.Sqrt(Dot(t_Q, t_Q));
            return new Quaternion(t_Q.x / t_Length, t_Q.y / t_Length, t_Q.z / t_Length, t_Q.w / t_Length);
        }

        public static Quaternion Lerp(Quaternion a_A, Quaternion a_B, float a_T)
        {
            a_T = Mathf.Clamp01(a_T);
            return Blend(a_A, a_B, 1 - a_T, Dot(a_A, a_B) < 0 ? -a_T : a_T);
        }

        public static Quaternion RotateTowards(Quaternion a_From, Quaternion a_To, float a_MaxDegrees)
        {
            if (Dot(a_From, a_To) < 0) { a_To = new Quaternion(-a_To.x, -a_To.y, -a_To.z, -a_To.w); }
            float t_Half = (float)Math.Acos(Math.Min(Dot(a_From, a_To), 1));
            if (t_Half * 2 * Mathf.Rad2Deg <= a_MaxDegrees || t_Half < 1e-5f) { return a_To; }
            float t_Step = a_MaxDegrees * Mathf.Deg2Rad / 2;
            float t_Sin = (float)Math.Sin(t_Half);
            return Blend(a_From, a_To, (float)Math.Sin(t_Half - t_Step) / t_Sin, (float)Math.Sin(t_Step) / t_Sin);
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float a_R, float a_G, float a_B, float a_A = 1f) { r = a_R; g = a_G; b = a_B; a = a_A; }

        public static Color white { get { return new Color(1, 1, 1, 1); } }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F2}, {1:F2}, {2:F2}, {3:F2})", r, g, b, a);
        }
    }

    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte a_R, byte a_G, byte a_B, byte a_A) { r = a_R; g = a_G; b = a_B; a = a_A; }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float a_X, float a_Y, float a_Width, float a_Height) { x = a_X; y = a_Y; width = a_Width; height = a_Height; }
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)Math.PI / 180f;
        public const float Rad2Deg = 180f / (float)Math.PI;

        public static float Clamp01(float a_Value)
        {
            return a_Value < 0 ? 0 : (a_Value > 1 ? 1 : a_Value);
        }

        public static float Lerp(float a_From, float a_To, float a_T)
        {
            return a_From + (a_To - a_From) * Clamp01(a_T);
        }

        public static float InverseLerp(float a_From, float a_To, float a_Value)
        {
            return a_From == a_To ? 0 : Clamp01((a_Value - a_From) / (a_To - a_From));
        }

        public static float MoveTowards(float a_Current, float a_Target, float a_MaxDelta)
        {
            if (Math.Abs(a_Target - a_Current) <= a_MaxDelta) { return a_Target; }
            return a_Current + Math.Sign(a_Target - a_Current) * a_MaxDelta;
        }

        public static bool Approximately(float a_A, float a_B)
        {
            return Math.Abs(a_B - a_A) < Math.Max(1e-6f * Math.Max(Math.Abs(a_A), Math.Abs(a_B)), float.Epsilon * 8);
        }
    }

    public static class Random
    {
        private static System.Random m_Random = new System.Random();

        /// <summary>
        /// The upper bound is excluded.
        /// </summary>
        public static int Range(int a_Min, int a_Max)
        {
            return a_Max <= a_Min ? a_Min : m_Random.Next(a_Min, a_Max);
        }

        public static float Range(float a_Min, float a_Max)
        {
            // Here a_Max is never returned because NextDouble stays below 1, whereas Unity's float
            // Range can return the maximum.
            return a_Min + (float)m_Random.NextDouble() * (a_Max - a_Min);
        }
    }

    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float a_Time, float a_Value, float a_InTangent, float a_OutTangent)
        {
            time = a_Time; value = a_Value; inTangent = a_InTangent; outTangent = a_OutTangent;
        }
    }

    public class AnimationCurve
    {
        private Keyframe[] m_Keys;

        public AnimationCurve(params Keyframe[] a_Keys)
        {
            m_Keys = a_Keys;
        }

        /// <summary>
        /// Cubic Hermite between the two keys around a_Time, held at the end values outside them.
        /// </summary>
        public float Evaluate(float a_Time)
        {
            // With no keys this throws, where Unity's Evaluate returns 0.
            if (a_Time <= m_Keys[0].time) { return m_Keys[0].value; }
            for (int i = 0; i < m_Keys.Length - 1; ++i)
            {
                Keyframe t_From = m_Keys[i];
                Keyframe t_To = m_Keys[i + 1];
                if (a_Time >= t_To.time) { continue; }
                float t_Span = t_To.time - t_From.time;
                float t_S = (a_Time - t_From.time) / t_Span;
                float t_S2 = t_S * t_S;
                float t_S3 = t_S2 * t_S;
                return (2 * t_S3 - 3 * t_S2 + 1) * t_From.value + (t_S3 - 2 * t_S2 + t_S) * t_Span * t_From.outTangent
                    + (-2 * t_S3 + 3 * t_S2) * t_To.value + (t_S3 - t_S2) * t_Span * t_To.inTangent;
            }
            return m_Keys[m_Keys.Length - 1].value;
        }
    }
}
