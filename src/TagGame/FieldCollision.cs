/*
 * Holds collision queries and move corrections against the blocks and circles in FieldManager.
 * Each block test builds a box from a position and radius and takes the first overlapping block
 * whose type matches. CheckHitBlock does this, and the other methods build on it. The two
 * PushOutForce methods take a position and an intended move and return a corrected move for the
 * caller to apply. LineAndField tests a segment on the X–Z plane against block footprints.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace TagGame
{
    class FieldCollision
    {
        public static bool CheckOnFloor(Vector3 Position, Vector3 Move, float Radius, BlockHitType hitType)
        {
            // An object that is moving upward is never reported as standing on a floor.
            if (Move.Y > 0)
            {
                return false;
            }

            // Probes one unit below the position.
            return CheckHitBlock(Position + new Vector3(0, -1, 0), hitType, Radius).Bool;
        }

        public static Vector3 FloorsPushOutForce(Vector3 Position, Vector3 Move, float Radius, BlockHitType hitType)
        {
            boolAndVector3 bav = CheckHitBlock(Position + new Vector3(0, Move.Y, 0), hitType, Radius);
            if (bav.Bool)
            {
                // Lands the object at the block's Y plus half its box height. E.g. block Y 0,
                // height 20, object at Y 15 moving −10: the probe at 5 hits, Move.Y becomes −5,
                // and the object ends at Y 10.
                Move = new Vector3(
                    Move.X,
                    bav.Vector.Y + bav.Size.Y / 2 + -(Position.Y),
                    Move.Z);
            }
            return Move;
        }
        public static Vector3 WallsPushOutForce(Vector3 Position, Vector3 Move, float Radius,BlockHitType type,bool rebound)
        {
            Vector3 vec;
            bool rebouded=false;
            bool firstHitDecided = false;


            //ゲームエリア
            vec = Position + Move;

            BoundingBox box = CollisionHelper.GetBoundingBox(vec, Radius);

            // Matching circles whose box touches the target keep the object inside them. Each
            // circle starts from the move the previous one left.
            foreach (FieldCircle circle in FieldManager.Circle.FindAll(delegate(FieldCircle n)
                {
                    return
                        FieldBlockTypeJudge.TypeJudge(n.EntryType, type) &&
                        CollisionHelper.BoundingBoxBoundingBox(box, n.BoundingBox);
                }))
            {
                vec = Position + Move;
                Vector3 center = circle.Central;
                center.Y = 0;
                vec.Y = 0;
                // A target more than radius + 1 from the centre on X–Z is pulled onto a circle of
                // radius − 5 along the same bearing. Only the horizontal move changes.
                if (Vector3.Distance(vec, center) > circle.Radius+1)
                {
                    float angle = (float)Math.Atan2((vec - circle.Central).Z, (vec - circle.Central).X);
                    vec.X = (float)(circle.Central.X + Math.Cos(angle) * (circle.Radius - 5));
                    vec.Z = (float)(circle.Central.Z + Math.Sin(angle) * (circle.Radius - 5));
                    Move = new Vector3((vec - Position).X, Move.Y, (vec - Position).Z);
                }
            }


            vec = Position;

            //Z移動のみ判定
            vec.Z += Move.Z;
            // Z and X are tested separately from the start position, one unit above it, so a hit
            // on one axis still lets the object slide along the other.
            boolAndVector3 bav = CheckHitBlock(vec + new Vector3(0, 1, 0), type, Radius);
            if (bav.Bool)
            {
                if (rebound)
                {
                    // Sets Z to Position.Z − Move.Z, so Move.Z flips sign.
                    vec.Z -= Move.Z * 2;

                    rebouded = true;
                }
                else
                {
                    // Pushes the object out on the side it is on, with a margin of 1 on the far
                    // side or 2 on the near side. E.g. block Z 100, depth 40, radius 10, target
                    // 125 gives 131.
                    if (vec.Z > bav.Vector.Z)
                    {
                        vec.Z = bav.Vector.Z + Radius + bav.Size.Z / 2 + 1;
                    }
                    else
                    {
                        vec.Z = bav.Vector.Z - Radius - bav.Size.Z / 2-2;
                    }
                }

                firstHitDecided = true;
                Move.Z = vec.Z - Position.Z;
            }

            vec = Position;

            //X移動のみ判定
            vec.X += Move.X;
            bav = CheckHitBlock(vec + new Vector3(0, 1, 0), type, Radius);
            if (bav.Bool)
            {
                if (rebound)
                {
                    vec.X -= Move.X * 2;

                    rebouded = true;
                }
                else
                {
                    if (vec.X > bav.Vector.X)
                    {
                        vec.X = bav.Vector.X + Radius + bav.Size.X / 2 + 1;
                    }
                    else
                    {
                        vec.X = bav.Vector.X - Radius - bav.Size.X / 2-2;
                    }
                }
                
                firstHitDecided = true;
                Move.X = vec.X - Position.X;
            }

            // The combined move is tested only if neither single-axis move hit, which catches
            // corner contacts. Without rebound, only X is pushed out here.
            if (!firstHitDecided)
            {
                vec = Position;

                //移動する判定
                vec.X += Move.X;
                vec.Z += Move.Z;
                bav = CheckHitBlock(vec + new Vector3(0, 1, 0), type, Radius);
                if (bav.Bool)
                {
                    if (rebound)
                    {
                        vec.X -= Move.X * 2;
                        vec.Z -= Move.Z * 2;

                        rebouded = true;
                    }
                    else
                    {
                        if (vec.X > bav.Vector.X)
                        {
                            vec.X = bav.Vector.X + Radius + bav.Size.X / 2 + 1;
                        }
                        else
                        {
                            vec.X = bav.Vector.X - Radius - bav.Size.X / 2-2;
                        }
                    }

                    firstHitDecided = true;
                    Move.X = vec.X - Position.X;
                    Move.Z = vec.Z - Position.Z;
                }
            }

            if (rebouded)
            {
                // Scales the whole move, vertical part included.
                Move *= GameRule.ReboundCoefficient;
            }
            
            return Move;
        }

        public static bool CheckHitField(Vector3 Position, BlockHitType type,float Radius)
        {
            return CheckHitBlock(Position + new Vector3(0, 1, 0), type,Radius).Bool;
        }

        /// <summary>
        /// Returns the first match in list order, with the block's position and Max − Min size.
        /// With no hit, Bool is false and both vectors are zero.
        /// </summary>
        public static boolAndVector3 CheckHitBlock(Vector3 Position,BlockHitType type,float Radius)
        {
            BoundingBox box = CollisionHelper.GetBoundingBox(Position, Radius);

            foreach (FieldBlock block in FieldManager.Block.FindAll(delegate(FieldBlock n)
            {
                return 
                    FieldBlockTypeJudge.TypeJudge(n.EntryType,type) &&
                    CollisionHelper.BoundingBoxBoundingBox(box, n.BoundingBox);
            }))
            {
                return new boolAndVector3(block.Position, true,block.BoundingBox.Max-block.BoundingBox.Min);
            }

            return new boolAndVector3();

        }

        public static bool LineAndField(Vector2 vec1,Vector2 vec2,BlockHitType blockHitType)
        {
            Vector2 center = (vec1 + vec2) / 2;
            // The radius is the full segment length plus each block's MaxLength, which makes this
            // a loose prefilter ahead of the exact line test.
            float radius = Vector2.Distance(vec1,vec2);

            Rectangle r;

            foreach (FieldBlock block in FieldManager.Block.FindAll(delegate(FieldBlock n)
            {
                return
                    n.Position.Y > 0 &&
                    /* サークル内にブロックは入っているか   */  (Vector2.Distance(center, new Vector2(n.Position.X, n.Position.Z)) < radius + n.MaxLength) &&
                    /* 該当のブロックはhitTypeに適正か */ FieldBlockTypeJudge.TypeJudge(n.EntryType, blockHitType) &&
                    /* ブロックは人間の高さを貫いているか */ n.Position.Y < GameRule.ChipHeight * 3;
            }))
            {
                // The segment is tested against the block's X–Z footprint truncated to whole
                // units. The first crossing returns true.
                r = new Rectangle((int)block.BoundingBox.Min.X, (int)block.BoundingBox.Min.Z,
                    (int)(block.BoundingBox.Max.X - block.BoundingBox.Min.X), (int)(block.BoundingBox.Max.Z - block.BoundingBox.Min.Z));

                if(CollisionHelper.LineRectangle(vec1,vec2,r))
                {
                    return true;
                }
            }

            return false;
        }

    }

    class boolAndVector3
    {
        public Vector3 Vector;
        public bool Bool;

        public Vector3 Size;

        public boolAndVector3()
        {
            Bool = false;
        }

        public boolAndVector3(Vector3 VectorP, bool BoolP,Vector3 size)
        {
            Vector = VectorP;
            Bool = BoolP;
            Size = size;
        }
    }
}
