// Stand-in for the Unity engine (UnityEngine.dll): only the members this project calls.
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Holds three floats with addition and a ToString used in printed output.
    /// </summary>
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

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public override string ToString()
        {
            return "(" + Format(x) + ", " + Format(y) + ", " + Format(z) + ")";
        }

        private static string Format(float value)
        {
            // -0 prints as 0.
            return (value + 0f).ToString(CultureInfo.InvariantCulture);
        }
    }
}
