/*
 * Drives a full-screen sonar overlay. SonarFunction marks it playing. Updata keeps it running only
 * while some object in the render data is flagged SonarFind, and each time recomputes the overlay
 * alpha from the time rate and the paint rate. SonarDraw stretches a texture over the whole
 * viewport, tinted by that alpha. When no object carries the flag, playing turns off and the alpha
 * returns to 255.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace Renderer
{
    /// <summary>
    /// ソナーを鬼側で見れるようにする
    /// </summary>
    class Sonar
    {
        /// <summary>
        /// フェードの始まりと終わり
        /// </summary>
        const float sonarFadeStart = 255;
        const float sonarFadeEnd = 0;

        /// <summary>
        /// 実行中
        /// </summary>
        public bool IsPlaying { get; set; }

        //フェードのアルファ値
        private float sonarAlpha = sonarFadeStart;

        private GraphicsDevice device;

        //ソナーの再生時間
        private float sonarFadeTime;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="device">画面位置を調べる</param>
        public Sonar(GraphicsDevice device)
        {
            this.device = device;
            Reset();
        }

        /// <summary>
        /// ソナーが消えるのを
        /// </summary>
        private void SonarFade(float timeRate, float paintRate)
        {
            // Alpha stays at 255 until timeRate comes within 0.1 of paintRate/10, then falls
            // linearly. Example: paintRate 5 gives paint 0.5. timeRate 0.3 leaves a margin of 0.2,
            // so alpha is 255. timeRate 0.45 gives 255 × 0.05 / 0.1 = 127.5. timeRate 0.55 gives a
            // negative value that is clamped below.
            float paint = paintRate / 10.0f;
            
            if (paint - timeRate - 0.1f > 0)
            {
                sonarAlpha = sonarFadeStart;
            }
            else
            {
                sonarAlpha = sonarFadeStart * ((paint - timeRate) / 0.1f);
            }

            // Past the fade point the formula goes negative; clamping keeps the colour channels
            // within 0..255.
            if (sonarAlpha < 0)
            {
                sonarAlpha = 0;
            }
           
                

        }


        /// <summary>
        /// 初期データに戻す
        /// </summary>
        private void Reset()
        {
            sonarAlpha = sonarFadeStart;
        }

        /// <summary>
        /// ソナー開始
        /// </summary>
        /// <param name="paintRate"></param>
        public void SonarFunction(float paintRate)
        {
            // Calling again while already playing leaves the current alpha untouched. Only
            // Updata's reset path turns playing off.
            if (!IsPlaying)
            {
                IsPlaying = true;
            }

            this.sonarFadeTime = paintRate;
        }

        /// <summary>
        /// 更新
        /// </summary>
        public void Updata(RenderData renderData, float timeRate, float paintRate)
        {
            if (IsPlaying)
            {

                bool sonar = false;

                // A single flagged object keeps the overlay alive. Every entry is scanned even
                // after one is found.
                foreach (var d in renderData.ObjectDataList.Keys)
                {
                    if (renderData.ObjectDataList[d].SonarFind)
                    {
                        sonar = true;
                    }
                }

                if (sonar)
                {
                    SonarFade(timeRate, paintRate);
                }
                else
                {
                    // Playing stops as soon as no object is flagged, so the next SonarFunction
                    // call starts again from full alpha.
                    IsPlaying = false;
                    Reset();

                }
            }
        }


        /// <summary>
        /// 描画
        /// </summary>
        public void SonarDraw(SpriteBatch spriteBatch, Texture2D texture)
        {
            // Nothing here checks IsPlaying, so the caller decides when the overlay is drawn.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            // Truncation toward zero: 127.5 draws as 127. All four channels share the value, so
            // under alpha blending the texture darkens and fades out together.
            int alpha = (int)sonarAlpha;
            spriteBatch.Draw(texture, 
                new Rectangle(0, 0, device.Viewport.Width, device.Viewport.Height),
                new Color(alpha, alpha, alpha, alpha));
            
            spriteBatch.End();
        }
    }
}
