/*
 * An enemy, built on BaseAIEnemy, whose behaviour is a small state machine over motionName and
 * find: patrol shows Walk or a Release clip, and chasing shows Set and then Tackle. The base
 * movement methods run first in each override, and then the animation is chosen. SetNewStatus
 * turns the current clip and frame count into moveSpeed and footstep sound. MoveNight moves the
 * position, starts the chosen clip and resets the frame count, and UpdateDaytime freezes the
 * animation. UpdateEffect spawns a dust effect ahead of the enemy while tackling.
 */
using System;
using Microsoft.Xna.Framework;
using Models;
using Fenvarex;

namespace TagGame
{
    class Nonogaloss : BaseAIEnemy
    {
        //基本速度
        private const float BaseSpeed = 1.0f;
        /// <summary>
        /// Frames since the current clip was (re)started in MoveNight or since daytime;
        /// SetNewStatus timings are measured from here.
        /// </summary>
        private int countFlame = 0;
        /// <summary>
        /// Clip the enemy should be showing; MoveNight applies it to the model when it differs from
        /// the playing clip.
        /// </summary>
        private string motionName = "";

        /// <summary>
        /// True while chasing (Set or Tackle); the first patrol call after a chase reads it to play
        /// Release.
        /// </summary>
        private bool find = false;
        /// <summary>
        /// Tackle speed multiplier, reset to 0.5 at two points of the clip and then ramped back up.
        /// </summary>
        private float accel = 0;

        #region CONSTRUCTION
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="game"></param>
        /// <param name="bManager"></param>
        /// <param name="firstPos"></param>
        /// <param name="birthDay"></param>
        public Nonogaloss(Game game,BMManager bManager, Vector3 firstPos, int birthDay)
            :base(game, bManager)
        {
            //3D描画用コンポーネントのセットアップ
            model = new SkinnedModelGameComponent(game);
            model.Initialize(@"Model\Enemy\nongaloss", firstPos, Matrix.Identity, new Vector3(10), 2.0f);
            game.Components.Add(model);
            model.ChangeAnimationClip("Walk", false);

            state.Initialize();
            //初期位置
            state.Position = firstPos;
            // Collision radius used by CheckHit; non-egg contact uses 70% of it.
            state.Radius = 200;

            this.birthDay = birthDay;
            evolveTiming = -1;

            // Read back from the model so motionName starts as the clip it is actually playing.
            motionName = model.GetAnimationClip();
        }
        /// <summary>
        /// コンストラクタ(向きを指定)
        /// </summary>
        /// <param name="game"></param>
        /// <param name="bManager"></param>
        /// <param name="firstPos"></param>
        /// <param name="firstRotate"></param>
        /// <param name="buff"></param>
        /// <param name="birthDay"></param>
        public Nonogaloss(Game game, BMManager bManager, Vector3 firstPos, float firstRotate, State.BuffEffect buff, int birthDay)
            :this(game, bManager, firstPos,birthDay)
        {
            // Applied after the chained constructor so these values take the place of the ones
            // state.Initialize left.
            state.Rotate = firstRotate;
            state.Buff = buff;
        }
        #endregion
        #region UPDATE
        /// <summary>
        /// ゲームシーンが昼のときの処理
        /// </summary>
        /// <param name="playerState"></param>
        public override void UpdateDaytime(State playerState)
        {
            base.UpdateDaytime(playerState);

            //昼ならモーションなしで繰り返し警戒状態
            countFlame = 0;
            // Speed 0 freezes the clip. The movement methods set a nonzero speed again before
            // SetNewStatus divides by it.
            model.AnimationSpeed = 0;
            find = false;
            model.ImageNumber = 1;
        }
        /// <summary>
        /// ゲームシーンが朝の時の処理
        /// </summary>
        protected override void SetNewStatus()
        {
            // Frame counts are divided by AnimationSpeed, so faster playback shortens every window
            // below.
            countFlame++;

            if (motionName == "Walk")
            {

                // Walking moves at twice the base enemy speed.
                moveSpeed = GameRule.EnemyMoveSpeed * BaseSpeed * 2;

                //40～70フレーム目と120～150フレーム目で一時停止
                if (countFlame > 40 / model.AnimationSpeed
                    && countFlame < 70 / model.AnimationSpeed ||
                    countFlame > 120 / model.AnimationSpeed
                    && countFlame < 150 / model.AnimationSpeed)
                {
                    // The stop windows scale with playback: at AnimationSpeed 2 the enemy stops on
                    // frames 21–34 and 61–74.
                    moveSpeed = 0;
                }
            }
            else if (motionName == "Tackle")
            {
                //スピードを徐々に変更加速
                if (countFlame == (int)(27 / model.AnimationSpeed) || countFlame == (int)(65 / model.AnimationSpeed))
                {
                    // At AnimationSpeed 2 this reset happens on frames 13 and 32 of the tackle
                    // clip.
                    accel = 0.5f;
                }
                else if (accel < 1.5f)
                {
                    // Adds AnimationSpeed/50 per frame, so at speed 2 accel climbs from 0.5 to
                    // about 1.5 in 25 frames and then holds.
                    accel += 1.0f / (50 / model.AnimationSpeed);
                }

                // Tackle speed is the base enemy speed times accel, so about 0.5× to 1.5×.
                moveSpeed = GameRule.EnemyMoveSpeed * BaseSpeed * accel;

                //5フレームに一回足音
                if (countFlame % (10 / model.AnimationSpeed) == 0)
                {
                    // Plays once every 10/AnimationSpeed frames, every 5 frames at speed 2.
                    moveSound = GameSound.SE.galoss_run;
                }
            }
            else
            {
                moveSpeed = 0;
            }
        }

        #region 復帰処理
        protected override void MovePatrol()
        {
            base.MovePatrol();

            //昼と同じ警戒アニメーションの後にWalkモーションへ
            if (find == false)
            {
                // Waits for a playing Release clip to finish; if any other clip is current, the
                // switch to Walk happens at once.
                if (motionName == "Release" && model.IsAnimationOver("Release") || motionName != "Release")
                {
                    //返って来るときのアニメーションスピードは少しはやく
                    model.AnimationSpeed = 3;
                    motionName = "Walk";
                }
                else
                {
                    //警戒アニメーションスピードはゆっくり
                    if (model.AnimationSpeed == 0)
                    {
                        // Revives the speed from 0 after daytime so the Release clip keeps
                        // playing.
                        model.AnimationSpeed = 2;
                    }
                }
            }
            //ひるんで戻る
            else
            {
                // First patrol call after a chase: plays Release and clears find, so the next
                // calls take the branch above.
                model.AnimationSpeed = 3;
                motionName = "Release";
                find = false;
            }
        }
        #endregion

        #region 警戒->逃がさない処理
        protected override void MoveStraightRun()
        {
            base.MoveStraightRun();

            //警戒アニメーションが再生しきってからダッシュへ
            if(find == true && model.IsAnimationOver("Set"))
            {
                // The Set clip has finished, so switch to Tackle; find stays true.
                model.AnimationSpeed = 2;
                motionName = "Tackle";
            }
            //警戒(追従時に発見した場合などを想定)
            else if(find == false)
            {
                // First chase call: start the Set clip and mark the chase as begun.
                model.AnimationSpeed = 2;
                motionName = "Set";
                find = true;
            }
            //ダッシュ
            else
            {
                if (model.AnimationSpeed == 0)
                {
                    // Revives the speed from 0 after daytime so the current chase clip keeps
                    // moving.
                    model.AnimationSpeed = 2;
                }
            }
        }

        protected override void MoveRouteRun()
        {
            base.MoveRouteRun();

            //警戒アニメーションが再生しきってからダッシュへ
            if (find == true && model.IsAnimationOver("Set"))
            {
                // Same Set-then-Tackle order as MoveStraightRun, for route-based chasing.
                model.AnimationSpeed = 2;
                motionName = "Tackle";
            }
            //警戒
            else if (find == false)
            {
                model.AnimationSpeed = 2;
                motionName = "Set";
                find = true;
            }
            //ダッシュ
            else
            {
                if (model.AnimationSpeed == 0)
                {
                    model.AnimationSpeed = 2;
                }
            }
        }

        #endregion

        #region 夜

        protected override void MoveNight(Vector3 playerPos)
        {
            base.MoveNight(playerPos);

            // Position advances by the Move vector, including the moveSpeed chosen in
            // SetNewStatus.
            state.Position += state.Move;

            //アニメーションが終われば繰り返す
            if(model.IsAnimationOver(motionName) || model.GetAnimationClip() != motionName)
            {
                // Restarting here, when the clip ends or motionName changed, is what makes the
                // frame windows in SetNewStatus count from the start of each clip.
                countFlame = 0;
                model.ChangeAnimationClip(motionName, false);
            }

            model.ImageNumber = 0;
        }

        #endregion

        #region Unimplemented in BaseClasses
        /// <summary>
        /// エフェクトの発生
        /// </summary>
        public override void UpdateEffect()
        {
            // Same 10/AnimationSpeed period as the tackle footsteps, so one effect spawns with
            // each footstep sound.
            if (motionName == "Tackle" && countFlame % (10 / model.AnimationSpeed) == 0)
            {
                // Effect is placed 750 units ahead along the facing, at ground height Y 0.
                Vector3 diff = new Vector3((float)(750 * Math.Sin(MathHelper.ToRadians(state.Rotate))), 0, (float)(750 * Math.Cos(MathHelper.ToRadians(state.Rotate))));
                BishamonComponent be = new BishamonComponent(bManager, game);
                be.Initialize("nonogaloce_02", new Vector3(state.Position.X, 0, state.Position.Z) + diff, Matrix.Identity, new Vector3(300, 300, 300));
                be.Run = true;
                game.Components.Add(be);
                effects.Add(be);
            }
        }
        #endregion
        #endregion
    }
}
