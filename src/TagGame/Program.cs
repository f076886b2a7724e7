using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace TagGame
{
    /// <summary>
    /// ゲーム起動する処理
    /// </summary>
    public class Startup : Game
    {
        GraphicsDeviceManager graphics;

        //搭載モデルの本体、すべてのオブジェクトオリジナルがここに集まっている
        public static Fenvarex.BMManager  bManager;

        // The screens' loading threads add and remove components. Each such change, the Game's own
        // handling included (the component's Initialize and its place in the update and draw lists),
        // runs under the Components lock, which Update and Draw hold while they work through the lists.
        readonly Thread mainThread = Thread.CurrentThread;
        bool lockingLoaders;

        public Startup()
        {
            // The Game subscribes its own handlers after Initialize: LockForLoader, subscribed here,
            // runs before them, and UnlockForLoader, subscribed in BeginRun, after them.
            Components.ComponentAdded += LockForLoader;
            Components.ComponentRemoved += LockForLoader;

            //グラフィックデバイスの管理
            graphics = new GraphicsDeviceManager(this);
            
            //コンテンツパスの設定
            Content.RootDirectory = "Content";

            //ゲームのウィンドウサイズを決定
            graphics.PreferredBackBufferWidth = GameRule.WindowWidth;
            // The back buffer matches GameRule's size, which FindMarker uses for screen edges.
            graphics.PreferredBackBufferHeight = GameRule.WindowHeight;
        }


        /// <summary>
        /// 初期化メソッド
        /// 各クラスのインスタンスを作成する。
        /// グラフィックデバイスの初期化やコンテンツの読み込みは、
        /// Initializeメソッドから呼び出されるLoadContentメソッドで行われる
        /// </summary>
        protected override void Initialize()
        {
            Libraries.InputManager.Initialize();
            Libraries.SoundManager.Initialize(@"Content\Sound","TagGame");
            
            //ビットマップキャラクター用キャラ管理
            uint memSize = 2 * 1024 * 1024; // ビットマップキャラクターのDrawを合成する割り当てメモリ量(デフォルトは128K)
            // Created before base.Initialize, which initializes the components added below.
            bManager = new Fenvarex.BMManager(GraphicsDevice, Content, "BM/data", memSize, false);
            BishamonLoader.Restore(bManager);

            Components.Add(new TitleScreen(this,true));

            this.Window.Title = "10動説";
            base.Initialize();
        }

        protected override void Dispose(bool disposing)
        {
            // The sound manager is released before the game's own disposal.
            Libraries.SoundManager.Dispose();
            // A disposed component leaves Components (stubs/XnaComponents.cs), so a copy is disposed.
            if (disposing)
            {
                foreach (IGameComponent component in new List<IGameComponent>(Components))
                {
                    ((IDisposable)component).Dispose();
                }
            }
            base.Dispose(disposing);
        }

        protected override void BeginRun()
        {
            // A change made before this has no UnlockForLoader after it, so it is left unlocked.
            if (!lockingLoaders)
            {
                Components.ComponentAdded += UnlockForLoader;
                Components.ComponentRemoved += UnlockForLoader;
                lockingLoaders = true;
            }
            base.BeginRun();
        }

        void LockForLoader(object sender, GameComponentCollectionEventArgs e)
        {
            if (lockingLoaders && Thread.CurrentThread != mainThread)
                Monitor.Enter(Components);
        }

        void UnlockForLoader(object sender, GameComponentCollectionEventArgs e)
        {
            if (Thread.CurrentThread != mainThread && Monitor.IsEntered(Components))
                Monitor.Exit(Components);
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        /// <param name="gameTime">実行時刻を格納</param>
        protected override void Update(GameTime gameTime)
        {
            // A loading thread may hold the lock while it waits for the main thread to make its
            // textures, so the main thread never waits for the lock: it leaves the frame's update
            // to the next frame (BeginDraw does the same for its drawing).
            if (!Monitor.TryEnter(Components))
                return;

            // Input and sound update before base.Update, so components see this frame's input.
            Libraries.InputManager.Update();
            
            Libraries.SoundManager.Update(gameTime);

            // Components end the game through this flag, which is checked once per frame.
            if(GameRule.Exit)
            {
                Exit();
            }

            base.Update(gameTime);
            Monitor.Exit(Components);
        }

        /// <summary>
        /// 描画処理です
        /// </summary>
        /// <param name="gameTime">実行時刻を格納</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
        }

        protected override bool BeginDraw()
        {
            return Monitor.TryEnter(Components);
        }

        protected override void EndDraw()
        {
            Monitor.Exit(Components);
            base.EndDraw();
        }

    }

    static class Program
    {
        static void Main(string[] args)
        {
            // The game is disposed once Run returns.
            using (Startup game = new Startup())
            {
                game.Run();
            }
        }
    }

}
