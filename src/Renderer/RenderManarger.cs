/*
 * Runs the renderer once per frame. Updata blends fog and ambient values by the day/night weight,
 * stores them in RenderData, and advances the spotlight, beat and sonar effects. Draw first
 * renders the offscreen targets, then lays the SkyBox target over a cleared screen and draws the
 * ordinary and reflective models. It then overlays the sonar, PaintFind and beat effects, each
 * taken from a render target looked up by name and used only when that key exists. The manager
 * disposes the device and content it was constructed with.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Renderer
{
    class RenderManarger
    {
        /// <summary>
        /// Supplied by the caller, but disposed by this class in Dispose.
        /// </summary>
        private GraphicsDevice device;
        private ContentManager content;
        private RenderTargetManager renderTargetManager;
        private SpriteBatch spriteBatch;

        //テスト用
        private const int TestSpotLightNum = 2;
        /// <summary>
        /// Created with TestSpotLightNum (two) spotlights, and receives DayFade before every
        /// update.
        /// </summary>
        private Luminous.LuminousManarger luminousManager;

        private BeatBlur beat;
        private Sonar sonar;

        //コンストラクタ
        public RenderManarger(GraphicsDevice device,ContentManager content)
        {
            this.device = device;
            this.content = content;

            // Both helpers are created on the given device and share it.
            this.renderTargetManager = new RenderTargetManager(this.device);
            this.spriteBatch = new SpriteBatch(this.device);

            //描画の初期化
            this.luminousManager = new Luminous.LuminousManarger(TestSpotLightNum);

            //ビートエフェクトの初期化
            beat = new BeatBlur(this.device);

            sonar = new Sonar(this.device);
        }

        /// <summary>
        /// コンテントを解放する関数
        /// </summary>
        public void Dispose()
        {
            //グラフィックデバイスの解放
            if (device != null)
            {
                // Disposes the device and content the caller handed in, so neither may be used
                // after this. Each field is set to null, so a second Dispose skips it.
                device.Dispose();
                device = null;
            }

            //コンテントの解放
            if (content != null)
            {
                content.Dispose();
                content = null;
            }

            //スプライトバッチの解放
            if (spriteBatch != null)
            {
                spriteBatch.Dispose();
                spriteBatch = null;
            }

            //レンダーターゲットマネージャーの解放
            if (renderTargetManager != null)
            {
                renderTargetManager.Dispose();
                renderTargetManager = null;
            }

            //スポットライト描画の解放
            if (this.luminousManager != null)
            {
                luminousManager.Dispose();
                luminousManager = null;
            }
        }
        
        /// <summary>
        /// ビートエフェクトを発動するメソッド
        /// </summary>
        public void BeatFunction()
        {
            // Only starts the effect. Updata advances it, and Draw applies it while IsPlaying is
            // true.
            beat.BeatFunction();
        }

        /// <summary>
        /// ソナーを発動するメソッド
        /// </summary>
        /// <param name="paintRate">塗りつぶすところの値を指定</param>
        public void SonarFunction(float paintRate)
        {
            // paintRate is passed through here and again on every Updata call.
            sonar.SonarFunction(paintRate);
        }

        /// <summary>
        /// 画面更新用メソッド
        /// </summary>
        /// <param name="renderData">描画用データ</param>
        public void Updata(RenderData renderData,float timeRate,float paintRate)
        {
            //対象範囲とエリアデータを取得
            TagGameData tagGameData = renderData.TagGameData;
            // Endpoint values: each one below is blended between its day and night version.
            Vector4 dayColor = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
            Vector4 nightColor = new Vector4(0.0f, 0.0f, 0.0f, 1.0f);
            Vector4 dayAmbientColor = new Vector4(0.03f, 0.03f, 0.0f, 1.0f);
            Vector4 nightAmbientColor = new Vector4(0.01f, 0.0f, 0.01f, 1.0f);
            float dayFogNear = 2500;
            float dayFogFar = 18000;
            float nightFogNear = 100;
            float nightFogFar = 1200;

            //ブレンドデータを求める
            Vector4 fogColor = dayColor * renderData.TagGameData.DayFade + nightColor * (1.0f - renderData.TagGameData.DayFade);
            Vector4 ambientColor = dayAmbientColor * renderData.TagGameData.DayFade + nightAmbientColor * (1.0f - renderData.TagGameData.DayFade);
            float fogNear = dayFogNear * renderData.TagGameData.DayFade + nightFogNear * (1.0f - renderData.TagGameData.DayFade);
            float fogFar = dayFogFar * renderData.TagGameData.DayFade + nightFogFar * (1.0f - renderData.TagGameData.DayFade);

            //算出したデータを格納
            AllRoundData allRoundData = new AllRoundData();
            allRoundData.AmbientColor = ambientColor;
            allRoundData.FogColor = fogColor;
            // Fog power is fixed at 1 and does not follow DayFade.
            allRoundData.FogPower = 1.0f;
            allRoundData.FogNear = fogNear;
            allRoundData.FogFar = fogFar;
            renderData.SetAllRoundData(allRoundData);
            // The TagGameData copy read at the start is stored back without changes.
            renderData.SetTagGameData(tagGameData);

            // DayFade is handed over before the spotlight update so that update uses this frame's
            // value.
            luminousManager.DayFade = renderData.TagGameData.DayFade;
            
            //分光器描画の更新
            luminousManager.Updata(renderData);

            //ビートエフェクト処理
            beat.Updata();

            //ソナー処理
            sonar.Updata(renderData,timeRate,paintRate);
        }

        /// <summary>
        /// 描画処理用メソッド
        /// </summary>
        /// <param name="renderData">描画用データ</param>
        public void Draw(RenderData renderData)
        {
            //ターゲットの描画
            renderTargetManager.DrawRenderTarget(renderData);

            //背景画像の描画
            device.Clear(Color.CornflowerBlue);
            this.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            // When present, the SkyBox target is stretched over the whole viewport as the
            // backdrop; without it, the CornflowerBlue clear shows.
            if (renderData.RenderTargetList.ContainsKey("SkyBox"))
            {
                spriteBatch.Draw(renderData.RenderTargetList["SkyBox"], new Rectangle(0, 0, device.Viewport.Width, device.Viewport.Height), Color.White);
            }
            // SpriteBatch changes device states such as depth; DrawAllModels resets them with
            // Restore before drawing any model.
            spriteBatch.End();

            //モデルの描画
            ModelDraw.DrawAllModels(this.device, renderData, renderData.CameraData);

            //リフレクトモデルの描画
            foreach (string key in renderData.ObjectDataList.Keys)
            {
                // Reflective objects are drawn in a second loop, after every model handled by
                // DrawAllModels.
                if (renderData.ObjectDataList[key].WaterEffect)
                {
                    ModelDraw.DrawModelRefrect(this.device, renderData, renderData.ObjectDataList[key]);
                }
            }

            //ソナー描画
            if (sonar.IsPlaying && renderData.RenderTargetList.ContainsKey("SonarFind"))
            {
                // Only drawn while the sonar is playing and its SonarFind target exists.
                sonar.SonarDraw(spriteBatch, renderData.RenderTargetList["SonarFind"]);
            }

            //PaintFindの描画
            this.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            // The PaintFind target is drawn over the full viewport with alpha blending whenever it
            // exists.
            if (renderData.RenderTargetList.ContainsKey("PaintFind"))
            {
                spriteBatch.Draw(renderData.RenderTargetList["PaintFind"], new Rectangle(0, 0, device.Viewport.Width, device.Viewport.Height), Color.White);
            }
            spriteBatch.End();

            //ビートエフェクトを掛ける
            if (beat.IsPlaying && renderData.RenderTargetList.ContainsKey("CurrentScene"))
            {
                // Applies the beat effect to the CurrentScene target while it is playing.
                beat.Beat(spriteBatch, renderData.RenderTargetList["CurrentScene"]);
            }       
        }         
    }
}
