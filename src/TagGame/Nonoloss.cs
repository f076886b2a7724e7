/*
 * Defines a walking enemy whose speed is tied to its animation frames. SetNewStatus reads the
 * current clip and a frame counter to set moveSpeed before the base AI steers. Patrol plays Walk.
 * The first chase call plays Finding, which halts the enemy, and once that clip ends it switches
 * to Rush. Rush accelerates in set frame windows and, on two frames, plays a ground sound and
 * spawns an effect to one side. MoveNight applies the step the base class computed and restarts
 * the clip when it ends or changes.
 */
using System;
using Fenvarex;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TagGame
{
    /// <summary>
    /// 通常の敵
    /// </summary>
    class Nonoloss : BaseAIEnemy
    {
        #region ステータスの宣言

        //数値管理
        const float BaseSpeed = 0.75f;              //歩行速度

        //モーション管理
        int countFlame;                             //モーション時間カウント用変数
        /// <summary>
        /// Clip the enemy should be playing. MoveNight compares it with the model's current clip to
        /// decide when to switch.
        /// </summary>
        string motionName;                          //モーション名
        /// <summary>
        /// Set on the first chase call so Finding plays once per chase; cleared by patrol and by
        /// day.
        /// </summary>
        bool find;                                  //発見モーションの有無確認
        /// <summary>
        /// Rush speed multiplier, which rises from 0 toward 3 during dash frames and resets outside
        /// them.
        /// </summary>
        float accel;                                //加速強さ
        #endregion
        /// <summary>
        /// 生成専用　pos設定必要
        /// </summary>
        /// <param name="game"></param>
        /// <param name="bManager"></param>
        /// <param name="firstPos"></param>
        public Nonoloss(Game game, BMManager bManager, Vector3 firstPos, int birthDay)
            : base(game, bManager)
        {
            // Builds the skinned model, registers it with game.Components and starts the Walk
            // clip. motionName is read back from the model, so MoveNight sees no clip change at
            // first.
            model = new Models.SkinnedModelGameComponent(game);
            model.Initialize("Model\\Enemy\\nonloss", firstPos, Matrix.Identity, new Vector3(5), 2f);
            game.Components.Add(model);
            model.ChangeAnimationClip("Walk", false);
            state.Initialize();
            state.Position = firstPos;
            state.Radius = 120f;

            this.birthDay = birthDay;
            //モーション
            evolveTiming = 1;
            countFlame = 0;
            motionName = model.GetAnimationClip();
        }
        public Nonoloss(Game game, BMManager bManager, Vector3 firstPos, float firstRotate, State.BuffEffect buff, int birthDay)
            : this(game, bManager, firstPos, birthDay)
        {
            state.Rotate = firstRotate;
            state.Buff = buff;
        }
        /// <summary>
        /// 日中の行動
        /// </summary>
        /// <param name="playerState"></param>
        public override void UpdateDaytime(State playerState)
        {
            base.UpdateDaytime(playerState);
            //モデルに関わるステータスを初期化
            countFlame = 0;
            // Animation speed 0 freezes the model by day. ImageNumber is 1 by day and 0 at night.
            model.AnimationSpeed = 0;
            find = false;
            model.ImageNumber = 1;
        }
        /// <summary>
        /// Runs before the movers on each night tick, advancing countFlame and setting moveSpeed
        /// from the clip. Walk moves at EnemyMoveSpeed * 0.75 * 1.5. Its frame thresholds are
        /// divided by AnimationSpeed, so at the 1.5 used at night Walk halts on frames 27 to 46 and
        /// 81 to 99.
        /// </summary>
        protected override void SetNewStatus()
        {
            //計測中ならカウントをする
            countFlame++;

            //歩きモーションなら
            if (motionName == "Walk")
            {
                //相対的に走る直前なら減速
                moveSpeed = GameRule.EnemyMoveSpeed * BaseSpeed * 1.5f;
                if (countFlame > 40 / model.AnimationSpeed && countFlame < 70 / model.AnimationSpeed ||
                    countFlame > 120 / model.AnimationSpeed && countFlame < 150 / model.AnimationSpeed)
                {
                    moveSpeed = 0;
                }
            }
            //走るモーションなら停止モーションに戻る
            else if (motionName == "Rush")
            {
                //モーションの途中ならダッシュ
                if ((countFlame > 24 / model.AnimationSpeed && countFlame < 52 / model.AnimationSpeed) ||
                    (countFlame > 54 / model.AnimationSpeed || countFlame < 18 / model.AnimationSpeed))
                {
                    //徐々に加速
                    moveSpeed = GameRule.EnemyMoveSpeed * BaseSpeed * accel;
                    // accel grows by 3 / (25 / 1.5) = 0.18 per dash call and reaches 3 after 17
                    // calls. The speed is set from the value before the increase.
                    if (accel < 3f)
                    {
                        accel += 3 / (25 / model.AnimationSpeed);
                    }
                }
                else
                {
                    //もしモーションの最初と最後なら歩く
                    moveSpeed = GameRule.EnemyMoveSpeed * 0.2f;
                    // At speed 1.5 the dash covers frames up to 11, 17 to 34, and 37 onward.
                    // Frames 12 to 16 and 35 to 36 move at 0.2 of EnemyMoveSpeed and restart
                    // acceleration.
                    accel = 0;
                }

                if (countFlame == (int)(18f/model.AnimationSpeed) || countFlame == (int)(52f / model.AnimationSpeed))
                {
                    // At speed 1.5 this is frames 12 and 34, the same frames on which UpdateEffect
                    // spawns its effect.
                    moveSound = GameSound.SE.nonoss_ground;
                }
            }
            //モーション名が発見モーションなら  歩く速さは0
            else if (motionName == "Finding")
            {
                moveSpeed = 0;
            }
        }

        /// <summary>
        /// パトロール状態
        /// </summary>
        protected override void MovePatrol()
        {
            base.MovePatrol();
            // Patrol always resets to Walk at animation speed 1.5, and clearing find lets the next
            // chase replay Finding.
            model.AnimationSpeed = 1.5f;
            motionName = "Walk";
            find = false;
        }
        /// <summary>
        /// 直進状態
        /// </summary>
        protected override void MoveStraightRun()
        {
            base.MoveStraightRun();

            //発見のための識別
            if (find && model.IsAnimationOver("Finding"))
            {
                // Once Finding has finished, the chase uses Rush.
                model.AnimationSpeed = 1.5f;
                motionName = "Rush";
                return;
            }

            //モーションの予約
            if (find == false)
            {
                // On the first chase call Finding is requested, and SetNewStatus turns that into
                // speed 0.
                model.AnimationSpeed = 1.5f;
                motionName = "Finding";
                find = true;
            }
        }
        /// <summary>
        /// 経路移動状態
        /// </summary>
        protected override void MoveRouteRun()
        {
            base.MoveRouteRun();

            //発見のための識別
            if (find && model.IsAnimationOver("Finding"))
            {
                // Follows the same Finding-then-Rush sequence as MoveStraightRun.
                model.AnimationSpeed = 1.5f;
                motionName = "Rush";
                return;
            }

            //モーションの予約
            if (find == false)
            {
                model.AnimationSpeed = 1.5f;
                motionName = "Finding";
                find = true;
            }
        }
        /// <summary>
        /// Moves by the step the base class computed. It then restarts motionName from frame 0 when
        /// the clip has ended or differs, which is how Walk, Finding and Rush loop and switch.
        /// </summary>
        protected override void MoveNight(Vector3 playerPos)
        {
            base.MoveNight(playerPos);
            //移動量をキャラに適用
            state.Position += state.Move;

            //モーションを変更
            if (model.IsAnimationOver(motionName) || model.GetAnimationClip() != motionName)
            {
                countFlame = 0;
                model.ChangeAnimationClip(motionName, false);
            }
            //噂の表示を変更
            model.ImageNumber = 0;
        }
        /// <summary>
        /// 敵の特性に基づいた特殊効果処理を書く
        /// </summary>
        public override void UpdateEffect()
        {
            //ダッシュ時に弾を出す
            if (motionName == "Rush")
            {
                // On Rush frames 12 and 34 at speed 1.5, an effect is placed 420 units from the
                // enemy and 45 degrees to one side of the heading. It uses one side on the first
                // frame and the other side on the second, and the effect is kept in effects.
                if (countFlame == (int)(18f / model.AnimationSpeed) || countFlame == (int)(52f / model.AnimationSpeed))
                {
                    Vector3 weponPos;
                    if (countFlame == (int)(18f / model.AnimationSpeed))
                    {
                        weponPos = new Vector3(420 * (float)Math.Sin(MathHelper.ToRadians(state.Rotate + 45)), 0, 420 * (float)Math.Cos(MathHelper.ToRadians(state.Rotate + 45)));
                    }
                    else
                    {
                        weponPos = new Vector3(420 * (float)Math.Sin(MathHelper.ToRadians(state.Rotate - 45)), 0, 420 * (float)Math.Cos(MathHelper.ToRadians(state.Rotate - 45)));
                    }

                    BishamonComponent nonolBG = new BishamonComponent(bManager, game);
                    nonolBG.Initialize("nonoloce", new Vector3(state.Position.X, 1, state.Position.Z) + weponPos, Matrix.Identity, new Vector3(30));
                    nonolBG.Run = true;
                    game.Components.Add(nonolBG);
                    effects.Add(nonolBG);
                }
            }
        }
    }
}
