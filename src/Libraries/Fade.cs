/*
 * Darkens or tints the whole screen with a single colored quad whose opacity moves between 0 and 1
 * over a requested time. RegistEffect sets the start opacity, the color and the per-millisecond
 * step. Update then moves the opacity by the elapsed milliseconds unless the fade is stopped. Draw
 * stretches a 1x1 white texture over the viewport, tinted by the color and scaled by the opacity,
 * and reports a finished fade-out once one has been drawn fully opaque. A fade-in clears itself
 * back to None when it reaches 0, while a fade-out stays at 1 until Reset or a new RegistEffect.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Libraries
{
    /// <summary>
    /// フェード管理コンポーネント
    /// </summary>
    public class Fade : DrawableGameComponent
    {
        /// <summary>
        /// None is idle, In runs opacity from 1 down to 0, and Out runs it from 0 up to 1.
        /// </summary>
        public enum FadeType
        {
            None = 0,
            In,
            Out
        }

        SpriteBatch spriteBatch;
        Texture2D textureFade;

        FadeType fadeType;
        float alpha;
        /// <summary>
        /// Opacity change per millisecond; a 500 ms fade gives 0.002, so a 16 ms frame moves alpha
        /// by 0.032.
        /// </summary>
        float fadeSpacing;
        Color color;
        /// <summary>
        /// Filled once in LoadContent from the viewport size at that moment.
        /// </summary>
        Rectangle rectDraw;

        /// <summary>
        /// Set by Draw rather than Update, so it only turns true after a fade-out has actually been
        /// rendered at full opacity.
        /// </summary>
        bool finishFadeOut;
        /// <summary>
        /// While true, Update leaves alpha unchanged but Draw still renders the overlay at the
        /// current alpha.
        /// </summary>
        bool stoped;

        //==========
        // 情報を取得
        //==========
        #region public float Alpha
        public float Alpha
        {
            get { return this.alpha; }
        }
        #endregion
        #region pubilc bool FinishFadeOut
        public bool FinishFadeOut
        {
            get { return this.finishFadeOut; }
        }
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Fade(Game game) : base(game)
        {
            // Reset leaves fadeSpacing at its default of 0 until RegistEffect sets it.
            Reset();
            // The large DrawOrder draws the overlay after components with lower DrawOrder values.
            this.DrawOrder = Int32.MaxValue - 5;
        }

        /// <summary>
        /// コンテンツの読み込み
        /// </summary>
        protected override void LoadContent()
        {
            this.spriteBatch = new SpriteBatch(GraphicsDevice);

            //情報の共有
            this.textureFade = new Texture2D(GraphicsDevice, 1, 1);
            // A white pixel makes the tint color alone decide the drawn color.
            this.textureFade.SetData(new Color[] { Color.White });

            this.rectDraw.X = 0;
            this.rectDraw.Y = 0;
            this.rectDraw.Width = this.GraphicsDevice.Viewport.Width;
            this.rectDraw.Height = this.GraphicsDevice.Viewport.Height;

            base.LoadContent();
        }

        /// <summary>
        /// コンテンツを開放
        /// </summary>
        protected override void UnloadContent()
        {
            // The null checks let UnloadContent run more than once without disposing twice.
            if (this.textureFade != null)
            {
                this.textureFade.Dispose();
                this.textureFade = null;
            }
            if (this.spriteBatch != null)
            {
                this.spriteBatch.Dispose();
                this.spriteBatch = null;
            }

            base.UnloadContent();
        }


        /// <summary>
        /// フェードの状態を初期化
        /// </summary>
        public void Reset()
        {
            // fadeSpacing is not reset here, so a later Restart(FadeType) reuses the last step
            // size.
            this.fadeType = FadeType.None;
            this.alpha = 0;
            this.color = Color.Black;

            this.finishFadeOut = false;
            this.stoped = false;
        }

        /// <summary>
        /// 効果の適用を停止する
        /// </summary>
        public void Stop()
        {
            this.stoped = true;
        }

        /// <summary>
        /// 効果の適用を再開する
        /// </summary>
        public void Restart()
        {
            this.stoped = false;
        }

        /// <summary>
        /// フェードの状態を設定
        /// </summary>
        public void Restart(FadeType fadeType)
        {
            // Changes direction without touching alpha, so switching Out to In fades back from the
            // current opacity.
            this.stoped = false;
            this.fadeType = fadeType;
        }

        /// <summary>
        /// フェード状態を即終了させる
        /// </summary>
        public void SkipFading()
        {
            // Jumps alpha to the end value. For In, the next unstopped Update reaches alpha <= 0
            // and resets. For Out, the next Draw sees alpha == 1 and sets finishFadeOut.
            if (this.fadeType == FadeType.In)
            {
                this.alpha = 0;
            }
            else if (this.fadeType == FadeType.Out)
            {
                this.alpha = 1;
            }
            else
            {
                return;
            }
        }


        /// <summary>
        /// 指定時間での効果を適用する
        /// </summary>
        /// <param name="fadeType">フェードの種類</param>
        /// <param name="color">色</param>
        /// <param name="second">フェード時間</param>
        public void RegistEffect(FadeType fadeType, Color color, TimeSpan second)
        {
            if (fadeType == FadeType.In)
            {
                this.alpha = 1;
            }
            else if (fadeType == FadeType.Out)
            {
                this.alpha = 0;
            }
            else
            {
                // None returns without any change, so this method cannot cancel a fade; Reset does
                // that.
                return;
            }

            this.fadeType = fadeType;

            this.color = color;
            this.fadeSpacing = 1f / (float)second.TotalMilliseconds;
            this.stoped = false;
            // Clears the flag so a completed earlier fade-out does not report the new one as
            // finished.
            this.finishFadeOut = false;
        }

        /// <summary>
        /// 現在効果中かどうか
        /// </summary>
        public bool IsFading()
        {
            // Stays true for an Out fade even after it holds at 1, because only fade-in returns to
            // None by itself.
            if (this.fadeType != FadeType.None)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 現在の効果が止まっているかどうか
        /// </summary>
        public bool IsStoped()
        {
            return this.stoped;
        }

        /// <summary>
        /// 処理の更新
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (!this.stoped)
            {
                if (this.fadeType == FadeType.In)
                {
                    this.alpha -= fadeSpacing * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                    if (this.alpha <= 0)
                    {
                        // alpha may have gone below 0 here; Reset puts it back to 0 and also
                        // restores the color to black.
                        Reset();
                    }
                }
                else if (this.fadeType == FadeType.Out)
                {
                    this.alpha += fadeSpacing * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                    if (this.alpha >= 1)
                    {
                        // Clamping to exactly 1 lets Draw's equality test succeed.
                        this.alpha = 1;
                    }
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// 描画処理
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // && binds tighter than ||, so the overlay draws for In while alpha > 0, and for Out
            // at any alpha.
            if (this.fadeType == FadeType.In && this.alpha > 0 ||
                this.fadeType == FadeType.Out)
            {
                if (this.spriteBatch != null && this.textureFade != null)
                {
                    this.spriteBatch.Begin();
                    // The color is rebuilt from R, G and B at full opacity and then scaled by
                    // alpha, which gives a premultiplied color; black at 0.5 becomes half-scaled
                    // RGBA.
                    this.spriteBatch.Draw(this.textureFade, this.rectDraw, new Color(this.color.R, this.color.G, this.color.B) * this.alpha);
                    this.spriteBatch.End();

                    if (this.fadeType == FadeType.Out)
                    {
                        // Relies on the clamp in Update that makes alpha exactly 1.
                        if (this.alpha == 1)
                        {
                            this.finishFadeOut = true;
                        }
                    }
                }
            }

            base.Draw(gameTime);
        }
    }
}
