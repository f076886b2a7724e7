/*
 * Advances a thrown or falling object one frame at a time: optional wall and floor correction,
 * then the move, then gravity. ParabolaObject repeats that step.
 */
using Microsoft.Xna.Framework;

namespace TagGame
{
    class Physics
    {
        //放物運動する物体を1フレーム分更新
        public static State ParabolaObjectUpdate(State state, BlockHitType hitType, bool hit)
        {
            if (hit)
            {
                // Walls rebound and damp the move. Floors are corrected only while the object is
                // not rising.
                state.Move = FieldCollision.WallsPushOutForce(state.Position, state.Move, state.Radius, hitType, true);
                if (state.Move.Y <= 0)
                {
                    state.Move = FieldCollision.FloorsPushOutForce(state.Position, state.Move, state.Radius, hitType);
                }
            }

            state.Position += state.Move;
            // Gravity is applied after the position update, so it takes effect from the next
            // frame.
            state.Move -= new Vector3(0, GameRule.GravityAccel, 0);

            return state;
        }

        //指定フレーム数だけ放物運動を進める
        public static State ParabolaObject(State state, int frameTime, BlockHitType hitType, bool hit)
        {
            for (int i = 0; i < frameTime; i++)
            {
                state = ParabolaObjectUpdate(state, hitType, hit);
            }

            return state;
        }
    }
}
