/*
 * An enemy that alternates walking and diving lunges, with its move speed driven by a frame
 * counter tied to the current clip. The base class's move hooks choose the motion name. MoveNight
 * restarts the clip and the counter when the motion changes or the clip ends. SetNewStatus turns
 * the count into a speed, and on the dive's landing frame it triggers a sound and a ground effect.
 * Daytime freezes the animation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TagGame
{
    class NonossB : BaseAIEnemy
    {
        /// <summary>
        /// Counts frames since the current clip started. It is reset when the clip restarts and
        /// every daytime update.
        /// </summary>
        int countFlame;
        /// <summary>
        /// Holds the clip to play next, "Walk" or "Dive", as set by the move hooks.
        /// </summary>
        string motionName;


        public NonossB(Game game, Fenvarex.BMManager bManager, Vector3 firstPos, int birthDay)
            : base(game, bManager)
        {

            model = new Models.SkinnedModelGameComponent(game);
            model.Initialize(@"Model\Enemy\nonossB", firstPos, Matrix.Identity, new Vector3(6), 2f);
            game.Components.Add(model);
            model.ChangeAnimationClip("Walk", false);

            state.Initialize();
            state.Position = firstPos;
            state.Radius = 50f;
            this.birthDay = birthDay;

            evolveTiming = 1;

            countFlame = 0;
            motionName = model.GetAnimationClip();
        }

        /// <summary>
        /// Works like the other constructor, then sets the starting facing.
        /// </summary>
        public NonossB(Game game, Fenvarex.BMManager bManager, Vector3 firstPos, float firstRotate, int birthDay)
            : this(game, bManager, firstPos, birthDay)
        {

            state.Rotate = firstRotate;

        }



        public override void UpdateDaytime(State playerState)
        {
            base.UpdateDaytime(playerState);

            // Daytime freezes the animation and uses ImageNumber 1, where night uses 0.
            countFlame = 0;
            model.AnimationSpeed = 0;
            model.ImageNumber = 1;
        }




        //状態の変化によってスピードを制御する必要があるため追加
        protected override void SetNewStatus()
        {
            countFlame++;

            if (motionName == "Walk")
            {
                model.AnimationSpeed = 2f;
                // At animation speed 2, the walk ramps speed up with countFlame over frames 1–14,
                // which stay below 30/2 = 15. After that the speed is a twentieth of
                // EnemyMoveSpeed.
                if (countFlame < 30 / model.AnimationSpeed)
                {
                    moveSpeed = GameRule.EnemyMoveSpeed * countFlame / 10 * 3.6f;
                }
                else
                {
                    moveSpeed = GameRule.EnemyMoveSpeed / 20;
                }
            }
            else
            {
                model.AnimationSpeed = 1.2f;
                // At speed 1.2, the dive moves only on frames 30–58 (35/1.2 ≈ 29.2, 70/1.2 ≈
                // 58.3). Its speed shrinks as the count nears 58.3.
                if (countFlame > 35 / model.AnimationSpeed && countFlame < 70 / model.AnimationSpeed)
                {
                    moveSpeed = GameRule.EnemyMoveSpeed * (70 / model.AnimationSpeed - countFlame) / 8f;
                }
                else
                {
                    moveSpeed = 0;
                }

                // Frame 58 is the landing: it sets the ground sound and adds a "nonoce3" effect
                // one unit up at the enemy's X–Z.
                if (countFlame == (int)(70 / model.AnimationSpeed))
                {
                    moveSound = GameSound.SE.nonoss_ground;


                    BishamonComponent bish = new BishamonComponent(bManager, game);

                    bish.Initialize("nonoce3", new Vector3(state.Position.X, 1f, state.Position.Z), Matrix.Identity, new Vector3(50));
                    bish.Run = true;
                    game.Components.Add(bish);
                    effects.Add(bish);
                }
            }
        }



        protected override void MovePatrol()
        {
            base.MovePatrol();
            motionName = "Walk";
        }

        protected override void MoveStraightRun()
        {
            base.MoveStraightRun();
            motionName = "Dive";
        }

        protected override void MoveRouteRun()
        {
            base.MoveRouteRun();
            motionName = "Dive";
        }

        protected override void MoveNight(Vector3 playerPos)
        {
            base.MoveNight(playerPos);

            // The base computes the move, and it is applied here.
            state.Position += state.Move;

            // Restarting the counter keeps SetNewStatus's frame windows aligned with the clip that
            // was just started.
            if (model.IsAnimationOver(motionName) || model.GetAnimationClip() != motionName)
            {
                countFlame = 0;
                model.ChangeAnimationClip(motionName, false);
            }
            model.ImageNumber = 0;
        }

        public override void UpdateEffect()
        {
            if (motionName == "Dive")
            {
                // The same landing frame also adds a smaller "nonoloce" effect.
                if (countFlame == (int)(70 / model.AnimationSpeed))
                {
                    BishamonComponent bish = new BishamonComponent(bManager, game);

                    bish.Initialize("nonoloce", new Vector3(state.Position.X, 1f, state.Position.Z), Matrix.Identity, new Vector3(40));
                    bish.Run = true;
                    game.Components.Add(bish);
                    effects.Add(bish);
                }
            }

        }

    }
}
