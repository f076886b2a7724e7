/*
 * Tests LuminousManarger and Light through the light data they add to a RenderData: how many
 * lights each Updata call appends, how DayFade changes their colour, and which world points fall
 * inside each light's projection box. InShadowBox maps a point through the light's ViewProjection
 * and checks that its normalised X and Y lie within -1..1; depth is not checked.
 */
using System;
using Luminous;
using Microsoft.Xna.Framework;
using Renderer;
using Xunit;

namespace TagGame.Tests
{
    public class LuminousManargerTests
    {
        static bool InShadowBox(LightData light, Vector3 point)
        {
            Vector4 p = Vector4.Transform(new Vector4(point, 1), light.ViewProjection);
            return Math.Abs(p.X / p.W) <= 1 && Math.Abs(p.Y / p.W) <= 1;
        }

        [Fact]
        public void EveryFrameHandsOverOneLightEachFittedNearAndFarAndColouredByDayFade()
        {
            // The camera as MainGameScreen sets it: 400 behind and looking at the player.
            Matrix view = Matrix.CreateLookAt(new Vector3(0, 200, -400), new Vector3(0, 200, 0), Vector3.Up);
            CameraData camera = new CameraData();
            camera.FieldOfView = MathHelper.ToRadians(60);
            camera.AspectRatio = 1280f / 720f;
            camera.NearPlaneDistance = 10;
            camera.FarPlaneDistance = 20000;
            camera.View = view;
            RenderData renderData = new RenderData();
            renderData.SetCameraData(camera);
            // Made with 2, and each update below appends two lights.
            LuminousManarger lights = new LuminousManarger(2);

            lights.DayFade = 1;
            lights.Updata(renderData);
            Vector4 dayColor = renderData.LightDataList[0].Color;
            // Cleared so that the count below measures the second Updata alone.
            renderData.ClearListData();
            lights.DayFade = 0;
            lights.Updata(renderData);

            Assert.Equal(2, renderData.LightDataList.Count);
            Assert.True(renderData.LightDataList[0].Color.X < dayColor.X);
            // Both lights share one direction and differ in the range they cover.
            Assert.Equal(renderData.LightDataList[0].Direction, renderData.LightDataList[1].Direction);
            Vector3 player = new Vector3(0, 0, 0);
            Vector3 farBuilding = new Vector3(0, 0, 12000);
            // The first light's box holds the player at the origin but not a point 12000 ahead,
            // which only the second light's box reaches.
            Assert.True(InShadowBox(renderData.LightDataList[0], player));
            Assert.False(InShadowBox(renderData.LightDataList[0], farBuilding));
            Assert.True(InShadowBox(renderData.LightDataList[1], farBuilding));
        }

        [Fact]
        public void ANewDirectionTurnsTheLightsViewAtTheNextUpdate()
        {
            Light light = new Light();
            light.Direction = Vector3.Normalize(new Vector3(0, 1, 1));
            light.Initialize();
            Matrix before = light.View;

            light.Direction = Vector3.Normalize(new Vector3(1, 1, 0));
            // The new direction shows up in View after Update.
            light.Update();

            Assert.NotEqual(before, light.View);
        }

        [Fact]
        public void LightsAreHandedOverEvenBeforeAnyCameraIsSet()
        {
            RenderData renderData = new RenderData();
            LuminousManarger lights = new LuminousManarger(2);

            // No camera data has been set, yet Updata still appends both lights.
            lights.Updata(renderData);

            Assert.Equal(2, renderData.LightDataList.Count);
        }
    }
}
