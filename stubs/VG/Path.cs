// Stand-in for VG.Path, the line renderer the keyboard draws the swipe with: it keeps the
// curve's points (a Catmull-Rom spline through the given points) and its sprite; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace VG
{
    public class Path : MonoBehaviour
    {
        public Sprite sprite;
        public readonly List<Vector2> points = new List<Vector2>();

        public void ClearPath()
        {
            points.Clear();
        }

        // points: x0, y0, x1, y1 ... (count floats); tension as in a cardinal spline.
        public void CatmullRomCurve(float[] xy, int count, float tension, bool addEnds)
        {
            int n = count / 2;
            if (n < 2) return;
            float s = (1f - tension) / 2f;
            for (int i = 0; i + 1 < n; i++)
            {
                Vector2 p0 = P(xy, System.Math.Max(0, i - 1)), p1 = P(xy, i), p2 = P(xy, i + 1), p3 = P(xy, System.Math.Min(n - 1, i + 2));
                for (int k = 0; k < 8; k++)
                {
                    float t = k / 8f, t2 = t * t, t3 = t2 * t;
                    Vector2 m1 = (p2 - p0) * s, m2 = (p3 - p1) * s;
                    points.Add(p1 * (2 * t3 - 3 * t2 + 1) + m1 * (t3 - 2 * t2 + t) + p2 * (-2 * t3 + 3 * t2) + m2 * (t3 - t2));
                }
            }
            if (addEnds) points.Add(P(xy, n - 1));
        }

        static Vector2 P(float[] xy, int i) { return new Vector2(xy[2 * i], xy[2 * i + 1]); }
    }
}
