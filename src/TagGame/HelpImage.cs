/*
 * Fades a tutorial image in or out on top of everything else. Run sets the goal, Update eases
 * alpha 30% of the way toward 1 or 0 each frame, and Draw skips all work while alpha is under 0.1.
 * IsShow tells callers whether the image is still visible.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TagGame
{
    class HelpImage : DrawableGameComponent
    {
        Texture2D help;
        Texture2D back;

        SpriteBatch spriteBatch;

        public bool IsRun { get; private set; }
        public bool IsShow { get; private set; }
        float alpha;

        public HelpImage(Game game)
            : base(game)
        {
            help = game.Content.Load<Texture2D>("Image\\Pause\\tutorial");
            back = game.Content.Load<Texture2D>("Image\\Select\\stage_A1");
            alpha = 0;

            IsRun = false;
            // Highest draw order, so it is drawn after every other component.
            DrawOrder = int.MaxValue;

        }
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            base.LoadContent();
        }

        public void Run(bool run)
        {
            IsRun = run;
        }

        /// <summary>
        /// Nulls the batch after disposing it, so a repeated call does nothing; textures belong to
        /// the content manager and are not released here.
        /// </summary>
        public void Dispose()
        {
            if (spriteBatch != null)
            {
                spriteBatch.Dispose();
                spriteBatch = null;
            }

        }

        public override void Update(GameTime gameTime)
        {

            if (IsRun)
            {
                // Exponential ease: from 0, alpha becomes 0.3, then 0.51, then 0.657, and never
                // quite reaches 1.
                alpha += (1.0f - alpha) * 0.3f;
            }
            else
            {
                alpha += (0.0f - alpha) * 0.3f;
            }

            // Same 0.1 threshold that Draw uses to skip drawing.
            IsShow = alpha > 0.1f;
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            if (alpha < 0.1f)
            {
                return;
            }

            spriteBatch.Begin();
            spriteBatch.Draw(help,
                TexState.rect_help,
                Color.White * alpha);
            // The backing image is drawn at full opacity and only while running, so it vanishes at
            // once when fade-out begins.
            if (IsRun)
            {
                spriteBatch.Draw(back,
                TexState.rect_backB,
                Color.White);
            }
            spriteBatch.End();

            base.Draw(gameTime);
        }

    }
}
