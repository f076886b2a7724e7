/*
 * Plays a video as a scene: it fades in, starts playback once the fade ends, shows a blinking skip
 * prompt, and on exit input or at the video's end fades out, disposes itself and adds the next
 * screen component. The fade is a separate component that LoadContent adds to the game.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace TagGame
{
    /// <summary>
    /// ムービー再生をおこなうコンポーネント
    /// </summary>
    class VideoComponent : DrawableGameComponent
    {
        //再生するビデオ
        Video video;
        //ビデオの再生操作や取得を行うオブジェクト
        VideoPlayer vPlayer;

        //引数で指定するSprite描画クラス
        SpriteBatch spriteBatch;

        //動画のパス
        string path;

        //シーンが終わった時にどのシーンに移行するか
        Microsoft.Xna.Framework.IGameComponent goToScreen;

        Texture2D skipTex;
        //ムービーの再生が実図されたかどうか
        bool playing = false;

        Libraries.Fade fade;

        float alphaSin = 0;
        float alpha = 0;

        public VideoComponent(Game game, String path, Microsoft.Xna.Framework.IGameComponent goToScreen)
            : base(game)
        {
            this.path = path;
            this.goToScreen = goToScreen;
        }

        protected override void LoadContent()
        {
            video = Game.Content.Load<Video>(path);

            vPlayer = new VideoPlayer();
            vPlayer.IsLooped = false;

            //初めから再生して止めることで動画読み込み時のラグを防ぐ
            vPlayer.Play(video);
            vPlayer.Stop();

            //フェードイン処理
            fade = new Libraries.Fade(Game);
            // Playback waits in Update until this fade-in has finished.
            fade.RegistEffect(Libraries.Fade.FadeType.In, Color.Black, TimeSpan.FromSeconds(GameRule.Screen_FadeTime));
            Game.Components.Add(fade);

            skipTex = Game.Content.Load<Texture2D>(@"Image\UI\skipTexture");

            spriteBatch = new SpriteBatch(GraphicsDevice);
            base.LoadContent();
        }

        protected override void UnloadContent()
        {
            if (fade != null)
            {
                fade.Dispose();
            }
            fade = null;
            if (spriteBatch != null)
            {
                spriteBatch.Dispose();
            }
            spriteBatch = null;
            if (vPlayer != null)
            {
                vPlayer.Dispose();
            }
            vPlayer = null;


            base.UnloadContent();
        }
        public override void Update(GameTime gameTime)
        {
            // This branch runs until playback starts; while the fade-in is still running it
            // returns without doing anything else.
            if (vPlayer.State == MediaState.Stopped && playing == false)
            {
                if (fade.IsFading())
                {
                    return;
                }
                vPlayer.Play(video);
                playing = true;
            }
            else
            {
                // The IsFading check keeps the fade-out from being registered again on every frame
                // while it runs.
                if ((GameInput.IsExit() || vPlayer.State == MediaState.Stopped) && !fade.IsFading())
                {
                    fade.RegistEffect(Libraries.Fade.FadeType.Out, Color.Black, TimeSpan.FromSeconds(GameRule.Title_FadeTime));
                }
                else if (fade.FinishFadeOut)
                {
                    vPlayer.Stop();

                    // This component disposes itself (which also runs UnloadContent) before the
                    // next scene is added, whose loading thread then adds components of its own.
                    this.Dispose();
                    // The next screen is added only once the fade-out has finished.
                    Game.Components.Add(goToScreen);
                }
            }
            alphaSin += 0.02f;
            // |sin| has period π, so with a step of 0.02 the prompt's alpha goes from 0 to 0.5 and
            // back about every 157 updates.
            alpha = (float)Math.Abs(Math.Sin(alphaSin)) * 0.5f;

            // Subtracting 2π keeps alphaSin small without changing its sine.
            if (alphaSin > Math.PI * 2)
            {
                alphaSin -= MathHelper.TwoPi;
            }
            base.Update(gameTime);
        }
        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();
               // A stopped player (the fade-in wait, or the video's end) has no frame to give.
               if (vPlayer.State != MediaState.Stopped)
                   spriteBatch.Draw(vPlayer.GetTexture(), TexState.rect_op, Color.White);
               // The skip prompt is 140 by 50, placed 160 pixels from the right edge and 70 from
               // the bottom, and drawn with the blinking alpha.
               spriteBatch.Draw(skipTex, new Rectangle(GameRule.WindowWidth - 160, GameRule.WindowHeight - 70, 140, 50), Color.White * alpha);
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
