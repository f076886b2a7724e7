/*
 * Runs the player's item balls and their effects for one game scene. Update fires balls during
 * daytime, fills a 24-entry Locus trail with a simulated flight while focus input is held,
 * advances the live balls, removes dead ones, updates the fields and disposes finished effects.
 * CheckHit then resolves contact between balls or fields and enemy states, editing the caller's
 * list in place. UpdateModel, UpdataRenderData, DrawModel and PausingModel forward to the live
 * objects, and Dispose frees every owned component so Initialize can rebuild from empty.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Fenvarex;
using Models;
using System;

namespace TagGame
{
    class ItemBallManager
    {
        Game game;
        BMManager bManager;
        /// <summary>
        /// May hold dead balls between a Die call and the RemoveAll at the end of the next Update.
        /// </summary>
        List<ItemBall> balls = new List<ItemBall>();
        /// <summary>
        /// Fixed pool of trail markers filled in Initialize; Update overwrites their states instead
        /// of creating new ones.
        /// </summary>
        List<Locus> locus = new List<Locus>(120);
        List<ItemField> fields = new List<ItemField>();
        /// <summary>
        /// Per-frame BishamonComponent effects, also added to game.Components; each is disposed and
        /// dropped once Finished.
        /// </summary>
        List<BishamonComponent> effects = new List<BishamonComponent>();

        /// <summary>
        /// Radius handed to every fired ball and to the trail simulation, so the trail matches a
        /// real shot's size.
        /// </summary>
        const int ballRadius = 2;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="game"></param>
        /// <param name="maxBallNum"></param>
        public ItemBallManager(Game game, BMManager bManager, int maxBallNum)
        {
            // bManager is assigned after Initialize, which does not use it; it is first needed
            // when Update creates effects.
            Initialize(game, maxBallNum);
            this.bManager = bManager;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="gameParam"></param>
        /// <param name="maxBallNum"></param>
        public void Initialize(Game gameParam, int maxBallNum)
        {
            // Frees whatever an earlier initialization built, so calling Initialize again does not
            // leak components.
            Dispose();
            game = gameParam;
            // Trail length is 24 simulated steps regardless of maxBallNum.
            for (int i = 0; i < 24; ++i)
            {
                locus.Add(new Locus(game, Vector3.Zero));
            }
        }

        /// <summary>
        /// メモリ解放
        /// </summary>
        public void Dispose()
        {
            foreach (ItemBall ball in balls)
            {
                ball.Dispose();
            }
            balls.Clear();
            foreach(Locus l in locus)
            {
                l.Dispose();
            }
            locus.Clear();
            foreach(ItemField field in fields)
            {
                field.Dispose();
            }
            fields.Clear();
            // Index loop so each slot can be nulled after disposal before the list is cleared.
            for (int i = 0; i < effects.Count; ++i)
            {
                effects[i].Dispose();
                effects[i] = null;
            }
            effects.Clear();
        }

        /// <summary>
        /// モデル情報の更新(マトリックスのアップデートのみ)
        /// </summary>
        public void UpdateModel()
        {
            // FindAll returns a new list, so only balls still alive get their transforms updated.
            foreach (ItemBall ball in balls.FindAll(n => n.State.live))
            {
                ball.UpdateModel();
            }
            foreach(Locus l in locus.FindAll(n => n.State.live))
            {
                l.UpdateModel();
            }
        }

        /// <summary>
        /// レンダリングする前に描画データを更新する
        /// </summary>
        /// <param name="renderData"></param>
        public void UpdataRenderData(Renderer.RenderData renderData)
        {
            // i numbers live balls from 0 so each gets a distinct "ball" key for this frame.
            int i = 0;
            foreach (ItemBall ball in balls.FindAll(n => n.State.live))
            {
                ball.UpdataRenderData(i, renderData);
                ++i;
            }
            int j = 0;
            // The trail is only sent to the renderer while the player is focusing, though its
            // states persist otherwise.
            if (Player.Focusing())
            {
                foreach (Locus l in locus.FindAll(n => n.State.live))
                {
                    l.UpdataRenderData(j, renderData);
                    ++j;
                }
            }
        }

        /// <summary>
        /// ゲームシーンのアップデート処理
        /// </summary>
        /// <param name="playerState"></param>
        public void Update(State playerState, bool isShooting, GameTime gameTime)
        {
            // Launch state in front of the player: 100 units ahead along the facing, 150 up, with
            // velocity 80 along the facing and 5 up. Rotate 0 gives offset (0,150,100) and move
            // (0,5,80).
            Func<State> f_state = () =>
                new State
                {
                    Position = playerState.Position + new Vector3((float)(100 * Math.Sin(MathHelper.ToRadians(playerState.Rotate))), 150, 100 * (float)Math.Cos(MathHelper.ToRadians(playerState.Rotate))),
                    Move = new Vector3(80 * (float)Math.Sin(MathHelper.ToRadians(playerState.Rotate)), 5, 80 * (float)Math.Cos(MathHelper.ToRadians(playerState.Rotate))),
                };

            //朝以外は発射できない
            if (TimeManager.Day == TimeManager.DayState.Daytime)
            {
                //玉を発射する
                if (GameInput.IsShot1())
                {
                    // Both the shot input and the caller's isShooting must hold to fire.
                    if (isShooting)
                    {
                        var s = f_state();
                        Fire(game, s.Position, s.Move, ballRadius, State.BuffEffect.Sonar);
                        // 発射音を再生
                        GameSound.Play(GameSound.SE.shot);
                    }
                }
                //追跡玉を発射する
                if (GameInput.IsFocus())
                {
                    var s = f_state();

                    // Simulation state built from the same launch values a real shot would use, so
                    // the trail predicts that shot.
                    State addState = new State();
                    int i = 0;

                    addState.Position = s.Position;
                    addState.Move = s.Move;
                    addState.Radius = ballRadius;
                    addState.live = true;

                    // Each locus entry receives one simulated step. After the state lands on a
                    // jumper floor it stays not-live, so that entry and every later one carry a
                    // dead state and are skipped by the live filters.
                    foreach (var l in locus)
                    {
                        if (addState.live)
                        {
                            // i counts simulated steps, giving the same slowed pattern a real ball
                            // gets from slowedTime.
                            Boolean slowed = i % GameRule.PhysicsJudgeRate == 0;

                            addState.Radius = (addState.Move.Length() * 0.01f + 0.7f) * ballRadius;
                            // Unlike ItemBall.Update, this passes 2 as the second argument to
                            // ParabolaObject.
                            addState = Physics.ParabolaObject(addState, 2, BlockHitType.jumper, slowed);

                            if (FieldCollision.CheckOnFloor(addState.Position, addState.Move, addState.Radius, BlockHitType.jumper))
                            {
                                addState.live = false;
                            }
                            i++;
                        }
                        l.State = addState;
                    }
                }
            }
            //軌道玉のアップデート処理
            foreach (ItemBall ball in balls.FindAll(n => n.State.live))
            {
                // Iterating over a FindAll copy lets balls be disposed inside the loop; they are
                // removed from balls only after it.
                ball.Update();

                //池に入ったら消滅する
                if (FieldCollision.CheckOnFloor(ball.State.Position, ball.State.Move, ball.State.Radius,
                    BlockHitType.waterHazard))
                {
                    // Die comes before Dispose so the live filters skip this ball from now on.
                    ball.Die();
                    ball.Dispose();
                }
                //ジャンパを踏んだら消滅する
                else if (FieldCollision.CheckOnFloor(ball.State.Position, ball.State.Move, ball.State.Radius,
                    BlockHitType.jumper))
                {
                    ball.Die();
                    ball.Dispose();
                }
                //落下したら消滅する
                if (ball.State.Position.Y < -100)
                {
                    // Checked separately from the floor tests, so a ball may reach Dispose twice
                    // in one frame, which ItemBall.Dispose tolerates.
                    ball.Die();
                    ball.Dispose();
                }
                //エフェクトを表示する
                BishamonComponent be = new BishamonComponent(bManager, game);
                // A new effect is spawned at every live ball each frame, including a ball that was
                // just killed, at its last position.
                be.Initialize("ball", ball.State.Position, Matrix.Identity, new Vector3(10, 10, 10));
                be.Run = true;
                game.Components.Add(be);
                effects.Add(be);
            }
            // Dead balls leave the list only here, after their components were disposed above.
            balls.RemoveAll(n => !n.State.live);

            foreach (ItemField field in fields)
            {
                field.Update(gameTime);
            }

            // Walks backwards so RemoveAt does not shift entries that are still to be checked.
            for(int i = effects.Count - 1; i >= 0; --i)
            {
                if (effects[i].Finished)
                {
                    effects[i].Dispose();
                    effects[i] = null;
                    effects.RemoveAt(i);
                }
            }
        }
        /// <summary>
        /// 玉の発射
        /// </summary>
        /// <param name="game"></param>
        /// <param name="firstPos"></param>
        /// <param name="initialMove"></param>
        /// <param name="radius"></param>
        public void Fire(Game game, Vector3 firstPos, Vector3 initialMove, float radius, State.BuffEffect buff)
        {
            // Position, velocity and buff are passed straight to the ball, whose model is added to
            // game components at once.
            balls.Add(new ItemBall(game, firstPos, initialMove, radius, buff));
        }

        /// <summary>
        /// 弾とのあたり判定
        /// </summary>
        /// <param name="enemyState"></param>
        public void CheckHit(List<State> enemyState)
        {
            //あたり判定
            for (int i = 0; i < enemyState.Count; ++i)
            {
                // Dead enemies and enemies more than 100 units up are not tested.
                if (!enemyState[i].live)
                {
                    continue;
                }
                if (enemyState[i].Position.Y > 100f)
                {
                    continue;
                }
                foreach (ItemBall ball in balls)
                {
                    // Distance is measured on the XZ plane only. Egg enemies use their full radius
                    // plus the ball radius.
                    if (enemyState[i].Egg &&
                        Vector2.Distance(new Vector2(enemyState[i].Position.X, enemyState[i].Position.Z),
                        new Vector2(ball.State.Position.X, ball.State.Position.Z)) > enemyState[i].Radius + ball.State.Radius)
                    {
                        continue;
                    }
                    // Other enemies use 70% of their radius: an enemy of radius 200 is hit within
                    // 140 plus the ball radius.
                    if (!enemyState[i].Egg &&
                        Vector2.Distance(new Vector2(enemyState[i].Position.X, enemyState[i].Position.Z),
                        new Vector2(ball.State.Position.X, ball.State.Position.Z)) > (enemyState[i].Radius * 0.7f) + ball.State.Radius)
                    {
                        continue;
                    }
                    // Edits go through a local copy that is stored back into the caller's list, so
                    // changes reach the caller.
                    State edit = enemyState[i];
                    if (enemyState[i].Egg)
                    {
                        edit.live = false;
                        ball.Die();
                        ball.Dispose();
                    }
                    else
                    {
                        // Only the ball changes; the enemy is not affected, and ItemBall.Rebound
                        // acts once per ball.
                        ball.Rebound();
                    }
                    // Balls killed here stay in balls until the next Update, so later enemies in
                    // this same call are still tested against them.
                    enemyState[i] = edit;
                }
                foreach (ItemField field in fields)
                {
                    // Field reach is the XZ distance from the field's FirstPos.
                    if (Vector2.Distance(new Vector2(enemyState[i].Position.X, enemyState[i].Position.Z),
                        new Vector2(field.FirstPos.X, field.FirstPos.Z)) > field.Radius)
                    {
                        continue;
                    }
                    // Inside a field's radius, only an enemy whose buff is not None is switched to
                    // Sonar.
                    if (enemyState[i].Buff != State.BuffEffect.None)
                    {
                        State edit = enemyState[i];
                        edit.Buff = State.BuffEffect.Sonar;
                        enemyState[i] = edit;
                    }
                }
            }
        }
        /// <summary>
        /// エフェクト，モデルなどを表示する
        /// </summary>
        public void DrawModel(GameTime gameTime)
        {
            foreach (ItemField field in fields)
            {
                field.Draw();
            }
            foreach (BishamonComponent c in effects)
            {
                c.UserDraw();
            }
        }
        /// <summary>
        /// ポーズ画面中の処理
        /// </summary>
        /// <param name="run"></param>
        public void PausingModel(bool run)
        {
            foreach (ItemField field in fields)
            {
                field.PausingModel(run);
            }
            foreach (BishamonComponent c in effects)
            {
                // run false disables every effect component, freezing it until run is true again.
                c.Enabled = run;
            }
        }
    }
}
