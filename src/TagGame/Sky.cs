/*
 * Keeps a rotating skydome and two ground-level surround models centred on the camera, and tilts
 * the dome with the day cycle. Update advances a slow spin around Y, picks an X tilt from
 * TimeManager's day state and moves all three models to the camera. UpdataRenderData hands the
 * three models to the renderer under fixed keys with different effect flags, while DrawModel draws
 * only the dome directly. SetPause stops Update from changing anything, and Dispose releases all
 * three models.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Models;

namespace TagGame
{
    /// <summary>
    /// 空データ
    /// </summary>
    class Sky
    {

        /// <summary>
        /// 空（モデル
        /// </summary>
        ModelGameComponent model;
        /// <summary>
        /// Surround models; unlike the dome, they are pinned to Y 0 and not rotated here.
        /// </summary>
        ModelGameComponent alound;
        ModelGameComponent aloundB;

        float rotateX;
        float rotateY;

        /// <summary>
        /// Zero offset, so the dome sits exactly at the camera position.
        /// </summary>
        readonly Vector3 heightVec = new Vector3(0, 0, 0);

        bool run;

        public Sky(Microsoft.Xna.Framework.Game game, Vector3 cameraPos)
        {

            Random r = new Random();
            // Random starting turn in whole degrees 0-359, as Update turns it.
            rotateY = r.Next(360);

            model = new ModelGameComponent(game);
            model.Initialize("Model\\Sky\\Skydome02", cameraPos + heightVec, Matrix.CreateRotationY(MathHelper.ToRadians(rotateY)), new Vector3(20), 1.0f);
            game.Components.Add(model);

            alound = new ModelGameComponent(game);
            alound.Initialize("Model\\Sky\\AloundA01", cameraPos, Matrix.Identity, new Vector3(20), 1.0f);
            game.Components.Add(alound);

            aloundB = new ModelGameComponent(game);
            aloundB.Initialize("Model\\Sky\\AloundB01", cameraPos, Matrix.Identity, new Vector3(20), 1.0f);
            game.Components.Add(aloundB);

            run = true;
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        public void Dispose()
        {

            // Each model is null-checked before it is disposed and then set to null, so Dispose
            // can be called more than once.
            if (model != null)
            {

                model.Dispose();

            }

            model = null;

            if (alound != null)
            {

                alound.Dispose();

            }

            alound = null;

            if (aloundB != null)
            {

                aloundB.Dispose();

            }

            aloundB = null;

        }

        /// <summary>
        /// 更新処理
        /// </summary>
        /// <param name="cameraPos"></param>
        public void Update(Vector3 cameraPos)
        {

            if (!run)
            {

                return;

            }

            // The spin advances 0.03 degrees per call, so a full turn takes 12000 Update calls;
            // the wrap keeps rotateY between 0 and 360.
            rotateY += 0.03f;

            if (rotateY > 360)
            {

                rotateY -= 360;

            }

            float time = TimeManager.GetTimeRate();

            if (TimeManager.Day == TimeManager.DayState.Daytime)
            {

                rotateX = 0;

            }
            else if (TimeManager.Day == TimeManager.DayState.Night)
            {

                rotateX = 180;

            }
            else if (TimeManager.Day == TimeManager.DayState.InNight)
            {

                // During the change to night, the tilt eases in with the square of the time rate:
                // at rate 0.5 it is 45 degrees, and at 1 it reaches the 180 used for Night.
                rotateX = 180 * time * time;

            }
            else if (TimeManager.Day == TimeManager.DayState.InDaytime)
            {

                // The change to day continues from 180 toward 360, which faces the same way as the
                // Daytime value 0, so the tilt does not jump when the state changes.
                rotateX = 180 + 180 * time * time;

            }

            // XNA uses row vectors, so the X tilt is applied first and the Y spin second, keeping
            // the spin around the world's vertical axis.
            model.Rotate = Matrix.CreateRotationX(MathHelper.ToRadians(rotateX)) * Matrix.CreateRotationY(MathHelper.ToRadians(rotateY));
            //空はカメラの場所にいればいいので毎回更新。
            model.Position = cameraPos + heightVec;

            // The surrounds follow only the camera's horizontal position, so they stay on the
            // ground plane.
            alound.Position = new Vector3(cameraPos.X, 0, cameraPos.Z);
            aloundB.Position = new Vector3(cameraPos.X, 0, cameraPos.Z);
        }

        /// <summary>
        /// 描画データに登録
        /// </summary>
        /// <param name="renderData"></param>
        public void UpdataRenderData(Renderer.RenderData renderData)
        {

            {

                Renderer.ObjectData data = new Renderer.ObjectData();

                data.ModelData = model.ModelData;
                data.bones = model.BonesData;
                data.World = model.World;
                data.Alpha = model.Alpha;
                data.MaxImageNumber = model.MaxImageNumber;
                data.ImageNumber = model.ImageNumber;
                // The dome and aloundB carry the alpha-texture flag, while alound carries the
                // background flag.
                data.AlphaTextureEffect = true;
                renderData.SetObjectData("sky", data);
            }
            {

                Renderer.ObjectData data = new Renderer.ObjectData();

                data.ModelData = alound.ModelData;
                data.bones = alound.BonesData;
                data.World = alound.World;
                data.Alpha = alound.Alpha;
                data.MaxImageNumber = alound.MaxImageNumber;
                data.ImageNumber = alound.ImageNumber;
                data.BackGroundEffect = true;
                renderData.SetObjectData("alound", data);
            }
            {

                Renderer.ObjectData data = new Renderer.ObjectData();

                data.ModelData = aloundB.ModelData;
                data.bones = aloundB.BonesData;
                data.World = aloundB.World;
                data.Alpha = aloundB.Alpha;
                data.MaxImageNumber = aloundB.MaxImageNumber;
                data.ImageNumber = aloundB.ImageNumber;
                data.AlphaTextureEffect = true;
                renderData.SetObjectData("aloundB", data);
            }

        }

        /// <summary>
        /// 一時停止中はsetPauseを使う
        /// </summary>
        /// <param name="run"></param>
        public void SetPause(bool run)
        {

            // Sets the run flag directly, so passing false freezes the sky and true lets it run.
            this.run = run;

        }

        /// <summary>
        /// 晴れ時の描画
        /// </summary>
        /// <param name="gameTime"></param>
        public void DrawModel(GameTime gameTime)
        {

            // Only the dome is drawn here; this method does not draw the surrounds.
            model.UserDraw(gameTime);

        }

    }
}
