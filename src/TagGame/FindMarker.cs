/*
 * Places a marker on the window edge for each found enemy, in the enemy's direction relative to
 * the player's heading, and fades and shrinks the marker with distance. Update appends to the list
 * that GetMark returns, so markers accumulate until Reset clears them.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TagGame
{
    class FindMarker
    {
        List<MarkState> markState = new List<MarkState>();

        Point playerWindowPos = new Point((int)(GameRule.WindowWidth * 0.5f), (int)(GameRule.WindowHeight * 0.5f));

        public void Update(Vector3 playerPos, float angle, List<State> findEnemyState)
        {
            foreach (State state in findEnemyState)
            {
                MarkState ms = new MarkState();

                //角度の算出(-180～180)
                float dire = MathHelper.ToDegrees((float)Math.Atan2(
                    state.Position.X - playerPos.X, state.Position.Z - playerPos.Z))
                    - angle;
                // Wraps into −180 to 180 a bearing that is measured from +Z toward +X, minus the
                // player's angle.
                for (; dire > 180; dire -= 360) ;
                for (; dire < -180; dire += 360) ;

                //ラジアンに変換
                float rad = MathHelper.ToRadians(dire);

                ms.Rotate = MathHelper.ToDegrees(rad);

                Vector2 v2 = new Vector2();

                // This is where the bearing line from the centre meets the top or bottom edge.
                // E.g. a bearing of 0 gives the top centre with rotation 90 − 0 = 90.
                v2.X = (float)(Math.Tan(rad) * playerWindowPos.Y) + playerWindowPos.X;
                if (v2.X >= 0 && v2.X <= GameRule.WindowWidth)
                {
                    if (Math.Abs(dire) < 90)
                    {
                        v2.Y = 0;
                        v2.X = GameRule.WindowWidth - v2.X;
                    }
                    else
                    {
                        v2.Y = GameRule.WindowHeight;
                    }
                    ms.Rotate *= -1;
                    ms.Rotate += 90;
                }
                else
                {
                    // Otherwise the marker goes to the side edges, and a negative bearing goes
                    // right with Y mirrored.
                    v2.Y = (float)(Math.Tan(rad - MathHelper.ToRadians(90)) * playerWindowPos.X) + playerWindowPos.Y;
                    if (rad < 0)
                    {
                        v2.X = GameRule.WindowWidth;
                        v2.Y = GameRule.WindowHeight - v2.Y;
                    }
                    else
                    {
                        v2.X = 0;
                    }
                    ms.Rotate *= -1;
                    ms.Rotate += 90;
                }

                ms.Position = v2;
                // Alpha is 1000 / distance, capped at 1, so 2000 units gives 0.5. Zero distance
                // gives infinity, which is also capped to 1.
                ms.Alpha = 1000f / Vector2.Distance(new Vector2(playerPos.X, playerPos.Z), new Vector2(state.Position.X, state.Position.Z));
                if (ms.Alpha > 1)
                {
                    ms.Alpha = 1;
                }
                ms.Scale = 1.2f * ms.Alpha;
                // E.g. alpha 0.5 gives a scale of 0.6, which is raised to 0.8.
                if (ms.Scale < 0.8f)
                {
                    ms.Scale = 0.8f;
                }
                markState.Add(ms);
            }
        }

        public List<MarkState> GetMark()
        {
            return markState;
        }

        public void Reset()
        {
            markState.Clear();
        }
    }
}
