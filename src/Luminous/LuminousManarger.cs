using System;

using Microsoft.Xna.Framework;
using Renderer;

namespace Luminous
{
    /// <summary>
    /// 光源の管理。
    /// All lights are the same sun (one direction and colour); each one's orthographic shadow
    /// camera is fitted to a different depth range of the view camera: light 0 to the near part
    /// (the animated casters around the player), the last light to the whole view (the field).
    /// </summary>
    class LuminousManarger
    {
        // Points from the scene toward the sun: Light looks along -Direction, so Y must be
        // positive for the shadow camera to look down, and it must not be straight up.
        static readonly Vector3 SunDirection = Vector3.Normalize(new Vector3(0.4f, 1.0f, 0.3f));
        static readonly Vector4 DayColor = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
        static readonly Vector4 NightColor = new Vector4(0.25f, 0.25f, 0.4f, 1.0f);
        // Each light reaches this share of the next one's distance: with two lights and a far
        // plane of 20000, light 0 covers 3000 units and light 1 all 20000.
        const float RangeRatio = 0.15f;

        Light[] lights;
        float dayFade = 1.0f;

        /// <summary>
        /// 昼夜の割合（1で昼、0で夜）
        /// </summary>
        public float DayFade
        {
            set { dayFade = MathHelper.Clamp(value, 0.0f, 1.0f); }
        }

        public LuminousManarger(int lightNum)
        {
            lights = new Light[lightNum];
            for (int i = 0; i < lightNum; i++)
            {
                lights[i] = new Light();
                lights[i].ProjectionType = Light.Type.Orthographic;
                // The direction has to be set before Initialize, which builds the first matrices.
                lights[i].Direction = SunDirection;
                lights[i].Color = DayColor;
                lights[i].Initialize();
            }
        }

        /// <summary>
        /// 毎フレームの更新。描画データのカメラに光源を合わせ、全ての光源を描画データに渡す
        /// </summary>
        public void Updata(RenderData renderData)
        {
            CameraData camera = renderData.CameraData;
            // Before any camera is set the data is all zeros, which gives no valid projection;
            // the lights then keep their last fit but are still handed over.
            bool validCamera = camera.FieldOfView > 0 && camera.FieldOfView < MathHelper.Pi &&
                camera.AspectRatio > 0 && camera.NearPlaneDistance > 0 &&
                camera.FarPlaneDistance > camera.NearPlaneDistance;

            Vector4 color = DayColor * dayFade + NightColor * (1.0f - dayFade);

            for (int i = 0; i < lights.Length; i++)
            {
                Light light = lights[i];
                light.Color = color;

                if (validCamera)
                {
                    float far = camera.FarPlaneDistance * (float)Math.Pow(RangeRatio, lights.Length - 1 - i);
                    far = Math.Max(far, camera.NearPlaneDistance * 2);
                    Matrix projection = Matrix.CreatePerspectiveFieldOfView(camera.FieldOfView,
                        camera.AspectRatio, camera.NearPlaneDistance, far);
                    light.CameraFrustum = new BoundingFrustum(camera.View * projection);
                }
                light.Update();

                LightData lightData = new LightData();
                lightData.ViewProjection = light.View * light.Projection;
                lightData.Direction = light.Direction;
                lightData.Color = light.Color;
                lightData.Position = light.Position;
                renderData.SetLightData(lightData);
            }
        }

        /// <summary>
        /// 解放
        /// </summary>
        public void Dispose()
        {
            // Lights hold no device resources; letting them go is all there is to release.
            lights = new Light[0];
        }
    }
}
