/*
 * Computes an orthographic light camera whose view and projection enclose the world-space box
 * around a given camera frustum, as used to fit a shadow map. Property setters, Move and the
 * Rotation methods only raise the isCalc flag. Update rebuilds the matrices from direction and
 * cameraFrustum only when that flag is set, and then clears it. Initialize must run before the
 * first Calculate unless CameraFrustum has already been assigned, because Calculate reads the
 * frustum's corners.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Luminous
{
    class Light
    {
        public enum Type
        {
            PerspectiveFieldOfView,
            Orthographic
        }

        /// <summary>
        /// Light-space origin placed by Calculate; it has no setter because it is always derived
        /// from the direction and the frustum.
        /// </summary>
        Vector3 position = Vector3.Zero;
        public Vector3 Position { get { return position; } }
        Vector3 target = Vector3.Zero;
        public Vector3 Target { get { return target; } set { target = value; isCalc = true; } }

        Vector3 referenceTranslate = new Vector3(0, 10, -10);
        public Vector3 ReferenceTranslate { get { return referenceTranslate; } set { referenceTranslate = value; isCalc = true; } }

        Vector3 transformedReference = new Vector3(0, 10, -10);
        public Vector3 TransformedReference { get { return transformedReference; } }


        float aspectRatio = (float)4 / 3;
        public float AspectRatio { get { return aspectRatio; } set { aspectRatio = value; isCalc = true; } }
        float fieldOfView = MathHelper.ToRadians(45);
        public float FieldOfView { get { return fieldOfView; } set { fieldOfView = value; isCalc = true; } }
        float nearPlaneDistance = 1;
        public float NearPlaneDistance { get { return nearPlaneDistance; } set { nearPlaneDistance = value; isCalc = true; } }
        float farPlaneDistance = 10000;
        public float FarPlaneDistance { get { return farPlaneDistance; } set { farPlaneDistance = value; isCalc = true; } }

        Matrix view;
        public Matrix View { get { return view; } }
        Matrix projection;
        public Matrix Projection { get { return projection; } }

        Vector3 rotation = Vector3.Zero;
        public Vector3 Rotate { get { return rotation; } }

        Matrix rotationMatrix = Matrix.Identity;

        Type projectionType;
        public Type ProjectionType { get { return projectionType; } set { projectionType = value; isCalc = true; } }

        /// <summary>
        /// Dirty flag: true means view and projection are stale until the next Update.
        /// </summary>
        bool isCalc;

        Vector3 direction;
        /// <summary>
        /// Direction raises isCalc like the other shadow-view setters; Color does not, since the
        /// matrices do not depend on it.
        /// </summary>
        public Vector3 Direction { get { return direction; } set { direction = value; isCalc = true; } }
        Vector4 color;
        public Vector4 Color { get { return color; } set { color = value; } }

        /// <summary>
        /// Volume the light must cover; Calculate encloses the axis-aligned box around its eight
        /// corners.
        /// </summary>
        BoundingFrustum cameraFrustum;
        public BoundingFrustum CameraFrustum { get { return cameraFrustum; } set { cameraFrustum = value; isCalc = true; } }

        public Light()
        {
            
        }

        /// <summary>
        /// Starts from an identity frustum so Calculate has corners to read, then clears the flag
        /// that the computation does not need.
        /// </summary>
        public void Initialize()
        {
            cameraFrustum = new BoundingFrustum(Matrix.Identity);
            Calculate();
            isCalc = false;
        }
        /// <summary>
        /// A zero direction, or one parallel to Vector3.Up, gives CreateLookAt no valid basis, so
        /// the matrices become unusable.
        /// </summary>
        void Calculate()
        {
            // Temporary light view at the origin, used only to measure the box in light space
            // before the real position is known.
            var lightViewMatrix = Matrix.CreateLookAt(Vector3.Zero, -direction, Vector3.Up);

            // Frustum corners are first boxed in world space, and that box's eight corners are
            // what get projected, so the fit is slightly looser than the frustum itself.
            var corners = cameraFrustum.GetCorners();
            var vertices = BoundingBox.CreateFromPoints(corners).GetCorners();

            // Turns each world corner into light-space coordinates so width, height and depth can
            // be read along the light's own axes.
            for (int i = 0; i < vertices.Length; i++)
            {
                vertices[i] = Vector3.Transform(vertices[i], lightViewMatrix);
            }

            // 正射影の境界ボックスを作る
            var lightBox = BoundingBox.CreateFromPoints(vertices);
            // 正射影の横、立て、奥行を求める
            var boxSize = lightBox.Max - lightBox.Min;
            // 横、立て、奥行の半分を求める。
            var halfBoxSize = boxSize * 0.5f;

            // カメラの座標を作る
            position = lightBox.Min + halfBoxSize;
            // Centred in X and Y but placed on the minimum-Z face; the symmetric near/far of
            // -depth and +depth then reaches a full box depth to either side of it. For a depth of
            // 20, near is -20 and far is 20.
            position.Z = lightBox.Min.Z;


            // (初期値が0,0,0になるため、逆行列を掛けて正しい位置へ戻す)
            position = Vector3.Transform(position,
                                        Matrix.Invert(lightViewMatrix));
            // カメラ行列
            view = Matrix.CreateLookAt(position,
                                                        position - direction,
                                                        Vector3.Up);
            // 正射影
            projection = Matrix.CreateOrthographic(boxSize.X
                                                                , boxSize.Y
                                                                , -boxSize.Z
                                                                , boxSize.Z);
        }

        /// <summary>
        /// Moves the target along rotationMatrix's local axes: with the identity matrix, (1,0,0)
        /// adds Right, which is (1,0,0).
        /// </summary>
        public void Move(Vector3 vec)
        {
            target += rotationMatrix.Right * vec.X;
            target += rotationMatrix.Up * vec.Y;
            target += rotationMatrix.Forward * vec.Z;
            isCalc = true;
        }

        public void MoveAxis(Vector3 vec)
        {
            target += vec;
            isCalc = true;
        }

        /// <summary>
        /// Adds to the stored angles rather than replacing them; SetRotation replaces them.
        /// </summary>
        public void Rotation(float x, float y, float z)
        {
            rotation.X += x;
            rotation.Y += y;
            rotation.Z += z;
            isCalc = true;
        }

        public void Rotation(Vector3 rot)
        {
            rotation += rot;
            isCalc = true;
        }

        public void SetRotation(Vector3 vec)
        {
            rotation = vec;
            isCalc = true;
        }

        /// <summary>
        /// Call once per frame; it does nothing unless a setter or a move has changed something
        /// since the last calculation.
        /// </summary>
        public void Update()
        {
            if (isCalc)
            {
                Calculate();
                isCalc = false;
            }
        }
    }
}
