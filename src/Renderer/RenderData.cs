/*
 * Gathers per-frame render inputs in one place: named object data, the camera, a list of lights,
 * named render targets and textures, a cube render target, and all-round and tag-game data. Named
 * entries use upsert methods that replace any existing value under the same key, lights are
 * appended without checks, and single values are overwritten. ClearListData, also run by Dispose,
 * empties the four collections but keeps the camera, cube target and the two data objects.
 * DrawDebug reads fixed render-target keys and one shadow map per light, so those must be
 * registered before it runs.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SkinnedModel;

namespace Renderer
{
    class RenderData
    {
        //モデルデータ
        private Dictionary<string, ObjectData> objectDataList;

        //カメラデータ
        private CameraData cameraData;

        //ライトデータ
        private List<LightData> lightDataList;

        //レンダーターゲット
        private Dictionary<string, RenderTarget2D> renderTargetList;

        //レンダーターゲットキューブ
        private RenderTargetCube renderTargetCubeData;

        //全周視野
        private AllRoundData allRoundData;

        //鬼ごっこ
        private TagGameData tagGameData;

        //テクスチャ
        private Dictionary<string, Texture2D> textrueList;

        public void DrawDebug(GraphicsDevice device, SpriteBatch spriteBatch, SpriteFont font)
        {
            // Line spacing for the debug text: the camera position is drawn at y = 15 and the
            // target at y = 30.
            float linePos = 15.0f;
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            // The 200×120 thumbnails run right to left along the top edge: CurrentScene at the far
            // right, then PaintFind, then SonarFind. A missing key makes the dictionary indexer
            // throw KeyNotFoundException.
            spriteBatch.Draw(renderTargetList["CurrentScene"], new Rectangle(device.Viewport.Width - 200, 0 * 120, 200, 120), Color.White);
            spriteBatch.Draw(renderTargetList["PaintFind"], new Rectangle(device.Viewport.Width - 400, 0 * 120, 200, 120), Color.White);
            spriteBatch.Draw(renderTargetList["SonarFind"], new Rectangle(device.Viewport.Width - 600, 0 * 120, 200, 120), Color.White);
            // One shadow map per light, keyed ShadowMap0, ShadowMap1 and so on, stacked upward
            // from the bottom left; light 0 is drawn at Height - 120, light 1 at Height - 240.
            for(int i = 0; i < LightDataList.Count; i++) {
                spriteBatch.Draw(renderTargetList["ShadowMap" + i.ToString()], new Rectangle(0, device.Viewport.Height - 120 * (i + 1), 200, 120), Color.White);
            }
            spriteBatch.DrawString(font, string.Concat("cameraPosition = ", cameraData.Position), new Vector2(0.0f, linePos * 1.0f), Color.Red);
            spriteBatch.DrawString(font, string.Concat("cameraTarget = ", cameraData.Target), new Vector2(0.0f, linePos * 2.0f), Color.Red);
            spriteBatch.End();
        }
        //以下プロパティ

        public Dictionary<string, ObjectData> ObjectDataList
        {
            get { return objectDataList; }
        }
        public CameraData CameraData
        {
            get { return cameraData; }
        }
        public List<LightData> LightDataList
        {
            get { return lightDataList; }
        }
        public Dictionary<string, RenderTarget2D> RenderTargetList
        {
            get { return renderTargetList; }
        }
        public RenderTargetCube RenderTargetCubeData
        {
            get { return renderTargetCubeData; }
        }
        public AllRoundData AllRoundData
        {
            get { return allRoundData; }
        }
        public TagGameData TagGameData
        {
            get { return tagGameData; }
        }
        public Dictionary<string, Texture2D> TextrueList
        {
            get { return textrueList; }
        }

        // コンストラクタ
        public RenderData()
        {
            // The collections are created here, so their getters never return null; the camera,
            // cube target, all-round and tag-game data stay unset until their setters run.
            objectDataList = new Dictionary<string, ObjectData>();
            lightDataList = new List<LightData>();
            renderTargetList = new Dictionary<string, RenderTarget2D>();
            textrueList = new Dictionary<string, Texture2D>();
        }

        //消去
        public void Dispose()
        {
            // リストのクリア
            ClearListData();
        }

        //モデル情報の設定
        public void SetObjectData(string objectName, ObjectData objectData)
        {
            // Upsert: adds a new key or replaces the value under an existing one, so each name
            // maps to exactly one entry.
            if (!objectDataList.ContainsKey(objectName))
            {
                objectDataList.Add(objectName, objectData);
            }
            else
            {
                objectDataList[objectName] = objectData;
            }
        }

        //カメラ情報の設定
        public void SetCameraData(CameraData cameraData)
        {
            this.cameraData = cameraData;
        }

        //ライト情報の設定
        public void SetLightData(LightData lightData)
        {
            // Appended, not keyed: adding the same light twice gives two entries, and DrawDebug
            // then expects a ShadowMap key for each.
            lightDataList.Add(lightData);
        }

        //レンダーターゲット情報の設定
        public void SetRenderTarget(string textureName, RenderTarget2D texture)
        {
            // Same upsert rule as SetObjectData; registering a name such as ShadowMap0 again
            // replaces the earlier target in the dictionary.
            if (!renderTargetList.ContainsKey(textureName))
            {
                renderTargetList.Add(textureName, texture);
            }
            else
            {
                renderTargetList[textureName] = texture;
            }
        }

        //レンダーターゲットキューブ情報の設定
        public void SetRenderTargetCubeData(RenderTargetCube renderTargetCubeData)
        {
            this.renderTargetCubeData = renderTargetCubeData;
        }

        //全周視野情報の設定
        public void SetAllRoundData(AllRoundData allRoundData)
        {
            this.allRoundData = allRoundData;
        }

        //鬼ごっご情報の設定
        public void SetTagGameData(TagGameData tagGameData)
        {
            this.tagGameData = tagGameData;
        }

        //テクスチャ情報の設定
        public void SetTextrue(string textureName, Texture2D texture)
        {
            // Same upsert rule, applied to textures.
            if (!textrueList.ContainsKey(textureName))
            {
                textrueList.Add(textureName, texture);
            }
            else
            {
                textrueList[textureName] = texture;
            }
        }

        // 全リストをクリア
        public void ClearListData()
        {
            // After this, DrawDebug throws until CurrentScene, PaintFind and SonarFind are set
            // again; with no lights its shadow-map loop draws nothing.
            objectDataList.Clear();
            lightDataList.Clear();
            renderTargetList.Clear();
            textrueList.Clear();
        }
    }
}
