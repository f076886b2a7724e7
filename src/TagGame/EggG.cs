/*
 * Represents a green egg enemy that never moves and keeps replaying its single animation clip.
 * Once the day count reaches its birth day plus two, the clip plays at triple speed. Daytime
 * updates skip the base class and call the night handler directly, so the egg behaves the same in
 * both phases. The movement and effect hooks are empty, so nothing but the animation changes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Models;
using Fenvarex;

namespace TagGame
{
    /// <summary>
    /// 主人公化する前の状態（緑の卵）
    /// </summary>
    class EggG : BaseAIEnemy
    {
        /// <summary>
        /// Incremented by both UpdateDaytime and SetNewStatus, and reset to 0 whenever MoveNight
        /// reloads the clip.
        /// </summary>
        int countFlame; // 経過フレーム

        /// <summary>
        /// Name of the clip the egg should be playing, compared with the model's current clip in
        /// MoveNight.
        /// </summary>
        string motionName;  // アニメーション名

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="game">ゲーム</param>
        /// <param name="bManager">BMManager</param>
        /// <param name="firstPos">最初の位置</param>
        /// <param name="birthDay">誕生日</param>
        public EggG(Game game, BMManager bManager, Vector3 firstPos, int birthDay)
            : base(game, bManager)
        {
            // モデル読み込み
            this.model = new SkinnedModelGameComponent(game);
            // The model is scaled by 30 on each axis and starts at the spawn position.
            model.Initialize("Model\\Enemy\\Egg01G", firstPos, Matrix.Identity, new Vector3(30f), 1f);
            game.Components.Add(model);
            model.ChangeAnimationClip("Egg01", false);
            model.AnimationSpeed = 1f;

            state.Initialize();
            state.Position = firstPos;
            state.Radius = 150f;

            this.birthDay = birthDay;
            // Days after birthDay before hatching speed-up; with birthDay 3 the clip speeds up
            // from day 5.
            evolveTiming = 2;
            countFlame = 0;

            // Captures the clip name chosen just above, so MoveNight can detect when the model has
            // finished or switched away from it.
            motionName = model.GetAnimationClip();

            // 卵の状態にする
            state.Egg = true;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="game">ゲーム</param>
        /// <param name="bManager">BMManager</param>
        /// <param name="firstPos">最初の位置</param>
        /// <param name="firstRotate">初期回転値</param>
        /// <param name="birthDay">誕生日</param>
        public EggG(Game game, BMManager bManager, Vector3 firstPos, float firstRotate, int birthDay)
            : this(game, bManager, firstPos, birthDay)
        {
            // Applied after the chained constructor has finished, so it is not overwritten by the
            // base setup there.
            state.Rotate = firstRotate;
        }

        /// <summary>
        /// 更新処理（昼モード）
        /// </summary>
        /// <param name="playerState">プレイヤーのステータス</param>
        public override void UpdateDaytime(State playerState)
        {
            // The base daytime update is not called here; the night logic runs instead, so the egg
            // keeps animating by day.
            countFlame++;

            // 夜モードの処理も回す
            MoveNight(playerState.Position);
        }

        /// <summary>
        /// 移動ステータスを立てる
        /// </summary>
        protected override void SetNewStatus()
        {
            countFlame++;
        }


        protected override void MovePatrol()
        {
            // 何もしない
        }

        protected override void MoveStraightRun()
        {
            // 何もしない
        }

        protected override void MoveRouteRun()
        {
            // 何もしない
        }

        /// <summary>
        /// Reloads the stored clip each time it ends or the model is on another clip, which makes
        /// the egg loop the same animation indefinitely.
        /// </summary>
        protected override void MoveNight(Vector3 playerPos)
        {
            // 待機の後モーションが途切れた場合
            if (model.IsAnimationOver(motionName) || model.GetAnimationClip() != motionName)
            {
                countFlame = 0;

                // リロード
                model.ChangeAnimationClip(motionName, false);
            }

            // Speed is only ever raised here, never lowered, so once hatching day arrives it stays
            // at 3 for the rest of the egg's life.
            if (birthDay + evolveTiming <= TimeManager.DayCount) // 孵化の日になったら
                model.AnimationSpeed = 3f;
        }

        public override void UpdateEffect()
        {
            // 何もしない
        }
    }
}
