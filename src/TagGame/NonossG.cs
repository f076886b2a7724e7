/*
 * Drives a burrowing enemy whose motion and movement speed are timed against its animation clip.
 * The patrol override picks the "Walk" clip and both chase overrides pick "Dive". MoveNight
 * restarts the chosen clip and zeroes countFlame whenever the clip finishes or changes, and
 * SetNewStatus counts frames to set moveSpeed and the dig sound within each clip cycle.
 * UpdateEffect reads the same counter to spawn a dust effect on the frame the dig ends. By day the
 * animation is frozen and a different image number is shown.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Models;

namespace TagGame
{
    /// <summary>
    /// 緑ノッソス
    /// </summary>
    class NonossG : BaseAIEnemy
    {

        /// <summary>
        /// Frames since the current clip last started; MoveNight zeroes it on every replay, and
        /// UpdateDaytime zeroes it every day frame.
        /// </summary>
        int countFlame;

        /// <summary>
        /// Clip to play at night, chosen by the patrol and chase overrides and applied in
        /// MoveNight.
        /// </summary>
        string motionName;

        public NonossG(Microsoft.Xna.Framework.Game game, Fenvarex.BMManager bManager, Vector3 firstPos, int birthDay)
            : base(game, bManager)
        {

            model = new SkinnedModelGameComponent(game);
            model.Initialize("Model\\Enemy\\nonoss", firstPos, Matrix.Identity, new Vector3(6), 2);
            game.Components.Add(model);

            model.ChangeAnimationClip("Walk", false);

            this.state.Initialize();
            state.Position = firstPos;
            state.Radius = 50f;

            this.birthDay = birthDay;
            this.evolveTiming = 1;

            this.countFlame = 0;
            // Stores the clip just set, "Walk", as the clip MoveNight keeps until a patrol or
            // chase override picks another.
            this.motionName = model.GetAnimationClip();
        }

        public NonossG(Microsoft.Xna.Framework.Game game, Fenvarex.BMManager bManager, Vector3 firstPos, float firstRotate, int birthDay)
            : this(game, bManager, firstPos, birthDay)
        {

            state.Rotate = firstRotate;

        }

        public override void UpdateDaytime(State playerState)
        {
            base.UpdateDaytime(playerState);

            // Day resets the counter and stops the animation, so night timing starts again from
            // frame 0; ImageNumber 1 is shown by day, and MoveNight switches it back to 0.
            countFlame = 0;
            model.AnimationSpeed = 0.0f;
            model.ImageNumber = 1.0f;

        }

        /// <summary>
        /// 夜、プレイヤーを発見した際の初めの行動
        /// </summary>
        protected override void SetNewStatus()
        {

            countFlame++;
            //穴から地上に出た時は止まって、300〜400フレーム踊るように移動。
            if (motionName == "Walk")
            {

                //この場合の潜っている時間は150フレーム
                model.AnimationSpeed = 2;
                // AnimationSpeed is a float, so 30 / 2 gives 15: while countFlame is below 15,
                // moveSpeed grows in step with countFlame, then it drops to a twentieth of
                // EnemyMoveSpeed.
                if (countFlame < 30 / model.AnimationSpeed)
                {

                    //のっそのっそ移動
                    moveSpeed = GameRule.EnemyMoveSpeed * countFlame / 10 * 3.6f;

                }
                else
                {

                    moveSpeed = GameRule.EnemyMoveSpeed / 20;

                }

            }
            else
            {

                //この場合の掘っている時間は160
                model.AnimationSpeed = 1.2f;

                //あまり自分の移動量を大きくすると当たり判定にぶつかる
                if (countFlame > 35 / model.AnimationSpeed && countFlame < 70 / model.AnimationSpeed)
                {

                    // At AnimationSpeed 1.2 the window is frames above 29.17 and below 58.33, that
                    // is 30 to 58, and the factor (58.33 - countFlame) / 8 shrinks toward zero, so
                    // the lunge slows as the dig ends.
                    moveSpeed = GameRule.EnemyMoveSpeed * ((70 / model.AnimationSpeed) - countFlame) / 8;

                }
                else
                {
                    //掘り中なので移動なし
                    moveSpeed = 0;

                }

                // (int)(70 / 1.2) is 58, the same frame UpdateEffect tests, so the ground sound
                // and the dust effect fall on one frame of the Dive cycle.
                if (countFlame == (int)(70 / model.AnimationSpeed))
                {

                    moveSound = GameSound.SE.nonoss_ground;

                }
            }

        }

        /// <summary>
        /// 色の巡回
        /// </summary>
        protected override void MovePatrol()
        {
            base.MovePatrol();

            motionName = "Walk";
        }

        /// <summary>
        /// 直線追跡
        /// </summary>
        protected override void MoveStraightRun()
        {
            base.MoveStraightRun();

            motionName = "Dive";
        }

        /// <summary>
        /// 経路追跡
        /// </summary>
        protected override void MoveRouteRun()
        {
            base.MoveRouteRun();

            motionName = "Dive";
        }

        /// <summary>
        /// 夜の時
        /// </summary>
        /// <param name="playerPos"></param>
        protected override void MoveNight(Vector3 playerPos)
        {
            base.MoveNight(playerPos);

            // Applies state.Move after the base night step; the clip check below resets
            // countFlame, so the SetNewStatus timings restart with every replay of the clip.
            state.Position += state.Move;

            // モーションの再生が終わっているために同じもーしょんになっているならリセットで更新実行
            if (model.IsAnimationOver(motionName) || model.GetAnimationClip() != motionName)
            {

                countFlame = 0;
                model.ChangeAnimationClip(motionName, false);

            }

            model.ImageNumber = 0.0f;
        }

        /// <summary>
        /// 夜プレイヤー発見の時「掘る」モーションから出す
        /// </summary>
        public override void UpdateEffect()
        {

            // The motionName test keeps Walk cycles, where the same frame formula gives 35, from
            // spawning the effect. The effect is placed at the enemy's ground position with Y 1,
            // scaled by 40, and is kept in effects as well as in game.Components.
            if (motionName == "Dive" && countFlame == (int)(70 / model.AnimationSpeed))
            {
                BishamonComponent bs = new BishamonComponent(bManager, game);
                bs.Initialize("nonoloce", new Vector3(state.Position.X, 1, state.Position.Z), Matrix.Identity, new Vector3(40F));
                bs.Run = true;
                game.Components.Add(bs);
                effects.Add(bs);
            }

        }

    }
}
