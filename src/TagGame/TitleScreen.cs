/*
 * Runs the title sequence as a state machine over Scene: opening images, a loading stage, the
 * opening video, the title with an orbiting 3D field view, a three-item menu, and a hand-off to
 * the stage selector, the ending video or program exit. Scene changes are paced by one shared
 * black fade: a stage registers a fade-out, waits for FinishFadeOut, then advances and registers a
 * fade-in. LoadContent starts a worker thread that builds the camera, field, sky and video. The
 * loaded flag it sets last gates every use of those objects in Update and Draw. While the title or
 * menu is shown, RenderUpdate feeds camera, day/night and field data to the render manager. Draw
 * then layers the title images, the 3D render and the menu.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Threading;
using Libraries;

namespace TagGame
{
    /// <summary>
    /// タイトル画面を管理するクラス
    /// </summary>
    class TitleScreen : DrawableGameComponent
    {
        /// <summary>
        /// Declaration order matters. Update compares scenes with &lt;= and &gt;=, and moves
        /// forward or back with += 1 and -= 1.
        /// </summary>
        private enum Scene
        {
            ShowOp1,                //op1 なし
            ShowOp2,                //op2 情報ブレーク
            ShowLoad,               //ロード演出
            ShowDemo,           //demo
            MainTitle,              //main 
            TitleSelect,            //selector
            ShowStaff,          //staff
            GoToSelect,         //selectへ
            Exit,               //end 
        }




        //scene
        private Scene scene;

        private ContentManager content;

        private SpriteBatch spriteBatch;
        private Libraries.Fade fade;

        //staffImage
        private Libraries.ImageFade staffRoll;

        //opImage
        private Texture2D op1;
        private Texture2D op2;

        //タイトイメージ
        private Texture2D tt1;
        private Texture2D tt2;

        //プッシュ
        private Texture2D ps;
        private Texture2D ps2;
        private Texture2D st;
        private Texture2D logo;
        private Texture2D copyright;

        //セレクトインターフェイス
        private TitleSelectImage select;


        private Video openingDemo;
        private VideoPlayer vPlayer;

        private Libraries.Camera camera;
        private Sky sky;

        /// <summary>
        /// Worker that runs LoadModels. The objects it creates are used only after loaded becomes
        /// true.
        /// </summary>
        Thread loading;
        FieldData fieldModel;
        LoadingWindow loadWindow;


        //---- データ
        private Renderer.RenderManarger renderManager;
        private Renderer.RenderData renderData;


        //----PRESSSTART
        private float psAlpha;


        //カメラの横の回転角度
        private float angle;

        /// <summary>
        /// Set to true as the final step of LoadModels.
        /// </summary>
        private bool loaded;

        /// <summary>
        /// True once the video has been started in the current ShowDemo visit, so a Stopped state
        /// afterwards means it has ended.
        /// </summary>
        private bool demoPlaying;

        //テクスチャ
        private Texture2D skipTex;
        /// <summary>
        /// Phase of the skip hint's blink, advanced only during ShowDemo; alpha is the resulting
        /// opacity.
        /// </summary>
        private float alphaSin;
        private float alpha;

        /// <summary>
        /// When false, entry skips the opening images and the demo. The title can still step back
        /// to ShowDemo on cancel or idle.
        /// </summary>
        private bool demo;

        /// <summary>
        /// タイトル画面を作成する
        /// </summary>
        /// <param name="game">ゲーム</param>
        /// <param name="demo">オープニングとデモを表示するか</param>
        public TitleScreen(Game game, bool demo)
            : base(game)
        {
            // With demo the sequence starts at the first opening image; without it, loading is the
            // first scene.
            if (demo)
            {
                scene = Scene.ShowOp1;

            }
            else
            {
                scene = Scene.ShowLoad;
            }

            this.demo = demo;
        }






        #region メソッド。

        public override void Initialize()
        {
            TimeManager.Initialize();

            loaded = false;

            demoPlaying = false;

            // Set before base.Initialize, which leads to LoadContent and so to the loader thread
            // that reads StageNumber for the background field.
            GameRule.StageNumber = 1;

            angle = 0;

            renderManager = new Renderer.RenderManarger(Game.GraphicsDevice, Game.Content);
            renderData = new Renderer.RenderData();




            // Timer is shared with the other scenes of this screen, which start and stop it as
            // each stage needs.
            Timer.Start();

            base.Initialize();
        }


        /// <summary>
        /// コンテント読み込み
        /// </summary>
        protected override void LoadContent()
        {
            // A separate ContentManager lets UnloadContent release these assets without touching
            // Game.Content.
            content = new ContentManager(Game.Services, "Content");
            spriteBatch = new SpriteBatch(GraphicsDevice);

            op1 = content.Load<Texture2D>("Image/Title/op1");
            op2 = content.Load<Texture2D>("Image/Title/op2");


            tt1 = content.Load<Texture2D>("Image/Title/title1");
            tt2 = content.Load<Texture2D>("Image/Title/title2");


            ps = content.Load<Texture2D>("Image/Title/push");
            ps2 = content.Load<Texture2D>("Image/Title/push2");

            st = content.Load<Texture2D>("Image/Title/staff");


            logo = content.Load<Texture2D>("Image/Title/logo");
            copyright = content.Load<Texture2D>("Image/Title/copyright");



            fade = new Libraries.Fade(Game);
            // The first fade-in reveals whichever scene the constructor chose.
            fade.RegistEffect(Libraries.Fade.FadeType.In, Color.Black, TimeSpan.FromSeconds(GameRule.Title_FadeTime));
            Game.Components.Add(fade);


            //---- セレクト用画像

            //ノーマル
            Texture2D nDark = content.Load<Texture2D>("Image/Title/select1d");
            Texture2D nDarkS = content.Load<Texture2D>("Image/Title/select1ds");
            Texture2D nLight = content.Load<Texture2D>("Image/Title/select2d");
            Texture2D nLightS = content.Load<Texture2D>("Image/Title/select2ds");
            Texture2D cDark = content.Load<Texture2D>("Image/Title/select3d");
            Texture2D cDarkS = content.Load<Texture2D>("Image/Title/select3ds");

            //ナイト
            Texture2D nnDark = content.Load<Texture2D>("Image/Title/select1");
            Texture2D nnDarkS = content.Load<Texture2D>("Image/Title/select1s");
            Texture2D nnLight = content.Load<Texture2D>("Image/Title/select2");
            Texture2D nnLightS = content.Load<Texture2D>("Image/Title/select2s");
            Texture2D cnDark = content.Load<Texture2D>("Image/Pause/pause_B5a");
            Texture2D cnLight = content.Load<Texture2D>("Image/Pause/pause_B5");


            select = new TitleSelectImage(Game, 0,
                TitleSelectImage.Control.UpDown,
                GameSound.SE.decide, GameSound.SE.cancel, GameSound.SE.select_stone, 1.2f);

            // Each entry is centred as WindowWidth/2 − width/2 and stacked at y 460, 540 and 620.
            // The order gives CurrentIndex 0 (go to select), 1 (staff) and 2 (exit), as handled in
            // Update.
            select.Add(nDarkS, nDark, nnDarkS, nnDark, new Rectangle(GameRule.WindowWidth / 2 - TexState.vec_pauseC.X / 2, 460, TexState.vec_pauseC.X, TexState.vec_pauseC.Y));
            select.Add(nLightS, nLight, nnLightS, nnLight, new Rectangle(GameRule.WindowWidth / 2 - TexState.vec_pauseC.X / 2, 540,  TexState.vec_pauseC.X, TexState.vec_pauseC.Y));
            select.Add(cDarkS, cDark, cnLight, cnDark, new Rectangle(GameRule.WindowWidth / 2 - TexState.vec_pauseC.X / 2, 620,  TexState.vec_pauseC.X, TexState.vec_pauseC.Y));
            Game.Components.Add(select);
            // Added switched off; the TitleSelect scene runs it.
            select.Run(false, false);


            //スタッフ
            staffRoll = new Libraries.ImageFade(Game);
            staffRoll.Initialize("Image/Title/staff", Vector2.Zero, new Vector2(GameRule.WindowWidth, GameRule.WindowHeight));
            Game.Components.Add(staffRoll);


            loadWindow = new LoadingWindow(Game);
            Game.Components.Add(loadWindow);

            // LoadModels runs off the main thread so the loading window can keep updating
            // meanwhile.
            loading = new Thread(new ThreadStart(LoadModels));
            loading.Start();

            base.LoadContent();
        }

        private void LoadModels()
        {
            //-- カメラ
            camera = new Libraries.Camera(Game);
            camera.Target = Vector3.Zero;
            camera.FieldOfView = MathHelper.ToRadians(60.0f);;
            camera.FarPlaneDistance = 30000.0f;


            // Aspect ratio comes from the current viewport when the worker runs.
            camera.AspectRatio = GraphicsDevice.Viewport.AspectRatio;
            camera.ReferenceTranslate = new Vector3(0, GameRule.CameraLookHeight, -300);
            Game.Components.Add(camera);

            //-- フィールド
            FieldManager.Initialize(GameRule.StageNumber);
            fieldModel = new FieldData(Game);


            //空
            sky = new Sky(Game, camera.Position);

            //デモ用ビデオ
            openingDemo = content.Load<Video>("Video/opening");
            vPlayer = new VideoPlayer();
            vPlayer.IsLooped = false;
            // Play followed by Stop leaves the player Stopped, which the ShowDemo branch treats as
            // not yet started.
            vPlayer.Play(openingDemo);
            vPlayer.Stop();

            skipTex = Game.Content.Load<Texture2D>("Image/UI/skipTexture");


            // Must stay last: Update and Draw read camera, fieldModel, sky and vPlayer only after
            // this flag is true.
            loaded = true;
        }



        protected override void UnloadContent()
        {
            // If the screen is unloaded mid-load, the worker is left to the background so that it
            // does not keep the program alive.
            if (loading.IsAlive)
            {
                loading.IsBackground = true;
            }

            if (content != null)
            {
                content.Unload();
                content = null;

            }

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


            if (staffRoll != null)
            {
                staffRoll.Dispose();
                staffRoll = null;
            }

            //フィールド関係

            if (camera != null)
            {
                camera.Dispose();

            }
            camera = null;

            if (fieldModel != null)
            {
                fieldModel.Dispose();

            }
            fieldModel = null;


            if (sky != null)
            {
                sky.Dispose();

            }
            sky = null;

            if (loadWindow != null)
            {
                loadWindow.Dispose();
                loadWindow = null;
            }

            if (vPlayer != null)
            {
                vPlayer.Dispose();
            }
            vPlayer = null;

        }


        /// <summary>
        /// プレスボタンのアルファ値の変更
        /// </summary>
        private void UpdateAlpha()
        {
            // Blinks between 0 and 1 with a period of π/3 of Timer time, about 1.05.
            psAlpha = (float)Math.Abs(Math.Sin(Timer.Time * 3));
        }

        /// <summary>
        /// 更新
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Timer and TimeManager advance on every update, whatever the scene.
            Timer.Update(gameTime);
            TimeManager.Update(gameTime,false);

            #region OP
            // One routine serves both ShowOp1 and ShowOp2.
            if (scene <= Scene.ShowOp2)
            {
                if (!fade.IsFading())
                {
                    Timer.Start();

                    // Either the display time Title_OpTime passes or a decision input skips ahead;
                    // both start the fade-out.
                    if (Timer.Time >= GameRule.Title_OpTime || GameInput.IsDecision())
                    {
                        Timer.Stop();
                        fade.RegistEffect(Libraries.Fade.FadeType.Out,
                            Color.Black, TimeSpan.FromSeconds(GameRule.Title_FadeTime));
                    }
                }
                else
                {
                    // When the fade-out ends, the next scene fades in. From ShowOp2 this lands on
                    // ShowLoad.
                    if (fade.FinishFadeOut)
                    {
                        fade.RegistEffect(Libraries.Fade.FadeType.In,
                            Color.Black, TimeSpan.FromSeconds(GameRule.Screen_FadeTime));
                        scene += 1;
                    }
                }
            }
            #endregion
            #region load
            else if (scene == Scene.ShowLoad)
            {
                if (!fade.IsFading())
                {
                    // Until the loader finishes, the loading window is shown. Afterwards the
                    // field's components are added to the game and the fade-out starts.
                    if (loaded == true)
                    {
                        fieldModel.AddComponent(Game);

                        fade.RegistEffect(Libraries.Fade.FadeType.Out,
                            Color.Black, TimeSpan.FromSeconds(GameRule.Title_FadeTime));
                    }
                    else
                    {
                        loadWindow.Run = true;
                    }
                }
                else
                {
                    if (fade.FinishFadeOut)
                    {
                        fade.RegistEffect(Libraries.Fade.FadeType.In,
                            Color.Black, TimeSpan.FromSeconds(GameRule.Screen_FadeTime));
                        loadWindow.Run = false;
                        // +1 reaches ShowDemo; without demo, the second +1 moves on to MainTitle.
                        scene += 1;

                        //デモじゃない場合。
                        if (!demo)
                        {
                            scene += 1;
                        }
                    }
                }

            }
            #endregion
            #region デモ

            else if (scene == Scene.ShowDemo)
            {
                // On the first update in ShowDemo the player is Stopped and demoPlaying is false,
                // so the video starts. From then on, Stopped means it has ended.
                if (vPlayer.State == MediaState.Stopped && demoPlaying == false)
                {
                    vPlayer.Play(openingDemo);
                    demoPlaying = true;
                }
                else
                {


                    // A start input or the end of the video begins the fade-out. The IsFading
                    // check keeps it from being registered again while the fade runs.
                    if ((GameInput.IsStart() || vPlayer.State == MediaState.Stopped) && !fade.IsFading())
                    {
                        fade.RegistEffect(Libraries.Fade.FadeType.Out,
                            Color.Black, TimeSpan.FromSeconds(GameRule.Title_FadeTime));
                    }
                    else if (fade.FinishFadeOut)
                    {
                        // Stopping and clearing demoPlaying lets a later visit start the video
                        // again.
                        vPlayer.Stop();
                        demoPlaying = false;
                        scene += 1;
                        fade.RegistEffect(Libraries.Fade.FadeType.In,
                            Color.Black, TimeSpan.FromSeconds(GameRule.Screen_FadeTime));

                        // Restarts the idle timer that MainTitle uses to return to the demo.
                        Timer.Start();
                    }


                    // alpha = |sin(alphaSin)| × 0.5 pulses the skip hint between 0 and 0.5, one
                    // pulse every π / 0.02 ≈ 157 updates. The phase wraps at 2π to keep the float
                    // small.
                    alphaSin += 0.02f;
                    alpha = (float)Math.Abs(Math.Sin(alphaSin)) * 0.5f;
                    if (alphaSin > Math.PI * 2)
                    {
                        alphaSin -= (float)Math.PI * 2;
                    }
                }
            }
            #endregion
            #region メインタイトル
            else if (scene == Scene.MainTitle)
            {
                // The first update on the title starts the title music and the day/night clock.
                // TimeManager.Initialize on the way back out lets this happen again on the next
                // visit.
                if (!TimeManager.IsStart)
                {
                    GameSound.Play(GameSound.BGM.bgm_title);
                    TimeManager.Start();
                }

                //文字点滅
                UpdateAlpha();



                // Start moves straight to the menu with no fade. Stopping Timer there also stops
                // the idle count.
                if (GameInput.IsStart())
                {
                    GameSound.Play(GameSound.SE.decide);
                    scene += 1;
                    Timer.Stop();
                }
                else if (GameInput.IsCancel() || (Timer.Counting && Timer.Time > 60))
                {
                    // Cancel, or more than 60 on a running Timer, fades out toward the demo.
                    Timer.Stop();
                    fade.RegistEffect(Libraries.Fade.FadeType.Out,
                        Color.Black, TimeSpan.FromSeconds(GameRule.Title_FadeTime));
                }

                if (fade.FinishFadeOut)
                {
                    // MainTitle − 1 is ShowDemo, which replays the video even when demo is false.
                    scene -= 1;
                    GameSound.StopBGM();
                    TimeManager.Initialize();
                    fade.RegistEffect(Libraries.Fade.FadeType.In,
                    Color.Black, TimeSpan.FromSeconds(GameRule.Screen_FadeTime));
                }
            }
            #endregion
            #region タイトルセレクト
            else if (scene == Scene.TitleSelect)
            {
                // The menu is switched on the first time this scene updates.
                if (!select.Enable)
                {
                    select.Run(true, true);
                }
                //キャンセルの場合スタート画面へ
                if (select.IsCancel)
                {
                    // Cancelling resets the highlight to the first entry and switches the menu
                    // off. Restarting Timer begins a new idle count on the title.
                    select.CurrentIndex = 0;
                    select.Run(false, false);
                    scene -= 1;
                    Timer.Start();
                }
                //スタート（開始、セレクト、終了）
                else if (select.IsEnter)
                {
                    switch (select.CurrentIndex)
                    {
                        case 0:
                            fade.RegistEffect(Libraries.Fade.FadeType.Out, 
                                Color.Black, TimeSpan.FromSeconds(GameRule.Screen_FadeTime));
                            // Disabling the menu stops it reacting to further input while the
                            // fade-out runs.
                            select.Enabled = false;
                            scene = Scene.GoToSelect;
                            break;

                        case 1:
                            fade.RegistEffect(Libraries.Fade.FadeType.Out,
                    Color.Black, TimeSpan.FromSeconds(GameRule.Screen_FadeTime));
                            select.Enabled = false;
                            scene = Scene.ShowStaff;
                            break;

                        // Exit takes no fade; the Exit branch sets GameRule.Exit on the next
                        // update.
                        case 2:
                            scene = Scene.Exit;
                            select.Enabled = false;
                            break;

                        default:
                            break;
                    }
                }
            }
            #endregion
            #region スタッフ
            else if (scene == Scene.ShowStaff)
            {
                if (fade.FinishFadeOut)
                {
                    // The screen disposes itself and queues the ending video, which is given a new
                    // TitleScreen without the opening. With demo false, that screen starts at
                    // ShowLoad.
                    Dispose();
                    Timer.Stop();
                    GameSound.StopBGM();
                    Game.Components.Add(new VideoComponent(Game, "Video/ed", new TitleScreen(Game, false)));
                }
            }
            #endregion
            #region セレクトへ
            else if (scene == Scene.GoToSelect)
            {
                if (fade.FinishFadeOut)
                {
                    Dispose();
                    Timer.Stop();
                    GameSound.StopBGM();

                    // StageNumber is reset to 0 before SelectScreen is created.
                    GameRule.StageNumber = 0;
                    Game.Components.Add(new SelectScreen(Game));
                }
            }
            #endregion
            #region エンド

            else if (scene == Scene.Exit)
            {
                GameRule.Exit = true;
            }
            #endregion

            // Only MainTitle and TitleSelect fall in this range, so the 3D background updates only
            // behind the title and the menu.
            if (loaded && scene >= Scene.MainTitle && scene < Scene.ShowStaff)
            {
                RenderUpdate(gameTime);
            }



        }

        /// <summary>
        /// 描画データの更新
        /// </summary>
        /// <param name="gameTime"></param>
        private void RenderUpdate(GameTime gameTime)
        {
            //空
            sky.Update(camera.Position);


            //---- 描画データ
            renderData.ClearListData();

            #region カメラ
            // angle grows by 0.15 per update. The follow helpers ease the camera toward the field
            // centre at ChipSize × 7.5 on X and Z, an orbit of radius ChipSize × 8 at that angle,
            // and a height of 2000.
            angle += 0.15f;
            camera.Target = CameraMotion.FollowMove(camera.Target, new Vector3(GameRule.ChipSize * 7.5f,
                GameRule.CameraHeight, GameRule.ChipSize * 7.5f), 10.0f);


            camera.ReferenceTranslate = CameraMotion.FollowRotate(camera.ReferenceTranslate, GameRule.ChipSize * 8.0f, angle, 10.0f);
            camera.ReferenceTranslate = CameraMotion.FollowHeight(camera.ReferenceTranslate, 2000.0f, 10.0f);

            // The renderer receives a copy of the camera's settings, not the camera itself.
            Renderer.CameraData cameraData = new Renderer.CameraData();
            cameraData.FieldOfView = camera.FieldOfView;
            cameraData.AspectRatio = camera.AspectRatio;
            cameraData.NearPlaneDistance = camera.NearPlaneDistance;
            cameraData.FarPlaneDistance = camera.FarPlaneDistance;
            cameraData.View = camera.View;
            cameraData.Projection = camera.Projection;
            cameraData.Position = camera.Position;

            renderData.SetCameraData(cameraData);
            #endregion

            #region ゲーム用データ
            //---- ゲーム用レンダリングデータ
            Renderer.TagGameData gameData = renderData.TagGameData;

            // DayFade is 1 in daytime and 0 at night, and follows the time rate during each
            // transition.
            float dayFade = TimeManager.Day == TimeManager.DayState.Daytime ? 1.0f :
                TimeManager.Day == TimeManager.DayState.Night ? 0 :
                TimeManager.Day == TimeManager.DayState.InDaytime ? TimeManager.GetTimeRate() :
                TimeManager.Day == TimeManager.DayState.InNight ? 1.0f - TimeManager.GetTimeRate() : 0;

            // Day changes only in the settled states. During InDaytime and InNight it keeps its
            // previous value while DayFade ramps.
            if (TimeManager.Day == TimeManager.DayState.Daytime)
            {
                gameData.Day = true;
            }
            if (TimeManager.Day == TimeManager.DayState.Night)
            {
                gameData.Day = false;
            }





            gameData.DayFade = dayFade;
            gameData.NoFog = true;
            renderData.SetTagGameData(gameData);

            #endregion

            //----データ更新
            fieldModel.UpdataRenderData(renderData);
            sky.UpdataRenderData(renderData);
            // The title uses the same render manager path as play, with a paint rate of 0.
            renderManager.Updata(renderData, TimeManager.GetTimeRate(), 0);




        }

        /// <summary>
        /// 描画
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();

            // nightAlpha is the complement of DayFade: 1 at night, 0 in daytime, and the time rate
            // or its complement during transitions. Example: at rate 0.25 in InNight the night
            // image shows at 25%.
            float nightAlpha = TimeManager.Day == TimeManager.DayState.Night ? 1.0f :
                TimeManager.Day == TimeManager.DayState.InNight ? TimeManager.GetTimeRate() :
                TimeManager.Day == TimeManager.DayState.InDaytime ? 1.0f - TimeManager.GetTimeRate() : 0;

            //裏画像（本体加工）
            if (loaded && scene >= Scene.MainTitle)
            {
                // tt2 is blended over tt1 by nightAlpha, then the 3D field renders on top, all
                // inside this sprite batch.
                spriteBatch.Draw(tt1, TexState.rect_tt, Color.White);
                spriteBatch.Draw(tt2, TexState.rect_tt, Color.White * nightAlpha);
                renderManager.Draw(renderData);
            }




            switch (scene)
            {
                case Scene.ShowOp1:
                    spriteBatch.Draw(op1, TexState.rect_op, Color.White);
                    break;
                case Scene.ShowOp2:
                    // The logo is shown on a black-cleared screen.
                    GraphicsDevice.Clear(Color.Black);
                    spriteBatch.Draw(logo, TexState.rect_op2, Color.White);
                    break;
                case Scene.ShowDemo:
                    //映像（加工）

                    // A stopped player (before the demo starts, or after it ends) has no frame.
                    if (vPlayer.State != MediaState.Stopped)
                        spriteBatch.Draw(vPlayer.GetTexture(), TexState.rect_op, Color.White);

                    spriteBatch.Draw(skipTex, new Rectangle(GameRule.WindowWidth - 160, GameRule.WindowHeight - 70,140,50), Color.White * alpha);

                    break;
                case Scene.MainTitle:
                    if (loaded)
                    {
                        spriteBatch.Draw(copyright, TexState.rect_cr, Color.White);
                        // The two push prompts cross-fade by nightAlpha, and both blink with
                        // psAlpha.
                        spriteBatch.Draw(ps, TexState.rect_ps, Color.White * psAlpha * (1.0f - nightAlpha));
                        spriteBatch.Draw(ps2, TexState.rect_ps, Color.White * psAlpha * nightAlpha);
                    }
                    break;
                case Scene.TitleSelect:
                    break;

                default:
                    break;
            }
            spriteBatch.End();

            // The menu is drawn after End through its own drawing call on every frame, using the
            // same nightAlpha as the title images.
            select.SetNightAlpha(nightAlpha);

            select.UserDraw();

            base.Draw(gameTime);
        }



        #endregion
    }

   
}
