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

        public Startup()
        {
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
                foreach (IGameComponent component in new System.Collections.Generic.List<IGameComponent>(Components))
                    (component as System.IDisposable)?.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        /// <param name="gameTime">実行時刻を格納</param>
        protected override void Update(GameTime gameTime)
        {
            // Input and sound update before base.Update, so components see this frame's input.
            Libraries.InputManager.Update();
            
            Libraries.SoundManager.Update(gameTime);

            // Components end the game through this flag, which is checked once per frame.
            if(GameRule.Exit)
            {
                Exit();
            }

            base.Update(gameTime);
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
