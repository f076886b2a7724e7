/*
 * Checks Camera against numbers: once Target and ReferenceTranslate are set, Position and View
 * must follow at once, and View times Projection must centre the target and clip points past the
 * far plane. Each test builds its own camera with a 60 degree field of view, a far plane of 20000
 * and a 16:9 aspect ratio.
 */
using System;
using Libraries;
using Microsoft.Xna.Framework;
using Xunit;

namespace TagGame.Tests
{
    public class CameraTests
    {
        // The camera never touches its Game, so none is made.
        static Camera MakeCamera()
        {
            Camera camera = new Camera(null);
            camera.FieldOfView = MathHelper.ToRadians(60.0f);
            camera.FarPlaneDistance = 20000;
            camera.AspectRatio = 1280f / 720f;
            return camera;
        }

        [Fact]
        public void PositionAndViewFollowTargetAndOffsetAsSoonAsTheyAreSet()
        {
            Camera camera = MakeCamera();
            camera.Target = new Vector3(1000, 200, 500);
            // Behind a player facing +Z (angle 0), as MainGameScreen places it.
            camera.ReferenceTranslate = CameraMotion.FollowRotate(new Vector3(0, 50, 0), 400, 0, 10);

            // Position is Target plus the offset: (1000,200,500) + (0,50,-400) gives
            // (1000,250,100), so the view looks along +Z at a target about 403 units away.
            Assert.Equal(new Vector3(1000, 250, 100), camera.Position);
            Vector3 targetInView = Vector3.Transform(camera.Target, camera.View);
            Assert.Equal(0, targetInView.X, 3);
            Assert.True(targetInView.Z < 0);
            Assert.Equal(camera.ReferenceTranslate.Length(), targetInView.Length(), 2);

            // Moving the target 300 along Z carries the camera with it at the same offset.
            camera.Target += new Vector3(0, 0, 300);
            Assert.Equal(new Vector3(1000, 250, 400), camera.Position);
            Assert.Equal(Vector3.Zero, Vector3.Transform(camera.Position, camera.View));
        }

        [Fact]
        public void ProjectionCentresTheTargetAndClipsPastTheFarPlane()
        {
            // Callers never set the near plane: its default must give a valid projection.
            Camera camera = MakeCamera();
            camera.Target = new Vector3(0, 200, 0);
            camera.ReferenceTranslate = new Vector3(0, 0, -400);
            Matrix viewProjection = camera.View * camera.Projection;

            Vector4 target = Vector4.Transform(new Vector4(camera.Target, 1), viewProjection);
            Assert.Equal(0, target.X / target.W, 4);
            Assert.Equal(0, target.Y / target.W, 4);
            Assert.InRange(target.Z / target.W, 0, 1);

            // The camera sits at (0,200,-400), so a point 25000 ahead of it is past the 20000 far
            // plane and its depth exceeds 1.
            Vector4 beyond = Vector4.Transform(new Vector4(camera.Position + Vector3.UnitZ * 25000, 1), viewProjection);
            Assert.True(beyond.Z / beyond.W > 1);
        }
    }
}
