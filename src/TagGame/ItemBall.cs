/*
 * A single fired item ball: owns a ModelGameComponent registered with the game, a State moved each
 * frame by Physics.ParabolaObject, and a one-time rebound. Its radius grows with speed, and its
 * model transform and render data are copied from the state on request. ItemBallManager creates
 * balls through Fire, calls Update, UpdateModel and UpdataRenderData on live ones, and ends them
 * with Die followed by Dispose.
 */
using System;
using Microsoft.Xna.Framework;
using Models;
using Fenvarex;

namespace TagGame
{
    class ItemBall
    {
        protected ModelGameComponent model = null;
        public State State
        {
            get { return state; }
        }
        protected State state;
        /// <summary>
        /// Radius passed at construction; state.Radius is recomputed from it every Update.
        /// </summary>
        float baseRadius;
        /// <summary>
        /// Counts Update calls so the slowed flag fires on every GameRule.PhysicsJudgeRate-th call,
        /// starting with the first.
        /// </summary>
        protected int slowedTime = 0;
        /// <summary>
        /// Set by the first Rebound and never cleared in this class, so a ball rebounds at most
        /// once.
        /// </summary>
        private Boolean eBounded = false;

        public ItemBall(Game game, Vector3 firstPos, Vector3 initialMove, float radius, State.BuffEffect buff)
        {
            //3D描画用コンポーネントのセットアップ
            model = new ModelGameComponent(game);
            model.Initialize(@"Model\Effect\tendo_item_efectr", firstPos, Matrix.Identity, new Vector3(2.0f), 1.0f);
            model.Alpha = 0.7f;
            game.Components.Add(model);

            // Initialize runs first; radius, Move and Buff are then applied on top of the freshly
            // initialized state.
            Initialize(firstPos);
            baseRadius = radius;
            state.Move = initialMove;
            state.Buff = buff;
        }
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="firstPos"></param>
        public void Initialize(Vector3 firstPos)
        {
            state.Initialize();
            state.Position = firstPos;
            model.Visible = true;
        }
        /// <summary>
        /// 消滅処理
        /// </summary>
        public void Die()
        {
            state.live = false;
        }
        /// <summary>
        /// メモリ解放
        /// </summary>
        public void Dispose()
        {
            // Null-checked and then nulled, so calling Dispose more than once is harmless;
            // UpdateModel and UpdataRenderData must not be called afterwards, since they use
            // model.
            if (model != null)
            {
                model.Dispose();
            }
            model = null;
        }
        /// <summary>
        /// モデル情報のアップデート用
        /// </summary>
        public void UpdateModel()
        {
            // Rotate is kept in degrees in State and converted for the Y rotation matrix.
            model.Position = state.Position;
            model.Rotate = Matrix.CreateRotationY(MathHelper.ToRadians(state.Rotate));
        }
        /// <summary>
        /// レンダリングするための描画データ格納用
        /// </summary>
        /// <param name="count"></param>
        /// <param name="renderData"></param>
        public void UpdataRenderData(int count, Renderer.RenderData renderData)
        {
            // Copies the model's current data into a fresh ObjectData; call UpdateModel first so
            // World reflects this frame's state.
            Renderer.ObjectData objData = new Renderer.ObjectData();

            objData.ModelData = model.ModelData;
            objData.bones = model.BonesData;
            objData.World = model.World;
            objData.Alpha = model.Alpha;
            objData.MaxImageNumber = model.MaxImageNumber;
            objData.ImageNumber = model.ImageNumber;

            objData.NoEffect = true;
            // The key must be unique per frame; the manager passes 0, 1, 2… over the live balls.
            renderData.SetObjectData("ball" + count, objData);
        }
        /// <summary>
        /// 更新処理
        /// </summary>
        public void Update()
        {
            //ボールの半径を変動させる
            state.Radius = (state.Move.Length() * 0.01f + 0.7f) * baseRadius;
            //併用時にラグが出ないように
            Boolean slowed = slowedTime % GameRule.PhysicsJudgeRate == 0;

            // The radius set above is 0.7×baseRadius at rest and grows by 0.01 per unit of speed;
            // a speed of 30 gives 1.0×baseRadius. With baseRadius 2, a resting ball has radius
            // 1.4.
            state = Physics.ParabolaObject(state, 1, BlockHitType.jumper, slowed);
            slowedTime++;
        }

        public void Rebound()
        {
            if (!eBounded)
            {
                //１フレ前の位置にもどす
                state.Position = state.Position - state.Move;
                // Seeded from the remaining time scaled by 79 and truncated to int, so rebounds at
                // the same remaining time turn by the same offset.
                System.Random rand = new System.Random((int)(TimeManager.GetTimeleft() * 79));
                // Atan2(-X, -Z) is the heading opposite to the current horizontal motion, in the
                // same Sin→X, Cos→Z form used below, plus a random offset from -45 to 44 degrees.
                float nextRotY = MathHelper.ToDegrees((float)Math.Atan2(-State.Move.X, -State.Move.Z)) + rand.Next(-45, 45);
                float speed = new Vector2(-State.Move.X, -State.Move.Z).Length();
                // Horizontal speed is kept and the vertical part is copied, then the whole vector,
                // Y included, is scaled by half of ReboundCoefficient. Example: Move (0,y,10) with
                // no offset heads to 180°, giving (0,y,-10)×coefficient/2.
                state.Move = new Vector3((float)Math.Sin(MathHelper.ToRadians(nextRotY)) * speed, State.Move.Y, (float)Math.Cos(MathHelper.ToRadians(nextRotY)) * speed) * GameRule.ReboundCoefficient / 2;
                // Later calls do nothing, even if the ball hits another enemy.
                eBounded = true;
            }
        }
    }
}
