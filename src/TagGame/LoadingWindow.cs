using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TagGame
{
    /// <summary>
    /// 読み込み中の表示（回る円と「ロード中」の文字）
    /// Run is switched from the loading threads; while it is false nothing is drawn.
    /// </summary>
    class LoadingWindow : DrawableGameComponent
    {
        SpriteBatch spriteBatch;
        //回転する円の画像
        Texture2D circleTexture;
        //文字の画像
        Texture2D stringTexture;
        //円の回転角度
        float rotation;
        //文字の点滅用の時間
        float blinkTime;

        // Written by loader threads and read by the game thread.
        volatile bool run;

        /// <summary>
        /// 表示するかどうか
        /// </summary>
        public bool Run
        {
            get { return run; }
            set { run = value; }
        }

        public LoadingWindow(Game game)
            : base(game)
        {
            // One above Fade (Int32.MaxValue - 5), so the window shows over the black fade that
            // covers the screen while loading.
            DrawOrder = Int32.MaxValue - 4;
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            circleTexture = Game.Content.Load<Texture2D>("Image/UI/load_circle");
            stringTexture = Game.Content.Load<Texture2D>("Image/UI/load_string");

            base.LoadContent();
        }

        protected override void UnloadContent()
        {
            // The textures belong to Game.Content, so they are only let go, not disposed.
            circleTexture = null;
            stringTexture = null;
            if (spriteBatch != null)
            {
                spriteBatch.Dispose();
                spriteBatch = null;
            }

            base.UnloadContent();
        }

        public override void Update(GameTime gameTime)
        {
            if (run)
            {
                float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
                // One turn a second; the text blinks once a second.
                rotation = MathHelper.WrapAngle(rotation + MathHelper.TwoPi * seconds);
                blinkTime += seconds;
            }
            else
            {
                // Each showing starts from the same pose.
                rotation = 0;
                blinkTime = 0;
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            if (!run)
            {
                return;
            }

            Rectangle circle = TexState.rect_loadCircle;
            // With a rotation, the destination's X and Y are where the origin lands, so the
            // rectangle is moved to its centre to spin the circle in place.
            circle.X += circle.Width / 2;
            circle.Y += circle.Height / 2;
            Vector2 origin = new Vector2(circleTexture.Width / 2.0f, circleTexture.Height / 2.0f);
            float alpha = 0.6f + 0.4f * (float)Math.Cos(blinkTime * MathHelper.TwoPi);

            spriteBatch.Begin();
            spriteBatch.Draw(circleTexture, circle, null, Color.White, rotation, origin, SpriteEffects.None, 0);
            spriteBatch.Draw(stringTexture, TexState.rect_loadString, Color.White * alpha);
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
