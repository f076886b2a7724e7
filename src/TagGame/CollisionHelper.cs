/*
 * Geometry tests and distances used for collision checks. Segment tests on the XZ-style plane are
 * built from MyMath.Cross, and the rectangle test is four segment tests, one per edge.
 * Point-to-segment distance first projects the point onto the segment, the same way
 * CheckVerticalLineToSegment does, and uses the perpendicular distance only when the foot lands
 * between the ends. Box helpers wrap XNA's Intersects, and GetBoundingBox builds a box that stands
 * on its position.
 */
using Microsoft.Xna.Framework;
using Libraries;

namespace TagGame
{
    /// <summary>
    /// 衝突判定簡単化ヘルパークラス
    /// </summary>
    class CollisionHelper
    {
        /// <summary>
        /// Only the four edges are tested, so a segment that lies wholly inside the rectangle
        /// without touching an edge gives false.
        /// </summary>
        public static bool LineRectangle(Vector2 p1, Vector2 p2, Rectangle rect)
        {
            // Corners run clockwise in screen terms, so each LineLine call below is one edge, and
            // the last one closes back to the top-left corner.
            Vector2 p_left_up = new Vector2(rect.X, rect.Y);
            Vector2 p_right_up = new Vector2(rect.X + rect.Width, rect.Y);
            Vector2 p_right_down = new Vector2(rect.X + rect.Width, rect.Y + rect.Height);
            Vector2 p_left_down = new Vector2(rect.X, rect.Y + rect.Height);
            if (LineLine(p1, p2, p_left_up, p_right_up) ||
                LineLine(p1, p2, p_right_up, p_right_down) ||
                LineLine(p1, p2, p_right_down, p_left_down) ||
                LineLine(p1, p2, p_left_down, p_left_up))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Two-sided straddle test: r1 and r2 must not lie on the same side of p1-p2, and p1 and p2
        /// must not lie on the same side of r1-r2.
        /// </summary>
        public static bool LineLine(Vector2 p1, Vector2 p2, Vector2 r1, Vector2 r2)
        {
            // f and g are MyMath.Cross of the direction p1→p2 with the vectors from p1 to each end
            // of the other segment.
            float f = MyMath.Cross(
                    new Vector2(p2.X - p1.X, p2.Y - p1.Y),
                    new Vector2(r1.X - p1.X, r1.Y - p1.Y));

            float g = MyMath.Cross(
                    new Vector2(p2.X - p1.X, p2.Y - p1.Y),
                    new Vector2(r2.X - p1.X, r2.Y - p1.Y));

            // Only a strictly positive product rejects, so an end point lying exactly on the other
            // line (a zero result) still counts as crossing, which makes touching segments report
            // true.
            if (f * g > 0)
            {
                //交差していない
                return false;
            }

            // Same test from the other segment's side: f2 and g2 cross r1→r2 with the vectors from
            // r1 to p1 and to p2.
            float f2 = MyMath.Cross(
                    new Vector2(r2.X - r1.X, r2.Y - r1.Y),
                    new Vector2(p1.X - r1.X, p1.Y - r1.Y));

            float g2 = MyMath.Cross(
                    new Vector2(r2.X - r1.X, r2.Y - r1.Y),
                    new Vector2(p2.X - r1.X, p2.Y - r1.Y));

            if (f2 * g2 > 0)
            {
                //交差していない
                return false;
            }

            //交差した
            return true;
        }

        /// <summary>
        /// 四角形と四角形
        /// </summary>
        /// <param name="rect1"></param>
        /// <param name="rect2"></param>
        /// <returns></returns>
        public static bool RectangleRectangle(Rectangle rect1, Rectangle rect2)
        {
            //交差した
            return rect1.Intersects(rect2);
        }

        /// <summary>
        /// BoundingBoxとBoundingBox
        /// </summary>
        /// <param name="box1"></param>
        /// <param name="box2"></param>
        /// <returns></returns>
        public static bool BoundingBoxBoundingBox(BoundingBox box1, BoundingBox box2)
        {
            return box1.Intersects(box2);
        }

        /// <summary>
        /// Distance from p to the infinite line through r1 and r2, not to the segment; see
        /// GetPointAndLineSegmentDistance for the clipped version.
        /// </summary>
        public static float GetPointAndLineDistance(Vector2 p, Vector2 r1, Vector2 r2)
        {
            Vector2 p_r1 = new Vector2(p.X - r1.X, p.Y - r1.Y);
            Vector2 r1_r2 = new Vector2(r2.X - r1.X, r2.Y - r1.Y);

            // The absolute cross value over the base length r1_r2 gives the height of the
            // parallelogram, which is the perpendicular distance.
            float cross = System.Math.Abs(MyMath.Cross(p_r1,r1_r2));
            
            return cross / r1_r2.Length();
        }

        /// <summary>
        /// True only when the perpendicular foot from p falls strictly between r1 and r2. Example:
        /// r1=(0,0), r2=(10,0), p=(5,3) gives dot products 50 and -50, so true; p=(12,3) gives 20
        /// at the second test, so false.
        /// </summary>
        public static bool CheckVerticalLineToSegment(Vector2 p, Vector2 r1, Vector2 r2)
        {
            Vector2 p_r1 = new Vector2(p.X - r1.X, p.Y - r1.Y);
            Vector2 p_r2 = new Vector2(p.X - r2.X, p.Y - r2.Y);

            Vector2 r1_r2 = new Vector2(r2.X - r1.X, r2.Y - r1.Y);

            float len = r1_r2.Length();

            // Dividing by the positive sum of lengths keeps the sign of the dot product, so this
            // rejects any p whose projection is at or before r1.
            if ((p_r1.X * r1_r2.X + p_r1.Y * r1_r2.Y) / (p_r1.Length() + len) <= 0)
            {
                return false;
            }

            // Rejects any p whose projection is at or beyond r2.
            if ((p_r2.X * r1_r2.X + p_r2.Y * r1_r2.Y) / (p_r2.Length() + len) >= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Distance from p to the segment r1-r2: perpendicular distance when the foot lies inside,
        /// otherwise the distance to the nearer end.
        /// </summary>
        public static float GetPointAndLineSegmentDistance(Vector2 p, Vector2 r1, Vector2 r2)
        {
            Vector2 p_r1 = new Vector2(p.X - r1.X, p.Y - r1.Y);
            Vector2 p_r2 = new Vector2(p.X - r2.X, p.Y - r2.Y);

            Vector2 r1_r2 = new Vector2(r2.X - r1.X, r2.Y - r1.Y);

            float len = r1_r2.Length();

            bool isCalc_r1 = true;
            bool isCalc_r2 = true;

            // Same two projection tests as CheckVerticalLineToSegment, kept as flags so the end to
            // measure from can be chosen.
            if ((p_r1.X * r1_r2.X + p_r1.Y * r1_r2.Y) / (p_r1.Length() + len) <= 0)
            {
                isCalc_r1 = false;
            }

            if ((p_r2.X * r1_r2.X + p_r2.Y * r1_r2.Y) / (p_r2.Length() + len) >= 0)
            {
                isCalc_r2 = false;
            }

            // Foot strictly inside the segment, so the line distance is also the segment distance.
            if (isCalc_r1 && isCalc_r2)
            {
            	float cross = System.Math.Abs(MyMath.Cross(p_r1,r1_r2));
                return cross / r1_r2.Length();
            }
            else if (isCalc_r1)
            {
                // Only the r2 test failed, so p projects beyond r2 and r2 is the closest point.
                // With r1=(0,0), r2=(10,0), p=(12,3), this is √13.
                return p_r2.Length();
            }
            else
            {
                // The r1 test failed, so p projects at or before r1, and r1 is returned as the
                // closest point.
                return p_r1.Length();
            }
        }

        /// <summary>
        /// Boundingbox
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="radius"></param>
        public static BoundingBox GetBoundingBox(Vector3 Position, float Radius)
        {
            // Position is the bottom centre. For Position (0,0,0) and Radius 5 the box runs from
            // (-5,0,-5) to (5,10,5), a cube of side 2×Radius.
            return new BoundingBox(
                new Vector3(
                    Position.X-Radius,
                    Position.Y,
                    Position.Z-Radius),
                new Vector3(
                    Position.X+Radius,
                    Position.Y+Radius*2,
                    Position.Z+Radius)
                    );
        }

    }
}
