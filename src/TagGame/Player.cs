/*
 * Drives the player character from input through collision to animation and effects. UpdateInput
 * turns stick input into state.Move and rotation, using Angle as a control heading separate from
 * the body facing state.Rotate. CheckHit aims daytime shots, kills the player on night contact
 * with enemies, pushes out of walls and applies Move to Position. UpdateModel copies state into
 * the skinned model, picks a clip, spawns paint and running effects, and disposes finished ones.
 * Rendering goes through UpdataRenderData for the model and DrawModel for the effects.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Libraries;
using Microsoft.Xna.Framework.Graphics;
using Fenvarex;
using Models;

namespace TagGame
{
    class Player
    {
        /// <summary>
        /// Added to game.Components in LoadContent and disposed in Dispose.
        /// </summary>
        SkinnedModelGameComponent model;
        State state;
        /// <summary>
        /// Per-frame movement; its Y is always carried over from state.Move.
        /// </summary>
        Vector3 InputMove;
        bool resetAngle;
        /// <summary>
        /// Target heading captured on an angle-reset press; Angle steps toward it over several
        /// calls while resetAngle is true.
        /// </summary>
        float resetAngleValue;
        /// <summary>
        /// Grows by 10 times the speed ratio per running UpdateModel call and emits "idou" when
        /// over 120. At ratio 1 the first emit comes on the 14th call, then every 13 calls.
        /// </summary>
        float runFrame;

        //円を描かないと…
        bool paintSircle;

        Game game;
        BMManager bManager;
        /// <summary>
        /// Owned effects, disposed when Finished or in Dispose.
        /// </summary>
        List<BishamonComponent> effects = new List<BishamonComponent>();

        //カメラマンのフォーカス時のカメラ方向に移動姿勢を制御
        public static Func<bool> Focusing = () => { return false; };

        /// <summary>
        /// Set to the Rotate of the enemy whose contact killed the player.
        /// </summary>
        public float DieAngle { get; private set; }

        public State PState
        {
            get { return state; }
        }
        /// <summary>
        /// Control heading in degrees; the left stick is rotated by it, and it is separate from
        /// state.Rotate.
        /// </summary>
        public float Angle { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Player(Game game,BMManager bManager)
        {
            // LoadContent must come first because Initialize calls ChangeAnimationClip on the
            // model.
            LoadContent(game);
            Initialize();

            paintSircle = true;

            this.game = game;
            this.bManager = bManager;
        }

        /// <summary>
        /// モデルの読み込み
        /// </summary>
        private void LoadContent(Game game)
        {
            model = new SkinnedModelGameComponent(game);
            model.Initialize("Model\\player_model", Vector3.Zero, Matrix.Identity, new Vector3(0.5f), 1f);
            game.Components.Add(model);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            state.Initialize();

            // Both the control heading and the body facing start at the stage's initial rotation.
            Angle = StageData.PlayerFirstRotate;
            state.Rotate = StageData.PlayerFirstRotate;

            // The radius is used for wall push-out and enemy contact.
            state.Radius = 30f;
            DieAngle = 0;

            state.Position = StageData.PlayerFirstPos;

            InputMove = Vector3.Zero;

            model.ChangeAnimationClip("taiki", true);

            resetAngle = false;

            // 円を描かないと．．．
            paintSircle = true;
        }

        //フィールドリセット時に呼ぶ
        public void Dispose()
        {
            model.Dispose();
            model = null;

            // Each effect is disposed before the list is cleared.
            for (int i = 0; i < effects.Count; i++)
            {
                effects[i].Dispose();
                effects[i] = null;
            }
            effects.Clear();
        }

        /// <summary>
        /// モデルの更新
        /// </summary>
        public void UpdateModel(bool shot,float paintRate,bool paintChance)
        {
            model.Position = state.Position;
            // state.Rotate is in degrees and turns about the Y axis.
            model.Rotate = Matrix.CreateRotationY(MathHelper.ToRadians(state.Rotate));
            var length = new Vector2(InputMove.X, InputMove.Z).Length();

            string PlayerAnimationClip = model.GetAnimationClip();
            // The early return also skips painting, the running effect and the disposal of
            // finished effects for this frame.
            if ((PlayerAnimationClip == "shot" && !model.IsAnimationOver("shot")) || PlayerAnimationClip == "win" || PlayerAnimationClip == "lose")
            {
                return;
            }

            // A shot needs the button, daytime and a true shot argument; it plays once at speed 3.
            if (GameInput.IsShot1() && TimeManager.Day == TimeManager.DayState.Daytime && shot != false)
            {
                model.AnimationSpeed = 3;
                model.ChangeAnimationClip("shot", false);
            }
            else if (Focusing())
            {
                model.AnimationSpeed = 1f;

                if (model.GetAnimationClip() != "kamae")
                {
                    model.ChangeAnimationClip("kamae", false);
                }
            }
            else if (length > 0.5f * GameRule.PlayerMoveSpeed)
            {
                model.AnimationSpeed = 2f * length / GameRule.PlayerMoveSpeed;
                model.ChangeAnimationClip("run", true);
            }
            else if (length > 0)
            {
                model.AnimationSpeed = 2f * length / GameRule.PlayerMoveSpeed;
                model.ChangeAnimationClip("walk", true);
            }
            else
            {
                model.AnimationSpeed = 1f;
                model.ChangeAnimationClip("taiki", true);
            }

            // Fires only on the falling edge of paintChance, because paintSircle is cleared here.
            if (!paintChance && paintSircle)
            {
                GameSound.Play(GameSound.SE.attack);

                paintSircle = false;

                //フィールドを塗る
                BishamonComponent feedComp = new BishamonComponent(bManager, game);
                feedComp.Initialize("count_feed",new Vector3(state.Position.X, 110, state.Position.Z),Matrix.Identity,new Vector3(20));
                feedComp.Run = true;
                game.Components.Add(feedComp);
                effects.Add(feedComp);


                //円を描こう！
                BishamonComponent countComp = new BishamonComponent(bManager,game);
                // Picks the burst from paintRate: above 8 gives "count_just2", above 5 "count",
                // above 0 "count_but", and otherwise "count_allbut" at scale 50. For example, 6
                // gives "count" plus the hit sound.
                if (paintRate > 8)
                {
                    countComp.Initialize("count_just2", new Vector3(state.Position.X,1, state.Position.Z), Matrix.Identity, new Vector3(200));
                    GameSound.Play(GameSound.SE.attack_hit);
                }
                else if (paintRate > 5)
                {
                    countComp.Initialize("count", new Vector3(state.Position.X, 1, state.Position.Z), Matrix.Identity, new Vector3(200));
                    GameSound.Play(GameSound.SE.attack_hit);
                }
                else if (paintRate > 0)
                {
                    countComp.Initialize("count_but", new Vector3(state.Position.X, 1, state.Position.Z), Matrix.Identity, new Vector3(200));
                }
                else
                {
                    countComp.Initialize("count_allbut", new Vector3(state.Position.X, 1, state.Position.Z), Matrix.Identity, new Vector3(50));
                }

                countComp.Run = true;
                game.Components.Add(countComp);
                effects.Add(countComp);
            }
            else if (paintChance && !paintSircle)
            {
                paintSircle = true;
            }

            if (length > 0.5f * GameRule.PlayerMoveSpeed)
            {
                if (runFrame > 120)
                {
                    BishamonComponent comp = new BishamonComponent(bManager,game);
                    comp.Initialize("idou",new Vector3(state.Position.X,-50,state.Position.Z),Matrix.Identity,new Vector3(200));
                    comp.Run = true;
                    game.Components.Add(comp);
                    effects.Add(comp);

                    runFrame = 0;
                }
                runFrame += length / GameRule.PlayerMoveSpeed * 10;
            }
            else
            {
                runFrame = 0;
            }


            // Iterating backward keeps RemoveAt from skipping the next element.
            for (int i = effects.Count - 1; i >= 0; i--)
            {
                if (effects[i].Finished)
                {
                    effects[i].Dispose();
                    effects[i] = null;
                    effects.RemoveAt(i);
                }
            }
        }

        public bool IsShooting()
        {
            // Returns true whenever the current clip is anything other than "shot"; UpdateInput
            // allows movement only then.
            return model.GetAnimationClip() != "shot";
        }

        public void SetAnimation(string name)
        {
            // The speed is set on every call, but the clip changes only when different, so
            // repeated calls don't restart it; it plays without looping.
            model.AnimationSpeed = 1.5f;
            if (model.GetAnimationClip() != name)
            {
                model.ChangeAnimationClip(name, false);
            }
        }

        /// <summary>
        /// レンダーデータの更新
        /// </summary>
        public void UpdataRenderData(Renderer.RenderData renderData)
        {
            Renderer.ObjectData objectData;
            //player
            {
                objectData = new Renderer.ObjectData();
                objectData.ModelData = model.ModelData;
                objectData.bones = model.BonesData;
                objectData.World = model.World;
                objectData.Alpha = model.Alpha;
                objectData.MaxImageNumber = model.MaxImageNumber;
                objectData.ImageNumber = model.ImageNumber;
                objectData.Animation = true;
                objectData.SonarFind = false;
                objectData.ShadowEffectuse = true;
                // Stored under the "player" key of the render data.
                renderData.SetObjectData("player", objectData);
            }

        }

        /// <summary>
        /// プレイヤーの入力受付
        /// </summary>
        public void UpdateInput()
        {
            //動く
            InputMove = new Vector3(state.Move.X, state.Move.Y, state.Move.Z);
            // A dead player, or one in the "shot" clip, falls to the else branch and loses
            // horizontal movement.
            if (state.live && IsShooting())
            {
                Vector2 LThumbSticks = GameInput.GetThumbSticksLeft();
                Vector2 RThumbSticks = GameInput.GetThumbSticksRight();

                //カメラマン射撃時
                if (Focusing())
                {
                    //移動ベクトルを０に
                    InputMove = new Vector3(0, InputMove.Y, 0);

                    //カメラ方向を向く
                    if (LThumbSticks.X != 0)
                    {
                        Angle -= GameRule.PlayerRotateSpeed * LThumbSticks.X;
                    }
                    // The body facing follows Angle directly while focusing.
                    if (Angle != state.Rotate)
                    {
                        state.Rotate = Angle;
                    }
                }

                //通常時
                else
                {
                    // The stick is scaled to move speed and rotated by Angle, so input is relative
                    // to the control heading.
                    Vector2 tempInput = MyMath.VectorRotateDeg(LThumbSticks * GameRule.PlayerMoveSpeed, Angle);

                    InputMove = new Vector3(tempInput.X, InputMove.Y, tempInput.Y);
                    if (tempInput.Length() > 0)
                    {
                        // Atan2(X, Z) makes +Z equal 0 degrees; a move of (1, 0, 0) gives 90.
                        // Facing is kept when the stick is released.
                        state.Rotate = MathHelper.ToDegrees((float)Math.Atan2(InputMove.X, InputMove.Z));
                    }

                    //向いてる方向を設定
                    if (RThumbSticks.X != 0)
                    {
                        Angle -= GameRule.PlayerRotateSpeed * RThumbSticks.X;
                    }

                    if (GameInput.IsAngleReset())
                    {
                        resetAngle = true;
                        resetAngleValue = state.Rotate;
                    }
                    if (resetAngle)
                    {
                        // CheckRotateLength chooses the turn direction. When that choice flips
                        // after a 4x step, the target has been passed, so Angle snaps to it.
                        bool decreaseAngle = MyMath.CheckRotateLength(Angle, resetAngleValue);
                        if (decreaseAngle)
                        {
                            Angle -= GameRule.PlayerRotateSpeed * 4;
                        }
                        else
                        {
                            Angle += GameRule.PlayerRotateSpeed * 4;
                        }

                        //強制終了
                        if (decreaseAngle != MyMath.CheckRotateLength(Angle, resetAngleValue))
                        {
                            Angle = resetAngleValue;
                            resetAngle = false;
                        }
                    }
                }
            }
            else
            {
                InputMove = new Vector3(0, InputMove.Y, 0);
            }
            // Written back for CheckHit to consume.
            state.Move = InputMove;
        }

        public void CheckHit(List<State> enemyState, List<State> enemyShowState)
        {
            //昼間ならば隣接時射撃
            if (TimeManager.Day == TimeManager.DayState.Daytime && GameInput.IsShot1())
            {
                // Targets are live Egg enemies within 2400 units, taken in list order. The first
                // one with a clear jumper line and within the 30 degree bound of Angle turns the
                // body toward it.
                foreach (var item in enemyState.FindAll(n => n.live && n.Egg && Vector3.Distance(n.Position, state.Position) <= 2400f))
                {
                    float angle = MathHelper.ToDegrees((float)Math.Atan2(item.Position.X - state.Position.X, item.Position.Z - state.Position.Z));
                    if (!FieldCollision.LineAndField(new Vector2(item.Position.X,item.Position.Z),new Vector2(state.Position.X,state.Position.Z), BlockHitType.jumper) && MyMath.CheckRotateBound(Angle, angle, 30.0f))
                    {
                        state.Rotate = angle;
                        break;
                    }
                }
            }

            //体同士の衝突計算
            if (TimeManager.Day == TimeManager.DayState.Night)
            {
                // Only non-Egg enemies from the shown list can kill the player, and only at night.
                if (CheckHitEnemy(enemyShowState.FindAll(n => n.Egg == false)))
                {
                    state.live = false;
                }
            }
            //壁との押し返し
            state.Move = FieldCollision.WallsPushOutForce(state.Position, state.Move, state.Radius, BlockHitType.walker, false);
            state.Position += state.Move;

        }

        private bool CheckHitEnemy(List<State> enemyState)
        {
            // Tests the enemy's next position (Position + Move) with its radius scaled by sqrt 2;
            // radius 30 becomes about 42.4. The first match in list order wins.
            int index = enemyState.FindIndex(n => MyMath.HitBall(n.Position + n.Move, state.Position, n.Radius * 1.4142135623730950488016887242097f, state.Radius));
            if (index != -1)
            {
                DieAngle = enemyState[index].Rotate;
                // Knockback is the horizontal direction from the enemy to the player, with length
                // 0.5.
                state.Move = state.Position - enemyState[index].Position;

                state.Move = new Vector3(state.Move.X, 0, state.Move.Z);
                state.Move.Normalize();
                state.Move *= 0.5f;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 地面との当たり判定
        /// </summary>
        private boolAndVector3 CheckHitBlock(Vector3 Position)
        {
            //y軸は未対応
            boolAndVector3 r = new boolAndVector3();
            BoundingBox Pbox = new BoundingBox();
            Pbox.Min = new Vector3(Position.X - state.Radius, Position.Y, Position.Z - state.Radius);
            Pbox.Max = new Vector3(Position.X + state.Radius, Position.Y + state.Radius * 2, Position.Z + state.Radius);

            foreach (var item in FieldManager.BlockChip.FindAll(n => Vector3.Distance(n, state.Position) <= GameRule.ChipSize))
            {
                BoundingBox Bbox = new BoundingBox();
                Bbox.Min = new Vector3(item.X - GameRule.ChipSize / 2, item.Y - GameRule.ChipHeight, item.Z - GameRule.ChipSize / 2);
                Bbox.Max = new Vector3(item.X + GameRule.ChipSize / 2, item.Y + GameRule.ChipHeight, item.Z + GameRule.ChipSize / 2);

                if (CollisionHelper.BoundingBoxBoundingBox(Pbox, Bbox))
                {
                    r.Bool = true;
                    r.Vector = item;
                    return r;
                }
            }
            r.Bool = false;
            r.Vector = Vector3.Zero;
            return r;
        }

        /// <summary>
        /// The same overlap test, with the player box shifted by moveVec; returns true at the first
        /// overlapping chip.
        /// </summary>
        private bool CheckHitBlockMoved(Vector3 moveVec)
        {
            Rectangle CollitionRect = new Rectangle((int)(state.Position.X - state.Radius + moveVec.X), (int)(state.Position.Z - state.Radius + moveVec.Z), (int)(state.Radius * 2), (int)(state.Radius * 2));


            BoundingBox Pbox = new BoundingBox();
            Pbox.Min = new Vector3(state.Position.X - state.Radius + moveVec.X, state.Position.Y + moveVec.Y, state.Position.Z - state.Radius + moveVec.Z);
            Pbox.Max = new Vector3(state.Position.X + state.Radius + moveVec.X, state.Position.Y + state.Radius * 2 + moveVec.Y, state.Position.Z + state.Radius + moveVec.Z);

            foreach (var item in FieldManager.BlockChip.FindAll(n => Vector3.Distance(n, state.Position) <= GameRule.ChipSize))
            {
                BoundingBox Bbox = new BoundingBox();
                Bbox.Min = new Vector3(item.X - GameRule.ChipSize / 2, item.Y - GameRule.ChipHeight, item.Z - GameRule.ChipSize / 2);
                Bbox.Max = new Vector3(item.X + GameRule.ChipSize / 2, item.Y + GameRule.ChipHeight, item.Z + GameRule.ChipSize / 2);

                if (CollisionHelper.BoundingBoxBoundingBox(Pbox, Bbox))
                {
                    return true;
                }
            }
            return false;
        }



        /// <summary>
        /// 一時停止
        /// </summary>
        /// <param name="run"></param>
        public void PausingModel(bool run)
        {
            // Sets Enabled on the model and on every effect alive now.
            model.Enabled = run;

            foreach (var item in effects)
            {
                item.Enabled = run;
            }

        }

        /// <summary>
        /// 死亡
        /// </summary>
        public void Die()
        {
            state.live = false;
        }


        public void DrawModel()
        {
            foreach (var item in effects)
            {
                // Only the effects are drawn here; the model reaches the renderer through
                // UpdataRenderData.
                item.UserDraw();
            }
        }
    }
}
