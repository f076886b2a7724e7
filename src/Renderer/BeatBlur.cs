/*
 * Plays a short pulse as two full-screen copies of a texture that grow and fade together.
 * BeatFunction resets both layers and sets IsPlaying. Each Updata call then advances the layers
 * one step until both have faded, and at that point it clears their flags and turns IsPlaying off.
 * Beat draws every layer that has not yet finished.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Renderer
{
    class BeatBlur
    {
        

        /// <summary>
        /// Updata does nothing while this is false.
        /// </summary>
        public bool IsPlaying { get; set; }


        /// <summary>
        /// ブラーの構造体
        /// </summary>
        public struct OneBeat
        {
            public float Scale { get; set; }
            public float Alpha { get; set; }
            /// <summary>
            /// True once a layer's alpha has reached endAlpha. Beat skips such a layer and Updata
            /// stops moving it.
            /// </summary>
            public bool Clear { get; set; }
        }

        //スケール,アルファの初期値と終値
        private const float startScale = 1;
        /// <summary>
        /// Only its difference from startScale is used, to size the growth per step. Layers grow
        /// past this value.
        /// </summary>
        private const float endScale = 1.025f;

        private const float startAlpha = 120;
        private const float endAlpha = 0;

        //スケール，アルファの変化速度
        private const float beatSpeed = 50;

        //ブラーの枚数
        private const int BlurCount = 2;

        //ブラーを格納
        OneBeat[] oneBeat = new OneBeat[BlurCount];


        

        //デバイス用変数
        GraphicsDevice device;


        /// <summary>
        /// ビートエフェクトを行います。コンストラクタ
        /// </summary>
        /// <param name="device">ビートエフェクトで使われるグラフィックデバイス</param>
        public BeatBlur(GraphicsDevice device)
        {
            
            //ブラーの初期化
            this.device = device;

            Reset();
        }


        /// <summary>
        /// Returns every layer to scale 1 and alpha 120 and marks it unfinished.
        /// </summary>
        private void Reset()
        {
            for (int i = 0; i < oneBeat.Length; i++)
            {
                //スケールとアルファの初期化
                oneBeat[i].Scale = startScale;
                oneBeat[i].Alpha = startAlpha;

                oneBeat[i].Clear = false;
            }
        }

        /// <summary>
        /// ブラー状態値の更新を行います
        /// </summary>
        public void Updata()
        {
            if (IsPlaying)
            {
                //状態の更新
                int clear = 0;
                // clear counts finished layers seen so far in this pass. When both layers finish
                // in the same call, the stop is taken on the following call, when i reaches the
                // second layer.
                for (int i = 0; i < oneBeat.Length; i++)
                {
                    if(oneBeat[i].Clear)
                    {
                        clear++;
                    }

                    if (clear >= BlurCount)
                    {

                        for (int j = 0; j < oneBeat.Length; j++)
                        {
                            oneBeat[j].Clear = false;
                        }
                        IsPlaying = false;
                        return;
                    }

                    //スケールを大きくしていく
                    //スピード調整定数
                    float ratio = 0.02f;
                    //スケールの増加量
                    float addScale = (endScale - startScale)*ratio;
                    // Each step lowers alpha by 120 * 0.02 = 2.4, so a layer fades out in about 50
                    // steps. Scale grows by 0.0005 * (i + 2), which ends near 1.05 for layer 0 and
                    // 1.075 for layer 1.
                    float addAlpha = (endAlpha - startAlpha)*ratio;


                    //透明度を下げていく
                    if (!oneBeat[i].Clear)
                    {
                        oneBeat[i].Scale += addScale * (i+2);
                        oneBeat[i].Alpha += addAlpha;
                    }

                    // A faded layer is restored and flagged, so it stays hidden until the next
                    // Reset.
                    if (oneBeat[i].Alpha <= endAlpha)
                    {
                        oneBeat[i].Scale = startScale;
                        oneBeat[i].Alpha = startAlpha;

                        oneBeat[i].Clear = true;
                    }
                }
            }
        }





        /// <summary>
        /// ビートを描画するメソッド
        /// </summary>
        /// <param name="spriteBatch">描画スプライト用のクラス</param>
        /// <param name="texture">ブラーに使う画像</param>
        public void Beat(SpriteBatch spriteBatch, Texture2D texture)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            for (int i = 0; i < oneBeat.Length; i++)
            {
                if (!oneBeat[i].Clear)
                {
                    //中心座標
                    Vector2 center = new Vector2(texture.Width * 0.5f, texture.Height * 0.5f);

                    //スケール
                    Vector2 scale = new Vector2((float)device.Viewport.Width / texture.Width, (float)device.Viewport.Height / texture.Height) * oneBeat[i].Scale;

                    // The origin is at the texture centre, so the layer grows evenly on all sides.
                    // All four channels carry the alpha, so colour and opacity fall by the same
                    // fraction under AlphaBlend, e.g. 120/255 ≈ 47%.
                    spriteBatch.Draw(texture, new Vector2(device.Viewport.Width * 0.5f, device.Viewport.Height * 0.5f),
                            null, new Color((int)oneBeat[i].Alpha, (int)oneBeat[i].Alpha, (int)oneBeat[i].Alpha, (int)oneBeat[i].Alpha),
                            0, center, scale, SpriteEffects.None, 0
                            );
                }
            }

            spriteBatch.End();
        }

        /// <summary>
        /// ビートの開始
        /// </summary>
        public void BeatFunction()
        {
            IsPlaying = true;
            Reset();
        }
    }
}
