/*
 * Shows a result banner that slides down from above the window and comes to rest near the top.
 * SetImage must run first: it loads both textures and stores the size that Start uses to place the
 * rectangle. Update then moves the rectangle each frame until Finished turns true. Draw paints one
 * of the two textures, chosen by ImageNum, for as long as the slide is started.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace TagGame
{
    /// <summary>
    /// 画面上から下に飛んでくる画像を扱うクラス
    /// 現在はResultシーンでの結果表示に使うように実装してるよ
    /// </summary>
    class MoveImage : DrawableGameComponent
    {
        //描画を行うSpriteBatch
        SpriteBatch spriteBatch;
        //オオカミ側の勝利画像
        Texture2D texture;
        //人間側の勝利画像
        Texture2D texture2;
        //画像のサイズを保存する変数
        Point textureSize;
        //画像を写す四角
        Rectangle rect;
        //飛んでくるかどうかを管理するフラグ
        bool start;
        //表示する画像番号を取得・セットするプロパティ
        public int ImageNum
        {
            get { return imageNum; }
            set { imageNum = value; }
        }
        int imageNum;

        //飛んでくる動作が完了したかどうかを確認するプロパティ
        public bool Finished
        {
            get;
            private set;
        }

        //コンストラクタ
        public MoveImage(Game game)
            : base(game)
        {
            // The largest DrawOrder makes this component draw after any component with a smaller
            // DrawOrder, so the banner sits on top.
            DrawOrder = int.MaxValue;
        }

        //画像を読み込む。Startの前にこれを呼ばないと動かないので注意。
        public void SetImage(Point textureSize)
        {
            // Only this stored size sets the drawn rectangle, so both textures are stretched to it
            // rather than drawn at their own sizes.
            this.textureSize = textureSize;

            //勝利画像を読み込む
            texture = Game.Content.Load<Texture2D>("Image\\Result\\result_3");
            texture2 = Game.Content.Load<Texture2D>("Image\\Result\\result_1");
        }

        /// <summary>
        /// Each call restarts the slide from above the window, even if an earlier slide had already
        /// finished.
        /// </summary>
        public void Start()
        {
            //飛ばす
            start = true;
            //飛び終わった状態を解除する
            Finished = false;
            //初期の位置を作る。ウィンドウの横の中心で上にテクスチャの高さいっぱい行ったとこ
            rect = new Rectangle(GameRule.WindowWidth / 2 - textureSize.X / 2, -textureSize.Y, textureSize.X, textureSize.Y);
        }

        /// <summary>
        /// Update and Draw both return early while stopped, so the banner disappears; Finished
        /// keeps its last value.
        /// </summary>
        public void Stop()
        {
            //飛ばすのを止める
            start = false;
        }

        protected override void LoadContent()
        {
            //spriteBatchを作成
            spriteBatch = new SpriteBatch(GraphicsDevice);

            base.LoadContent();
        }

        protected override void UnloadContent()
        {
            //spriteBatchを開放
            if (spriteBatch !=null)
            {
                spriteBatch.Dispose();
                spriteBatch = null;
            }

            base.UnloadContent();
        }

        /// <summary>
        /// Example with a height of 200: Y starts at -200 and reaches 48 after 31 updates. It
        /// overshoots to 56 on the 32nd update and is snapped back to 50 on the 33rd, which also
        /// sets Finished.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            //飛ばしていないか飛び終えた場合処理を終了
            if (!start || Finished)
            {
                return;
            }

            //座標条件が満たされていない時
            if (rect.Y < 50)
            {
                //移動する
                rect.Y += 8;
            }
            else
            {
                //好きなとこにセットして終了
                rect.Y = 50;
                Finished = true;
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            //飛ばしてない場合処理を終了
            if (!start)
            {
                return;
            }

            //描画を開始
            spriteBatch.Begin();
            //画像番号が0の時はオオカミ側描画
            if (imageNum == 0)
            {
                spriteBatch.Draw(texture, rect, Color.White);
            }
            //1の時は人間側描画
            else
            {
                // Any ImageNum other than 0 selects the second texture.
                spriteBatch.Draw(texture2, rect, Color.White);
            }
            //描画を終了
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
