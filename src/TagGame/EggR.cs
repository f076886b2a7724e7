/*
 * Drives an egg-shaped enemy that rises when spawned, falls under gravity, bounces to rest on the
 * ground and keeps replaying its one animation clip. The day and night updates both run the same
 * MoveNight step, so the egg behaves the same at any time of day. The constructor sets up the
 * skinned model and the state, and the clip name it reads back is the one MoveNight keeps
 * restarting. Once evolveTiming days have passed since birthDay, that clip plays three times
 * faster.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Models;
using Fenvarex;

namespace TagGame
{
    /// <summary>
    /// 卵敵R
    /// </summary>
    class EggR : BaseAIEnemy
    {

        /// <summary>
        /// 発生してから経過したフレーム
        /// </summary>
        int countFlame;

        /// <summary>
        /// 再生するモーションを代入
        /// </summary>
        string motionName;

        public EggR(Microsoft.Xna.Framework.Game game, BMManager bManager, Vector3 firstPos, int birthDay)
            : base(game, bManager)
        {

            // The model is added to game.Components here, so the game's component loop drives it
            // apart from this class.
            this.model = new SkinnedModelGameComponent(game);
            model.Initialize("Model\\Enemy\\Egg01R", firstPos, Matrix.Identity, new Vector3(30), 1);
            game.Components.Add(model);

            model.ChangeAnimationClip("Egg01", false);
            model.AnimationSpeed = 1.0f;

            this.state.Initialize();
            state.Position = firstPos;
            state.Radius = 150f;
            state.Move = new Vector3(0, 2f, 0);//発生時的に上へ移動

            this.birthDay = birthDay;
            this.evolveTiming = 2;

            this.countFlame = 0;
            // motionName is read back after the clip change, so MoveNight replays whatever clip
            // the model reports as current, which is the one just set to "Egg01".
            this.motionName = model.GetAnimationClip();

            state.Egg = true;

        }

        /// <summary>
        /// Does the same setup as the four-argument constructor, then applies the starting facing.
        /// </summary>
        public EggR(Microsoft.Xna.Framework.Game game, BMManager bManager, Vector3 firstPos, float firstRotate, int birthDay)
            : this(game, bManager, firstPos, birthDay)
        {

            state.Rotate = firstRotate;

        }

        public override void UpdateDaytime(State playerState)
        {
            // Daytime runs the same per-frame motion as night; the player position is passed on,
            // but MoveNight never reads it.
            countFlame++;
            MoveNight(playerState.Position);
        }

        public override void UpdateNight(State playerState)
        {

            countFlame++;
            MoveNight(playerState.Position);

        }

        /// <summary>
        /// 特に無し
        /// </summary>
        protected override void SetNewStatus()
        {
            countFlame++;
        }

        /// <summary>
        /// 色の巡回（特に無し）
        /// </summary>
        protected override void MovePatrol()
        {

        }
        /// <summary>
        /// 直線追跡（特に無し）
        /// </summary>
        protected override void MoveStraightRun()
        {

        }
        /// <summary>
        /// 経路追跡（特に無し）
        /// </summary>
        protected override void MoveRouteRun()
        {

        }

        /// <summary>
        /// 夜の行動
        /// </summary>
        /// <param name="playerPos"></param>
        protected override void MoveNight(Vector3 playerPos)
        {
            // Worked bounce: falling with Move.Y -3 past the ground, Y is clamped to 0 and Move
            // becomes Move * -0.2, so Y turns to 0.6 and any sideways drift reverses at a fifth;
            // gravity below then leaves 0.1 for the next frame. If |Move.Y| is under 0.5 on
            // contact, the egg stops instead.
            state.Position += state.Move;

            if (state.Position.Y <= 0)
            {
                state.Position = new Vector3(state.Position.X, 0, state.Position.Z);
                if (Math.Abs(state.Move.Y) < 0.5f)
                {
                    state.Move = Vector3.Zero;
                }
                else
                {
                    state.Move = state.Move * -0.2f;
                }
                state.Position += state.Move;
            }

            // Gravity of 0.5 per frame is applied after the ground check, so the spawn velocity of
            // 2 upward carries the egg up for four frames before it starts to fall.
            state.Move -= new Vector3(0, 0.5f, 0);

            // モーションの再生が終わっているために同じもーしょんになっているならリセットで更新実行
            if (model.IsAnimationOver(motionName) || model.GetAnimationClip() != motionName)
            {
                countFlame = 0;
                model.ChangeAnimationClip(motionName, false);
            }
            // With evolveTiming 2 and birthDay 5, the speed-up starts once TimeManager.DayCount
            // reaches 7; AnimationSpeed is never set back here.
            if (birthDay + evolveTiming <= TimeManager.DayCount)
            {
                // 次の日になっているならば
                model.AnimationSpeed = 3.0f;
            }
        }

        /// <summary>
        /// 無し
        /// </summary>
        public override void UpdateEffect()
        {

        }



    }
}
