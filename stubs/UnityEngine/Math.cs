// Stands in for Unity (UnityEngine): Unity is not rebuilt here. Only the value types
// and members that the Scenario Viewer calls, each doing its plain job.
using System;

namespace UnityEngine
{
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

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }

        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", x, y, z);
        }
    }

    // Euler angles in degrees, applied as Unity does: z first, then x, then y.
    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        public static Quaternion Euler(float x, float y, float z)
        {
            return axis(0, 1, 0, y) * axis(1, 0, 0, x) * axis(0, 0, 1, z);
        }

        static Quaternion axis(float ax, float ay, float az, float degrees)
        {
            double half = degrees * Math.PI / 360.0;
            float s = (float)Math.Sin(half);
            return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(half));
        }

        public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            float tx = 2 * (q.y * v.z - q.z * v.y);
            float ty = 2 * (q.z * v.x - q.x * v.z);
            float tz = 2 * (q.x * v.y - q.y * v.x);
            return new Vector3(v.x + q.w * tx + (q.y * tz - q.z * ty),
                               v.y + q.w * ty + (q.z * tx - q.x * tz),
                               v.z + q.w * tz + (q.x * ty - q.y * tx));
        }

        public Vector3 eulerAngles
        {
            get
            {
                double r12 = 2 * (y * z - w * x);
                double r02 = 2 * (x * z + w * y);
                double r22 = 1 - 2 * (x * x + y * y);
                double r10 = 2 * (x * y + w * z);
                double r11 = 1 - 2 * (x * x + z * z);
                double ex = Math.Asin(Math.Max(-1.0, Math.Min(1.0, -r12)));
                return new Vector3(degrees(ex), degrees(Math.Atan2(r02, r22)), degrees(Math.Atan2(r10, r11)));
            }
        }

        static float degrees(double radians)
        {
            double d = radians * 180.0 / Math.PI;
            // Rounding to three decimals happens only in this stub, unlike Unity, which returns
            // the angles unrounded; an angle such as 359.9996 rounds to 360 and then wraps to 0.
            d = Math.Round(d, 3) % 360.0;
            return (float)(d < 0 ? d + 360.0 : d + 0.0);
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = 1f;
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Unity's Rect.Contains takes a Vector2 or Vector3 point rather than two floats, with the
        /// same half-open bounds test.
        /// </summary>
        public bool Contains(float px, float py)
        {
            return px >= x && px < x + width && py >= y && py < y + height;
        }

        public override string ToString()
        {
            // Unity prints a Rect with labels and two decimals, as (x:1.00, y:2.00, width:3.00,
            // height:4.00); this stub prints the bare numbers in the current culture.
            return "(" + x + ", " + y + ", " + width + ", " + height + ")";
        }
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180.0);
    }
}

namespace UnityEngine.UI
{
    // Stands in for Unity's UI namespace, which three scripts name in a using directive.
    internal static class Namespace
    {
    }
}
