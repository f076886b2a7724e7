/*
 * Drives one enemy type through day and night phases. By day it falls under simple gravity,
 * bounces at height 10 and then rests while DayTimeFuriMuki runs. Each night frame runs
 * SetNewStatus, then one movement routine picked by the base Moving state, then MoveNight and
 * CheckStopCokanos, in that order. The CokanosMoving sub-state adds gliding to straight chasing:
 * MoveNight chooses Normal or BetweenWater from line tests, MoveStraightRun searches for a landing
 * spot and sets Flying, and the Flying branch steers along glidVector until it lands. countFlame,
 * reset whenever the clip restarts, clocks the speed, height, sound and effect curves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Libraries;

namespace TagGame
{
    class Cokanos : BaseAIEnemy
    {
        /// <summary>
        /// Playback rate of the Bound clip and a multiplier on its ground speed. In the ramp-up
        /// phase it counts twice, once directly and once through AnimationSpeed.
        /// </summary>
        private const float BaseSpeed = 1.2f;
        /// <summary>
        /// Playback rate of the Glid clip and the divisor of its timing thresholds. MoveStraightRun
        /// sets it to 1.5 for Normal hops and to between 1.4 and 1.8 for a Flying glide, with
        /// shorter glides getting faster rates.
        /// </summary>
        private float glidSpeed = 1.4f;

        /// <summary>
        /// Sub-state of a straight chase. Normal is a low hop toward a player in walking line of
        /// sight. BetweenWater searches for a glide across ground that blocks walking but not
        /// jumping. Flying is the glide itself. GiveUp is a failed search that hands control to
        /// patrol or route running.
        /// </summary>
        public enum CokanosMoving
        {
            Normal,
            BetweenWater,
            Flying,
            GiveUp
        }
        private CokanosMoving cokanosMoving;
        /// <summary>
        /// Frame counter of the current clip. SetNewStatus increments it and MoveNight zeroes it
        /// when the clip ends or changes. Every time threshold in this class compares against it.
        /// </summary>
        private int countFlame;
        /// <summary>
        /// Clip requested for this frame. It stays empty until a movement routine sets it, and
        /// while it is empty SetNewStatus leaves moveSpeed untouched.
        /// </summary>
        private String motionName;
        /// <summary>
        /// Vertical velocity for the daytime fall. It is applied to the position first and then
        /// reduced by 0.5 each frame.
        /// </summary>
        private float yMove;
        /// <summary>
        /// Peak height of a glide arc: 2 chips at creation, then 0.5 chips for a Normal hop and 1.3
        /// chips while Flying.
        /// </summary>
        private float glidHeight;
        /// <summary>
        /// Longest glide distance, five chips. It sets the BetweenWater trigger range (plus one
        /// chip) and is also the first landing distance tried.
        /// </summary>
        private float glidLimit;
        /// <summary>
        /// Ground-level landing target of a glide; every assignment forces its Y to 0.
        /// </summary>
        private Vector3 landingPos;
        /// <summary>
        /// Height the body is set to on each night frame. MoveNight makes the Y move exactly the
        /// difference between this value and the current Y.
        /// </summary>
        private float Ypos;
        /// <summary>
        /// Per-frame step of a glide, sized so the whole distance takes 100/glidSpeed frames.
        /// </summary>
        private Vector3 glidVector;
        /// <summary>
        /// True once the daytime fall has settled. The next nonzero AnimationSpeed clears it and
        /// starts a new hop.
        /// </summary>
        private bool falled;
        /// <summary>
        /// Height at which the body came to rest by day.
        /// </summary>
        private float falledY;

        /// <summary>
        /// Loads the skinned model at eight-fold scale, registers it as a game component and starts
        /// the Bound clip without looping. The state gets radius 80, the glide range becomes five
        /// chips and the first arc height becomes two chips.
        /// </summary>
        public Cokanos(Microsoft.Xna.Framework.Game game, Fenvarex.BMManager bManager, Vector3 firstPos, int birthDay)
            : base(game, bManager)
        {
            model = new Models.SkinnedModelGameComponent(game);
            model.Initialize("Model\\Enemy\\cokanos", firstPos, Matrix.Identity, new Vector3(8, 8, 8), 2f);
            game.Components.Add(model);
            model.ChangeAnimationClip("Bound", false);


            state.Initialize();
            // The body starts exactly at firstPos. With yMove and falled at their defaults, the
            // first day frame begins a fall from there.
            state.Position = firstPos;
            state.Radius = 80f;
            glidLimit = GameRule.ChipSize * 5;

            this.birthDay = birthDay;

            evolveTiming = 1;
            countFlame = 0;
            motionName = "";
            glidHeight = GameRule.ChipHeight * 2;
        }
        /// <summary>
        /// Runs the four-argument constructor first, then applies the given facing (in degrees, as
        /// Rotate is converted with ToRadians) and the buff.
        /// </summary>
        public Cokanos(Microsoft.Xna.Framework.Game game, Fenvarex.BMManager bManager, Vector3 firstPos, float firstRotate, State.BuffEffect buff, int birthDay)
            : this(game, bManager, firstPos, birthDay)
        {
            state.Rotate = firstRotate;
            state.Buff = buff;
        }

        /// <summary>
        /// Clears the night chase flags and forces patrol on every day frame, then either advances
        /// the fall or runs the resting turn.
        /// </summary>
        public override void UpdateDaytime(State playerState)
        {
            Clairvoyance = false;
            ifRouteTarget = false;
            clairvoyanceSet = false;
            havingEgg = false;
            moving = Moving.Patrol;

            // Falling: the position moves before gravity lowers yMove. A hop of 2 therefore rises
            // by 2, then 1.5, 1 and 0.5 before it starts to descend.
            if (!falled)
            {
                state.Position += new Vector3(0, yMove, 0);
                // The floor is at height 10. A hit slower than 10 per frame settles the body. A
                // faster one reverses and keeps a tenth, so yMove −20 becomes +2 and the body is
                // lifted by 2 at once.
                if (state.Position.Y <= 10f)
                {
                    state.Position = new Vector3(state.Position.X, 10f, state.Position.Z);
                    if (Math.Abs(yMove) < 10f)
                    {
                        yMove = 0;
                        falledY = state.Position.Y;
                        falled = true;
                    }
                    else
                    {
                        yMove *= -0.1f;
                    }
                    state.Position += new Vector3(0, yMove, 0);
                }
                yMove -= 0.5f;
                // Touching a jumper block 8 units below also settles the fall, at whatever height
                // the body has.
                if (FieldCollision.CheckOnFloor(state.Position + Vector3.Down * 8f, state.Move, 10f, BlockHitType.jumper))
                {
                    yMove = 0;
                    falledY = state.Position.Y;
                    falled = true;
                }
            }
            else
            {
                // DayTimeFuriMuki runs with Y lowered by falledY. The shift is undone right after,
                // so the resting height survives the call.
                state.Position -= new Vector3(0, falledY, 0);
                DayTimeFuriMuki(playerState);
                state.Position += new Vector3(0, falledY, 0);
            }

            // Any nonzero AnimationSpeed, such as the rate SetNewStatus leaves after a night,
            // restarts a hop. yMove becomes 2, the animation halts and the fall resumes from the
            // next frame's physics.
            if (model.AnimationSpeed > 0.0001 || model.AnimationSpeed < -0.0001)
            {
                // After this the speed is exactly 0, so the restart happens once per return to
                // day, not every frame.
                yMove = 2;
                model.AnimationSpeed = 0;
                falled = false;
            }

            model.ImageNumber = 1;
        }

        /// <summary>
        /// SetNewStatus runs before the movement routine, so speed and height come from the clip
        /// chosen on the previous frame. An egg-carrying state skips both the routine and
        /// CheckStopCokanos, but MoveNight still moves it.
        /// </summary>
        public override void UpdateNight(State playerState)
        {
            SetNewStatus();
            if (state.Egg == false)
            {
                switch (moving)
                {
                    case Moving.Patrol:
                        MovePatrol();
                        break;
                    case Moving.RouteRun:
                        MoveRouteRun();
                        break;
                    case Moving.StraightRun:
                        MoveStraightRun();
                        break;
                }
            }

            MoveNight(playerState.Position);
            // CheckStopCokanos is skipped while Flying. Its stuck test would otherwise fire during
            // takeoff, when the move is held at zero.
            if (state.Egg == false && cokanosMoving != CokanosMoving.Flying)
            {
                CheckStopCokanos();
            }

            // syoriDivide steps once per night frame. Its value modulo 3 spreads chase decisions
            // and chip checks over three frames.
            syoriDivide++;
            model.ImageNumber = 0;
        }

        /// <summary>
        /// Recomputes moveSpeed and Ypos from countFlame for the current clip.
        /// </summary>
        protected override void SetNewStatus()
        {
            countFlame++;
            // Drops the Y part of the previous move, because MoveNight rebuilds Y from Ypos.
            state.Move = new Vector3(this.State.Move.X, 0, this.State.Move.Z);

            //モーションに応じた速度の設定
            if (motionName == "Bound")
            {
                model.AnimationSpeed = BaseSpeed;
                // At rate 1.2 the thresholds fall at frames 8.3, 33.3 and 41.7. Frames 1 to 8 ramp
                // up at 0.144 × EnemyMoveSpeed per frame, reaching 1.152 at frame 8, and frames 9
                // to 33 hold 1.2.
                if (countFlame < 10 / model.AnimationSpeed)
                {
                    moveSpeed = GameRule.EnemyMoveSpeed * countFlame / 10 * BaseSpeed * model.AnimationSpeed;
                }
                else if (countFlame < 40 / model.AnimationSpeed)
                {
                    moveSpeed = GameRule.EnemyMoveSpeed * BaseSpeed;
                }
                else if (countFlame < 50 / model.AnimationSpeed)
                {
                    // Frames 34 to 41 slow from about 1.10 to 0.10 × EnemyMoveSpeed; after that
                    // the body stands still until the clip restarts.
                    moveSpeed = GameRule.EnemyMoveSpeed * (50 - countFlame * model.AnimationSpeed) / 10 * BaseSpeed;
                }
                else
                {
                    moveSpeed = 0;
                }
            }


            // The Glid clip runs at glidSpeed, and both the arc height Ypos and the ground speed
            // are derived from it.
            if (motionName == "Glid")
            {
                model.AnimationSpeed = glidSpeed;

                // The glide rises in a straight line for 40/glidSpeed frames, reaching
                // glidHeight, then sinks to zero over 100/glidSpeed frames. At 1.4 the rise
                // lasts about 28.6 frames.
                if (countFlame < 40 / glidSpeed)
                {
                    Ypos = glidHeight * countFlame * glidSpeed / 40;
                }
                else if (countFlame < 140 / glidSpeed)
                {
                    Ypos = glidHeight * (1 - (countFlame - 40 / glidSpeed) * glidSpeed / 100);
                }
                else
                {
                    Ypos = 0;
                }

                // At glidSpeed 1.4, frames up to 35 speed up as EnemyMoveSpeed × frame × 0.0336,
                // reaching about 1.18 at frame 35. Frames 36 to 71 hold 1.44.
                if (countFlame < 50 / model.AnimationSpeed)
                {
                    moveSpeed = GameRule.EnemyMoveSpeed * countFlame / 40 * BaseSpeed* model.AnimationSpeed * 0.8f;

                }
                else if (countFlame < 100 / model.AnimationSpeed)
                {
                    moveSpeed = GameRule.EnemyMoveSpeed * BaseSpeed*BaseSpeed;
                }
                else if (countFlame < 150 / model.AnimationSpeed)
                {
                    // Frames 72 to 107 at rate 1.4 slow from about 1.42 toward zero, and the speed
                    // is 0 from then on.
                    moveSpeed = GameRule.EnemyMoveSpeed * (150 - countFlame * model.AnimationSpeed) / 50 * BaseSpeed*BaseSpeed;
                }
                else
                {
                    moveSpeed = 0;
                }
                // The wing sound is set on frame int(10/rate) and the jump sound on frame
                // int(50/rate), which are frames 7 and 35 at rate 1.4. UpdateEffect uses the same
                // jump frame for its effect.
                if (countFlame == (int)(10 / model.AnimationSpeed))
                {
                    moveSound = GameSound.SE.notoss_wing;
                }
                if (countFlame == (int)(50 / model.AnimationSpeed))
                {
                    moveSound = GameSound.SE.notoss_jump;
                }
            }
            else
            {
                // Any clip other than Glid keeps the body at ground level.
                Ypos = 0;
            }
        }

        /// <summary>
        /// Every third frame the glide sub-state goes back to Normal, which is one way a GiveUp is
        /// cleared.
        /// </summary>
        protected override void MovePatrol()
        {
            base.MovePatrol();
            if ((syoriDivide % 3) == 0)
            {
                this.cokanosMoving = CokanosMoving.Normal;
            }
            motionName = "Bound";
        }

        /// <summary>
        /// Picks the clip and glide sub-state for a straight chase toward target. The stop check
        /// only changes the mode for later frames; the rest of this call still runs.
        /// </summary>
        protected override void MoveStraightRun()
        {
            if (stop == true)
            {
                moving = Moving.Patrol;
            }
            if (this.cokanosMoving != CokanosMoving.Flying)
            {
                motionName = "Bound";
            }
            else
            {
                motionName = "Glid";
            }
            switch (this.cokanosMoving)
            {
                case CokanosMoving.Normal:
                    // Normal overrides the Bound choice above with a short, low hop: rate 1.5, arc
                    // height half a chip, and a turn rate of 6 per frame.
                    motionName = "Glid";
                    this.glidSpeed = 1.5f;
                    glidHeight = GameRule.ChipHeight * 0.5f;

                    this.HomingPower = 6;
                    break;

                case CokanosMoving.BetweenWater:
                    // Probe point ahead along the facing, 1.5 × (moveSpeed + radius) away. Rotate
                    // 0 points along +Z. A walker-blocked probe means the way ahead needs a glide.
                    Vector3 frontPos = this.state.Position
                        + new Vector3((float)Math.Sin(MathHelper.ToRadians(state.Rotate)), 0f, (float)Math.Cos(MathHelper.ToRadians(state.Rotate)))
                        * (moveSpeed + state.Radius) * 1.5f;
                    // The landing search runs only when the target is within glide range plus one
                    // chip and the way ahead is blocked. Otherwise control falls through to the
                    // GiveUp at the end of this case.
                    if (Vector3.Distance(target, this.state.Position) < this.glidLimit + GameRule.ChipSize
                        && FieldCollision.CheckHitField(frontPos, BlockHitType.walker, state.Radius * 0.8f))
                    {
                        // No glide starts with 2 or less time left. None starts either while
                        // holding an egg in the window from 0.1 before to 2 after the middle of
                        // the night.
                        if (TimeManager.GetTimeleft() <= 2)
                        {
                            this.cokanosMoving = CokanosMoving.GiveUp;
                            break;
                        }
                        if (this.havingEgg == true
                            && TimeManager.GetTimeleft() >= (GameRule.NightLength / 2) - 0.1
                            && TimeManager.GetTimeleft() <= (GameRule.NightLength / 2) + 2)
                        {
                            this.cokanosMoving = CokanosMoving.GiveUp;
                            break;
                        }
                        // First candidate: the target itself if it lies within glidLimit on the
                        // ground plane, otherwise a point glidLimit ahead along the current move.
                        // Both are set to Y 0.
                        float target2DLength = Vector2.Distance(new Vector2(this.target.X, this.target.Z), new Vector2(this.state.Position.X, this.state.Position.Z));
                        if (target2DLength < this.glidLimit)
                        {
                            this.landingPos = this.target;
                            this.landingPos.Y = 0;
                        }
                        else
                        {
                            this.landingPos = this.state.Move;
                            this.landingPos.Normalize();
                            this.landingPos *= this.glidLimit;
                            this.landingPos += this.state.Position;
                            this.landingPos.Y = 0;
                        }
                        //飛距離分の線分に目標がない場合
                        if (!FieldCollision.LineAndField(new Vector2(this.landingPos.X, this.landingPos.Z),
                            new Vector2(this.state.Position.X, this.state.Position.Z), BlockHitType.jumper))
                        {
                            //ブロック上の場合、上空に設定し、上空ならば空を飛ぶ状態に設定
                            if (!FieldCollision.CheckHitField(this.landingPos + new Vector3(0, 2, 0),
                                        BlockHitType.walker, this.state.Radius)
                                && FieldCollision.CheckHitField(this.landingPos - new Vector3(0, 20f, 0),
                                BlockHitType.jumper, 10f))
                            {
                                // A candidate passes when the line back to the body hits no jumper
                                // block, the spot just above ground is clear of walker blocks, and
                                // the jumper field is hit 20 below it. Flying then starts and the
                                // move halts for takeoff.
                                this.cokanosMoving = CokanosMoving.Flying;
                                // Shorter glides play faster. Distance 0 gives rate 1.8, half of
                                // glidLimit gives 1.6, and the full glidLimit gives 1.4.
                                this.glidSpeed = 1.8f - ((this.landingPos - this.state.Position).Length() / this.glidLimit) * 0.4f;
                                // The distance is split over 100/glidSpeed steps, for example 71.4
                                // steps at rate 1.4.
                                this.glidVector = (this.landingPos - this.state.Position) / (100 / this.glidSpeed);
                                this.state.Move = Vector3.Zero;
                                break;
                            }
                            else
                            {
                                // If the spot test fails, the candidate moves to the block found
                                // half a chip below it and is flattened to Y 0. It is then tested
                                // again, with the clearance point 10 above the ground.
                                this.landingPos = FieldCollision.CheckHitBlock(this.landingPos - new Vector3(0, GameRule.ChipSize / 2, 0),
                                         BlockHitType.jumper, 10f).Vector;
                                this.landingPos.Y = 0;
                                if (!FieldCollision.CheckHitField(this.landingPos + new Vector3(0, 10f, 0),
                                        BlockHitType.walker, this.state.Radius)
                                    && FieldCollision.CheckHitField(this.landingPos - new Vector3(0, 20f, 0),
                                    BlockHitType.jumper, 10f))
                                {
                                    this.cokanosMoving = CokanosMoving.Flying;
                                    this.glidSpeed = 1.8f - ((this.landingPos - this.state.Position).Length() / this.glidLimit) * 0.4f;
                                    this.glidVector = (this.landingPos - this.state.Position) / (100 / this.glidSpeed);
                                    this.state.Move = Vector3.Zero;
                                    break;
                                }
                                else
                                {
                                    // This GiveUp is provisional: the shorter candidates below
                                    // still run and can set Flying.
                                    this.cokanosMoving = CokanosMoving.GiveUp;
                                }
                            }
                        }

                        // Second candidate: 1.55 chips ahead along the move, tested with the same
                        // line and spot checks.
                        this.landingPos = this.state.Move;
                        this.landingPos.Normalize();
                        this.landingPos *= GameRule.ChipSize * 1.55f;
                        this.landingPos += this.state.Position;
                        this.landingPos.Y = 0;
                        //要求の線分に目標がない場合
                        if (!FieldCollision.LineAndField(new Vector2(this.landingPos.X, this.landingPos.Z),
                            new Vector2(this.state.Position.X, this.state.Position.Z), BlockHitType.jumper))
                        {
                            //ブロック上の場合、上空に設定し、上空ならば空を飛ぶ状態に設定
                            if (!FieldCollision.CheckHitField(this.landingPos + new Vector3(0, 2, 0),
                                        BlockHitType.walker, this.state.Radius)
                                && FieldCollision.CheckHitField(this.landingPos - new Vector3(0, 20f, 0),
                                BlockHitType.jumper, 10f))
                            {
                                this.cokanosMoving = CokanosMoving.Flying;
                                this.glidSpeed = 1.8f - ((this.landingPos - this.state.Position).Length() / this.glidLimit) * 0.4f;
                                this.glidVector = (this.landingPos - this.state.Position) / (100 / this.glidSpeed);
                                this.state.Move = Vector3.Zero;
                                break;
                            }
                            else
                            {
                                this.landingPos = FieldCollision.CheckHitBlock(this.landingPos - new Vector3(0, GameRule.ChipSize / 2, 0),
                                         BlockHitType.jumper, 10f).Vector;
                                this.landingPos.Y = 0;
                                if (!FieldCollision.CheckHitField(this.landingPos + new Vector3(0, 10f, 0),
                                        BlockHitType.walker, this.state.Radius)
                                    && FieldCollision.CheckHitField(this.landingPos - new Vector3(0, 20f, 0),
                                    BlockHitType.jumper, 10f))
                                {
                                    this.cokanosMoving = CokanosMoving.Flying;
                                    this.glidSpeed = 1.8f - ((this.landingPos - this.state.Position).Length() / this.glidLimit) * 0.4f;
                                    this.glidVector = (this.landingPos - this.state.Position) / (100 / this.glidSpeed);
                                    this.state.Move = Vector3.Zero;
                                    break;
                                }
                            }
                        }

                        // Third candidate: 2.7 chips ahead. The search order is glidLimit or the
                        // target, then 1.55 chips, then 2.7 chips.
                        this.landingPos = this.state.Move;
                        this.landingPos.Normalize();
                        this.landingPos *= GameRule.ChipSize * 2.7f;
                        this.landingPos += this.state.Position;
                        this.landingPos.Y = 0;
                        //要求の線分に目標がない場合
                        if (!FieldCollision.LineAndField(new Vector2(this.landingPos.X, this.landingPos.Z),
                            new Vector2(this.state.Position.X, this.state.Position.Z), BlockHitType.jumper))
                        {
                            //ブロック上の場合、上空に設定し、上空ならば空を飛ぶ状態に設定
                            if (!FieldCollision.CheckHitField(this.landingPos + new Vector3(0, 2, 0),
                                        BlockHitType.walker, this.state.Radius)
                                && FieldCollision.CheckHitField(this.landingPos - new Vector3(0, 20f, 0),
                                BlockHitType.jumper, 10f))
                            {
                                this.cokanosMoving = CokanosMoving.Flying;
                                this.glidSpeed = 1.8f - ((this.landingPos - this.state.Position).Length() / this.glidLimit) * 0.4f;
                                this.glidVector = (this.landingPos - this.state.Position) / (100 / this.glidSpeed);
                                this.state.Move = Vector3.Zero;
                                break;
                            }
                            else
                            {
                                this.landingPos = FieldCollision.CheckHitBlock(this.landingPos - new Vector3(0, GameRule.ChipSize / 2, 0),
                                         BlockHitType.jumper, 10f).Vector;
                                this.landingPos.Y = 0;
                                if (!FieldCollision.CheckHitField(this.landingPos + new Vector3(0, 10f, 0),
                                        BlockHitType.walker, this.state.Radius)
                                    && FieldCollision.CheckHitField(this.landingPos - new Vector3(0, 20f, 0),
                                    BlockHitType.jumper, 10f))
                                {
                                    this.cokanosMoving = CokanosMoving.Flying;
                                    this.glidSpeed = 1.8f - ((this.landingPos - this.state.Position).Length() / this.glidLimit) * 0.4f;
                                    this.glidVector = (this.landingPos - this.state.Position) / (100 / this.glidSpeed);
                                    this.state.Move = Vector3.Zero;
                                    break;
                                }
                            }
                        }
                    }

                    // Reached when the search is skipped or every candidate fails.
                    this.cokanosMoving = CokanosMoving.GiveUp;
                    break;
                case CokanosMoving.Flying:
                    // While Flying the arc height is raised to 1.3 chips.
                    glidHeight = GameRule.ChipHeight * 1.3f;
                    // The glide lands within 20 of the spot on the ground plane, or after
                    // 200/glidSpeed frames. The body snaps to the spot at Y 0, and only the
                    // timeout also returns to patrol.
                    if (Vector2.Distance(new Vector2(this.landingPos.X, this.landingPos.Z),
                        new Vector2(this.state.Position.X, this.state.Position.Z)) < 20f
                        || countFlame > 200 / glidSpeed)
                    {
                        this.state.Position = this.landingPos;
                        this.glidVector = Vector3.Zero;
                        this.state.Move = Vector3.Zero;
                        this.stop = true;
                        if (countFlame > 200 / glidSpeed)
                        {
                            this.moving = Moving.Patrol;
                        }
                    }
                    // The facing follows the glide direction, in degrees from +Z.
                    this.state.Rotate = MathHelper.ToDegrees((float)Math.Atan2(this.glidVector.X, this.glidVector.Z));

                    // Takeoff holds the body in place until frame 50/glidSpeed, the jump frame.
                    // Stepping by glidVector from then on covers the distance by about
                    // 150/glidSpeed, before the timeout.
                    if (countFlame < 50 / glidSpeed)
                    {
                        this.state.Move = Vector3.Zero;
                    }
                    else
                    {
                        this.state.Move = this.glidVector;
                    }
                    break;
            }

            // Any GiveUp still set here hands control back to patrol.
            if (this.cokanosMoving == CokanosMoving.GiveUp)
            {
                this.moving = Moving.Patrol;
            }
        }

        /// <summary>
        /// Route running keeps the base behaviour and uses the Bound clip.
        /// </summary>
        protected override void MoveRouteRun()
        {
            base.MoveRouteRun();
            motionName = "Bound";
        }
        /// <summary>
        /// Chooses a chase mode, steers, applies the move and restarts the clip when needed.
        /// UpdateNight calls it on every night frame, egg or not.
        /// </summary>
        protected override void MoveNight(Vector3 playerPos)
        {
            //目標設定
            if (this.Clairvoyance)
            {
                // Clairvoyance aims the route at the player with a cleared route, returns to
                // patrol and stops the body for this frame.
                this.route.Clear();
                routeTarget = playerPos;
                ifRouteTarget = true;
                moving = Moving.Patrol;
                clairvoyanceSet = true;

                this.stop = true;
            }
            //移動
            if (this.stop == false)
            {
                //追跡モード
                if ((syoriDivide % 3) == 0
                    && Vector3.Distance(playerPos, state.Position) < GameRule.EnemyViewDistance)
                {
                    //タイミングかつプレイヤーが視野の距離
                    if (this.cokanosMoving != CokanosMoving.Flying)
                    {
                        //空を飛んでいないなら（滑空中でないなら）
                        if (GameRule.EnemyFollow && !FieldCollision.LineAndField(new Vector2(playerPos.X, playerPos.Z),
                            new Vector2(state.Position.X, state.Position.Z), BlockHitType.walker))
                        {
                            //目標へのレイキャストが通る時
                            abnormalReset();
                            // A clear walking line to the player means a plain straight chase with
                            // Normal hops.
                            target = playerPos;
                            targetChip = -1;
                            moving = Moving.StraightRun;
                            this.Clairvoyance = false;
                            this.cokanosMoving = CokanosMoving.Normal;
                        }
                        else if (this.cokanosMoving != CokanosMoving.GiveUp
                            && Vector3.Distance(playerPos, state.Position) < this.glidLimit + GameRule.ChipSize
                            && GameRule.EnemyFollow && !FieldCollision.LineAndField(
                            new Vector2(playerPos.X, playerPos.Z),new Vector2(state.Position.X, state.Position.Z),
                            BlockHitType.jumper))
                        {
                            //滑空できる距離、ルートで否地形条件が成立するとき
                            abnormalReset();
                            // With no walking line but a clear jumping line within glide range
                            // plus one chip, the chase goes straight and MoveStraightRun looks for
                            // a glide.
                            target = playerPos;
                            targetChip = -1;
                            moving = Moving.StraightRun;
                            this.Clairvoyance = false;
                            this.cokanosMoving = CokanosMoving.BetweenWater;
                        }
                        //ルートで目標に行けるとき
                        if (this.cokanosMoving == CokanosMoving.GiveUp
                            && !FieldCollision.LineAndField(new Vector2(playerPos.X, playerPos.Z),new Vector2(state.Position.X, state.Position.Z),
                            BlockHitType.jumper))
                        {
                            // After a GiveUp, a clear jumping line switches to route running. The
                            // route is cleared and the body stopped only on entering RouteRun, so
                            // an existing route is kept.
                            this.routeTarget = playerPos;
                            abnormalReset();
                            if (moving != Moving.RouteRun)
                            {
                                this.route.Clear();
                                moving = Moving.RouteRun;
                                this.stop = true;
                            }
                            this.Clairvoyance = false;
                        }
                    }
                    else if (model.IsAnimationOver("Glid"))
                    {
                        //空を飛んでいるとき
                        this.cokanosMoving = CokanosMoving.Normal;
                    }
                }

                //通過済みのナビを消去
                if (this.oldTarget.Count > logNum)
                {
                    // Only the oldest entry is removed per frame, so an oversized log shrinks by
                    // one each frame.
                    this.oldTarget.RemoveRange(0, 1);
                }

                //滑空中でないなら
                if (this.cokanosMoving != CokanosMoving.Flying)
                {
                    //方向を決定
                    state.Move = Vector3.Normalize(target - State.Position);
                    // Heading to the target in degrees, with 0 along +Z and 90 along +X. This
                    // matches the Sin/Cos pair used below to rebuild the move.
                    float angle = MathHelper.ToDegrees((float)Math.Atan2(state.Move.X, state.Move.Z));

                    //向きの補正
                    if (Libraries.MyMath.CheckRotateLength(state.Rotate, angle))
                    {
                        //プラスに回転
                        state.Rotate -= homingPower;
                        this.homingedAngle -= homingPower;
                        if (!Libraries.MyMath.CheckRotateLength(state.Rotate, angle))
                        {
                            // Once a step carries Rotate across the target angle,
                            // CheckRotateLength flips its answer. Rotate then snaps to the angle
                            // and the accumulated turn resets.
                            state.Rotate = angle;
                            this.homingedAngle = 0;
                        }
                    }
                    else
                    {
                        //マイナスに回転
                        state.Rotate += homingPower;
                        // Turning the other way mirrors the branch above: the snap happens when
                        // the check turns true.
                        this.homingedAngle += homingPower;
                        if (Libraries.MyMath.CheckRotateLength(state.Rotate, angle))
                        {
                            state.Rotate = angle;
                            this.homingedAngle = 0;
                        }
                    }
                    // More than 200 of accumulated turning without reaching the angle snaps
                    // straight to it.
                    if (Math.Abs(homingedAngle) > 200)
                    {
                        state.Rotate = angle;
                    }
                    if (this.cokanosMoving != CokanosMoving.BetweenWater)
                    {
                        if (this.avoidTime > 0)
                        {
                            // The avoidance turn is added every frame while avoidTime lasts,
                            // except in BetweenWater, where the heading stays on the target.
                            state.Rotate += this.avoidRotate;
                        }
                    }

                    //移動量を取得
                    state.Move = new Vector3((float)Math.Sin(MathHelper.ToRadians(state.Rotate)),
                        0, (float)Math.Cos(MathHelper.ToRadians(state.Rotate))) * moveSpeed;
                    if (this.cokanosMoving != CokanosMoving.Flying)
                    {
                        //押し出し力の計算
                        state.Move = FieldCollision.WallsPushOutForce(state.Position, state.Move,
                            state.Radius, BlockHitType.walker, false);
                    }

                    // If the wall push-out leaves under 20% of moveSpeed, the body counts as
                    // blocked. It faces the target and enters avoidance for logNum frames, turning
                    // by RotateAvoid × logNum. The move is then recomputed and the attempt
                    // counted; CheckStopCokanos gives up after more than two attempts.
                    if (this.avoidTime <= 0)
                    {
                        if (state.Move.Length() < moveSpeed * 0.2)
                        {
                            state.Rotate = angle;
                            //回避モードに突入
                            this.avoidTime = logNum;
                            this.avoidRotate = RouteMaker.RotateAvoid(this.state.Position, this.state.Rotate, this.state.Radius * 2, 40f);
                            this.avoidRotate *= logNum;
                            state.Rotate += this.avoidRotate;
                            state.Move = new Vector3((float)Math.Sin(MathHelper.ToRadians(state.Rotate)),
                                0, (float)Math.Cos(MathHelper.ToRadians(state.Rotate))) * moveSpeed;
                            state.Move = FieldCollision.WallsPushOutForce(state.Position, state.Move,
                                state.Radius, BlockHitType.walker, false);
                            this.avoidCount++;
                        }
                    }
                    if (this.avoidTime > 0)
                    {
                        this.avoidTime--;
                    }
                }

                //ナビ優先度の計算
                foreach (SearchProbability searchProbability in this.searchProbabilitys)
                {
                    // The cap keeps the increment from overflowing past int.MaxValue.
                    if (searchProbability.Probability < int.MaxValue)
                    {
                        searchProbability.Probability += 1;
                    }
                }
            }

            //移動
            state.Move = new Vector3(this.State.Move.X, -this.State.Position.Y + Ypos, this.State.Move.Z);
            // Move.Y is Ypos minus the current Y, so after this step Y equals Ypos exactly. For
            // example, Y 30 and Ypos 0 give a move of −30. This happens even while stopped.
            state.Position += state.Move;
            Console.WriteLine(state.Position.Y);

            //モーション
            if (model.IsAnimationOver(motionName) || model.GetAnimationClip() != motionName)
            {
                // A clip that has finished or differs from motionName restarts at frame 0, so each
                // Bound or Glid cycle replays its speed and height curve.
                this.countFlame = 0;
                model.ChangeAnimationClip(motionName, false);
            }
        }

        /// <summary>
        /// Marks nearby search chips as visited, stops at the target, and falls back to patrol when
        /// the body is stuck.
        /// </summary>
        protected void CheckStopCokanos()
        {
            //自分を中心にした当たり判定作成
            Rectangle rect1 = new Rectangle((int)state.Position.X, (int)state.Position.Z, (int)GameRule.ChipSize / 4, (int)GameRule.ChipSize / 4);

            // Only chips whose ID matches syoriDivide modulo 3 are tested, one third per frame.
            // Each is a quarter-chip square anchored at its X and Z, like the body's own square.
            List<SearchChip> searchedChips = FieldManager.SearchManager.Chips.FindAll(
                    delegate(SearchChip n) { return n.ID % 3 == syoriDivide % 3; });

            Rectangle rect2;
            foreach (SearchChip searchChip in searchedChips)
            {
                rect2 = new Rectangle((int)searchChip.Position.X, (int)searchChip.Position.Z, (int)GameRule.ChipSize / 4, (int)GameRule.ChipSize / 4);


                if (rect1.Intersects(rect2))
                {
                    foreach (SearchProbability searchProbability in this.searchProbabilitys)
                    {
                        if (searchProbability.ID == searchChip.ID)
                        {
                            searchProbability.Probability = 0;
                        }
                    }
                    // Overlapped chips get probability 0 and join oldTarget, the log that
                    // MoveNight trims.
                    oldTarget.Add(searchChip);
                }
            }

            //true→Move更新が先→OldPosition計算で止まるので、結果的に２回目は判定
            //目標に着いたら止まる
            if (Vector3.Distance(target, state.Position) <= moveSpeed)
            {
                // Coming within one frame's move of the target clears the target chip's
                // probability and the chip index, and stops the body.
                if (targetChip >= 0)
                {
                    foreach (SearchProbability searchProbability in this.searchProbabilitys)
                    {
                        if (searchProbability.ID == targetChip)
                        {
                            searchProbability.Probability = 0;
                        }
                    }
                }

                targetChip = -1;

                stop = true;

                //ルートで追っている際にルートがなくなっている場合、終了
                if (moving == Moving.RouteRun)
                {
                    // A route chase with no route left ends in patrol.
                    if (route.Count <= 0)
                    {
                        moving = Moving.Patrol;
                    }
                }

                if (moving == Moving.StraightRun)
                {
                    foreach (SearchProbability searchProbability in searchProbabilitys)
                    {
                        // After a straight chase every probability resets to 100, except the most
                        // recently visited chip, which is set to 0.
                        searchProbability.Probability = 100;
                        if (this.oldTarget.Count > 0)
                        {
                            if (searchProbability.ID == this.oldTarget[this.oldTarget.Count - 1].ID)
                            {
                                searchProbability.Probability = 0;
                            }
                        }
                    }
                    moving = Moving.Patrol;
                }

                abnormalReset();
            }
            // Stuck test: a nonzero speed that yields under 10% of itself as movement, or more
            // than two avoidance attempts, abandons the chase. The route is cleared and the body
            // stopped.
            if ((moveSpeed != 0 && state.Move.Length() < moveSpeed * 0.1) || avoidCount > 2)
            {
                this.moving = Moving.Patrol;
                this.ifRouteTarget = false;
                this.route.Clear();
                this.stop = true;
                abnormalReset();
            }

        }

        /// <summary>
        /// On the jump frame of a glide clip, int(50/AnimationSpeed), spawns a "tori" effect at the
        /// body. It is turned to the body's facing, scaled 50, and kept in effects as well as the
        /// game components.
        /// </summary>
        public override void UpdateEffect()
        {
            if (motionName == "Glid")
            {
                if (this.countFlame == (int)(50 / model.AnimationSpeed))
                {
                    BishamonComponent bc = new BishamonComponent(this.bManager, game);
                    bc.Initialize("tori", this.state.Position,
                        Matrix.CreateRotationY(MathHelper.ToRadians(this.state.Rotate)), new Vector3(50));
                    bc.Run = true;
                    game.Components.Add(bc);
                    this.effects.Add(bc);
                }
            }
        }
    }
}
