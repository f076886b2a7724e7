/*
 * Renders several offscreen passes each frame into render targets this class owns, and hands each
 * finished target to the frame's RenderData. DrawRenderTarget is the only public entry point
 * besides Dispose, and it runs the passes in a fixed order: two shadow maps, the current scene,
 * the sky, a reflection cube map, then the sonar and paint effect targets. Each pass binds its own
 * target, sets blend and depth state, clears, and draws from renderData.ObjectDataList with
 * ModelDraw. It then registers the result under a string name, or through SetRenderTargetCubeData
 * for the cube. Dispose releases every target created in the constructor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Renderer
{
    /// <summary>
    /// Owns every render target from construction until Dispose, and reuses the same targets every
    /// frame instead of reallocating them.
    /// </summary>
    class RenderTargetManager
    {
        // レンダーターゲットキューブのサイズ
        const int RenderTargetCubeSize = 256;

        // 面数
        const int NumFaces = 6;

        // レンダーターゲットの幅、高さ
        const int RenderTargetWidthHeight = 2048;

        // グラフィックデバイス
        GraphicsDevice device;

        // 索敵効果レンダーターゲット
        RenderTarget2D sonarFind;

        // ペイント効果レンダーターゲット
        RenderTarget2D paintFind;

        // 影マップレンダーターゲット
        RenderTarget2D[] shadowMap = new RenderTarget2D[2];

        // スカイボックスレンダーターゲット
        RenderTarget2D skyBox;

        // 現在のシーンレンダーターゲット
        RenderTarget2D currentScene;

        // キューブマップレンダーターゲット
        RenderTargetCube reflectMapCube;
        
        // コンストラクター
        public RenderTargetManager( GraphicsDevice device ) { 
            // グラフィックデバイスの保存
            this.device = device;

            // レンダーターゲットの作成 (Color: a block-compressed format cannot be rendered into)
            sonarFind       = new RenderTarget2D( this.device , RenderTargetWidthHeight , RenderTargetWidthHeight , false , SurfaceFormat.Color , DepthFormat.Depth24 );
            paintFind       = new RenderTarget2D( this.device , RenderTargetWidthHeight , RenderTargetWidthHeight , false , SurfaceFormat.Color , DepthFormat.Depth24 );
            shadowMap[ 0 ]  = new RenderTarget2D( this.device , RenderTargetWidthHeight , RenderTargetWidthHeight , false , SurfaceFormat.Color , DepthFormat.Depth24 );
            shadowMap[ 1 ]  = new RenderTarget2D( this.device , RenderTargetWidthHeight , RenderTargetWidthHeight , false , SurfaceFormat.Color , DepthFormat.Depth24 );
            skyBox          = new RenderTarget2D( this.device , RenderTargetWidthHeight , RenderTargetWidthHeight , false , SurfaceFormat.Color , DepthFormat.Depth24 );
            // The scene copy is 1024 square, half the 2048 edge of the other 2D targets. Each 2048
            // square Color target holds 2048*2048*4 bytes, or 16 MiB of color data, so the five of
            // them take 80 MiB before depth.
            currentScene    = new RenderTarget2D( this.device , 1024 , 1024 , false , SurfaceFormat.Color , DepthFormat.Depth24 );
            // The cube target is 256 per face and is created with mipmaps, unlike the 2D targets.
            reflectMapCube  = new RenderTargetCube( this.device , RenderTargetCubeSize , true, SurfaceFormat.Color , DepthFormat.Depth24 );
        }

        // 破棄
        public void Dispose() {
            // Each target is nulled after disposal, so a second Dispose call finds nothing to
            // release and does nothing.
            if ( sonarFind != null ) {
                sonarFind.Dispose();
                sonarFind = null;
            }

            if ( paintFind != null ) {
                paintFind.Dispose();
                paintFind = null;
            }

            for ( int i = 0 ; i < shadowMap.Length ; i++ ) {
                if ( shadowMap[ i ] != null ) {
                    shadowMap[ i ].Dispose();
                    shadowMap[ i ] = null;
                }
            }

            if ( skyBox != null ) {
                skyBox.Dispose();
                skyBox = null;
            }

            if ( currentScene != null ) {
                currentScene.Dispose();
                currentScene = null;
            }

            if ( reflectMapCube != null ) {
                reflectMapCube.Dispose();
                reflectMapCube = null;
            }
        }
        
        #region　// レンダーターゲットへの描画

        // レンダーターゲットへの索敵効果モデルの描画
        private void RenderSonarFind( GraphicsDevice device , RenderData renderData ) {
            // Opaque blending with a default depth test, cleared to transparent, so pixels no
            // flagged model covers keep zero alpha.
            device.SetRenderTarget( sonarFind );
            device.BlendState           = BlendState.Opaque;
            device.DepthStencilState    = DepthStencilState.Default;
            device.Clear( Color.Transparent );
            foreach ( string key in renderData.ObjectDataList.Keys ) {
                if ( renderData.ObjectDataList[ key ].SonarFind ) {
                    ModelDraw.DrawModelSonarFind( device , renderData.ObjectDataList[ key ] , renderData.CameraData );
                    // The player shadow is drawn once for each SonarFind object rather than once
                    // per pass, so three flagged objects produce three shadow calls. The call also
                    // needs LightDataList to hold at least one light.
                    if ( renderData.ObjectDataList.ContainsKey( "player" ) ) {
                        //影の描画
                        ModelDraw.DrawModelShadow( device , renderData , renderData.ObjectDataList[ "player" ], renderData.CameraData , renderData.LightDataList[ 0 ] , false );
                    }
                }
            }
            // Registered even when no object is flagged, in which case the target holds only the
            // transparent clear.
            renderData.SetRenderTarget( "SonarFind" , sonarFind );
        }

        // レンダーターゲットへのペイント効果モデルの描画
        private void RenderPaintFind( GraphicsDevice device , RenderData renderData ) {
            // Same steps as the sonar pass, but it selects objects by PaintFind, draws with
            // DrawModelPaintFind, and writes its own target.
            device.SetRenderTarget( paintFind );
            device.BlendState        = BlendState.Opaque;
            device.DepthStencilState = DepthStencilState.Default;
            device.Clear( Color.Transparent );
            foreach ( string key in renderData.ObjectDataList.Keys ) {
                if ( renderData.ObjectDataList[ key ].PaintFind ) {
                    ModelDraw.DrawModelPaintFind( device , renderData.ObjectDataList[ key ] , renderData.CameraData );
                    if ( renderData.ObjectDataList.ContainsKey( "player" ) ) {
                        //影の描画
                        ModelDraw.DrawModelShadow( device , renderData , renderData.ObjectDataList[ "player" ] , renderData.CameraData , renderData.LightDataList[ 0 ] , false );
                    }
                }
            }
            renderData.SetRenderTarget( "PaintFind" , paintFind );
        }

        // レンダーターゲットへの影マップの描画
        private void RenderShadowMap( GraphicsDevice device , RenderData renderData ) {
            // Each of the two maps gets its own light: map i is drawn with LightDataList[i]. Index
            // 1 is therefore read whenever a non-animated shadow object exists and shadows are on.
            for ( int i = 0 ; i < shadowMap.Length ; i++ ) {
                device.SetRenderTarget( shadowMap[ i ] );
                device.BlendState        = BlendState.Opaque;
                device.DepthStencilState = DepthStencilState.Default;
                // Cleared to white, so texels that no caster covers stay white.
                device.Clear( Color.White );
                // With NoShadow set, both maps stay plain white but are still registered under
                // their names.
                if ( !renderData.TagGameData.NoShadow ) {
                    // iが0の場合
                    if ( i == 0) {
                        foreach ( string key in renderData.ObjectDataList.Keys ) {
                            //影を受けるかどうか
                            if ( renderData.ObjectDataList[ key ].ShadowEffectuse ) {
                                //アニメーション
                                if ( renderData.ObjectDataList[ key ].Animation ) {
                                    // Map 0 holds only animated objects that use the shadow
                                    // effect.
                                    ModelDraw.DrawModelShadow( device , renderData , renderData.ObjectDataList[ key ] , renderData.CameraData , renderData.LightDataList[ i ] , true );
                                }
                            }
                        }
                    } else {
                        foreach( string key in renderData.ObjectDataList.Keys ) {
                            //影を受けるかどうか
                            if ( renderData.ObjectDataList[ key ].ShadowEffectuse  ) {
                                //アニメーション以外のObject
                                if ( !renderData.ObjectDataList[ key ].Animation ) {
                                    // Map 1 holds only the non-animated shadow objects, so every
                                    // shadow object lands in exactly one of the two maps.
                                    ModelDraw.DrawModelShadow( device , renderData , renderData.ObjectDataList[ key ] , renderData.CameraData , renderData.LightDataList[ i ] , true );
                                }
                            }
                        }
                    }
                }
                // Registered as "ShadowMap0" and "ShadowMap1", matching the array index.
                renderData.SetRenderTarget( "ShadowMap" + i.ToString() , shadowMap[ i ] );
            }
        }

        // レンダーターゲットへのスカイボックスの描画
        private void RenderSky( GraphicsDevice device , RenderData renderData ) {
            // A zero field of view would make CreatePerspectiveFieldOfView throw. The method
            // returns first instead, so no clear, draw or SkyBox registration happens this frame.
            if ( renderData.CameraData.FieldOfView == 0 ) {
                return;
            }
            // Keeps the camera's field of view, aspect and near plane but pushes the far plane out
            // to 50000 so the distant sky geometry is not clipped.
            Matrix projection = Matrix.CreatePerspectiveFieldOfView( renderData.CameraData.FieldOfView , renderData.CameraData.AspectRatio , renderData.CameraData.NearPlaneDistance , 50000.0f );
            // Only View and Projection are copied into this camera; Position is left at its
            // default.
            CameraData cameraData;
            cameraData = new CameraData();
            cameraData.View = renderData.CameraData.View;
            cameraData.Projection = projection;
            device.SetRenderTarget( skyBox );
            device.BlendState        = BlendState.AlphaBlend;
            device.DepthStencilState = DepthStencilState.Default;
            device.Clear( Color.Transparent );
            // All three of "sky", "alound" and "aloundB" must exist; if any is missing, the target
            // is left transparent and still registered. Draw order is sky, then "alound", then the
            // faded "aloundB" on top with alpha blending.
            if ( renderData.ObjectDataList.ContainsKey( "sky" ) && renderData.ObjectDataList.ContainsKey( "alound" ) && renderData.ObjectDataList.ContainsKey( "aloundB" ) ) {
                ModelDraw.DrawModelSky( device , renderData , renderData.ObjectDataList[ "sky" ] , cameraData , true );
                ModelDraw.DrawModelSky( device , renderData , renderData.ObjectDataList[ "alound" ] , cameraData , false );
                //周りの透過があるサイクロレンダリングしている背景
                ModelDraw.DrawModelFadeSky( device , renderData , renderData.ObjectDataList[ "aloundB" ] , cameraData );
            }
            renderData.SetRenderTarget( "SkyBox" , skyBox );
        }
        #endregion

        #region 

        //レンダーターゲットへのキューブマップの描画
        private void RenderCubeMap( GraphicsDevice device , RenderData renderData ) {
            //逆さまになるので
            Vector3 position= renderData.CameraData.Position;
            // Only the Y component is mirrored; X and Z keep the camera's values.
            position.Y=position.Y*-1;
            Vector3 targetPosition = Vector3.Zero;

            Matrix view = Matrix.CreateLookAt( position , Vector3.UnitZ , Vector3.Up );
            // A 90 degree field of view with a 1:1 aspect makes each face cover exactly one sixth
            // of the surrounding view.
            Matrix projection = Matrix.CreatePerspectiveFieldOfView( MathHelper.ToRadians( 90.0f ) , 1.0f , 1.0f , 50000.0f );
            CameraData cameraData;
            cameraData = new CameraData();
            cameraData.Projection = projection;
            // The index is cast to CubeMapFace, and the switch below picks a look direction and up
            // vector for that face.
            for ( int i = 0 ; i < NumFaces ; i++ ) {
                CubeMapFace face = ( CubeMapFace ) i;
                CubeMapFace fixBug = face; // XNA Bug Workaround
                switch ( fixBug ) {
                    // NegativeY is skipped entirely, so that face is neither cleared nor drawn in
                    // this pass.
                    case CubeMapFace.NegativeY:
                        continue;
                    // The X faces look along the opposite sign of their name: PositiveX toward -X
                    // and NegativeX toward +X. The Y and Z faces look along their own sign.
                    case CubeMapFace.PositiveX:
                        targetPosition = position - Vector3.UnitX;
                        view = Matrix.CreateLookAt( position , targetPosition , Vector3.Up );
                        break;

                    case CubeMapFace.NegativeX:
                        targetPosition = position + Vector3.UnitX;
                        view = Matrix.CreateLookAt( position , targetPosition , Vector3.Up );
                        break;

                    // Looking straight up would make Vector3.Up parallel to the view direction, so
                    // -UnitZ is used as the up vector for this face.
                    case CubeMapFace.PositiveY:
                        targetPosition = position + Vector3.UnitY;
                        view = Matrix.CreateLookAt( position , targetPosition , -Vector3.UnitZ );
                        break;

                    case CubeMapFace.PositiveZ:
                        targetPosition = position + Vector3.UnitZ;
                        view = Matrix.CreateLookAt( position , targetPosition , Vector3.Up );
                        break;

                    case CubeMapFace.NegativeZ:
                        targetPosition = position - Vector3.UnitZ;
                        view = Matrix.CreateLookAt( position , targetPosition , Vector3.Up );
                        break;

                    default:
                        view = Matrix.CreateLookAt( position , Vector3.Zero , Vector3.Up );
                        break;
                }
                cameraData.View = view;
                // The face is bound and cleared to blue before drawing. Without sky and "aloundB",
                // blue is the background the reflections show.
                device.SetRenderTarget( reflectMapCube , face );
                device.Clear( Color.Blue );
                device.BlendState = BlendState.AlphaBlend;
                device.DepthStencilState = DepthStencilState.Default;
                // The sky is drawn only when both "sky" and "aloundB" exist. Unlike the sky pass,
                // this pass does not need "alound".
                if ( renderData.ObjectDataList.ContainsKey( "sky" ) && renderData.ObjectDataList.ContainsKey( "aloundB" ) ) {
                    ModelDraw.DrawModelSky( device , renderData , renderData.ObjectDataList[ "sky" ] , cameraData , true );
                    //周りの透過があるサイクロレンダリングしている背景
                    ModelDraw.DrawModelFadeSky( device , renderData , renderData.ObjectDataList[ "aloundB" ] , cameraData );
                }
                device.BlendState        = BlendState.Opaque;
                // DepthRead tests depth but does not write it, so the objects below overwrite each
                // other in dictionary order.
                device.DepthStencilState = DepthStencilState.DepthRead;
                // This rasterizer state stays set after the method returns. The sonar and paint
                // passes that follow do not change it.
                device.RasterizerState   = RasterizerState.CullCounterClockwise;
                // Objects with AlphaTextureEffect or WaterEffect are left out of every face.
                foreach ( string key in renderData.ObjectDataList.Keys ) {
                    //透過は４個ある木がキューブマップに映るから
                    if ( !renderData.ObjectDataList[ key ].AlphaTextureEffect ) {
                        //水は映っていなかった
                        if ( !renderData.ObjectDataList[ key ].WaterEffect ) {
                            ModelDraw.DrawModel( device , renderData , renderData.ObjectDataList[ key ] , cameraData);
                        }
                    }
                }
            }
            // Handed over once, after the loop, so the cube arrives with all faces drawn except
            // NegativeY.
            renderData.SetRenderTargetCubeData( reflectMapCube );
        }

        #endregion

        // レンダーターゲットへの現在のシーンの描画
        private void RenderCurrentScene( GraphicsDevice device , RenderData renderData ) {
            // カメラデータ
            CameraData cameraData = new CameraData();
            // A fresh CameraData gets the frame camera's view, projection and position, and only
            // those three fields.
            cameraData.View       = renderData.CameraData.View;
            cameraData.Projection = renderData.CameraData.Projection;
            cameraData.Position   = renderData.CameraData.Position;

            // The AlphaBlend set here only holds if the list is empty. The first loop resets to
            // Opaque with the default depth state on every iteration.
            device.SetRenderTarget( currentScene );
            device.BlendState        = BlendState.AlphaBlend;
            device.DepthStencilState = DepthStencilState.Default;
            device.RasterizerState   = RasterizerState.CullCounterClockwise;
            device.Clear( Color.Transparent );

            foreach ( string key in renderData.ObjectDataList.Keys ) {
                device.BlendState        = BlendState.Opaque;
                device.DepthStencilState = DepthStencilState.Default;
                //作成した背景を始めに書いている
                if ( renderData.ObjectDataList[ key ].BackGroundEffect ) {
                    ModelDraw.DrawModelSky( device , renderData , renderData.ObjectDataList[ key ] , cameraData , false );
                }
            }

            foreach ( string key in renderData.ObjectDataList.Keys  ) {
                //影を受けるときの影の画像コピー
                if ( renderData.ObjectDataList[ key ].ShadowEffectuse ) {
                    // Every shadow-receiving object is drawn with light 0 and the flag set to
                    // false, the same flag the sonar and paint passes use. The shadow map passes
                    // pass true.
                    ModelDraw.DrawModelShadow( device , renderData , renderData.ObjectDataList[ key ] , cameraData , renderData.LightDataList[ 0 ] , false );
                }
            }
            
            //水の描画
            foreach ( string key in renderData.ObjectDataList.Keys ) {
                // Water is drawn last, over the background and shadow draws, still with the Opaque
                // state left by the first loop.
                if ( renderData.ObjectDataList[ key ].WaterEffect ) {
                    ModelDraw.DrawModel( device , renderData , renderData.ObjectDataList[ key ] ,  cameraData);
                }
            }

            // Registered as "CurrentScene" at the 1024 resolution.
            renderData.SetRenderTarget( "CurrentScene" , currentScene );
        }

        //レンダーターゲットに書き込みするのに使うものが入っている
        public void DrawRenderTarget( RenderData renderData ) {
            // The shadow maps are rendered and registered with renderData before any other pass
            // runs. The sky must come before the cube map only if the cube reads the SkyBox
            // target, which is not shown here.
            RenderShadowMap( device , renderData );               //影の描画
            RenderCurrentScene( device , renderData );            //周りの描く
            RenderSky( device , renderData );                     //スカイボックスの描画
            RenderCubeMap( device , renderData );                 //キューブマップの描画
            RenderSonarFind( device , renderData );               //索敵効果モデルの描画。影の描画を含んでいる
            RenderPaintFind( device , renderData );               //ペイント効果の描画。影の描画を含んでいる
            // Unbinding the last target sends later draws back to the back buffer. Without it,
            // drawing would continue into the paint target.
            device.SetRenderTarget( null );                       //現在のレンダーターゲットの設定を解除 ( スクリーン描画の設定 )
            
        }
    }
}
