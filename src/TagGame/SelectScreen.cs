/*
 * Runs the stage-selection screen. It fades in from black, then lets the player move left and
 * right through eleven stage images, starting at the last chosen stage. Decide or cancel triggers
 * a fade-out, and when that ends the chosen index is saved to GameRule.StageNumber and the screen
 * disposes itself. It then adds the main game for a stage above 0, a tutorial video that returns
 * to a fresh select screen for index 0, or the title screen on cancel. Draw paints the background
 * and side images; the slide and fade draw themselves as separate components.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Libraries;

namespace TagGame
{
    class SelectScreen : DrawableGameComponent
    {
        /// <summary>
        /// Owned by this screen and unloaded in UnloadContent.
        /// </summary>
        ContentManager content;						// コンテントパイプライン
        SpriteBatch spriteBatch;					// スプライトバッチ

        /// <summary>
        /// Used for both the opening fade-in and the closing fade-out; Update checks its state to
        /// decide what to do each frame.
        /// </summary>
        Fade fade;       // フェードエフェクト

        /// <summary>
        /// Holds the stage images; its index order matches the stage numbers saved to
        /// GameRule.StageNumber.
        /// </summary>
        SlideImage select;  // スライド

        Texture2D back; // 背景
        Texture2D left; // 左
        Texture2D right;// 右

        /// <summary>
        /// Set only when decide was pressed, so a cancel leads back to the title screen.
        /// </summary>
        bool goToMainGame;  // メインゲームに移動するか

        public SelectScreen(Game game)
            : base(game)
        {
            // The lowest possible draw order makes the background draw before the other
            // components, so it stays behind them.
            DrawOrder = int.MinValue;
        }

        public override void Initialize()
        {
            // Cleared on each initialization so a new select screen never inherits an earlier
            // choice.
            goToMainGame = false;

            // BGM再生
            GameSound.Play(GameSound.BGM.bgm_select);

            base.Initialize();
        }

        protected override void LoadContent()
        {
            // コンテントを初期化
            content = new ContentManager(Game.Services, "Content");
            spriteBatch = new SpriteBatch(GraphicsDevice);

            #region イメージを読み込みとセット

            // フェードエフェクトを初期化
            fade = new Fade(Game);
            // Fade-in of 0.3 seconds; input is ignored in Update until it finishes.
            fade.RegistEffect(Fade.FadeType.In, Color.Black, TimeSpan.FromSeconds(GameRule.Screen_FadeTime));
            Game.Components.Add(fade);

            // Each stage has a pair of images: a base image and an "a" variant, added together.
            Texture2D image1, image1a, image2, image2a, image3, image3a, image4, image4a, image5, image5a;
            Texture2D image6, image6a, image7, image7a, image8, image8a;
            Texture2D image9, image9a, image10, image10a;

            // イメージを読み込む
            image1 = content.Load<Texture2D>("Image\\Select\\t");
            image1a = content.Load<Texture2D>("Image\\Select\\ta");

            image2 = content.Load<Texture2D>("Image\\Select\\1");
            image2a = content.Load<Texture2D>("Image\\Select\\1a");

            image3 = content.Load<Texture2D>("Image\\Select\\2");
            image3a = content.Load<Texture2D>("Image\\Select\\2a");

            image4 = content.Load<Texture2D>("Image\\Select\\3");
            image4a = content.Load<Texture2D>("Image\\Select\\3a");

            image5 = content.Load<Texture2D>("Image\\Select\\4");
            image5a = content.Load<Texture2D>("Image\\Select\\4a");

            image6 = content.Load<Texture2D>("Image\\Select\\5");
            image6a = content.Load<Texture2D>("Image\\Select\\5a");

            image7 = content.Load<Texture2D>("Image\\Select\\6");
            image7a = content.Load<Texture2D>("Image\\Select\\6a");

            image8 = content.Load<Texture2D>("Image\\Select\\7");
            image8a = content.Load<Texture2D>("Image\\Select\\7a");

            image9 = content.Load<Texture2D>("Image\\Select\\8");
            image9a = content.Load<Texture2D>("Image\\Select\\8a");

            image10 = content.Load<Texture2D>("Image\\Select\\9");
            image10a = content.Load<Texture2D>("Image\\Select\\9a");
            
            Texture2D image11, image11a;
            
            image11 = content.Load<Texture2D>("Image\\Select\\10");
            image11a = content.Load<Texture2D>("Image\\Select\\10a");

            // スライド
            select = new SlideImage(Game, 0, 4, SelectImage.Control.LeftRight, GameSound.SE.decide, GameSound.SE.cancel, GameSound.SE.select_picture, 1.1f);
            // Add order defines the index, so this first entry is index 0, which Update treats as
            // the tutorial. X is 1280 / 4 times a factor, for example 0.05 gives 16, 1.15 gives
            // 368 and 2.85 gives 912. Width and height come from TexState.
            select.Add(image1, image1a, new Rectangle((int)(GameRule.WindowWidth / 4d * (0.05)), 150,
                TexState.vec_stageT.X, TexState.vec_stageT.Y));

            select.Add(image2, image2a, new Rectangle((int)(GameRule.WindowWidth / 4d * (1.15)), 300,
                TexState.vec_stage1.X, TexState.vec_stage1.Y));

            select.Add(image3, image3a, new Rectangle((int)(GameRule.WindowWidth / 4d * (1.85)), 120,
                TexState.vec_stage2.X, TexState.vec_stage2.Y));

            select.Add(image4, image4a, new Rectangle((int)(GameRule.WindowWidth / 4d * (2.85)), 210,
                TexState.vec_stage3.X, TexState.vec_stage3.Y));

            select.Add(image5, image5a, new Rectangle((int)(GameRule.WindowWidth / 4d * (0.05)), 220,
                TexState.vec_stage4.X, TexState.vec_stage4.Y));

            select.Add(image6, image6a, new Rectangle((int)(GameRule.WindowWidth / 4d * (1.1)), 150,
                TexState.vec_stage5.X, TexState.vec_stage5.Y));

            select.Add(image7, image7a, new Rectangle((int)(GameRule.WindowWidth / 4d * (1.9)), 300,
                TexState.vec_stage6.X, TexState.vec_stage6.Y));

            select.Add(image8, image8a, new Rectangle((int)(GameRule.WindowWidth / 4d * (2.85)), 150,
                TexState.vec_stage7.X, TexState.vec_stage7.Y));

            select.Add(image9, image9a, new Rectangle((int)(GameRule.WindowWidth / 4d * (0.05)), 200,
                TexState.vec_stage8.X, TexState.vec_stage8.Y));

            select.Add(image10, image10a, new Rectangle((int)(GameRule.WindowWidth / 4d * (1.15)), 150,
                TexState.vec_stage9.X, TexState.vec_stage9.Y));

            select.Add(image11, image11a, new Rectangle((int)(GameRule.WindowWidth / 4d * (2.05)), 240,
                TexState.vec_stage10.X, TexState.vec_stage10.Y));

            // The slide is registered and positioned before being started with first argument
            // false; Update later calls Run with true once the fade has finished.
            Game.Components.Add(select);
            select.InitializePosition();
            select.Run(false, true);

            // Restores the last chosen stage, so returning from a game or the tutorial lands on
            // the same item.
            select.CurrentIndex = GameRule.StageNumber;

            // 背景
            back = content.Load<Texture2D>("Image\\Select\\stageD");
            left = content.Load<Texture2D>("Image\\Select\\stage_A7");
            right = content.Load<Texture2D>("Image\\Select\\stage_A8");
            #endregion

            base.LoadContent();
        }

        /// <summary>
        /// Each resource is null-checked and cleared, so a second call does nothing; the fade and
        /// slide components are disposed here as well.
        /// </summary>
        protected override void UnloadContent()
        {
            // コンテントをアンロードし、リソースを解放
            if (content != null)
            {
                content.Unload();
                content = null;
            }

            // スプライトバッチも解放
            if (spriteBatch != null)
            {
                spriteBatch.Dispose();
                spriteBatch = null;
            }

            if (fade != null)
            {
                fade.Dispose();
                fade = null;
            }

            if (select != null)
            {
                select.Dispose();
                select = null;
            }
        }


        public override void Update(GameTime gameTime)
        {
            // Input is handled only when no fade runs; once the fade-out is registered this branch
            // stays skipped until it ends.
            if (!fade.IsFading())
            {
                if (!select.Enable)
                    select.Run(true, true);

                if (select.IsEnter || select.IsCancel) // 選んだら
                {
                    if (select.IsEnter) // 決定ボタンで行った時のみメインゲームスクリーンへ
                        goToMainGame = true;

                    fade.RegistEffect(Fade.FadeType.Out, Color.Black, TimeSpan.FromSeconds(GameRule.Screen_FadeTime));
                    // Disabling the slide stops it from reacting to input during the fade-out.
                    select.Enabled = false;
                }
            }
            else if (fade.FinishFadeOut)
            {
                // The choice is stored before this screen is disposed and the next one is created.
                GameRule.StageNumber = select.CurrentIndex;

                GameSound.StopBGM();
                // Disposal happens before the next screen is added, so this screen no longer runs
                // once the new one is in the component list.
                this.Dispose();
                if (goToMainGame)
                {
                    // Index 0 is the first image added, the tutorial; its video is given a new
                    // SelectScreen to show after it.
                    if (GameRule.StageNumber > 0)
                        Game.Components.Add(new MainGameScreen(Game));
                    else
                        Game.Components.Add(new VideoComponent(Game, "Video\\tutorial", new SelectScreen(Game)));
                }
                else
                    Game.Components.Add(new TitleScreen(Game, false));
            }
        }


        /// <summary>
        /// 描画処理
        /// </summary>
        /// <param name="gameTime">ゲーム時間</param>
        public override void Draw(GameTime gameTime)
        {
            // The background fills the TexState.rect_op area, and the left and right images are
            // drawn over it in one batch.
            spriteBatch.Begin();

            // 背景描画
            spriteBatch.Draw(back, TexState.rect_op, Color.White);
            spriteBatch.Draw(left, TexState.rect_selL, Color.White);
            spriteBatch.Draw(right, TexState.rect_selR, Color.White);
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
