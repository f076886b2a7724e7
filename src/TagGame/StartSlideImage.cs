/*
 * Shows a banner with a two-digit number that slides down from above the window. It then holds
 * while an enlarged, fading copy of the digits grows outward, and finally fades away. SetImage
 * must run before Start, because Start positions the banner from textureSize and Draw uses the
 * loaded textures. Update and Draw do nothing once Finished is set, whether by the fade, by Stop
 * or by Init.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TagGame
{
    class StartSlideImage : DrawableGameComponent
    {
        SpriteBatch spriteBatch;// 描画用

        Texture2D texture;
        Texture2D[] number;
        Point textureSize;
        Rectangle rect;
        float alpha;
        /// <summary>
        /// The number shown. Only 0 to 99 map to digit textures, since the tens index is the
        /// integer part divided by 10.
        /// </summary>
        float count;
        /// <summary>
        /// Fades from 1 by 0.01 per frame once the banner rests, so the growing copy lasts about
        /// 100 frames.
        /// </summary>
        float shadowAlpha;
        /// <summary>
        /// Slide step, which grows by 2 each frame. Steps of 2, 4, 6 and so on move the banner
        /// n(n+1) after n frames.
        /// </summary>
        float slideAccel;

        // こちらのほうが状態管理が容易であろうということで
        public bool Starting { get; private set; }

        public bool Finished { get; private set; }

        public StartSlideImage(Game game)
            : base(game)
        {
            // ゲーム中一番上に表示させるように調整しました
            DrawOrder = int.MaxValue;
            Finished = false;
        }

        public void SetImage(Point textureSize)
        {
            this.textureSize = textureSize;
            texture = Game.Content.Load<Texture2D>("Image\\UI\\target_01a");
            number = new Texture2D[10];
            for (int i = 0; i < number.Length; i++)
            {
                number[i] = Game.Content.Load<Texture2D>("Image\\UI\\target_number_" + i);
            }
        }

        /// <summary>
        /// タイトル文字の表示を開始
        /// </summary>
        public void Start(int height, float targetNum)
        {
            // Places the banner just above the top edge, horizontally centred, and resets the
            // slide and both fades.
            Finished = false;
            Starting = true;
            rect = new Rectangle(GameRule.WindowWidth / 2 - textureSize.X / 2,
                                -textureSize.Y, textureSize.X, textureSize.Y);
            alpha = 1.0f;
            count = targetNum;
            shadowAlpha = 1.0f;
            slideAccel = 0;
        }

        /// <summary>
        /// タイトル文字の表示を終了
        /// </summary>
        public void Stop()
        {
            Finished = true;
        }

        // 2013/11/10 完了した状態でスタートさせたくないときに使う
        public void Init()
        {
            // Unlike Stop, this also clears Starting.
            Finished = true;
            Starting = false;
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            base.LoadContent();
        }

        protected override void UnloadContent()
        {
            if (spriteBatch != null)
            {
                spriteBatch.Dispose();
                spriteBatch = null;
            }
            base.UnloadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // The banner slides until its top edge reaches or passes the vertically centred
            // position. Because the steps grow, the last step can overshoot, and the banner stays
            // where that step left it.
            if (Finished == true) return;

            //  画像位置がウィンドウの縦幅の半分を超えるまでは画像を表示
            if (rect.Y < GameRule.WindowHeight / 2 - rect.Height / 2)
            {
                //  スライドスピードを徐々に加速させる
                slideAccel += 2.0f;
                //  条件式を満たすまで、画像を少しずつY軸方向にスライドさせる
                rect.Y += (int)slideAccel;
            }
            else
            {
                //  画像のシャドウを徐々に薄くする
                shadowAlpha -= 0.01f;
            }

            // The banner fades by 0.03 per frame only after the shadow is gone, which takes about
            // 34 frames. Finished is set on the frame after alpha reaches 0.
            if (alpha <= 0)
            {
                //  画像を完全に表示した後
                Finished = true;
            }
            else if (shadowAlpha <= 0)
            {
                //  シャドウを消えた時
                //  画像を徐々に薄くする
                alpha -= 0.03f;
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            if (Finished == true) return;

            spriteBatch.Begin();
            spriteBatch.Draw(texture, rect, Color.White * alpha);
            // Each digit is 13% of the banner width wide and 70% of the banner height tall.
            float digitWidth = rect.Width * 0.13f;
            float digitHeight = rect.Height * 0.7f;
            // The tens and ones digits sit at 9% and 24% of the banner width, vertically centred.
            spriteBatch.Draw(number[(int)count / 10],
                new Rectangle((int)(rect.X + rect.Width * 0.09f),
                    (int)(rect.Y + rect.Height / 2 - digitHeight / 2), (int)digitWidth, (int)digitHeight), Color.White * alpha);
            spriteBatch.Draw(number[(int)count % 10],
                new Rectangle((int)(rect.X + rect.Width * 0.24f),
                    (int)(rect.Y + rect.Height / 2 - digitHeight / 2), (int)digitWidth, (int)digitHeight), Color.White * alpha);
            if (shadowAlpha < 1.0f && shadowAlpha > 0)
            {
                const float expand = 0.5f;
                // The copy grows as the shadow fades: scale 1 at shadowAlpha 1, 1.25 at 0.5, and
                // near 1.5 at the end. Shifting it left by half the growth keeps each copy centred
                // on its digit.
                float scale = expand * (1 - shadowAlpha) + 1;
                float grownWidth = digitWidth * scale;
                float grownHeight = digitHeight * scale;
                spriteBatch.Draw(number[(int)count / 10],
                    new Rectangle((int)(rect.X + rect.Width * 0.09f - (grownWidth - digitWidth) / 2.0f),
                        (int)(rect.Y + rect.Height / 2 - grownHeight / 2), (int)grownWidth, (int)grownHeight), Color.White * shadowAlpha);
                spriteBatch.Draw(number[(int)count % 10],
                    new Rectangle((int)(rect.X + rect.Width * 0.24f - (grownWidth - digitWidth) / 2.0f),
                        (int)(rect.Y + rect.Height / 2 - grownHeight / 2), (int)grownWidth, (int)grownHeight), Color.White * shadowAlpha);
            }
            spriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
