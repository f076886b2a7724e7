/*
 * Draws one texture over a rectangle at a changing opacity to fade the screen in or out, driven by
 * the component's Update and Draw calls. RegistEffect sets the starting alpha and a
 * per-millisecond step. Update moves alpha by that step times elapsed time unless Stop has been
 * called. Draw paints the texture at that alpha and raises FinishFadeOut once a fade-out has been
 * drawn fully opaque. Initialize must supply the content path before LoadContent runs; a fade-in
 * ends by resetting to None, while a fade-out holds at full opacity until Reset.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Libraries
{
    public class ImageFade : DrawableGameComponent
    {
        public enum FadeType
        {
            None,
            In,
            Out,
        }

        public float Alpha
        {
            get { return alpha; }
        }
        public bool FinishFadeOut
        {
            get { return finishFadeOut; }
        }

        string path;
        SpriteBatch spriteBatch;
        Texture2D textureFade;
        Vector2 position;
        Vector2 dst;
        FadeType fadeType;
        float alpha;
        float fadeSpacing;
        bool finishFadeOut;
        bool stoped;

        public ImageFade(Game game)
            : base(game)
        {
            // Sorted just below int.MaxValue, so it draws after nearly every other drawable
            // component.
            DrawOrder = int.MaxValue - 1;

            // Starts idle: no fade type, fully transparent, not stopped.
            Reset();
        }

        /// <summary>
        /// Stores the content path and the destination rectangle before base.Initialize, which in
        /// XNA calls LoadContent and loads the texture from that path. Here position is the
        /// top-left corner and dst is the width and height.
        /// </summary>
        public void Initialize(string path, Vector2 position, Vector2 dst)
        {
            this.path = path;
            this.position = position;
            this.dst = dst;
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            textureFade = Game.Content.Load<Texture2D>(path);
            base.LoadContent();
        }

        protected override void UnloadContent()
        {
            if (textureFade != null)
            {
                // The texture is only dropped, not disposed, because assets loaded through
                // Game.Content are owned and disposed by the content manager.
                textureFade = null;
            }

            if (spriteBatch != null)
            {
                spriteBatch.Dispose();
                spriteBatch = null;
            }
            base.UnloadContent();
        }

        public void Reset()
        {
            fadeType = FadeType.None;
            alpha = 0;
            finishFadeOut = false;
            stoped = false;
        }

        public void Stop()
        {
            stoped = true;
        }

        public void Restart()
        {
            stoped = false;
        }

        public void Restart(FadeType fadeType)
        {
            stoped = false;
            this.fadeType = fadeType;
        }
        
        /// <summary>
        /// フェード開始
        /// </summary>
        public void RegistEffect(FadeType fadeType, TimeSpan second)
        {
            // In starts opaque and falls to 0, and Out starts transparent and rises to 1. None
            // returns early and leaves every field unchanged.
            if (fadeType == FadeType.In)
            {
                alpha = 1.0f;
            }
            else if (fadeType == FadeType.Out)
            {
                alpha = 0;
            }
            else
            {
                return;
            }

            this.fadeType = fadeType;
            // The step is per millisecond, so a full 0-to-1 sweep takes the given span. For 500 ms
            // the step is 0.002, and a 16 ms frame moves alpha by 0.032.
            fadeSpacing = 1 / (float)second.TotalMilliseconds;
            finishFadeOut = false;
        }

        /// <summary>
        /// フェード中かどうか
        /// </summary>
        public bool IsFading()
        {
            if (fadeType != FadeType.None)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Jumps alpha to the fade's end point but keeps fadeType. The next Update then finishes a
        /// fade-in through Reset, and the next Draw of a fade-out sets FinishFadeOut.
        /// </summary>
        public void SkipFading()
        {
            if (fadeType == FadeType.In)
            {
                alpha = 0;
            }
            else if (fadeType == FadeType.Out)
            {
                alpha = 1f;
            }
        }

        /// <summary>
        /// フェードの更新処理。
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (!stoped)
            {
                if (fadeType == FadeType.In)
                {
                    alpha -= fadeSpacing * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                    // Reaching 0 ends the fade-in: Reset returns to None, so IsFading turns false
                    // and Draw stops painting.
                    if (alpha <= 0)
                    {
                        Reset();
                    }
                }
                else if (fadeType == FadeType.Out)
                {
                    alpha += fadeSpacing * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                    // Clamped to exactly 1 so the equality check in Draw can fire. The Out type is
                    // kept, so the overlay stays drawn.
                    if (alpha >= 1.0f)
                    {
                        alpha = 1.0f;
                    }
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// フェードの描画処理
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // A fade-in is drawn only while some opacity remains, but a fade-out is drawn at every
            // alpha, including 0 on its first frame.
            if ((fadeType == FadeType.In && alpha > 0) || fadeType == FadeType.Out)
            {
                if (spriteBatch != null && textureFade != null)
                {
                    spriteBatch.Begin();
                    spriteBatch.Draw(textureFade,
                        new Rectangle((int)position.X, (int)position.Y,
                            (int)dst.X, (int)dst.Y),
                        Color.White * alpha
                        );
                    spriteBatch.End();

                    if (fadeType == FadeType.Out)
                    {
                        // Set only after a frame has actually been drawn at full opacity, so the
                        // flag turns true once the covering frame is on screen.
                        if (alpha == 1.0f)
                        {
                            finishFadeOut = true;
                        }
                    }
                }
            }

            base.Draw(gameTime);
        }
    }
}
