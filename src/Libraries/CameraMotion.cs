/*
 * Static helpers that move a camera position part of the way toward a goal on each call: straight
 * toward a target, toward a point on a circle around the world origin, or toward a given height.
 * Each returns the new position, so feeding the result back in frame after frame gives a smooth,
 * easing approach.
 */
using System;
using Microsoft.Xna.Framework;

namespace Libraries
{
    /// <summary>
    /// カメラの動きをクラスにしました
    /// </summary>
    class CameraMotion
    {

        /// <summary>
        /// カメラが対象者にゆっくりついていく処理です。
        /// </summary>
        /// <param name="target">ついてくるもの（カメラ）の平行移動</param>
        /// <param name="newTarget">ターゲットの平行移動</param>
        /// <param name="moveSpeed">移動速度</param>
        public static Vector3 FollowMove(Vector3 target, Vector3 newTarget, float moveSpeed)
        {
            // Moves 10% of the gap, scaled by moveSpeed; e.g. target 0, newTarget 10, moveSpeed 1
            // gives 1, while moveSpeed 10 lands exactly on newTarget.
            return target - (target - newTarget) * 0.1f * moveSpeed;
        }

        /// <summary>
        /// カメラが周りに公転するように動く処理です
        /// </summary>
        public static Vector3 FollowRotate(Vector3 referenceTranslate, float radius, float rotate, float moveSpeed)
        {
            Vector3 newReferenceTranslate = referenceTranslate;

            // The goal lies on a circle centred on the world origin in the XZ plane, and Y is
            // kept; rotate 90 gives angle 0, so X = -radius and Z = 0.
            newReferenceTranslate.X = (float)-(radius * Math.Cos(MathHelper.ToRadians(rotate - 90)));
            newReferenceTranslate.Z = (float)(radius * Math.Sin(MathHelper.ToRadians(rotate - 90)));

            return referenceTranslate - (referenceTranslate - newReferenceTranslate) * 0.1f * moveSpeed;
        }

        /// <summary>
        /// 現在の座標と新しい座標を比べて、変わっていたら近づいて行く処理です。
        /// </summary>
        public static Vector3 FollowHeight(Vector3 referenceTranslate, float height, float moveSpeed)
        {
            Vector3 newReferenceTranslate = referenceTranslate;

            newReferenceTranslate.Y = height;

            // Only Y differs from the current position, so X and Z come back unchanged.
            return referenceTranslate - (referenceTranslate - newReferenceTranslate) * 0.1f * moveSpeed;
        }
    }
}
