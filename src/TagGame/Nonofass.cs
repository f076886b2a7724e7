/*
 * Drives an enemy that walks in bursts, runs when chasing, and plays a start, roll and finish spin
 * sequence when within 1200 units of the player. motionName holds the wanted clip: the Move
 * overrides choose walk or run after the base movement, MoveNight advances the spin sequence and
 * reloads the clip when it ends or differs, and SetNewStatus sets moveSpeed and animation speed
 * from the current motion. While rolling, UpdateEffect spawns a whirlwind effect every other
 * frame. A daytime update freezes the animation and resets the spin state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Fenvarex;
using Models;

namespace TagGame
{
    /// <summary>
    /// あいつ
    /// </summary>
    class Nonofass : BaseAIEnemy
    {
        /// <summary>
        /// Multiplier on every motion speed below, so changing it scales all of them together.
        /// </summary>
        const float BaseSpeed = 1;  // 基本速度

        /// <summary>
        /// Player distance at or under which MoveNight sets spin, which makes the chase overrides
        /// start the spin sequence.
        /// </summary>
        const float SpinStartDistance = 1200f;   // 回転を始める距離

        /// <summary>
        /// Frames since the current clip was last (re)loaded; SetNewStatus times accel pulses and
        /// the attack sound from it.
        /// </summary>
        int countFlame; // 経過フレーム

        string motionName;  // アニメーション名

        bool spin;  // 回転するか
        /// <summary>
        /// Number of times the roll clip has been loaded in a row; the finish clip starts only
        /// after it reaches 3.
        /// </summary>
        int spinCount;  // 回転数
        /// <summary>
        /// Walking speed factor, set to 1 at two points of the walk cycle and then decayed by 0.03
        /// per frame.
        /// </summary>
        float accel;    // 加速

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="game">ゲーム</param>
        /// <param name="bManager">BMManager</param>
        /// <param name="firstPos">最初の位置</param>
        /// <param name="birthDay">誕生日</param>
        public Nonofass(Game game, BMManager bManager, Vector3 firstPos, int birthDay)
            : base(game, bManager)
        {
            // モデル読み込み
            this.model = new SkinnedModelGameComponent(game);
            // The model is scaled by 4 on each axis.
            model.Initialize("Model\\Enemy\\nonofas", firstPos, Matrix.Identity, new Vector3(4f), 1f);
            game.Components.Add(model);
            model.ChangeAnimationClip("nonofas_walk", false);

            state.Initialize();
            state.Position = firstPos;
            state.Radius = 100;

            this.birthDay = birthDay;
            // Days after birthDay at which this enemy evolves.
            evolveTiming = 1;
            countFlame = 0;

            spin = false;
            accel = 0;

            // Starts the motion state on the walk clip loaded just above.
            motionName = model.GetAnimationClip();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="game">ゲーム</param>
        /// <param name="bManager">BMManager</param>
        /// <param name="firstPos">最初の位置</param>
        /// <param name="firstRotate">初期回転値</param>
        /// <param name="buff">性質</param>
        /// <param name="birthDay">誕生日</param>
        public Nonofass(Game game, BMManager bManager, Vector3 firstPos, float firstRotate, State.BuffEffect buff, int birthDay)
            : this(game, bManager, firstPos, birthDay)
        {
            state.Rotate = firstRotate;
            state.Buff = buff;
        }

        /// <summary>
        /// 昼モードの更新処理
        /// </summary>
        /// <param name="playerState">プレイヤーのステータス</param>
        public override void UpdateDaytime(State playerState)
        {
            // After the base update, everything is reset: AnimationSpeed 0 freezes the model and
            // image 1 is shown, while MoveNight switches back to image 0.
            base.UpdateDaytime(playerState);

            // 値をリセットする
            countFlame = 0;
            model.AnimationSpeed = 0;
            spinCount = 0;
            spin = false;

            model.ImageNumber = 1;
        }

        /// <summary>
        /// 移動ステータスを立てる
        /// </summary>
        protected override void SetNewStatus()
        {
            countFlame++;

            if (motionName == "nonofas_walk")
            {
                // AnimationSpeed still holds the value from the previous frame here, normally 2,
                // so the pulses fall on frames 10 and 25 of the walk clip. Between them accel
                // decays 14 times to about 0.58 before being set back to 1.
                if (countFlame == (int)(20 / model.AnimationSpeed) || countFlame == (int)(50 / model.AnimationSpeed))
                {
                    accel = 1;
                }
                else if (accel > 0)
                {
                    accel -= 0.03f;
                }

                // At a pulse this gives 19 × 1 × 1 × 1.2 = 22.8, falling as accel decays.
                moveSpeed = GameRule.EnemyMoveSpeed * BaseSpeed * accel * 1.2f;

                model.AnimationSpeed = 2f;
            }
            else if (motionName == "nonofas_run")
            {
                // Running speed is a constant 19 × 0.8 = 15.2.
                moveSpeed = GameRule.EnemyMoveSpeed * BaseSpeed * 0.8f;

                model.AnimationSpeed = 2f;
            }
            else if (motionName == "nonofas_start")
            {
                // The wind-up clip barely moves the enemy, 1.9 per frame.
                moveSpeed = GameRule.EnemyMoveSpeed * BaseSpeed * 0.1f;

                model.AnimationSpeed = 1f;
            }
            else if (motionName == "nonofas_roll")
            {
                // Rolling doubles the enemy speed to 38.
                moveSpeed = GameRule.EnemyMoveSpeed * BaseSpeed * 2f;

                model.AnimationSpeed = 3f;

                // With speed 3, (int)(5 / 3) is 1, so the attack sound is queued on the first
                // frame after each roll reload.
                if (countFlame == (int)(5 / model.AnimationSpeed))
                    moveSound = GameSound.SE.fass_atack;
            }
            else if (motionName == "nonofas_fin")
            {
                moveSpeed = 0;

                model.AnimationSpeed = 2f;
            }
        }

        protected override void MovePatrol()
        {
            base.MovePatrol();

            // Only walk and run are replaced, so an ongoing start, roll or finish sequence is not
            // interrupted by patrolling.
            if (motionName == "nonofas_walk" || motionName == "nonofas_run")
                motionName = "nonofas_walk";
        }

        protected override void MoveStraightRun()
        {
            base.MoveStraightRun();

            // spin comes from the distance check at the end of the previous MoveNight call.
            if (spin) // 回る
            {
                if (motionName == "nonofas_walk" || motionName == "nonofas_run")
                    motionName = "nonofas_start";
            }
            else
            {
                if (motionName == "nonofas_walk" || motionName == "nonofas_run")
                    motionName = "nonofas_run";
            }
        }

        protected override void MoveRouteRun()
        {
            base.MoveRouteRun();

            if (spin) // 回る
            {
                if (motionName == "nonofas_walk" || motionName == "nonofas_run")
                    motionName = "nonofas_start";
            }
            else
            {
                if (motionName == "nonofas_walk" || motionName == "nonofas_run")
                    motionName = "nonofas_run";
            }
        }

        protected override void MoveNight(Vector3 playerPos)
        {
            base.MoveNight(playerPos);

            // The move vector prepared by the base logic is applied to the position here.
            state.Position += state.Move;

            // The sequence runs start, then roll, then finish once roll has been loaded three
            // times, then walk. Each step waits for the previous clip to end.
            if (motionName == "nonofas_start" && model.IsAnimationOver("nonofas_start"))
            {
                motionName = "nonofas_roll";
            }
            else if (spinCount >= 3 && motionName == "nonofas_roll" && model.IsAnimationOver("nonofas_roll"))
            {
                motionName = "nonofas_fin";
            }
            else if (motionName == "nonofas_fin" && model.IsAnimationOver("nonofas_fin"))
            {
                motionName = "nonofas_walk";
            }

            // モーションが途切れた場合
            if (model.IsAnimationOver(motionName) || model.GetAnimationClip() != motionName)
            {
                // Restarts the frame count so the timing checks in SetNewStatus measure from the
                // start of the new clip.
                countFlame = 0;

                // リロード
                model.ChangeAnimationClip(motionName, false);

                // Trace: start ends and roll is loaded (count 1); roll ends and is reloaded twice
                // more (2, then 3); at the next end finish is chosen, and loading it resets the
                // count to 0.
                if (model.GetAnimationClip() == "nonofas_roll")
                    spinCount++;
                else
                    spinCount = 0;
            }
            
            // 回転状態か
            if (Vector3.Distance(playerPos, state.Position) <= SpinStartDistance)
                spin = true;
            else
                spin = false;

            // Image 0 is used while active at night, in contrast to image 1 set in UpdateDaytime.
            model.ImageNumber = 0;
        }

        /// <summary>
        /// While rolling, each even countFlame creates a new effect at height 50 with scale 50. It
        /// is registered both with the game and in the effects list.
        /// </summary>
        public override void UpdateEffect()
        {
            // 回っていたら
            if (motionName == "nonofas_roll" && countFlame % 2 == 0)
            {
                BishamonComponent b = new BishamonComponent(bManager, game);
                b.Initialize("tatumaki4", new Vector3(state.Position.X, 50f, state.Position.Z), Matrix.Identity, new Vector3(50f));
                b.Run = true;

                game.Components.Add(b);
                effects.Add(b);
            }
        }
    }
}
