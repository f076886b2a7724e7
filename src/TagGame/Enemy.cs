/*
 * Base for enemy characters. It holds the skinned model, the State record, evolution timing,
 * attached Bishamon effects and the 3D positional sound every enemy shares. Subclasses supply the
 * day and night updates. UpdateModel copies the state's position and rotation into the model and
 * drops finished effects. UpdataRenderData publishes the model to the renderer under a per-enemy
 * key. UpdateSound places the listener at the player and the emitter at the model, then plays any
 * queued movement sound once. Dispose stops the cues and releases the model and effects.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Fenvarex;

namespace TagGame
{
    /// <summary>
    /// エネミーのセット
    /// </summary>
    abstract class Enemy
    {
        //音が聞こえる範囲
        protected const float SoundRange = 5000f;

        //3Dモデル情報
        protected Models.SkinnedModelGameComponent model;

        //キャラクター基本情報
        protected State state;

        //進化する日数
        protected int evolveTiming;
        /// <summary>
        /// Evolution is counted from this day; IsEvolveTiming compares the days elapsed since it
        /// against evolveTiming.
        /// </summary>
        protected int birthDay;
        //鬼用
        public bool havingEgg;

        //移動速度
        protected float moveSpeed;

        
        /// <summary>
        /// Effects attached to this enemy. UpdateModel removes finished ones; Draw and PausingModel
        /// apply to the rest.
        /// </summary>
        protected List<BishamonComponent> effects = new List<BishamonComponent>();

        #region オーディオ
        public bool Clairvoyance;

        //キャラクター移動音
        private AudioEmitter emitter;
        private AudioListener listener;

        /// <summary>
        /// Cues started by UpdateSound. They are kept so their 3D position can be reapplied on each
        /// call, and so Dispose can stop them.
        /// </summary>
        private List<Cue> cues;
        /// <summary>
        /// Pending one-shot movement sound. None means nothing is queued.
        /// </summary>
        protected GameSound.SE moveSound;
        #endregion

        protected BMManager bManager;
        protected Game game;

        #region プロパティ
        public State State
        {
            set
            {
                state = value;
            }
            get
            {
                return state;
            }
        }

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Enemy(Game game, BMManager bManager)
        {
            moveSound = GameSound.SE.None;

            cues = new List<Cue>();
            emitter = new AudioEmitter();
            listener = new AudioListener();
            // Initial positions one unit apart on Z. The first UpdateSoundEffect call replaces
            // them.
            emitter.Position = Vector3.Backward;
            listener.Position = Vector3.Zero;

            this.bManager = bManager;
            this.game = game;
        }

        /// <summary>
        /// 消す
        /// </summary>
        public void Dispose()
        {
            // Relies on a subclass having assigned model; the base constructor does not set it.
            model.Dispose();
            model = null;

            emitter = null;
            listener = null;

            // Only cues that are not already disposed are stopped; Immediate cuts them without a
            // release tail.
            for (int i = 0; i < cues.Count; i++)
            {
                if (!cues[i].IsDisposed)
                {
                    cues[i].Stop(AudioStopOptions.Immediate);
                }
            }
            cues.Clear();

            for (int i = 0; i < effects.Count; i++)
            {
                effects[i].Dispose();
                effects[i] = null;
            }
            
            effects.Clear();

        }

        /// <summary>
        /// 消滅
        /// </summary>
        public void Die()
        {
            state.live = false;
        }

        /// <summary>
        /// 進化
        /// </summary>
        public bool IsEvolveTiming(int nowDay)
        {
            //生まれた日 - 進化するタイミング
            return (nowDay - birthDay) >= evolveTiming;
        }

        /// <summary>
        /// 昼フレーム更新
        /// </summary>
        public abstract void UpdateDaytime(State playerState);

        /// <summary>
        /// 夜フレーム更新
        /// </summary>
        public abstract void UpdateNight(State playerState);

        public void UpdateModel()
        {
            // state.Rotate is in degrees and turns the model about the Y axis only.
            model.Position = state.Position;
            model.Rotate = Matrix.CreateRotationY(MathHelper.ToRadians(state.Rotate));
            // Walks backward so that RemoveAt does not skip the entry that shifts into the freed
            // slot.
            for (int i = effects.Count - 1; i >= 0; i--)
            {
                if (effects[i].Finished)
                {
                    effects[i].Dispose();
                    effects[i] = null;
                    effects.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// レンダリングデータの更新
        /// </summary>
        public void UpdataRenderData(int enemyIndex, Renderer.RenderData renderData)
        {
            // A fresh ObjectData is built on each call. Animation and shadow use are always on for
            // enemies.
            Renderer.ObjectData enemyData = new Renderer.ObjectData();

            enemyData.ModelData = model.ModelData;
            enemyData.bones = model.BonesData;
            enemyData.World = model.World;
            enemyData.Alpha = model.Alpha;
            enemyData.MaxImageNumber = model.MaxImageNumber;
            enemyData.ImageNumber = model.ImageNumber;
            enemyData.Animation = true;
            // Buff holds a single value, so an enemy is flagged for sonar or for paint, never
            // both. SonarFind is the flag the sonar overlay scans for.
            enemyData.SonarFind = state.Buff == State.BuffEffect.Sonar;
            enemyData.PaintFind = state.Buff == State.BuffEffect.Paint;
            enemyData.ShadowEffectuse = true;

            // The key must be unique per enemy, so the caller passes a distinct enemyIndex; a
            // repeated index would go into the same slot.
            renderData.SetObjectData("enemy" + enemyIndex.ToString(), enemyData);
        }

        /// <summary>
        /// 非アクティブ時の更新
        /// </summary>
        /// <param name="run"></param>
        public void PausingModel(bool run)
        {
            // Pausing covers the model and every attached effect with the same flag.
            model.Enabled = run;

            for (int i = 0; i < effects.Count; i++)
            {
                effects[i].Enabled = run;

            }
        }


        /// <summary>
        /// サウンド関係
        /// </summary>
        public void UpdateSound(Vector3 playerPosition, float angle)
        {
            // Beyond SoundRange (5000 units) from the player nothing is touched. No queued sound
            // plays, moveSound stays queued, and existing cues keep their last 3D settings.
            if (Vector3.Distance(playerPosition, model.Position) <= SoundRange)
            {
                UpdateSoundEffect(playerPosition, angle);

                if (moveSound != GameSound.SE.None)
                {
                    UpdateSoundEffect(playerPosition, angle);
                    // The sound is played after positioning, so the cue starts at the enemy's
                    // current location. Clearing moveSound makes it play only once.
                    Cue sound = GameSound.Play(moveSound, listener, emitter);
                    cues.Add(sound);
                    moveSound = GameSound.SE.None;
                }

                // Backward walk so removing null or disposed cues leaves the rest in place. Live
                // cues get the updated listener and emitter.
                for (int i = cues.Count - 1; i >= 0; i--)
                {
                    if (cues[i] != null && !cues[i].IsDisposed)
                    {
                        cues[i].Apply3D(listener, emitter);
                    }
                    else
                    {
                        cues.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// 音の位置を更新
        /// </summary>
        /// <param name="playerPosition">プレイヤーの座標</param>
        /// <param name="angle">プレイヤーの回転角度（エミッター値）</param>
        private void UpdateSoundEffect(Vector3 playerPosition, float angle)
        {
            // The angle in degrees becomes a forward vector in the XZ plane: 0 gives (0,0,1) and
            // 90 gives (1,0,0). The vector is already unit length, so Normalize only absorbs
            // rounding.
            float angleRad = MathHelper.ToRadians(angle);

            Vector3 forward = new Vector3(
                (float)Math.Sin(angleRad), 0, (float)Math.Cos(angleRad));
            forward.Normalize();

            listener.Position = playerPosition;
            listener.Forward = forward;
            emitter.Position = model.Position;
        }

        public void Draw()
        {
            // Effects are drawn explicitly through UserDraw here.
            foreach (BishamonComponent e in effects)
            {
                e.UserDraw();
            }
        }

    }
}
