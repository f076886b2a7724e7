/*
 * Checks, by reading back rendered pixels, that LoadingWindow draws above a fully black Fade only
 * while its Run flag is on. Probe renders each frame into an off-screen 1280x720 target and copies
 * the pixels out, and At samples the centre pixel of one of TexState's layout rectangles.
 */
using System;
using Libraries;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace TagGame.Tests
{
    public class LoadingWindowTests
    {
        /// <summary>Draws its components into a 1280x720 target and keeps the pixels.</summary>
        class Probe : Game
        {
            RenderTarget2D target;
            public Color[] Pixels = new Color[1280 * 720];

            public Probe()
            {
                GraphicsDeviceManager graphics = new GraphicsDeviceManager(this);
                graphics.PreferredBackBufferWidth = 1280;
                graphics.PreferredBackBufferHeight = 720;
                Content.RootDirectory = "Content";
            }

            protected override void Draw(GameTime gameTime)
            {
                // Made on the first Draw, once GraphicsDevice exists.
                if (target == null)
                {
                    target = new RenderTarget2D(GraphicsDevice, 1280, 720);
                }
                GraphicsDevice.SetRenderTarget(target);
                GraphicsDevice.Clear(Color.CornflowerBlue);
                base.Draw(gameTime);
                GraphicsDevice.SetRenderTarget(null);
                // Copied out every frame, so Pixels holds the frame drawn last.
                target.GetData(Pixels);
            }

            public Color At(Rectangle rect)
            {
                // Row-major index, y * 1280 + x, taken at the rectangle's centre.
                return Pixels[rect.Center.Y * 1280 + rect.Center.X];
            }
        }

        [Fact]
        public void ShowsOverTheBlackFadeOnlyWhileRunIsOn()
        {
            GameDriver.TakeUiThread();
            using (Probe game = new Probe())
            {
                // Added before the fade, so only the draw order can put it on top.
                LoadingWindow window = new LoadingWindow(game);
                game.Components.Add(window);
                Fade fade = new Fade(game);
                // TimeSpan.Zero turns the screen black at once, so the first frame is already
                // covered.
                fade.RegistEffect(Fade.FadeType.Out, Color.Black, TimeSpan.Zero);
                game.Components.Add(fade);

                game.RunOneFrame();
                Assert.Equal(Color.Black, game.At(TexState.rect_loadString));

                window.Run = true;
                game.RunOneFrame();
                // Only the red channel is checked, which is enough to tell the drawn window from
                // black without fixing exact colours.
                Assert.True(game.At(TexState.rect_loadString).R > 200);
                Assert.True(game.At(TexState.rect_loadCircle).R > 150);

                window.Run = false;
                game.RunOneFrame();
                Assert.Equal(Color.Black, game.At(TexState.rect_loadCircle));
            }
        }
    }
}
