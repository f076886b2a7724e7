/*
 * Value type holding one character's position, facing, collision radius, alive flag, buff and egg
 * flag; Initialize returns it to the origin, alive, with no buff.
 */
using Microsoft.Xna.Framework;

namespace TagGame
{
    struct State
    {
        public enum BuffEffect
        {
            Paint,
            Sonar,
            None
        }

        public Vector3 Position { get; set; }
        public Vector3 Move { get; set; }            //向いている方向
        public float Rotate { get; set; }            //体の向きとして使用
        public float Radius { get; set; }     //当たり判定に使われる
        public bool live { get; set; }
        public BuffEffect Buff { get; set; }
        public bool Egg { get; set; }

        /// <summary>
        /// As a struct, Initialize resets only the copy it is called on, not a value read through a
        /// property.
        /// </summary>
        public void Initialize()
        {
            Position = Vector3.Zero;
            Move = Vector3.Zero;
            Rotate = 0f;
            Radius = 0f;
            Egg = false;
            live = true;
            Buff = BuffEffect.None;
        }

    }
}
