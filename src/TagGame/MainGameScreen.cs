/*
 * Runs one stage of the tag game as a screen component that moves through the Scene states: a
 * camera flyover to the player, timed play, a pause menu, clear or game-over sequences with result
 * menus, and a fade out to the next screen. Stage assets and actors are built on a worker thread
 * while a loading window shows, and the loaded and drawStart flags keep Update and Draw away from
 * them until that thread finishes. Each Update calls every per-scene step in a fixed order, and
 * each step returns early unless the scene is its own, so a scene set by one step is handled by
 * the next step in the same frame. Every frame the actors' state is gathered into renderData for
 * renderManager. The day/night rate from TimeManager drives both the lighting fade and the
 * crossfade between the day and night music.
 */
#region Using Statements
using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Renderer;
using Libraries;
using Fenvarex;
#endregion

namespace TagGame
{
    /// <summary>
    /// メインゲームのシーン
    /// </summary>
    class MainGameScreen : DrawableGameComponent
    {
        

        /// <summary>
        /// Current step of the stage flow. It starts at None, set in Initialize and again after
        /// each reload, and every Update step checks it before acting.
        /// </summary>
        Scene scene;

        /// <summary>
        /// Separate content manager used only for the stage pictures; UnloadContent unloads it,
        /// while assets loaded through Game.Content are left to that shared manager.
        /// </summary>
        ContentManager content;
        BMManager bManager;

        SpriteBatch spriteBatch;
        SpriteFont font;
        Camera camera;
        Player player;
        EnemyManager enemy;
        ItemBallManager itemBall;
        FieldData fieldModel;

        Sky sky;
        /// <summary>
        /// Worker that builds the stage. LoadContent starts the first one; StageReset replaces it
        /// with an unstarted thread that Update starts once the screen has faded.
        /// </summary>
        Thread loading;

        /// <summary>
        /// fade covers whole-screen transitions (loading, stage start, leaving the screen), while
        /// selectFade tints the screen behind the pause, clear and game-over menus, so the two can
        /// run at the same time.
        /// </summary>
        Fade fade;
        Fade selectFade;

        StartSlideImage targetImage;//FindTheTarget
        MoveImage clearImage2;
        CursorSelectImage pause;
        HelpImage help;

        SelectImage clear;
        SelectImage gameover;

        MainUI ui;

        /// <summary>
        /// renderManager draws from renderData, which UpdataRenderData clears and refills every
        /// frame.
        /// </summary>
        RenderManarger renderManager;
        RenderData renderData;

        LoadingWindow loadWindow;
        CountAttack countAttack;

        Texture2D pauseTex;
        Texture2D[] stagePics;

        /// <summary>
        /// Raised by the worker once every actor is built; while it is false, Update only waits for
        /// the fade and starts a pending load.
        /// </summary>
        bool loaded;
        /// <summary>
        /// Lets Draw and the render data refresh run. It is cleared before a reload starts and when
        /// leaving the screen, so nothing is drawn from half-built or disposed objects.
        /// </summary>
        bool drawStart;
        /// <summary>
        /// Picks the camera mode while scene is None: false gives the stage's wide flyover start,
        /// true puts the camera straight behind the player. UpdateReady sets it when the intro
        /// begins and only the next-stage choice clears it, so a retry skips the flyover.
        /// </summary>
        bool cameraMoving;


        /// <summary>
        /// メインゲームシーン
        /// </summary>
        /// <param name="game"></param>
        public MainGameScreen(Game game)
            : base(game)
        {
            // A DrawOrder near the maximum makes XNA draw this screen after components with
            // smaller DrawOrder values.
            DrawOrder = Int32.MaxValue - 100;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            // Static stage state is reset before base.Initialize, which in XNA calls LoadContent
            // and so starts the loader thread.
            TimeManager.Initialize();
            FieldManager.Reset();


            // Created here so it exists before any Draw call.
            renderManager = new RenderManarger(GraphicsDevice, Game.Content);
            renderData = new RenderData();

            cameraMoving = false;

            // None makes StartGame wait for the opening fade before the intro begins.
            scene = Scene.None;

            base.Initialize();
        }

        /// <summary>
        /// コンテンツの読み込み
        /// </summary>
        protected override void LoadContent()
        {
            content = new ContentManager(Game.Services, "Content");
            spriteBatch = new SpriteBatch(this.GraphicsDevice);
            font = Game.Content.Load<SpriteFont>("Font\\SpriteFont1");

            fade = new Fade(Game);
            Game.Components.Add(fade);

            selectFade = new Fade(Game);
            Game.Components.Add(selectFade);

            loadWindow = new LoadingWindow(Game);
            Game.Components.Add(loadWindow);
            // The loading window is shown before the worker starts; LoadAllContent hides it again
            // as its last step.
            loadWindow.Run = true;

            // Draw returns at once until the worker raises drawStart.
            drawStart = false;

            // LoadAllContent runs on this thread, so the rest of LoadContent and the first Updates
            // run while the stage is still being built.
            loading = new Thread(LoadAllContent);
            loading.Start();

            // Loaded on the calling thread; Draw shows it in the bottom-right corner during Main
            // and Pause.
            pauseTex = Game.Content.Load<Texture2D>("Image\\UI\\pauseTexture");

            
            base.LoadContent();
        }

        /// <summary>
        /// Builds the stage in dependency order: stage data and field first, then the player, whose
        /// position places the camera, then the camera, whose position places the sky. It also
        /// builds every overlay and menu, adding each to Game.Components, and ends by raising the
        /// flags that let Update and Draw use these fields.
        /// </summary>
        void LoadAllContent()
        {
            bManager = Startup.bManager;
            // StageData is set up before the item balls, whose count comes from StageData.BallNum.
            StageData.Initialize(GameRule.StageNumber);
            FieldManager.Initialize(GameRule.StageNumber);
            fieldModel = new FieldData(Game);
            fieldModel.AddComponent(Game);
            player = new Player(Game, bManager);
            enemy = new EnemyManager(Game, bManager);
            itemBall = new ItemBallManager(Game, bManager, StageData.BallNum);

            camera = new Camera(Game);
            // The camera starts looking at the player's X and Z at the fixed height
            // GameRule.CameraHeight, set back 300 units on Z at the look height; UpdateCamera
            // moves both from the first frame on.
            camera.Target = new Vector3(player.PState.Position.X, GameRule.CameraHeight, player.PState.Position.Z);
            camera.FieldOfView = MathHelper.ToRadians(60.0f);
            camera.FarPlaneDistance = 20000;
            camera.AspectRatio = GraphicsDevice.Viewport.AspectRatio;
            // A FarPlaneDistance of 20000 matters because the stage flyover offsets in
            // UpdateCamera place the camera up to about 25000 units from the player.
            camera.ReferenceTranslate = new Vector3(0, GameRule.CameraLookHeight, -300);
            Game.Components.Add(camera);

            targetImage = new StartSlideImage(Game);
            targetImage.SetImage(TexState.vec_target);
            Game.Components.Add(targetImage);

            clearImage2 = new MoveImage(Game);
            clearImage2.SetImage(TexState.vec_resultB);
            Game.Components.Add(clearImage2);

            // Pause menu with up/down control. Its four rows are handled by the four cases
            // CheckPause switches on: resume, help, restart the stage and go to stage select.
            pause = new CursorSelectImage(Game, 0, SelectImage.Control.UpDown,
                                            GameSound.SE.decide, GameSound.SE.cancel, GameSound.SE.white, 1.1f);
            Texture2D a = Game.Content.Load<Texture2D>("Image\\Pause\\pause_B3");
            Texture2D aa = Game.Content.Load<Texture2D>("Image\\Pause\\pause_B3a");
            Texture2D b = Game.Content.Load<Texture2D>("Image\\Pause\\pause_B4");
            Texture2D bb = Game.Content.Load<Texture2D>("Image\\Pause\\pause_B4a");
            Texture2D c = Game.Content.Load<Texture2D>("Image\\Pause\\pause_B4d");
            Texture2D cc = Game.Content.Load<Texture2D>("Image\\Pause\\pause_B4da");
            Texture2D d = Game.Content.Load<Texture2D>("Image\\Pause\\pause_B6d");
            Texture2D dd = Game.Content.Load<Texture2D>("Image\\Pause\\pause_B6da");

            Texture2D e = Game.Content.Load<Texture2D>("Image\\Pause\\pause_2e_1");
            Texture2D ee = Game.Content.Load<Texture2D>("Image\\Pause\\pause_2e_1a");
            Texture2D f = Game.Content.Load<Texture2D>("Image\\Pause\\pause_2e_2");
            Texture2D ff = Game.Content.Load<Texture2D>("Image\\Pause\\pause_2e_2a");
            Texture2D g = Game.Content.Load<Texture2D>("Image\\Pause\\pause_2e_3");
            Texture2D gg = Game.Content.Load<Texture2D>("Image\\Pause\\pause_2e_3a");
            Texture2D h = Game.Content.Load<Texture2D>("Image\\Pause\\pause_2e_4");
            Texture2D hh = Game.Content.Load<Texture2D>("Image\\Pause\\pause_2e_4a");
            Texture2D i = Game.Content.Load<Texture2D>("Image\\Title\\select1");
            Texture2D ii = Game.Content.Load<Texture2D>("Image\\Title\\select1s");
            Texture2D j = Game.Content.Load<Texture2D>("Image\\Title\\select1d");
            Texture2D jj = Game.Content.Load<Texture2D>("Image\\Title\\select1ds");
            Texture2D k =Game.Content.Load<Texture2D>("Image\\Pause\\pause_B6");
            Texture2D kk = Game.Content.Load<Texture2D>("Image\\Pause\\pause_B6a");

            // Rows are centred horizontally and stacked 100 units apart from y = 200. For example,
            // with a window 1280 wide and a row 400 wide, x = 640 - 200 = 440.
            pause.Add(e, ee, new Rectangle((GameRule.WindowWidth / 2) - (TexState.vec_pauseA.X / 2), 200, TexState.vec_pauseA.X, TexState.vec_pauseA.Y));
            pause.Add(f, ff, new Rectangle((GameRule.WindowWidth / 2) - (TexState.vec_pauseA.X / 2), 300, TexState.vec_pauseA.X, TexState.vec_pauseA.Y));
            pause.Add(g, gg, new Rectangle((GameRule.WindowWidth / 2) - (TexState.vec_pauseA.X / 2), 400, TexState.vec_pauseA.X, TexState.vec_pauseA.Y));
            pause.Add(h, hh, new Rectangle((GameRule.WindowWidth / 2) - (TexState.vec_pauseA.X / 2), 500, TexState.vec_pauseA.X, TexState.vec_pauseA.Y));
            // Run(false, false) is the same call CheckPause uses to close the menu, so the menu
            // starts closed.
            pause.Run(false, false);
            Game.Components.Add(pause);
            // Result menu after a cleared stage. Its three rows, 130 units apart from y = 260, are
            // handled in UpdateClear as next stage, stage select and title.
            clear = new PauseSelectImage(Game, "Image\\Result\\result_1", TexState.vec_resultB, 0, SelectImage.Control.UpDown, GameSound.SE.decide, 
                                                GameSound.SE.cancel, GameSound.SE.select_stone, 1.12f);
            clear.Add(d, dd, new Rectangle((int)(GameRule.WindowWidth * 0.5) - (TexState.vec_pauseB.X / 2), 260, TexState.vec_pauseB.X, TexState.vec_pauseB.Y));
            clear.Add(jj, j, new Rectangle((int)(GameRule.WindowWidth * 0.5) - (TexState.vec_pauseB.X / 2), 390, TexState.vec_pauseB.X, TexState.vec_pauseB.Y));
            clear.Add(c, cc, new Rectangle((int)(GameRule.WindowWidth * 0.5) - (TexState.vec_pauseB.X / 2), 520, TexState.vec_pauseB.X, TexState.vec_pauseB.Y));
            Game.Components.Add(clear);
            clear.Run(false, false);

            // Result menu after a game over. Its three rows are handled in UpdateGameOver as
            // retry, stage select and title.
            gameover = new PauseSelectImage(Game, "Image\\Result\\result_4", TexState.vec_resultB, 0, SelectImage.Control.UpDown, GameSound.SE.decide,
                                                GameSound.SE.cancel, GameSound.SE.select_stone, 1.12f);
            gameover.Add(a, aa, new Rectangle((GameRule.WindowWidth / 2) - (TexState.vec_pauseB.X / 2), 260, TexState.vec_pauseB.X, TexState.vec_pauseB.Y));
            gameover.Add(ii, i, new Rectangle((GameRule.WindowWidth / 2) - (TexState.vec_pauseB.X / 2), 390, TexState.vec_pauseB.X, TexState.vec_pauseB.Y));
            gameover.Add(b, bb, new Rectangle((GameRule.WindowWidth / 2) - (TexState.vec_pauseB.X / 2), 520, TexState.vec_pauseB.X, TexState.vec_pauseB.Y));
            Game.Components.Add(gameover);
            gameover.Run(false, false);

            help = new HelpImage(Game);
            Game.Components.Add(help);

            ui = new MainUI(Game);
            Game.Components.Add(ui);

            // The sky is placed at the camera's starting position, so the camera must be built
            // first.
            sky = new Sky(Game, camera.Position);

            // countAttack is drawn by Draw through UserDraw while Visible, and its PaintRate feeds
            // the enemies, the player model, the sonar and renderManager.
            countAttack = new CountAttack(Game);

            Game.Components.Add(countAttack);

            // The array holds one entry per stage, 1 to MaxStageNumber. Draw reads it at
            // StageNumber - 1, so a stage number outside that range would index past it.
            stagePics = new Texture2D[GameRule.MaxStageNumber];

            for (int stage = 1; stage <= GameRule.MaxStageNumber; stage++)
            {
                // Stage 1 loads "Image\\UI\\day_1" into index 0, and so on up to MaxStageNumber.
                stagePics[stage-1] = content.Load<Texture2D>("Image\\UI\\day_" + stage);
            }

            // loaded and drawStart are raised last, once every field above is ready for Update
            // and Draw.
            loaded = true;
            drawStart = true;
            loadWindow.Run = false;
        }

        /// <summary>
        /// コンテンツをアンロードする
        /// </summary>
        protected override void UnloadContent()
        {
            // If the screen is unloaded while the worker is still building the stage, the worker
            // is left to the background so that it does not keep the program alive.
            if (loading.IsAlive)
             loading.IsBackground = true;
            // Each field below is disposed only if it was set and is then cleared, so fields the
            // worker never reached are skipped.
            if (content != null)
                content.Unload();
            content = null;
            if (spriteBatch != null)
                spriteBatch.Dispose();
            spriteBatch = null;
            if (player != null)
                player.Dispose();
            player = null;
            if (enemy != null)
                enemy.Dispose();
            enemy = null;
            if (itemBall != null)
                itemBall.Dispose();
            itemBall = null;
            if (camera != null)
                camera.Dispose();
            camera = null;
            if (fieldModel != null)
                fieldModel.Dispose();
            fieldModel = null;
            if (targetImage != null)
                targetImage.Dispose();
            targetImage = null;
            if (pause != null)
                pause.Dispose();
            pause = null;
            if (clear != null)
                clear.Dispose();
            clear = null;
            if (gameover != null)
                gameover.Dispose();
            gameover = null;
            if (fade != null)
                fade.Dispose();
            fade = null;
            if (selectFade != null)
                selectFade.Dispose();
            selectFade = null;
            if (help != null)
                help.Dispose();
            help = null;
            if (ui != null)
                ui.Dispose();
            ui = null;
            if (sky != null)
                sky.Dispose();
            sky = null;
            if (loadWindow != null)
                loadWindow.Dispose();
            loadWindow = null;
            if (countAttack != null)
                countAttack.Dispose();
            countAttack = null;
            if (clearImage2 != null)
                clearImage2.Dispose();
            clearImage2 = null;
            
        }

        /// <summary>
        /// 読み込んだステージデータをリセットすする
        /// </summary>
        private void StageReset()
        {
            // Clearing loaded sends Update into its waiting branch, which starts the new worker
            // only once the black fade out below has finished or no fade is running.
            loaded = false;

            fade.RegistEffect(Fade.FadeType.Out, Color.Black, TimeSpan.FromSeconds(GameRule.Screen_FadeTime));
            

            // SetPause(false) disables the camera and freezes every model while the stage is
            // rebuilt.
            SetPause(false);

            // The thread is created but not started; Update starts it. It reuses the existing
            // actors and re-initialises them for GameRule.StageNumber, which the caller may have
            // just raised.
            loading = new Thread(() =>
                {
                    
                    TimeManager.Initialize();
                    StageData.Initialize(GameRule.StageNumber);
                    FieldManager.Initialize(GameRule.StageNumber);
                    fieldModel.Initialize(Game);
                    fieldModel.AddComponent(Game);
                    player.Initialize();
                    enemy.Initialize(Game, Startup.bManager);
                    itemBall.Initialize(Game, StageData.BallNum);
                    // Timer is stopped so the clear and game-over timing starts fresh when
                    // CheckClear or CheckGameOver starts it again.
                    Timer.Stop();

                    ui.Visible = true;
                    ui.Initialize();

                    loadWindow.Run = false;

                    countAttack.Visible = true;
                    countAttack.Initialize();
                    
                    // The actors are unfrozen and the flags raised only after every Initialize
                    // call, so Update and Draw see a complete stage.
                    SetPause(true);
                    loaded = true;
                    drawStart = true;
                });
        }

        /// <summary>
        /// ポーズ
        /// </summary>
        /// <param name="run"></param>
        private void SetPause(bool run)
        {
            // run = true lets the camera and all models update and false freezes them, so
            // SetPause(true) resumes play.
            camera.Enabled = run;
            player.PausingModel(run);
            enemy.PausingModel(run);
            itemBall.PausingModel(run);
            fieldModel.PausingModel(run);
            sky.SetPause(run);
        }

        /// <summary>
        /// ゲームの内容を更新する
        /// </summary>
        /// <param name="gameTime">時間拡張クラス</param>
        public override void Update(GameTime gameTime)
        {
            // Every step below checks scene itself and returns if it is not its own. Order
            // matters: StartGame can switch to Ready and UpdateReady then runs in the same frame,
            // and CheckClear runs before CheckGameOver, so a frame that meets both the clear and a
            // death counts as a clear, because CheckGameOver only acts in Main.
            if (loaded)
            {

            StartGame();
            UpdateReady();
            UpdateMain(gameTime);
            CheckPause();
            CheckClear();
            UpdateClear();
            UpdateClear2();
            CheckGameOver();
            UpdateGameOver();

            // Timer only advances while counting; CheckClear and CheckGameOver start it, and the
            // result steps stop it when their timed sequence ends.
            if(Timer.Counting)
                Timer.Update(gameTime);

            UpdateMusic();
            UpdataRenderData(gameTime);
            }
            else
            {
                // While loading, wait until the screen is fully faded out, or no fade is running,
                // before touching the stage. The fade in is registered and then stopped at once so
                // it is held; StartGame restarts it after loading, revealing the new stage.
                if (!fade.IsFading() || fade.FinishFadeOut)
                {
                    fade.RegistEffect(Fade.FadeType.In, Color.Black, TimeSpan.FromSeconds(GameRule.Screen_FadeTime / 2));
                    fade.Stop();
                    // scene returns to None so the intro flow runs again for the reloaded stage.
                    scene = Scene.None;

                    // Only a thread not yet started is started: the first load's thread, started in
                    // LoadContent, may already have raised its flags and ended since the check above.
                    if (loading.ThreadState == ThreadState.Unstarted)
                    {
                        loadWindow.Run = true;

                        // drawStart is cleared before the worker starts so Draw skips frames while
                        // the actors are re-initialised.
                        drawStart = false;

                        loading.Start();
                    }
                }
                
            }
            if (drawStart)
            {
                UpdataRenderData(gameTime);
            }
            // GoTo runs every frame, loaded or not, and acts only in the three GoTo scenes.
            GoTo();
            // GameRule.Error ends the whole game from here.
            if (GameRule.Error)
            {
                Game.Exit();
            }
        }

        /// <summary>
        /// 描画
        /// </summary>
        /// <param name="gameTime">時間拡張クラス</param>
        public override void Draw(GameTime gameTime)
        {
            if (!drawStart)
            {
                return;
            }

            // renderManager draws the scene from the renderData that UpdataRenderData filled
            // during Update.
            renderManager.Draw(renderData);

            // The player, enemy and item ball models are drawn through bManager between Begin and
            // End; UpdateAllModel has already given it the camera's view and projection.
            bManager.Begin();
            player.DrawModel();
            enemy.DrawModel(gameTime);
            itemBall.DrawModel(gameTime);
            bManager.End();

            SpriteBatchHelper.Restore(GraphicsDevice);

            // UI and count display are drawn only while Visible; the clear and game-over checks
            // hide both, and StageReset shows them again.
            if (ui.Visible)
            {
                ui.UserDraw(countAttack.PaintRate, countAttack.PaintChance);
            }
            if (countAttack.Visible)
            {
                countAttack.UserDraw();
            }

            spriteBatch.Begin();
            if (scene == Scene.Main || scene == Scene.Pause)
            {
                // Pause button in the bottom-right corner, 140 by 50 at 70% opacity. For a 1280 by
                // 720 window it sits at (1125, 650).
                spriteBatch.Draw(pauseTex, new Rectangle(GameRule.WindowWidth - 155, GameRule.WindowHeight - 70, 140, 50), Color.White * 0.7f);
            }
            else if (scene == Scene.None || scene == Scene.Ready)
            {
                // During None and Ready the stage picture fades with the camera's distance from
                // the player: alpha = (distance - 500) / 10000, capped at 0.7. At 3000 units alpha
                // is 0.25; at 8000 it would be 0.75 and is capped; at 500 or less it is not
                // positive and nothing is drawn, so the picture fades out as the camera flies in.
                State state = player.PState;
                if (Vector3.Distance(state.Position, camera.Position) >= 200)
                {
                    float alpha = (Vector3.Distance(player.PState.Position, camera.Position) - 500) / 10000;
                    if (alpha > 0)
                    {
                        if (alpha > 0.7f)
                        {
                            alpha = 0.7f;
                        }
                        // Index is StageNumber - 1, matching the order in which LoadAllContent
                        // filled the array.
                        Texture2D stagePic = stagePics[GameRule.StageNumber - 1];
                        if (stagePic != null)
                        {
                            // A 700 by 260 box centred on screen; for a 1280 by 720 window its
                            // top-left is (290, 230).
                            spriteBatch.Draw(stagePic, new Rectangle(GameRule.WindowWidth / 2 - 350, GameRule.WindowHeight / 2 - 130, 700, 260), Color.White * alpha);
                        }
                    }
                }
            }
            spriteBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// ゲームを開始する
        /// </summary>
        private void StartGame()
        {
            // Only acts in None. A stopped fade, which is the fade in that Update holds during
            // loading, is restarted here; once no fade is running, the intro begins in Ready.
            if (scene != Scene.None)
            {
                return;
            }

            // The UI stays hidden during the flyover; UpdateReady shows it when the target image
            // starts.
            ui.Visible = false;

            if (fade.IsStoped())
            {
                fade.Restart();
            }
            else if (!fade.IsFading())
            {
                scene = Scene.Ready;
                targetImage.Init();

                // Stages below 7 use the first pair of day and night tracks and later stages the
                // second pair. Both tracks of a pair start together and UpdateMusic crossfades
                // their volumes; nothing is started again while the day track is already playing.
                if (GameRule.StageNumber < 7)
                {
                    if (!Libraries.SoundManager.IsPlayedBGM(GameSound.BGM.bgm_daytime.ToString()))
                    {
                        GameSound.Play(GameSound.BGM.bgm_daytime);
                        GameSound.Play(GameSound.BGM.bgm_night);
                    }
                }
                else
                {
                    if (!Libraries.SoundManager.IsPlayedBGM(GameSound.BGM.bgm_daytime2.ToString()))
                    {
                        GameSound.Play(GameSound.BGM.bgm_daytime2);
                        GameSound.Play(GameSound.BGM.bgm_night2);
                    }
                }

            }
            // Camera and models also update every frame in None, so the flyover start position is
            // in place while the fade in runs.
            UpdateCamera();
            UpdateAllModel();
        }

        /// <summary>
        /// ゲーム開始
        /// </summary>
        private void UpdateReady()
        {
            if (scene != Scene.Ready)
            {
                return;
            }

            UpdateCamera();
            UpdateAllModel();
            // The UI already tracks enemies and the player during the flyover, although it only
            // becomes visible below.
            ui.Update(enemy.GetFindState(), enemy.GetEnemyNum(),enemy.GetEnemyEggNum(),player.PState.Position, player.Angle,enemy.GetFindEnemy());

            // 1000 units is the same distance at which UpdateCamera switches to its faster follow.
            // When the camera gets that close, a white flash starts, the target image slides in
            // with the stage's clear day count and cameraMoving is set.
            if (Vector3.Distance(player.PState.Position, camera.Position) <= 1000 && !targetImage.Starting)
            {
                fade.RegistEffect(Fade.FadeType.Out, Color.White, TimeSpan.FromSeconds(1));
                targetImage.Start(200, StageData.ClearDay);

                ui.Visible = true;
                cameraMoving = true;
            }
            else if (targetImage.Starting)
            {
                // The white flash is held partway by stopping the fade once its alpha reaches 0.3.
                if (fade.Alpha >= 0.3f)
                {
                    fade.Stop();
                }

                // After the target image finishes, the held flash is restarted as a fade in, and
                // play starts (TimeManager.Start, then Main) only once that fade has ended.
                if (targetImage.Finished)
                {
                    if (fade.IsStoped())
                    {
                        fade.Restart(Fade.FadeType.In);
                    }

                    if (!fade.IsFading())
                    {
                        TimeManager.Start();
                        scene = Scene.Main;
                    }
                }
                else if (GameInput.IsDecision())
                {
                    // A decision input cuts the target image short.
                    targetImage.Stop();
                }
            }
        }

        /// <summary>
        /// ゲームメイン
        /// </summary>
        /// <param name="gameTime"></param>
        private void UpdateMain(GameTime gameTime)
        {
            if (scene != Scene.Main)
            {
                return;
            }

            // Order within a frame: countAttack goes first so its PaintRate is current for the
            // enemies, models and sonar. Enemies move against the player's state before the player
            // checks hits against them, balls are updated and checked against enemies, and
            // enemy.UpdateEnemyState runs only after both hit checks.
            countAttack.Update(gameTime);
            player.UpdateInput();
            enemy.Update(player.PState, player.Angle, countAttack.PaintRate);
            player.CheckHit(enemy.GetEnemyState(), enemy.GetFindEnemy());

            itemBall.Update(player.PState, player.IsShooting(), gameTime);
            itemBall.CheckHit(enemy.GetEnemyState());

            enemy.UpdateEnemyState();

            ui.Update(enemy.GetFindState(), enemy.GetEnemyNum(), enemy.GetEnemyEggNum(),player.PState.Position, player.Angle, enemy.GetFindEnemy());
            UpdateCamera();
            UpdateAllModel();
            renderManager.SonarFunction(countAttack.PaintRate);
            // TimeManager is advanced only here, so game time stands still in every other scene.
            TimeManager.Update(gameTime, true);
        }

        /// <summary>
        /// ポーズ
        /// </summary>
        private void CheckPause()
        {
            // The exit input toggles between Main and Pause. Opening freezes the models, shows the
            // menu at its first row, tints the screen white and plays a sound; pressing it again
            // while paused resumes and closes both the menu and help.
            if (GameInput.IsExit())
            {
                if (scene == Scene.Main)
                {
                    SetPause(false);
                    scene = Scene.Pause;

                    pause.Run(true, true);
                    pause.CurrentIndex = 0;
                    selectFade.RegistEffect(Fade.FadeType.Out, Color.White, TimeSpan.FromSeconds(1));

                    GameSound.Play(GameSound.SE.select_pause);
                }
                else if (scene == Scene.Pause)
                {
                    SetPause(true);
                    scene = Scene.Main;

                    pause.Run(false, false);
                    help.Run(false);
                    selectFade.Restart(Fade.FadeType.In);
                }


            }

            // The rest of the method handles the open pause menu only.
            if (scene != Scene.Pause)
            {
                return;
            }

            // selectFade is held once alpha passes 0.3, leaving a light tint behind the menu.
            if (selectFade.Alpha > 0.3f)
            {
                selectFade.Stop();
            }

            if (pause.IsEnter)
            {
                switch (pause.CurrentIndex)
                {
                    case 0:
                        SetPause(true);
                        scene = Scene.Main;

                        pause.Run(false, false);
                        selectFade.Restart(Fade.FadeType.In);
                        break;

                    // Help replaces the menu; the cancel check at the end of this method brings
                    // the menu back.
                    case 1:
                        help.Run(true);
                        pause.Run(false, false);
                        break;

                    // Restart: SetPause(true) comes first, then StageReset freezes the models
                    // again and reloads the same stage number.
                    case 2:
                        SetPause(true);
                        StageReset();

                        pause.Run(false, false);
                        selectFade.Restart(Fade.FadeType.In);
                        break;

                    case 3:
                        // GoTo then fades out and opens the stage select screen.
                        scene = Scene.GoToSelect;

                        pause.Run(false, false);
                        selectFade.Restart(Fade.FadeType.In);
                        break;
                }
            }
            else if (pause.IsCancel)
            {
                // Cancel resumes play only when help is not showing.
                if (!help.IsShow)
                {
                    SetPause(true);
                    pause.Run(false, false);
                    scene = Scene.Main;
                    selectFade.Restart(Fade.FadeType.In);
                }
            }
            // Cancelling while help runs closes it and reopens the pause menu.
            if (help.IsRun && GameInput.IsCancel())
            {
                help.Run(false);
                pause.Run(true, true);
            }
        }

        /// <summary>
        /// クリアチェック
        /// </summary>
        private void CheckClear()
        {
            if (scene != Scene.Main)
            {
                return;
            }
            // The stage is cleared when the day count reaches StageData.ClearDay; with ClearDay 3
            // this happens on the frame DayCount becomes 3. Timekeeping stops, Timer starts the
            // result sequence, all enemies are set off, the overlays hide and the music switches
            // to the clear sound.
            if (TimeManager.DayCount >= StageData.ClearDay)
            {
                clearImage2.Start();
                TimeManager.IsCount(false);
                Timer.Start();
                enemy.BomberAllEnemy();
                clearImage2.ImageNum = 0;
                ui.Visible = false;
                countAttack.Visible = false;
                GameSound.StopBGM();
                GameSound.Play(GameSound.SE.game_clear);
                // Stages before the last go to Clear and its menu; the last stage, where
                // StageNumber equals MaxStageNumber, goes to Clear2, which leads to the ending.
                if (GameRule.StageNumber < GameRule.MaxStageNumber)
                {
                    scene = Scene.Clear;
                }
                else
                {
                    scene = Scene.Clear2;
                }

            }
        }

        /// <summary>
        /// ゲームオーバーチェック
        /// </summary>
        private void CheckGameOver()
        {
            if (scene != Scene.Main)
            {
                return;
            }

            // On the player's death: time stops, Timer starts the game-over sequence, the lose
            // animation plays and the overlays hide.
            if (!player.PState.live)
            {
                scene = Scene.Gameover;
                TimeManager.IsCount(false);
                Timer.Start();

                player.SetAnimation("lose");
                GameSound.StopBGM();
                GameSound.Play(GameSound.SE.game_over);
                ui.Visible = false;
                countAttack.Visible = false;
            }
        }

        /// <summary>
        /// クリア
        /// </summary>
        private void UpdateClear()
        {
            if (scene != Scene.Clear)
            {
                return;
            }
            // Timed by Timer: up to 2.5 s the idle animation with the camera behind the player; up
            // to 4.5 s the win animation with the camera swung round by 180 degrees plus the
            // player's rotation; after that, on the first frame Timer is still counting, it is
            // stopped and the menu opens with a white tint. Stopping Timer makes that last branch
            // run only once.
            UpdateAllModel();

            if (Timer.Time <= 2.5)
            {
                player.SetAnimation("taiki");
                camera.Target = CameraMotion.FollowMove(camera.Target, new Vector3(player.PState.Position.X, player.PState.Position.Y + GameRule.CameraHeight,
                                                                                            player.PState.Position.Z), 5);
                camera.ReferenceTranslate = CameraMotion.FollowRotate(camera.ReferenceTranslate, GameRule.CameraDistante, player.Angle, 1.8f);
                camera.ReferenceTranslate = CameraMotion.FollowHeight(camera.ReferenceTranslate, GameRule.CameraLookHeight, 2f);
            }
            else if (Timer.Time <= 4.5)
            {
                clearImage2.ImageNum = 1;
                player.SetAnimation("win");
                camera.Target = CameraMotion.FollowMove(camera.Target, new Vector3(player.PState.Position.X, player.PState.Position.Y + GameRule.CameraClearHeight,
                                                                                            player.PState.Position.Z), 1.2f);
                camera.ReferenceTranslate = CameraMotion.FollowRotate(camera.ReferenceTranslate, GameRule.CameraDistante, 
                                                                                            180 + player.PState.Rotate, 1.8f);
                camera.ReferenceTranslate = CameraMotion.FollowHeight(camera.ReferenceTranslate, GameRule.CameraClearHeight, 1.8f);
            }
            else if(Timer.Counting)
            {
                Timer.Stop();
                clearImage2.Stop();
                clear.Run(true, true);
                clear.CurrentIndex = 0;
                selectFade.RegistEffect(Fade.FadeType.Out, Color.White, TimeSpan.FromSeconds(1));
            }

            // The tint is held at 0.1, lighter than behind the pause menu.
            if (clear.Enable)
            {
                if (selectFade.Alpha > 0.1f)
                {
                    selectFade.Stop();
                }

                if (clear.IsEnter)
                {
                    clear.Run(false, false);
                    selectFade.Restart(Fade.FadeType.In);
                    switch (clear.CurrentIndex)
                    {
                        case 0:
                            // Next stage: the reload reads GameRule.StageNumber, and clearing
                            // cameraMoving makes the new stage open with its flyover.
                            GameRule.StageNumber++;
                            cameraMoving = false;
                            StageReset();

                            //絶対に離してはならない!!!必ずステージをリセットしてから
                            break;

                        case 1:
                            scene = Scene.GoToSelect;
                            break;

                        case 2:
                            scene = Scene.GoToTitle;
                            break;
                    }
                }
                else if (clear.IsCancel)
                {
                    // Cancel first moves the cursor to the title row (index 2); cancelling again
                    // there leaves for the title.
                    if (clear.CurrentIndex == 2)
                    {
                        clear.Run(false, false);
                        selectFade.Restart(Fade.FadeType.In);
                        scene = Scene.GoToTitle;
                    }
                    else
                    {
                        clear.CurrentIndex = 2;
                    }
                }
                // The target orbits 250 units from the player at offset (-250 cos r, 250 sin r)
                // for rotation r: with r = 0 that is (-250, 0), with r = 90 it is (0, 250).
                camera.Target = CameraMotion.FollowMove(camera.Target,
                                                        new Vector3(player.PState.Position.X + 250 * (float)Math.Cos(MathHelper.ToRadians(180 + player.PState.Rotate)),
                                                        player.PState.Position.Y + GameRule.CameraResultHeight,
                                                        player.PState.Position.Z + 250 * (float)Math.Sin(MathHelper.ToRadians(player.PState.Rotate))), 1);
                camera.ReferenceTranslate = CameraMotion.FollowRotate(camera.ReferenceTranslate, GameRule.CameraResultDistante,
                                                                      220 + player.PState.Rotate, 1f);
                camera.ReferenceTranslate = CameraMotion.FollowHeight(camera.ReferenceTranslate, GameRule.CameraResultHeight, 1);
            }
        }

        private void UpdateClear2()
        {
            if (scene != Scene.Clear2)
            {
                return;
            }
            UpdateAllModel();

            // Same opening as UpdateClear, but the win shot lasts until 6 s and then the scene
            // moves to GoToEnding instead of opening a menu.
            if (Timer.Time <= 2.5)
            {
                player.SetAnimation("taiki");
                camera.Target = CameraMotion.FollowMove(camera.Target, new Vector3(player.PState.Position.X, player.PState.Position.Y + GameRule.CameraHeight,
                                                                                            player.PState.Position.Z), 5);
                camera.ReferenceTranslate = CameraMotion.FollowRotate(camera.ReferenceTranslate, GameRule.CameraDistante, player.Angle, 1.8f);
                camera.ReferenceTranslate = CameraMotion.FollowHeight(camera.ReferenceTranslate, GameRule.CameraLookHeight, 2f);
            }
            else if (Timer.Time <= 6)
            {
                clearImage2.ImageNum = 1;
                player.SetAnimation("win");
                camera.Target = CameraMotion.FollowMove(camera.Target, new Vector3(player.PState.Position.X, player.PState.Position.Y + GameRule.CameraClearHeight,
                                                                                            player.PState.Position.Z), 1.2f);
                camera.ReferenceTranslate = CameraMotion.FollowRotate(camera.ReferenceTranslate, GameRule.CameraDistante,
                                                                                            180 + player.PState.Rotate, 1.8f);
                camera.ReferenceTranslate = CameraMotion.FollowHeight(camera.ReferenceTranslate, GameRule.CameraClearHeight, 1.8f);
            }
            else if (Timer.Counting)
            {
                Timer.Stop();
                clearImage2.Stop();
                scene = Scene.GoToEnding;
            }
        }

        
        /// <summary>
        /// ゲームオーバー
        /// </summary>
        private void UpdateGameOver()
        {
            if (scene != Scene.Gameover)
            {
                return;
            }

            // For 4 s the camera follows the player at an angle taken from player.DieAngle; then
            // the menu opens with a red tint held at 0.2.
            if (Timer.Time < 4)
            {
                camera.Target = CameraMotion.FollowMove(camera.Target, new Vector3(player.PState.Position.X, player.PState.Position.Y + GameRule.CameraHeight,
                                                                                            player.PState.Position.Z), 1.2f);
                camera.ReferenceTranslate = CameraMotion.FollowRotate(camera.ReferenceTranslate, GameRule.CameraDistante,
                                                                                            160 + player.DieAngle, 1.8f);
            }
            else if (Timer.Counting)
            {
                Timer.Stop();
                gameover.Run(true, true);
                gameover.CurrentIndex = 0;
                selectFade.RegistEffect(Fade.FadeType.Out, Color.Red, TimeSpan.FromSeconds(1));
            }
            if (gameover.Enable)
            {
                if (selectFade.Alpha > 0.2f)
                {
                    selectFade.Stop();
                }

                if (gameover.IsEnter)
                {
                    gameover.Run(false, false);
                    selectFade.Restart(Fade.FadeType.In);
                    switch (gameover.CurrentIndex)
                    {
                        case 0:
                            // Retry reloads the same stage; cameraMoving stays true, so the
                            // flyover is skipped.
                            StageReset();
                            break;

                        case 1:
                            scene = Scene.GoToSelect;
                            break;

                        case 2:
                            scene = Scene.GoToTitle;
                            break;
                    }
                }
                else if (gameover.IsCancel)
                {
                    if (gameover.CurrentIndex == 2)
                    {
                        gameover.Run(false, false);
                        selectFade.Restart(Fade.FadeType.In);
                        scene = Scene.GoToTitle;
                    }
                    else
                    {
                        gameover.CurrentIndex = 2;
                    }
                }

                // With DieAngle d the target sits at (220 cos(d - 20), -220 sin(d - 20)) from the
                // player; for d = 20 that is (220, 0).
                camera.Target = CameraMotion.FollowMove(camera.Target,
                                                        new Vector3(player.PState.Position.X + 220 * (float)Math.Cos(MathHelper.ToRadians(-20 + player.DieAngle)),
                                                        player.PState.Position.Y + GameRule.CameraResultHeight,
                                                        player.PState.Position.Z + 220 * (float)Math.Sin(MathHelper.ToRadians(160 + player.DieAngle))), 1);
                camera.ReferenceTranslate = CameraMotion.FollowRotate(camera.ReferenceTranslate, GameRule.CameraResultDistante,
                                                                      140 + player.DieAngle, 1f);
                camera.ReferenceTranslate = CameraMotion.FollowHeight(camera.ReferenceTranslate, GameRule.CameraGameoverHeight, 1);

            }

            // Models keep updating in every part of the game-over sequence, behind the menu as
            // well.
            UpdateAllModel();
        }

        /// <summary>
        /// ゲームが終了した時に呼ばれる
        /// </summary>
        private void GoTo()
        {
            if (scene != Scene.GoToTitle && scene != Scene.GoToSelect && scene != Scene.GoToEnding)
            {
                return;
            }

            // The first frame in a GoTo scene starts a black fade out and returns; the ending uses
            // five times the usual fade time.
            if (!fade.IsFading())
            {
                if (scene != Scene.GoToEnding)
                {
                    fade.RegistEffect(Fade.FadeType.Out, Color.Black, TimeSpan.FromSeconds(GameRule.Screen_FadeTime));
                }
                else
                {
                    fade.RegistEffect(Fade.FadeType.Out, Color.Black, TimeSpan.FromSeconds(GameRule.Screen_FadeTime*5));
                }
                return;
            }

            // Once fully faded: drawing stops, all sound stops, this screen is disposed and the
            // next screen is added, either stage select, the title, or the ending video with a
            // title screen to follow it.
            if(fade.FinishFadeOut)
            {
                drawStart = false;

                GameSound.StopAll();
                Dispose();

                if (scene == Scene.GoToSelect)
                {

                    Game.Components.Add(new SelectScreen(Game));
                }

                else if (scene == Scene.GoToTitle)
                {
                    Game.Components.Add(new TitleScreen(Game, false));
                }
                else
                {
                    Game.Components.Add(new VideoComponent(Game, "Video\\ed", new TitleScreen(Game, true)));
                }
            }
        }

        /// <summary>
        /// カメラを更新する
        /// </summary>
        private void UpdateCamera()
        {
            // Three modes by scene. In None the camera either sits at a stage-specific offset from
            // the player or, if cameraMoving is set, snaps behind the player; in Ready it eases
            // toward the player; in every other scene it follows closely.
            if (scene == Scene.None)
            {
                if (!cameraMoving)
                {
                    // Each stage from 1 to 10 has its own start offset and viewing angle relative
                    // to player.Angle. The offset is added to the player position after the
                    // switch, so for stage 1 with the player at (100, 0, 200) the target is
                    // (12100, 2000, 18200).
                    switch (GameRule.StageNumber)
                    {
                        case 1:
                            camera.Target = new Vector3(12000, 2000, 18000);
                            camera.ReferenceTranslate = CameraMotion.FollowRotate(camera.ReferenceTranslate, GameRule.CameraDistante,
                                                                                      player.Angle + 150, 5);
                            break;


                        case 2:
                            camera.Target = new Vector3(-13000, 2000, -18000);
                            camera.ReferenceTranslate = CameraMotion.FollowRotate(camera.ReferenceTranslate, GameRule.CameraDistante,
                                                                                      player.Angle + 160f, 5);
                            break;
                        case 3:
                            camera.Target = new Vector3(-1000, 3500, -15000);
                            camera.ReferenceTranslate = CameraMotion.FollowRotate(camera.ReferenceTranslate, GameRule.CameraDistante,
                                                                                      player.Angle + 10f, 5);
                            break;
                        case 4:
                            camera.Target = new Vector3(1000, 3000, -12000);
                            camera.ReferenceTranslate = CameraMotion.FollowRotate(camera.ReferenceTranslate, GameRule.CameraDistante,
                                                                                      player.Angle - 30, 5);
                            break;
                        case 5:
                            camera.Target = new Vector3(4000, 4000, -25000);
                            camera.ReferenceTranslate = CameraMotion.FollowRotate(camera.ReferenceTranslate, GameRule.CameraDistante,
                                                                                      player.Angle - 160, 5);
                            break;
                        case 6:
                            camera.Target = new Vector3(-10000, 4000, -16000);
                            camera.ReferenceTranslate = CameraMotion.FollowRotate(camera.ReferenceTranslate, GameRule.CameraDistante,
                                                                                      player.Angle + 160, 5);
                            break;
                        case 7:
                            camera.Target = new Vector3(-2000, 2000, 20000);
                            camera.ReferenceTranslate = CameraMotion.FollowRotate(camera.ReferenceTranslate, GameRule.CameraDistante,
                                                                                      player.Angle + 170, 5);
                            break;
                        case 8:
                            camera.Target = new Vector3(18000, 3000, -6000);
                            camera.ReferenceTranslate = CameraMotion.FollowRotate(camera.ReferenceTranslate, GameRule.CameraDistante,
                                                                                      player.Angle - 90, 5);
                            break;
                        case 9:
                            camera.Target = new Vector3(-10000, 3000, 4000);
                            camera.ReferenceTranslate = CameraMotion.FollowRotate(camera.ReferenceTranslate, GameRule.CameraDistante,
                                                                                      player.Angle + 30, 5);
                            break;
                        case 10:
                            camera.Target = new Vector3(-15000, 4000, -16000);
                            camera.ReferenceTranslate = CameraMotion.FollowRotate(camera.ReferenceTranslate, GameRule.CameraDistante,
                                                                                      player.Angle + 60, 5);
                            break;
                    }
                    camera.Target += player.PState.Position;
                    camera.ReferenceTranslate = CameraMotion.FollowHeight(camera.ReferenceTranslate, GameRule.CameraLookHeight, 5);
                }
                else
                {
                    // The target snaps straight to the player and the rotation follows at speed
                    // 10, so after a retry the view starts behind the player.
                    camera.Target = new Vector3(player.PState.Position.X, player.PState.Position.Y + GameRule.CameraHeight,
                                                                                    player.PState.Position.Z);
                    camera.ReferenceTranslate = CameraMotion.FollowRotate(camera.ReferenceTranslate, GameRule.CameraDistante, player.Angle, 10);
                    camera.ReferenceTranslate = CameraMotion.FollowHeight(camera.ReferenceTranslate, GameRule.CameraLookHeight, 5);
                }

            }
            else if (scene == Scene.Ready)
            {

                // Beyond 1000 units the camera eases slowly (move 0.15, rotate 0.07), and within
                // it faster (0.3 for both); that is also the distance at which UpdateReady starts
                // the target image.
                if (Vector3.Distance(player.PState.Position, camera.Position) > 1000)
                {
                    camera.Target = CameraMotion.FollowMove(camera.Target, new Vector3(player.PState.Position.X, player.PState.Position.Y + GameRule.CameraHeight,
                                                                                            player.PState.Position.Z), 0.15f);
                    camera.ReferenceTranslate = CameraMotion.FollowRotate(camera.ReferenceTranslate, GameRule.CameraDistante, player.Angle, 0.07f);
                    camera.ReferenceTranslate = CameraMotion.FollowHeight(camera.ReferenceTranslate, GameRule.CameraLookHeight, 0.5f);
                }
                else
                {
                    camera.Target = CameraMotion.FollowMove(camera.Target, new Vector3(player.PState.Position.X, player.PState.Position.Y + GameRule.CameraHeight,
                                                                                            player.PState.Position.Z), 0.3f);
                    camera.ReferenceTranslate = CameraMotion.FollowRotate(camera.ReferenceTranslate, GameRule.CameraDistante, player.Angle, 0.3f);
                    camera.ReferenceTranslate = CameraMotion.FollowHeight(camera.ReferenceTranslate, GameRule.CameraLookHeight, 0.5f);
                }
            }
            else
            {
                // Main, Pause and the result scenes use the close follow; the result steps then
                // override Target and ReferenceTranslate with their own shots.
                camera.Target = CameraMotion.FollowMove(camera.Target, new Vector3(player.PState.Position.X, player.PState.Position.Y + GameRule.CameraHeight,
                                                                                            player.PState.Position.Z), 3);

                camera.ReferenceTranslate = CameraMotion.FollowRotate(camera.ReferenceTranslate, GameRule.CameraDistante, player.Angle, 1.8f);
                camera.ReferenceTranslate = CameraMotion.FollowHeight(camera.ReferenceTranslate, GameRule.CameraLookHeight, 2);
            }
        }

        /// <summary>
        /// 全てのデータを更新
        /// </summary>
        private void UpdateAllModel()
        {
            // The player model is told whether play is live (scene Main) along with the paint
            // values. View and projection are copied into locals because bManager takes them by
            // ref.
            player.UpdateModel(scene == Scene.Main,countAttack.PaintRate, countAttack.PaintChance);
            enemy.UpdateModel();
            itemBall.UpdateModel();

            Matrix view = camera.View;
            bManager.SetView(ref view);
            Matrix projection = camera.Projection;
            bManager.SetProjection(ref projection);

            // The sky is kept centred on the camera.
            sky.Update(camera.Position);
        }

        /// <summary>
        /// 描画に必要な情報を更新するメソッド
        /// </summary>
        /// <param name="gameTime"></param>
        private void UpdataRenderData(GameTime gameTime)
        {
            // The lists are cleared first so each actor's entries are added fresh for this frame.
            renderData.ClearListData();

            player.UpdataRenderData(renderData);
            enemy.UpdataRenderData(renderData);
            itemBall.UpdataRenderData(renderData);
            fieldModel.UpdataRenderData(renderData);
            sky.UpdataRenderData(renderData);


            // Camera values are copied into a separate CameraData that the renderer receives
            // through renderData.
            Renderer.CameraData cameraData = new Renderer.CameraData();
            cameraData.FieldOfView = camera.FieldOfView;
            cameraData.AspectRatio = camera.AspectRatio;
            cameraData.NearPlaneDistance = camera.NearPlaneDistance;
            cameraData.FarPlaneDistance = camera.FarPlaneDistance;
            cameraData.View = camera.View;
            cameraData.Projection = camera.Projection;
            cameraData.Position = camera.Position;


            renderData.SetCameraData(cameraData);

            Renderer.TagGameData tagGameData = renderData.TagGameData;
            float dayFade;
            // dayFade is 1 in full day and 0 at night, and follows the time rate in the
            // transitions: in InNight with a rate of 0.25 it is 1 - 0.25 = 0.75.
            switch (TimeManager.Day)
            {
                case TimeManager.DayState.Daytime:
                    dayFade = 1f;
                    break;

                case TimeManager.DayState.Night:
                    dayFade = 0f;
                    break;

                case TimeManager.DayState.InDaytime:
                    dayFade = TimeManager.GetTimeRate();
                    break;

                case TimeManager.DayState.InNight:
                    dayFade = 1 - TimeManager.GetTimeRate();
                    break;

                default:
                    dayFade = 0f;
                    break;
            }
            // The Day flag changes only at full day or full night; during InDaytime and InNight it
            // keeps its previous value.
            if (TimeManager.Day == TimeManager.DayState.Daytime)
            {
                tagGameData.Day = true;
            }
            if (TimeManager.Day == TimeManager.DayState.Night)
            {
                tagGameData.Day = false;
            }
            tagGameData.DayFade = dayFade;

            


            renderData.SetTagGameData(tagGameData);

            // renderManager also receives the raw time rate and the paint rate, and BeatFunction
            // runs on frames where TimeManager.IsPlayBeat is true.
            renderManager.Updata(renderData, TimeManager.GetTimeRate(), countAttack.PaintRate);

            if (TimeManager.IsPlayBeat())
            {
                renderManager.BeatFunction();
            }
        }

        /// <summary>
        /// BGMを昼と夜に切り替える
        /// </summary>
        private void UpdateMusic()
        {
            // Same mapping as dayFade, so the two volumes always add up to 1: in InDaytime with a
            // rate of 0.25 the day track plays at 0.25 and the night track at 0.75. A Day value
            // outside these cases leaves the volumes unchanged.
            switch (TimeManager.Day)
            {
                case TimeManager.DayState.Daytime:
                    SoundManager.SetVolume("bgm_day", 1);
                    SoundManager.SetVolume("bgm_night", 0);
                    break;

                case TimeManager.DayState.Night:
                    SoundManager.SetVolume("bgm_day", 0);
                    SoundManager.SetVolume("bgm_night", 1);
                    break;

                case TimeManager.DayState.InDaytime:
                    SoundManager.SetVolume("bgm_day", TimeManager.GetTimeRate());
                    SoundManager.SetVolume("bgm_night", 1-TimeManager.GetTimeRate());
                    break;

                case TimeManager.DayState.InNight:
                    SoundManager.SetVolume("bgm_day", 1 - TimeManager.GetTimeRate());
                    SoundManager.SetVolume("bgm_night", TimeManager.GetTimeRate());
                    break;
            }
        }

        

        /// <summary>
        /// メインゲームの状態
        /// </summary>
        private enum Scene
        {
            /// <summary>
            /// Ready covers the flyover and the target image, Main is play, Clear and Clear2 are
            /// the result sequences (Clear2 for the last stage), the three GoTo values fade out and
            /// leave the screen, and None waits to start after a load.
            /// </summary>
            Ready,
            Main,
            Pause,
            Clear,
            Clear2,
            Gameover,
            GoToSelect,
            GoToTitle,
            GoToEnding,
            None
        }
    }
}
