/*
 * Static vector helpers: a 2D rotation that mirrors X, two comparisons of angles in degrees
 * wrapped into 0 to 360, 2D cross and dot products, and a sphere overlap test.
 */
using System;
using Microsoft.Xna.Framework;

namespace Libraries
{
    internal class MyMath
    {
        /// <summary>
        /// ベクトルをラジアン単位で回転させる（2D版）
        /// </summary>
        public static Vector2 VectorRotateRad(Vector2 vec, float rotate)
        {
            // The standard rotation by rotate radians is applied, then the X result is negated, so
            // (1,0) at angle 0 gives (-1,0).
            Vector2 res;
            res.X = -(float)((vec.X * Math.Cos(rotate)) - (vec.Y * Math.Sin(rotate)));
            res.Y = (float)((vec.X * Math.Sin(rotate)) + (vec.Y * Math.Cos(rotate)));
            return res;
        }

        public static Vector2 VectorRotateDeg(Vector2 vec, float rotate)
        {
            rotate = MathHelper.ToRadians(rotate);
            return VectorRotateRad(vec, rotate);
        }

        /// <summary>
        /// Returns true when r1 is ahead of r2, counting upward, by less than 180, or r2 is ahead
        /// of r1 by 180 or more. For example, r1 10 and r2 350 give true, swapping them gives
        /// false, and equal angles give false.
        /// </summary>
        public static bool CheckRotateLength(float r1, float r2)
        {
            while (r1 > 360) r1 -= 360;
            while (r1 < 00) r1 += 360;
            while (r2 > 360) r2 -= 360;
            while (r2 < 00) r2 += 360;

            if (r1 > r2)
            {
                if (r2 > r1 - 180)
                    return true;
                return false;
            }
            if (r1 > r2 - 180)
                return false;
            return true;
        }

        public static bool CheckRotateBound(float r1, float r2, float s)
        {
            while (r1 > 360) r1 -= 360;
            while (r1 < 00) r1 += 360;
            while (r2 > 360) r2 -= 360;
            while (r2 < 00) r2 += 360;

            // Returns true when the wrapped angles differ by strictly less than s, including
            // across 0. For example, 355 and 5 with s 15 fail the first test, but the second test
            // compares 355 with 365 and passes.
            if (r1 > r2)
            {
                if (r1 + s > r2 && r2 > r1 - s) return true;
                if (r1 + s > r2 + 360 && r2 + 360 > r1 - s) return true;
                return false;
            }
            if (r2 + s > r1 && r1 > r2 - s) return true;
            if (r2 + s > r1 + 360 && r1 + 360 > r2 - s) return true;
            return false;
        }

        public static float Cross(Vector2 vec1, Vector2 vec2)
        {
            return vec1.X * vec2.Y - vec1.Y * vec2.X;
        }

        public static bool HitBall(Vector3 vec1, Vector3 vec2, float r1, float r2)
        {
            // Touching spheres count as a hit because the test uses <=.
            return Vector3.Distance(vec1, vec2) <= r1 + r2;
        }

        public static float Dot(Vector2 vec1, Vector2 vec2)
        {
            return (vec1.X * vec2.X) + (vec1.Y * vec2.Y);
        }
    }
} 
