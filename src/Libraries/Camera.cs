using System;
using Microsoft.Xna.Framework;

namespace Libraries
{
    /// <summary>
    /// カメラ。注視点(Target)とそこからの相対位置(ReferenceTranslate)で位置を決める。
    /// Position, View and Projection are worked out when read, so they always match the values
    /// set last, even before the first Update.
    /// </summary>
    class Camera : GameComponent
    {
        /// <summary>注視点</summary>
        public Vector3 Target { get; set; }

        /// <summary>注視点から見たカメラの相対位置</summary>
        public Vector3 ReferenceTranslate { get; set; }

        /// <summary>カメラの位置（注視点＋相対位置）</summary>
        public Vector3 Position
        {
            get { return Target + ReferenceTranslate; }
        }

        /// <summary>視野角（ラジアン）</summary>
        public float FieldOfView { get; set; }

        /// <summary>アスペクト比</summary>
        public float AspectRatio { get; set; }

        /// <summary>手前のクリップ距離</summary>
        public float NearPlaneDistance { get; set; }

        /// <summary>奥のクリップ距離</summary>
        public float FarPlaneDistance { get; set; }

        /// <summary>ビュー行列</summary>
        public Matrix View
        {
            get { return Matrix.CreateLookAt(Position, Target, Vector3.Up); }
        }

        /// <summary>プロジェクション行列</summary>
        public Matrix Projection
        {
            get { return Matrix.CreatePerspectiveFieldOfView(FieldOfView, AspectRatio, NearPlaneDistance, FarPlaneDistance); }
        }

        public Camera(Game game)
            : base(game)
        {
            // Callers set FieldOfView, AspectRatio and FarPlaneDistance but never the near plane;
            // 10 keeps depth precision usable with far planes of 20000 to 30000 units.
            Target = Vector3.Zero;
            ReferenceTranslate = new Vector3(0, 0, -300);
            FieldOfView = MathHelper.PiOver4;
            AspectRatio = 4.0f / 3.0f;
            NearPlaneDistance = 10.0f;
            FarPlaneDistance = 10000.0f;
        }
    }
}
