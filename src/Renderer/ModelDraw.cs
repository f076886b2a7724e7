/*
 * Draws models described by ObjectData records through XNA effects, picking a named shader
 * technique for each kind of pass. The passes are sonar and paint highlights, shadow-map creation
 * and shadow-lit drawing, cube-map reflection, sky or alpha-texture drawing, and plain drawing.
 * Every draw method walks each mesh part, binds its vertex and index buffers, and sets the
 * technique and parameters on that part's effect. It then issues one indexed triangle-list draw
 * per effect pass. Camera, light, fog and day/night values come from the CameraData, LightData,
 * AllRoundData and TagGameData structs declared below.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Renderer
{
    /// <summary>
    /// Holds only static methods and no fields, so the only state it touches is the GraphicsDevice
    /// and the effects of the models passed in. Techniques and parameters set on an effect stay set
    /// after a method returns, so a later draw may see values left by an earlier one.
    /// </summary>
    class ModelDraw
    {
        /// <summary>
        /// デバイスの描画設定を元に戻すメソッド
        /// </summary>
        public static void Restore(GraphicsDevice device)
        {
            // AlphaBlend blends with premultiplied alpha, Default turns depth testing and depth
            // writing on, and CullCounterClockwise drops triangles wound counterclockwise on
            // screen.
            device.BlendState = BlendState.AlphaBlend;
            device.DepthStencilState = DepthStencilState.Default;
            device.RasterizerState = RasterizerState.CullCounterClockwise;
        }

        /// <summary>
        /// ソナーで見つけたモデルを描画するメソッド
        /// </summary>
        public static void DrawModelSonarFind(GraphicsDevice device, ObjectData objectData, CameraData cameraData)
        {
            // Objects not flagged for the sonar pass are skipped here, so a caller can pass every
            // object without filtering first.
            if (!objectData.SonarFind)
            {
                return;
            }

            // A model without geometry or bone transforms can't be drawn. The non-animated branch
            // indexes bones by each mesh's parent bone, so bones needs at least as many entries as
            // the model has bones.
            if (objectData.ModelData == null || objectData.bones == null)
            {
                return;
            }

            foreach (ModelMesh mesh in objectData.ModelData.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    // Each part may have its own buffers, so both are bound per part, right before
                    // that part's draw call.
                    device.SetVertexBuffer(part.VertexBuffer);
                    device.Indices = part.IndexBuffer;

                    Effect effect = part.Effect;
                    // The technique is looked up by name on the part's effect, so the model's
                    // effect has to define a technique called SonarRendering.
                    effect.CurrentTechnique = effect.Techniques["SonarRendering"];

                    // Animated models get the whole bone palette plus the camera's
                    // view-projection. ObjectData.World is not read on this branch, so any
                    // placement of the model has to be inside the bone matrices.
                    if (objectData.Animation)
                    {
                        effect.Parameters["Bones"].SetValue(objectData.bones);
                        effect.Parameters["ViewProjection"].SetValue(cameraData.View * cameraData.Projection);
                    }
                    else
                    {
                        // XNA matrices multiply row vectors from the left. A vertex is therefore
                        // moved by its mesh's parent bone first, then by the object's World, then
                        // by view and projection.
                        effect.Parameters["WorldViewProjection"].SetValue(objectData.bones[mesh.ParentBone.Index] * objectData.World * cameraData.View * cameraData.Projection);
                    }

                    // The frame parameters are only written when MaxImageNumber is nonzero. With
                    // zero, the effect keeps whatever ImageNumber and MaxImageNumber it held from
                    // an earlier draw.
                    if (objectData.MaxImageNumber != 0.0f)
                    {
                        effect.Parameters["MaxImageNumber"].SetValue(objectData.MaxImageNumber);
                        effect.Parameters["ImageNumber"].SetValue(objectData.ImageNumber);
                    }

                    foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                    {
                        pass.Apply();
                        // Each pass is applied before its draw so its shaders and states are
                        // active. VertexOffset is added to every index read from StartIndex, and
                        // PrimitiveCount triangles use three indices each.
                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.VertexOffset, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
                    }
                }
            }
        }

        /// <summary>
        /// ペイントで見つけたモデルを描画するメソッド
        /// </summary>
        public static void DrawModelPaintFind(GraphicsDevice device, ObjectData objectData, CameraData cameraData)
        {
            // Follows the same steps as the sonar pass, but is gated by PaintFind and selects the
            // PaintRendering technique.
            if (!objectData.PaintFind)
            {
                return;
            }

            if (objectData.ModelData == null || objectData.bones == null)
            {
                return;
            }

            foreach (ModelMesh mesh in objectData.ModelData.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    device.SetVertexBuffer(part.VertexBuffer);
                    device.Indices = part.IndexBuffer;

                    Effect effect = part.Effect;
                    // The effect must define a technique named PaintRendering.
                    effect.CurrentTechnique = effect.Techniques["PaintRendering"];

                    if (objectData.Animation)
                    {
                        effect.Parameters["Bones"].SetValue(objectData.bones);
                        effect.Parameters["ViewProjection"].SetValue(cameraData.View * cameraData.Projection);
                    }
                    else
                    {
                        effect.Parameters["WorldViewProjection"].SetValue(objectData.bones[mesh.ParentBone.Index] * objectData.World * cameraData.View * cameraData.Projection);
                    }

                    if (objectData.MaxImageNumber != 0.0f)
                    {
                        effect.Parameters["MaxImageNumber"].SetValue(objectData.MaxImageNumber);
                        effect.Parameters["ImageNumber"].SetValue(objectData.ImageNumber);
                    }

                    foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                    {
                        pass.Apply();
                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.VertexOffset, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
                    }
                }
            }
        }

        /// <summary>
        /// 影付きでモデルを描画する、またはシャドウマップを作成するメソッド
        /// </summary>
        public static void DrawModelShadow(GraphicsDevice device, RenderData renderData, ObjectData objectData, CameraData cameraData, LightData lightData, bool createShadowMap)
        {
            // Returns early for objects without the shadow flag even when called directly, not
            // only when reached through DrawAllModels.
            if (!objectData.ShadowEffectuse)
            {
                return;
            }

            if (objectData.ModelData == null || objectData.bones == null)
            {
                return;
            }

            //フォグの係数を求める
            float fogRange = renderData.AllRoundData.FogFar - renderData.AllRoundData.FogNear;
            // For a depth d, the pair is chosen so that x + y·d equals (FogFar − d) / (FogFar −
            // FogNear). With near 100 and far 1200 the range is 1100 and the pair is (1.0909,
            // −0.000909), which gives 1 at d = 100 and 0 at d = 1200. Equal near and far make the
            // range zero, and float division then yields infinities rather than an exception.
            Vector2 fogCoord = new Vector2(renderData.AllRoundData.FogFar / fogRange, -1.0f / fogRange);

            // One method serves both steps. With createShadowMap true it sets only the transforms
            // and LightViewProjection; otherwise it also sends lighting, fog and the shadow maps.
            string techniqueName = createShadowMap ? "CreateShadowMap" : "DrawWithShadowMap";

            foreach (ModelMesh mesh in objectData.ModelData.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    device.SetVertexBuffer(part.VertexBuffer);
                    device.Indices = part.IndexBuffer;

                    Effect effect = part.Effect;
                    // The effect must define both CreateShadowMap and DrawWithShadowMap, since
                    // either may be selected here.
                    effect.CurrentTechnique = effect.Techniques[techniqueName];

                    if (objectData.Animation)
                    {
                        if (objectData.bones != null)
                        {
                            effect.Parameters["Bones"].SetValue(objectData.bones);
                        }
                        effect.Parameters["ViewProjection"].SetValue(cameraData.View * cameraData.Projection);
                    }
                    else
                    {
                        // The non-animated branch also sends the world matrix on its own, which
                        // the animated branch does not.
                        effect.Parameters["World"].SetValue(objectData.bones[mesh.ParentBone.Index] * objectData.World);
                        effect.Parameters["WorldViewProjection"].SetValue(objectData.bones[mesh.ParentBone.Index] * objectData.World * cameraData.View * cameraData.Projection);
                    }

                    // lightData supplies the matrix of the light passed in by the caller; in the
                    // lit step, the matrices of the first two lights are sent as well.
                    effect.Parameters["LightViewProjection"].SetValue(lightData.ViewProjection);

                    if (!createShadowMap)
                    {
                        //シャドウマップが揃っていなければ描画しない
                        for (int i = 0; i < renderData.LightDataList.Count; i++)
                        {
                            if (!renderData.RenderTargetList.ContainsKey("ShadowMap" + i.ToString()))
                            {
                                return;
                            }
                        }

                        // Exactly two matrices are sent, taken from lights 0 and 1, so
                        // LightDataList needs at least two entries. The array's length also sets
                        // how many ShadowMapsN textures are bound below.
                        Matrix[] lightViewProjections = new Matrix[]
                        {
                            renderData.LightDataList[0].ViewProjection,
                            renderData.LightDataList[1].ViewProjection
                        };

                        // As in the highlight passes, the frame values are only written when
                        // MaxImageNumber is nonzero.
                        if (objectData.MaxImageNumber != 0.0f)
                        {
                            effect.Parameters["MaxImageNumber"].SetValue(objectData.MaxImageNumber);
                            effect.Parameters["ImageNumber"].SetValue(objectData.ImageNumber);
                        }

                        effect.Parameters["EyePosition"].SetValue(cameraData.Position);
                        effect.Parameters["LightDirection"].SetValue(lightData.Direction);
                        effect.Parameters["LightColor"].SetValue(lightData.Color);
                        effect.Parameters["LightViewProjections"].SetValue(lightViewProjections);

                        for (int i = 0; i < lightViewProjections.Length; i++)
                        {
                            // Render target ShadowMapN is bound to effect parameter ShadowMapsN;
                            // for example, ShadowMap1 goes to ShadowMaps1.
                            effect.Parameters["ShadowMaps" + i.ToString()].SetValue(renderData.RenderTargetList["ShadowMap" + i.ToString()]);
                        }

                        // Both flags are inverted from TagGameData's negative form, so the shader
                        // receives true when shadows or fog should be drawn.
                        effect.Parameters["ShadowFlag"].SetValue(!renderData.TagGameData.NoShadow);
                        effect.Parameters["FogFlag"].SetValue(!renderData.TagGameData.NoFog);
                        effect.Parameters["AmbientColor"].SetValue(renderData.AllRoundData.AmbientColor);
                        effect.Parameters["FogColor"].SetValue(renderData.AllRoundData.FogColor);
                        effect.Parameters["FogPower"].SetValue(renderData.AllRoundData.FogPower);
                        // FogCoord carries the pair computed before the loop; the same value is
                        // sent to every part.
                        effect.Parameters["FogCoord"].SetValue(fogCoord);
                        effect.Parameters["DayFade"].SetValue(renderData.TagGameData.DayFade);
                    }

                    foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                    {
                        pass.Apply();
                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.VertexOffset, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
                    }
                }
            }
        }

        /// <summary>
        /// キューブマップによる反射でモデルを描画するメソッド
        /// </summary>
        public static void DrawModelRefrect(GraphicsDevice device, RenderData renderData, ObjectData objectData)
        {
            // Skinned models are not drawn with the cube map, since this method has no Bones path.
            if (objectData.Animation)
            {
                return;
            }

            if (objectData.ModelData == null || objectData.bones == null)
            {
                return;
            }

            // Without a cube render target there is nothing to reflect, so the whole model is
            // skipped.
            if (renderData.RenderTargetCubeData == null)
            {
                return;
            }

            foreach (ModelMesh mesh in objectData.ModelData.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    device.SetVertexBuffer(part.VertexBuffer);
                    device.Indices = part.IndexBuffer;

                    Effect effect = part.Effect;
                    effect.CurrentTechnique = effect.Techniques["DrawWithCubeMap"];

                    // A translation to the camera position. It has the same value for every part,
                    // because it depends only on the camera.
                    Matrix eyeWorld = Matrix.CreateTranslation(renderData.CameraData.Position);

                    // Camera values come from renderData.CameraData here, while the other draw
                    // methods take a CameraData argument.
                    effect.Parameters["World"].SetValue(objectData.bones[mesh.ParentBone.Index] * objectData.World);
                    effect.Parameters["WorldViewProjection"].SetValue(objectData.bones[mesh.ParentBone.Index] * objectData.World * renderData.CameraData.View * renderData.CameraData.Projection);
                    effect.Parameters["EyePosition"].SetValue(renderData.CameraData.Position);
                    effect.Parameters["EyeWorld"].SetValue(eyeWorld);
                    // Only the first light's direction is used, so LightDataList must have at
                    // least one entry.
                    effect.Parameters["LightDirection"].SetValue(renderData.LightDataList[0].Direction);
                    effect.Parameters["RendertextureCube"].SetValue(renderData.RenderTargetCubeData);

                    foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                    {
                        pass.Apply();
                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.VertexOffset, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
                    }
                }
            }
        }

        /// <summary>
        /// 背景または透過テクスチャのモデルを描画するメソッド
        /// </summary>
        public static void DrawModelSky(GraphicsDevice device, RenderData renderData, ObjectData objectData, CameraData cameraData, bool alphaTextrue)
        {
            // Animated models are skipped, because only a WorldViewProjection built from the
            // parent bone is sent.
            if (objectData.Animation)
            {
                return;
            }

            if (objectData.ModelData == null || objectData.bones == null)
            {
                return;
            }

            // The flag picks between two techniques, and the effect has to define the one chosen.
            string techniqueName = alphaTextrue ? "AlphaTextrueRendering" : "BackGroundRendering";

            foreach (ModelMesh mesh in objectData.ModelData.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    device.SetVertexBuffer(part.VertexBuffer);
                    device.Indices = part.IndexBuffer;

                    Effect effect = part.Effect;
                    effect.CurrentTechnique = effect.Techniques[techniqueName];

                    effect.Parameters["WorldViewProjection"].SetValue(objectData.bones[mesh.ParentBone.Index] * objectData.World * cameraData.View * cameraData.Projection);
                    // Here ImageNumber and MaxImageNumber are always set, including when
                    // MaxImageNumber is zero.
                    effect.Parameters["ImageNumber"].SetValue(objectData.ImageNumber);
                    effect.Parameters["MaxImageNumber"].SetValue(objectData.MaxImageNumber);
                    effect.Parameters["AmbientColor"].SetValue(renderData.AllRoundData.AmbientColor);
                    // Light color is taken from the first light, so LightDataList must not be
                    // empty.
                    effect.Parameters["LightColor"].SetValue(renderData.LightDataList[0].Color);

                    // DayFade is sent only for background drawing. With the alpha-texture
                    // technique, the effect keeps whatever DayFade it last held.
                    if (!alphaTextrue)
                    {
                        effect.Parameters["DayFade"].SetValue(renderData.TagGameData.DayFade);
                    }

                    foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                    {
                        pass.Apply();
                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.VertexOffset, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
                    }
                }
            }
        }

        /// <summary>
        /// 昼夜でフェードする透過テクスチャのモデルを描画するメソッド
        /// </summary>
        public static void DrawModelFadeSky(GraphicsDevice device, RenderData renderData, ObjectData objectData, CameraData cameraData)
        {
            // Works like the alpha-texture branch of DrawModelSky, but with the fading technique,
            // DayFade always sent, and no AmbientColor.
            if (objectData.Animation)
            {
                return;
            }

            if (objectData.ModelData == null || objectData.bones == null)
            {
                return;
            }

            foreach (ModelMesh mesh in objectData.ModelData.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    device.SetVertexBuffer(part.VertexBuffer);
                    device.Indices = part.IndexBuffer;

                    Effect effect = part.Effect;
                    effect.CurrentTechnique = effect.Techniques["AlphaTextrueFadeRendering"];

                    effect.Parameters["WorldViewProjection"].SetValue(objectData.bones[mesh.ParentBone.Index] * objectData.World * cameraData.View * cameraData.Projection);
                    effect.Parameters["ImageNumber"].SetValue(objectData.ImageNumber);
                    effect.Parameters["MaxImageNumber"].SetValue(objectData.MaxImageNumber);
                    effect.Parameters["LightColor"].SetValue(renderData.LightDataList[0].Color);
                    effect.Parameters["DayFade"].SetValue(renderData.TagGameData.DayFade);

                    foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                    {
                        pass.Apply();
                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.VertexOffset, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
                    }
                }
            }
        }

        /// <summary>
        /// エフェクトなしでモデルを描画するメソッド
        /// </summary>
        public static void DrawModel(GraphicsDevice device, RenderData renderData, ObjectData objectData, CameraData cameraData)
        {
            // The only draw method with no flag check or Animation early return. It draws any
            // object that has a model and bones.
            if (objectData.ModelData == null || objectData.bones == null)
            {
                return;
            }

            foreach (ModelMesh mesh in objectData.ModelData.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    device.SetVertexBuffer(part.VertexBuffer);
                    device.Indices = part.IndexBuffer;

                    Effect effect = part.Effect;
                    effect.CurrentTechnique = effect.Techniques["Rendering"];

                    if (objectData.Animation)
                    {
                        if (objectData.bones != null)
                        {
                            effect.Parameters["Bones"].SetValue(objectData.bones);
                        }
                        effect.Parameters["ViewProjection"].SetValue(cameraData.View * cameraData.Projection);
                    }
                    else
                    {
                        effect.Parameters["WorldViewProjection"].SetValue(objectData.bones[mesh.ParentBone.Index] * objectData.World * cameraData.View * cameraData.Projection);
                    }

                    // Frame values and DayFade are always set here, with no check on
                    // MaxImageNumber.
                    effect.Parameters["ImageNumber"].SetValue(objectData.ImageNumber);
                    effect.Parameters["MaxImageNumber"].SetValue(objectData.MaxImageNumber);
                    effect.Parameters["DayFade"].SetValue(renderData.TagGameData.DayFade);

                    foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                    {
                        pass.Apply();
                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.VertexOffset, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
                    }
                }
            }
        }

        /// <summary>
        /// 全てのモデルを描画するメソッド
        /// </summary>
        public static void DrawAllModels(GraphicsDevice device, RenderData renderData, CameraData cameraData)
        {
            // Device state is reset before the loop and again for each object. This way, states
            // left by the previous object's passes or by an earlier sprite batch don't carry over.
            Restore(device);

            // An object with both ShadowEffectuse and NoEffect set is drawn twice: first
            // shadow-lit, then plain.
            foreach (string key in renderData.ObjectDataList.Keys)
            {
                Restore(device);

                if (renderData.ObjectDataList[key].ShadowEffectuse)
                {
                    // The first light is passed as the main light, so its matrix becomes
                    // LightViewProjection.
                    DrawModelShadow(device, renderData, renderData.ObjectDataList[key], cameraData, renderData.LightDataList[0], false);
                }

                if (renderData.ObjectDataList[key].NoEffect)
                {
                    DrawModel(device, renderData, renderData.ObjectDataList[key], cameraData);
                }
            }
        }
    }

    /// <summary>
    /// Being a struct, it is copied when passed to the draw methods, which only read it. Its Model
    /// and bones array are references, so they are still shared with the caller.
    /// </summary>
    public struct ObjectData
    {
        /// <summary>モデルをアニメーションさせるかどうか</summary>
        public bool Animation { get; set; }

        /// <summary>描画する対象のモデルデータ</summary> 
        public Model ModelData { get; set; }

        /// <summary>0～MaxImageNumberの範囲で採用する画像を決める</summary>
        public float MaxImageNumber { get; set; }

        /// <summary>0～MaxImageNumberの範囲で採用する画像を決める</summary>
        public float ImageNumber { get; set; }         

        /// <summary>書き出し位置を調整する行列</summary> 
        public Matrix World { get; set; }               

        /// <summary>ボーンデータ</summary> 
        public Matrix[] bones { get; set; }           

        /// <summary>モデルの透明度</summary> 
        public float Alpha { get; set; }

        //ソナー用
        /// <summary>モデルのソナー専用カラーデータ</summary> 
        public Vector4 SonarColor { get; set; }

        /// <summary>モデルをソナーで見つけるエフェクトを掛けるかどうか</summary> 
        public bool SonarFind { get; set; }

        //ビート用
        /// <summary>モデルをビートメラーで見つけるエフェクトを掛けるかどうか</summary> 
        public bool PaintFind { get; set; }

        //シェーダー用
        /// <summary>モデルに影を描画する設定を描画するかどうか</summary>
        public bool ShadowEffectuse { get; set; }

        /// <summary>モデルに対して透過度による瞼描画を掛けるかどうか</summary>
        public bool AlphaTextureEffect { get; set; }

        /// <summary>背景描画設定をするかどうか</summary>
        public bool BackGroundEffect { get; set; }

        /// <summary>モデルに対して反射描画を掛けるかどうか</summary>
        public bool WaterEffect { get; set; }

        /// <summary>モデルに対して一般的な描画のみを行う</summary>
        public bool NoEffect { get; set; }
    }

    /// <summary>
    /// View, Projection and Position are read directly by the draw methods. The field-of-view,
    /// aspect and plane values are not used in this file.
    /// </summary>
    public struct CameraData
    {
        /// <summary>視野角</summary>
        public float FieldOfView { get; set; }

        /// <summary>アスペクト比</summary>
        public float AspectRatio { get; set; }

        /// <summary>手前ギリギリ</summary>
        public float NearPlaneDistance { get; set; }

        /// <summary>奥ギリギリ</summary>
        public float FarPlaneDistance { get; set; }

        /// <summary>カメラの位置</summary>
        public Vector3 Position { get; set; }

        /// <summary>注視点</summary>
        public Vector3 Target { get; set; }

        /// <summary>ビュー行列</summary>
        public Matrix View { get; set; }

        /// <summary>プロジェクション行列</summary>
        public Matrix Projection { get; set; }
    }

    /// <summary>
    /// ViewProjection is sent as LightViewProjection and inside LightViewProjections. The draw
    /// methods read Direction and Color but never Position.
    /// </summary>
    public struct LightData
    {
        /// <summary>プロジェクション行列</summary>
        public Matrix ViewProjection { get; set; }

        /// <summary>光の差す方向</summary>
        public Vector3 Direction { get; set; }

        /// <summary>光に色</summary>
        public Vector4 Color { get; set; }

        /// <summary>光の発射点</summary>
        public Vector3 Position { get; set; }
    }

    /// <summary>
    /// RenderManarger.Updata fills this once per update from the day/night blend. DrawModelShadow
    /// turns FogNear and FogFar into FogCoord.
    /// </summary>
    public struct AllRoundData
    {
        /// <summary>環境光の色</summary>
        public Vector4 AmbientColor { get; set; }

        /// <summary>フォグの色</summary>
        public Vector4 FogColor { get; set; }

        /// <summary>フォグの強さ</summary>
        public float FogPower { get; set; }

        /// <summary>フォグの開始点</summary>
        public float FogNear { get; set; }

        /// <summary>フォグの終点</summary>
        public float FogFar { get; set; }
    }

    public struct TagGameData
    {
        /// <summary>昼かどうか</summary>
        public bool Day { get; set; }

        /// <summary>
        /// Blend weight between day and night. RenderManarger.Updata uses the day values at 1 and
        /// the night values at 0, and the draw methods forward it to the shaders as DayFade.
        /// </summary>
        public float DayFade { get; set; }
        
        /// <summary>影を描画しないかどうか</summary>
        public bool NoShadow { get; set; }       

        /// <summary>フォグを描画しないかどうか</summary>
        public bool NoFog { get; set; }
    }
}
