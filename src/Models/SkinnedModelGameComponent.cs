/*
 * Clip requests made before the model loads are only remembered: with no player,
 * ChangeAnimationClip stores the name and loop flag. LoadContent first lets the base class load
 * ModelData, then builds the player from the model's Tag and starts the remembered clip if the
 * model has it. From then on each Update passes World along with the scaled elapsed time, so the
 * skin transforms follow the model's placement as well as the animation.
 */
using System;
using Microsoft.Xna.Framework;
using SkinnedModel;

namespace Models
{
    /// <summary>
    /// アニメーションするモデルのコンポーネント (プレイヤーと敵)。モデルの Tag の SkinningData
    /// からクリップを名前で選び、Update ごとに AnimationSpeed 倍の経過時間だけ進めて
    /// BonesData (World 込みのスキン変換) を作り直す。Enabled = false の間は止まる。
    /// </summary>
    class SkinnedModelGameComponent : ModelGameComponent
    {
        SkinningData skinningData;
        AnimationPlayer player;
        string clipName = "";
        bool loop;

        #region Accessor
        /// <summary>再生速度。0 で止まる (ボーンは毎 Update 作り直す)。</summary>
        public float AnimationSpeed { get; set; }
        /// <summary>スキン変換 (World 込み)。読み込み時から有効で、同じ配列を毎 Update 書き直す。</summary>
        public override Matrix[] BonesData { get { return player == null ? null : player.GetSkinTransforms(); } }
        #endregion

        public SkinnedModelGameComponent(Game game)
            : base(game)
        {
            AnimationSpeed = 1.0f;
        }

        protected override void LoadContent()
        {
            base.LoadContent();
            // A later LoadContent call keeps the existing player, its clip and its time instead of
            // starting over.
            if (player != null)
            {
                return;
            }
            skinningData = ModelData.Tag as SkinningData;
            if (skinningData == null)
            {
                throw new InvalidOperationException("The model has no SkinningData in its Tag.");
            }
            player = new AnimationPlayer(skinningData);

            // 読み込み前に頼まれたクリップをここで始める
            AnimationClip clip;
            if (skinningData.AnimationClips.TryGetValue(clipName, out clip))
            {
                player.StartClip(clip);
            }
            else
            {
                // A name the model lacks, including the starting "", leaves no clip started and
                // clears the name, so GetAnimationClip reports "".
                clipName = "";
            }
            // This zero-time step gives BonesData a pose before the first Update.
            player.Update(TimeSpan.Zero, loop, World);
        }

        public override void Update(GameTime gameTime)
        {
            if (player != null)
            {
                // Ticks are scaled as a double and then truncated. At 166667 ticks a frame, a
                // speed of 0.5 gives 83333 ticks and a speed of 0 gives none.
                TimeSpan elapsed = TimeSpan.FromTicks((long)(gameTime.ElapsedGameTime.Ticks * (double)AnimationSpeed));
                player.Update(elapsed, loop, World);
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// クリップを切り替える。再生中 (終わっていない) の同じクリップは最初からやり直さない。
        /// 終わった同じクリップはもう一度始める。モデルにない名前 ("" など) は無視する。
        /// </summary>
        public void ChangeAnimationClip(string name, bool loop)
        {
            if (player == null)
            {
                // With no player there is no clip list to check against, so any name is stored
                // here and checked in LoadContent.
                clipName = name ?? "";
                this.loop = loop;
                return;
            }
            AnimationClip clip;
            if (name == null || !skinningData.AnimationClips.TryGetValue(name, out clip))
            {
                return;
            }
            // The same clip still playing keeps its time, and the new loop flag is ignored. A
            // looping clip never counts as over, so asking for it again never restarts it. A
            // finished one-shot clip does restart.
            if (name == clipName && !IsAnimationOver(name))
            {
                return;
            }
            clipName = name;
            this.loop = loop;
            player.StartClip(clip);
        }

        /// <summary>今のクリップ名 (まだなければ "")。</summary>
        public string GetAnimationClip()
        {
            return clipName;
        }

        /// <summary>
        /// loop = false で始めた name のクリップが最後まで来た (最後の姿勢で止まっている) か。
        /// </summary>
        public bool IsAnimationOver(string name)
        {
            // loop is the flag of the current clip, so this is false for every looping clip and
            // for any name other than the current one.
            return player != null && player.CurrentClip != null && !loop && name == clipName
                && player.CurrentTime >= player.CurrentClip.Duration;
        }
    }
}
