/*
 * Drives a flying enemy that drops to the ground by day and patrols, chases and dive-attacks the
 * player at night. The night update runs in a fixed order: SetNewStatus advances the frame
 * counter, then one movement method (patrol, route run or the empty straight run) sets heading and
 * speed, then MoveNight runs the attack phases, re-picks the mode every third frame, applies wall
 * and floor push-out and moves the position. In an egg time window it instead glides to a floor
 * block picked by makeFixMove. UpdateEffect spawns attack effects on frames that follow the attack
 * timers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Fenvarex;
using Libraries;
using Models;

namespace TagGame
{
  internal class Cokanotos : BaseAIEnemy
  {
    private const float BaseSpeed = 1f;
    private const float atackFirstSpeed = 45f;
    /// <summary>
    /// Frames since the current animation clip started; MoveNight resets it whenever the clip
    /// changes, so the speed ramps and the Rise timing restart with each clip.
    /// </summary>
    private int countFlame;
    private string motionName;
    /// <summary>
    /// Vertical velocity added to Y each frame, used both by the daytime fall and by the night dive
    /// and climb.
    /// </summary>
    private float yMove;
    /// <summary>
    /// Attack phase while in StraightRun: 0 wind-up, 1 dive, 2 low glide, 3 climb back to
    /// flyHeight.
    /// </summary>
    private float atackStep;
    private float atackStepTime;
    private bool fixMoving;
    /// <summary>
    /// While fixMoving is set, the bird glides to fixedPos, and fixTime counts the frames left to
    /// get there.
    /// </summary>
    private Vector3 fixedPos;
    private int fixTime;
    private bool falled;
    /// <summary>
    /// Height at which the bird came to rest by day; the facing update runs with Y shifted down by
    /// this much.
    /// </summary>
    private float falledY;
    /// <summary>
    /// Cruising height; chasing and attack starts are only allowed at or above it.
    /// </summary>
    private float flyHeight;

    public Cokanotos(Game game, BMManager bManager, Vector3 firstPos, int birthDay)
      : base(game, bManager)
    {
      this.model = new SkinnedModelGameComponent(game);
      this.model.Initialize("Model\\Enemy\\cokanotoss", firstPos, Matrix.Identity, new Vector3(6.5f), 2f);
      game.Components.Add(this.model);
      this.model.ChangeAnimationClip("Fly", false);
      this.state.Initialize();
      this.state.Position = firstPos;
      this.state.Radius = 100f;
      this.homingPower = 1f;
      this.birthDay = birthDay;
      this.rand = new Random(TimeHelper.GetRondomSeed());
      // rand.Next(19, 27) yields 19 to 26, so the cruising height is 1.9 to 2.6 times the chip
      // height.
      this.flyHeight = GameRule.ChipHeight * this.rand.Next(19, 27) * 0.1f;
      this.evolveTiming = -1;
      this.countFlame = 0;
      this.motionName = "";
      this.yMove = 0.0f;
      this.syoriDivide = 0;
    }

    public Cokanotos(Game game, BMManager bManager, Vector3 firstPos, float firstRotate, State.BuffEffect buff, int birthDay)
      : this(game, bManager, firstPos, birthDay)
    {
      this.state.Rotate = firstRotate;
      this.state.Buff = buff;
    }

    public override void UpdateDaytime(State playerState)
    {
      this.Clairvoyance = false;
      this.ifRouteTarget = false;
      this.clairvoyanceSet = false;
      this.havingEgg = false;
      this.moving = BaseAIEnemy.Moving.Patrol;
      if (!this.falled)
      {
        // While not yet landed, the bird falls under gravity: yMove drops by 0.5 each frame and is
        // added to Y.
        this.state.Position += new Vector3(0.0f, this.yMove, 0.0f);
        // Y = 10 acts as a hard floor; a fast fall bounces back at a tenth of its speed, e.g.
        // yMove -30 becomes +3, while anything slower than 10 lands.
        if (this.state.Position.Y <= 10.0)
        {
          this.state.Position = new Vector3(this.state.Position.X, 10f, this.state.Position.Z);
          if (Math.Abs(this.yMove) < 10.0)
          {
            this.yMove = 0.0f;
            this.falledY = this.state.Position.Y;
            this.falled = true;
          }
          else
            this.yMove *= -0.1f;
          this.state.Position += new Vector3(0.0f, this.yMove, 0.0f);
        }
        this.yMove -= 0.5f;
        // Landing on a jumper floor block also ends the fall, at whatever height that block sits.
        if (FieldCollision.CheckOnFloor(this.state.Position + Vector3.Down * 8f, this.state.Move, 10f, BlockHitType.jumper))
        {
          this.yMove = 0.0f;
          this.falledY = this.state.Position.Y;
          this.falled = true;
        }
      }
      else
      {
        this.state.Position -= new Vector3(0.0f, this.falledY, 0.0f);
        this.DayTimeFuriMuki(playerState);
        this.state.Position += new Vector3(0.0f, this.falledY, 0.0f);
      }
      // A nonzero animation speed means the bird was still in night animation; it gets a small
      // upward hop of 2, the animation is frozen, and the fall starts again. After that the speed
      // is zero, so this runs only once per day.
      if (this.model.AnimationSpeed > 1.000000013351432E-4 || this.model.AnimationSpeed < -9.999999747378752E-5)
      {
        this.yMove = 2f;
        this.model.AnimationSpeed = 0.0f;
        this.falled = false;
      }
      this.fixMoving = false;
      this.model.ImageNumber = 1f;
    }

    public override void UpdateNight(State playerState)
    {
      this.SetNewStatus();
      // An egg or an active fixed glide skips the mode-specific steering, but MoveNight still
      // runs.
      if (!this.state.Egg && !this.fixMoving)
      {
        switch (this.moving)
        {
          case BaseAIEnemy.Moving.Patrol:
            this.MovePatrol();
            break;
          case BaseAIEnemy.Moving.RouteRun:
            this.MoveRouteRun();
            break;
          case BaseAIEnemy.Moving.StraightRun:
            this.MoveStraightRun();
            break;
        }
      }
      this.MoveNight(playerState.Position);
      this.model.ImageNumber = 0.0f;
    }

    protected override void SetNewStatus()
    {
      ++this.countFlame;
    }

    protected override void MovePatrol()
    {
      this.homingPower = 1f;
      this.model.AnimationSpeed = 1f;
      // The later value wins, so patrol turns at 1.3 degrees per frame.
      this.homingPower = 1.3f;
      if (this.motionName == "Fly")
      {
        // Speed ramp for the Fly clip at animation speed 1: frame 10 gives 1.25 × 1.1 of
        // EnemyMoveSpeed, frame 20 jumps to about 1.92 × 1.1, and it falls to about 1.5 × 1.1 by
        // frame 119, then holds at 1.1.
        if (this.countFlame < 20.0 / this.model.AnimationSpeed)
          this.moveSpeed = (float) ((double) GameRule.EnemyMoveSpeed * BaseSpeed * (1.0 + (double) this.countFlame * this.model.AnimationSpeed / 20.0 / 2.0)) * 1.1f;
        else if (this.countFlame < 120.0 / this.model.AnimationSpeed)
          this.moveSpeed = (float) ((double) GameRule.EnemyMoveSpeed * BaseSpeed * (2.0 - (double) this.countFlame * this.model.AnimationSpeed / 120.0 / 2.0)) * 1.1f;
        else
          this.moveSpeed = (float) ((double) GameRule.EnemyMoveSpeed * BaseSpeed * 1.10000002384186);
      }
      if (FieldManager.SearchManager.Chips.Count > 0)
      {
        // On about one frame in 30, a new target is chosen among search chips with a clear Bird
        // line; if none are visible, a random point within ±100 on X and Z at the current height
        // is used.
        if (this.rand.Next(30) == 0)
        {
          List<SearchChip> visibleChips = FieldManager.SearchManager.Chips.FindAll((SearchChip n) => !FieldCollision.LineAndField(new Vector2(n.Position.X, n.Position.Z), new Vector2(this.state.Position.X, this.state.Position.Z), BlockHitType.Bird));
          if (visibleChips.Count <= 0)
            this.target = new Vector3(this.rand.Next(-100, 100), this.state.Position.Y, this.rand.Next(-100, 100));
          else
            this.target = visibleChips[this.rand.Next(visibleChips.Count)].Position;
        }
        this.state.Move = Vector3.Normalize(this.target - this.State.Position);
      }
      float targetAngle = MathHelper.ToDegrees((float) Math.Atan2(this.state.Move.X, this.state.Move.Z));
      // The bird turns by homingPower toward the target angle; once CheckRotateLength flips, it
      // has passed the target, so the heading snaps to it exactly.
      if (MyMath.CheckRotateLength(this.state.Rotate, targetAngle))
      {
        this.state.Rotate -= this.homingPower;
        this.homingedAngle -= this.homingPower;
        if (!MyMath.CheckRotateLength(this.state.Rotate, targetAngle))
        {
          this.state.Rotate = targetAngle;
          this.homingedAngle = 0.0f;
        }
      }
      else
      {
        this.state.Rotate += this.homingPower;
        this.homingedAngle += this.homingPower;
        if (MyMath.CheckRotateLength(this.state.Rotate, targetAngle))
        {
          this.state.Rotate = targetAngle;
          this.homingedAngle = 0.0f;
        }
      }
      // Horizontal movement always follows the turned heading rather than the raw direction to the
      // target.
      this.state.Move = new Vector3((float) Math.Sin(MathHelper.ToRadians(this.state.Rotate)), 0.0f, (float) Math.Cos(MathHelper.ToRadians(this.state.Rotate))) * this.moveSpeed;
      if (this.state.Position.Y < this.flyHeight)
      {
        this.motionName = "Rise";
        this.model.AnimationSpeed = 1.2f;
        // Below cruising height, the Rise clip plays; from frame 34 (40 / 1.2) onward, the bird
        // climbs 35 units per frame.
        if (this.countFlame >= 40.0 / this.model.AnimationSpeed)
        {
          this.state.Position += new Vector3(0.0f, 35f, 0.0f);
          this.model.AnimationSpeed = 1.15f;
        }
        // The speed set here is used next frame, because Move has already been computed above.
        this.moveSpeed = this.countFlame < 20.0 / this.model.AnimationSpeed ? 0.0f : 0.8f;
      }
      else
        this.motionName = "Fly";
    }

    protected override void MoveStraightRun()
    {
    }

    /// <summary>
    /// Same as patrol, but it steers straight at the target with no re-picking, turns faster at
    /// 2.3, drops the 1.1 speed factor and leaves the animation speed at 1.
    /// </summary>
    protected override void MoveRouteRun()
    {
      this.homingPower = 2.3f;
      if (this.motionName == "Fly")
      {
        if (this.countFlame < 20.0 / this.model.AnimationSpeed)
          this.moveSpeed = (float) ((double) GameRule.EnemyMoveSpeed * BaseSpeed * (1.0 + (double) this.countFlame * this.model.AnimationSpeed / 20.0 / 2.0));
        else if (this.countFlame < 120.0 / this.model.AnimationSpeed)
          this.moveSpeed = (float) ((double) GameRule.EnemyMoveSpeed * BaseSpeed * (2.0 - (double) this.countFlame * this.model.AnimationSpeed / 120.0 / 2.0));
        else
          this.moveSpeed = (float) ((double) GameRule.EnemyMoveSpeed * BaseSpeed);
      }
      this.state.Move = Vector3.Normalize(this.target - this.State.Position);
      float targetAngle = MathHelper.ToDegrees((float) Math.Atan2(this.state.Move.X, this.state.Move.Z));
      if (MyMath.CheckRotateLength(this.state.Rotate, targetAngle))
      {
        this.state.Rotate -= this.homingPower;
        this.homingedAngle -= this.homingPower;
        if (!MyMath.CheckRotateLength(this.state.Rotate, targetAngle))
        {
          this.state.Rotate = targetAngle;
          this.homingedAngle = 0.0f;
        }
      }
      else
      {
        this.state.Rotate += this.homingPower;
        this.homingedAngle += this.homingPower;
        if (MyMath.CheckRotateLength(this.state.Rotate, targetAngle))
        {
          this.state.Rotate = targetAngle;
          this.homingedAngle = 0.0f;
        }
      }
      this.state.Move = new Vector3((float) Math.Sin(MathHelper.ToRadians(this.state.Rotate)), 0.0f, (float) Math.Cos(MathHelper.ToRadians(this.state.Rotate))) * this.moveSpeed;
      if (this.state.Position.Y < this.flyHeight)
      {
        this.motionName = "Rise";
        this.model.AnimationSpeed = 1.2f;
        if (this.countFlame >= 40.0 / this.model.AnimationSpeed)
        {
          this.state.Position += new Vector3(0.0f, 35f, 0.0f);
          this.model.AnimationSpeed = 1.15f;
        }
        this.moveSpeed = this.countFlame < 20.0 / this.model.AnimationSpeed ? 0.0f : 0.8f;
      }
      else
        this.motionName = "Fly";
      this.model.AnimationSpeed = 1f;
    }

    protected override void MoveNight(Vector3 playerPos)
    {
      if (this.moving == BaseAIEnemy.Moving.StraightRun)
      {
        // Heading toward the player in degrees, using the same X, Z atan2 order as Rotate, so 0 is
        // +Z.
        float targetAngle = MathHelper.ToDegrees((float) Math.Atan2((double) playerPos.X - this.state.Position.X, (double) playerPos.Z - this.state.Position.Z));
        if (this.atackStep < 100.0)
        {
          if (MyMath.CheckRotateLength(this.state.Rotate, targetAngle))
          {
            this.state.Rotate -= this.homingPower;
            this.homingedAngle -= this.homingPower;
            if (!MyMath.CheckRotateLength(this.state.Rotate, targetAngle))
            {
              this.state.Rotate = targetAngle;
              this.homingedAngle = 0.0f;
            }
          }
          else
          {
            this.state.Rotate += this.homingPower;
            this.homingedAngle += this.homingPower;
            if (MyMath.CheckRotateLength(this.state.Rotate, targetAngle))
            {
              this.state.Rotate = targetAngle;
              this.homingedAngle = 0.0f;
            }
          }
        }
        // Wind-up: the bird hovers with speed 0; the sound plays at frame 25, and at frame 31 it
        // starts diving at 45 per frame.
        if (this.atackStep == 0.0)
        {
          ++this.atackStepTime;
          this.moveSpeed = 0.0f;
          this.model.AnimationSpeed = 1f;
          if (this.atackStepTime == (int) (25.0 / this.model.AnimationSpeed))
            this.moveSound = GameSound.SE.notoss_jump2;
          if (this.atackStepTime >= 31.0 / this.model.AnimationSpeed)
          {
            this.yMove = -atackFirstSpeed;
            this.atackStep = 1f;
            this.atackStepTime = 0.0f;
            this.moveSpeed = (float) ((double) GameRule.EnemyMoveSpeed * BaseSpeed * 0.349999994039536);
          }
          this.motionName = "Attack";
        }
        if (this.atackStep == 1.0)
        {
          this.motionName = "Attack";
          this.model.AnimationSpeed = 1f;
          // Upward deceleration of 1012.5 / (flyHeight - 20) per frame stops a 45 per frame dive
          // after about (flyHeight - 20) / 22.5 frames, having dropped about flyHeight - 20.
          // Forward speed grows by 0.025 of EnemyMoveSpeed per frame.
          this.yMove += 1012.5f / (this.flyHeight - 20f);
          if (this.yMove >= 0.0)
          {
            this.yMove = 0.0f;
            this.atackStepTime = 0.0f;
            this.atackStep = 2f;
          }
          this.moveSpeed += (float) ((double) GameRule.EnemyMoveSpeed * BaseSpeed * 0.0250000003725290);
        }
        if (this.atackStep == 2.0)
        {
          // Low glide at 1.45 times speed for 50 frames; the Rise clip is requested from frame 20.
          if (this.atackStepTime >= 20.0)
            this.motionName = "Rise";
          ++this.atackStepTime;
          if (this.atackStepTime == (int) (10.0 / this.model.AnimationSpeed) || this.countFlame == (int) (50.0 / this.model.AnimationSpeed))
            this.moveSound = GameSound.SE.notoss_jump2;
          this.moveSpeed = (float) ((double) GameRule.EnemyMoveSpeed * BaseSpeed * 1.45000004768371);
          if (this.atackStepTime >= 50.0)
          {
            this.atackStepTime = 0.0f;
            this.atackStep = 3f;
          }
        }
        if (this.atackStep == 3.0)
        {
          this.motionName = "Rise";
          // Climb: upward speed grows by 0.75 × 1012.5 / flyHeight each frame.
          this.yMove += 1012.5f / this.flyHeight * 0.75f;
          this.moveSpeed = (float) ((double) GameRule.EnemyMoveSpeed * BaseSpeed * 1.70000004768372);
        }
        this.state.Move = new Vector3((float) Math.Sin(MathHelper.ToRadians(this.state.Rotate)) * this.moveSpeed, this.yMove, (float) Math.Cos(MathHelper.ToRadians(this.state.Rotate)) * this.moveSpeed);
        // The attack ends only while climbing; Y is clamped to cruising height and the target is
        // set to the player's position so the next chase heads there.
        if (this.yMove > 0.0 && this.state.Position.Y >= this.flyHeight)
        {
          this.moving = BaseAIEnemy.Moving.Patrol;
          this.state.Position = new Vector3(this.state.Position.X, this.flyHeight, this.state.Position.Z);
          this.target = playerPos;
        }
      }
      // Normal decisions run unless the bird has an egg and the time left is between NightLength/2
      // + 0.2 and NightLength/2 + 3.5; in that window the else branch makes it glide instead.
      if (!this.havingEgg || TimeManager.GetTimeleft() < GameRule.NightLength / 2.0 + 0.200000002980232 || TimeManager.GetTimeleft() > GameRule.NightLength / 2.0 + 3.5)
      {
        // Mode decisions are made on one frame in three.
        if (this.syoriDivide % 3 == 0)
        {
          // Within 4.5 chips, a clear Bird line starts a chase; beyond that, the player must be
          // inside the view distance with a clear jumper line.
          if (this.moving != BaseAIEnemy.Moving.StraightRun && this.state.Position.Y >= this.flyHeight && Microsoft.Xna.Framework.Vector2.Distance(new Microsoft.Xna.Framework.Vector2(playerPos.X, playerPos.Z), new Microsoft.Xna.Framework.Vector2(this.state.Position.X, this.state.Position.Z)) < GameRule.ChipSize * 4.5)
          {
            if (!FieldCollision.LineAndField(new Microsoft.Xna.Framework.Vector2(playerPos.X, playerPos.Z), new Microsoft.Xna.Framework.Vector2(this.state.Position.X, this.state.Position.Z), BlockHitType.Bird))
            {
              this.target = playerPos;
              this.moving = BaseAIEnemy.Moving.RouteRun;
            }
            else
              this.moving = BaseAIEnemy.Moving.Patrol;
          }
          else if (this.moving != BaseAIEnemy.Moving.StraightRun && this.state.Position.Y >= this.flyHeight)
          {
            if (Microsoft.Xna.Framework.Vector2.Distance(new Microsoft.Xna.Framework.Vector2(playerPos.X, playerPos.Z), new Microsoft.Xna.Framework.Vector2(this.state.Position.X, this.state.Position.Z)) < GameRule.EnemyViewDistance && !FieldCollision.LineAndField(new Microsoft.Xna.Framework.Vector2(playerPos.X, playerPos.Z), new Microsoft.Xna.Framework.Vector2(this.state.Position.X, this.state.Position.Z), BlockHitType.jumper))
            {
              this.target = playerPos;
              this.moving = BaseAIEnemy.Moving.RouteRun;
            }
            else
              this.moving = BaseAIEnemy.Moving.Patrol;
          }
          // An attack starts only within 1.5 chips with a clear jumper line; it resets the dive
          // velocity and attack timers and faces the player at once. Its egg window reaches
          // NightLength/2 + 5.
          if (GameRule.EnemyFollow && this.state.Position.Y >= this.flyHeight && (!this.havingEgg || TimeManager.GetTimeleft() < GameRule.NightLength / 2.0 + 0.200000002980232 || TimeManager.GetTimeleft() > GameRule.NightLength / 2.0 + 5.0) && (this.moving != BaseAIEnemy.Moving.StraightRun && Microsoft.Xna.Framework.Vector2.Distance(new Microsoft.Xna.Framework.Vector2(playerPos.X, playerPos.Z), new Microsoft.Xna.Framework.Vector2(this.state.Position.X, this.state.Position.Z)) < GameRule.ChipSize * 1.5 && !FieldCollision.LineAndField(new Microsoft.Xna.Framework.Vector2(playerPos.X, playerPos.Z), new Microsoft.Xna.Framework.Vector2(this.state.Position.X, this.state.Position.Z), BlockHitType.jumper)))
          {
            if (this.moving != BaseAIEnemy.Moving.StraightRun)
            {
              this.yMove = 0.0f;
              this.state.Rotate = MathHelper.ToDegrees((float) Math.Atan2((double) playerPos.X - this.state.Position.X, (double) playerPos.Z - this.state.Position.Z));
              this.atackStep = 0.0f;
              this.atackStepTime = 0.0f;
            }
            this.moving = BaseAIEnemy.Moving.StraightRun;
          }
        }
      }
      else if (this.moving != BaseAIEnemy.Moving.StraightRun && this.state.Position.Y >= this.flyHeight)
      {
        if (this.fixMoving)
          this.state.Rotate = MathHelper.ToDegrees((float) Math.Atan2(this.state.Move.X, this.state.Move.Z));
        else
        {
          // restTime lies between 0.2 and 3.5 here, so the glide lasts 12 to 210 frames at about
          // 28 units per frame; e.g. restTime 2 aims for a block about 3360 away over 120 frames.
          float restTime = (float) (TimeManager.GetTimeleft() - GameRule.NightLength / 2.0);
          this.makeFixMove(28f * restTime * 60f, (int) (restTime * 60f));
        }
      }
      if (!this.fixMoving)
      {
        // Floor push-out applies only during the attack, where Move has a vertical part; walls
        // push out in every mode.
        if (this.moving == BaseAIEnemy.Moving.StraightRun)
          this.state.Move = FieldCollision.FloorsPushOutForce(this.state.Position, this.state.Move, this.state.Radius, BlockHitType.jumper);
        this.state.Move = FieldCollision.WallsPushOutForce(this.state.Position, this.state.Move, this.state.Radius, BlockHitType.jumper, false);
      }
      else
      {
        // Each frame the remaining offset is divided by the remaining frames; fixTime of 0 would
        // divide by zero, so that frame snaps to the target instead and moves no further.
        this.state.Move = (this.fixedPos - this.state.Position) / this.fixTime;
        if (this.fixTime == 0)
        {
          this.state.Position = this.fixedPos;
          this.state.Move = Vector3.Zero;
          this.fixMoving = false;
        }
        // Getting within a tenth of a chip of the goal also ends the glide.
        if (Vector3.Distance(this.fixedPos, this.state.Position) < GameRule.ChipSize * 0.100000001490116)
          this.fixMoving = false;
        --this.fixTime;
      }
      this.state.Position += this.state.Move;
      // A finished or different clip restarts motionName from its start and resets countFlame,
      // which restarts the frame-based ramps.
      if (this.model.IsAnimationOver(this.motionName) || this.model.GetAnimationClip() != this.motionName)
      {
        this.countFlame = 0;
        this.model.ChangeAnimationClip(this.motionName, false);
      }
      ++this.syoriDivide;
    }

    /// <summary>
    /// Picks a floor block for the egg glide, about idealDistance away on the XZ plane and in Bird
    /// line of sight, then sets up a straight glide to it over movingTime frames at the current
    /// height. It relies on the field having at least one floor block.
    /// </summary>
    private void makeFixMove(float idealDistance, int movingTime)
    {
      List<FieldBlock> floorBlocks = FieldManager.Block.FindAll((FieldBlock n) => n.EntryType == BlockType.Floor);
      // Removes floor blocks whose Bird line is blocked, but always keeps at least one so
      // floorBlocks[0] stays valid.
      foreach (FieldBlock fieldBlock in floorBlocks.FindAll((FieldBlock n) => FieldCollision.LineAndField(new Vector2(n.Position.X, n.Position.Z), new Vector2(this.state.Position.X, this.state.Position.Z), BlockHitType.Bird)))
      {
        if (floorBlocks.Count > 1)
          floorBlocks.Remove(fieldBlock);
      }
      Vector3 bestPos = floorBlocks[0].Position;
      float bestGap = float.MaxValue;
      float bestAngle = float.MaxValue;
      foreach (FieldBlock fieldBlock in floorBlocks)
      {
        float gap = (float) Math.Abs((double) idealDistance - Vector2.Distance(new Vector2(fieldBlock.Position.X, fieldBlock.Position.Z), new Vector2(this.state.Position.X, this.state.Position.Z)));
        // Until some block comes within half of idealDistance, the closest match by distance wins.
        // After that, each later block within that tolerance replaces the pick if its heading in
        // degrees is lower; bestGap is then no longer updated.
        if (bestGap > idealDistance * 0.5)
        {
          if (gap < bestGap)
          {
            bestGap = gap;
            bestPos = fieldBlock.Position;
          }
        }
        else if (gap < idealDistance * 0.5)
        {
          float angle = MathHelper.ToDegrees((float) Math.Atan2((double) fieldBlock.Position.X - this.state.Position.X, (double) fieldBlock.Position.Z - this.state.Position.Z));
          if (angle < bestAngle)
          {
            bestAngle = angle;
            bestPos = fieldBlock.Position;
          }
        }
      }
      this.fixedPos = bestPos;
      // The glide keeps its height, so only X and Z move toward the block.
      this.fixedPos.Y = this.state.Position.Y;
      this.state.Move = this.fixedPos - this.state.Position;
      this.state.Move /= movingTime;
      this.fixMoving = true;
      this.fixTime = movingTime;
    }

    /// <summary>
    /// During the wind-up, a "tori" effect facing the bird is spawned when atackStepTime hits 25 /
    /// speed and 5 or 10 frames after that; each one is tracked in effects.
    /// </summary>
    public override void UpdateEffect()
    {
      if (this.moving == BaseAIEnemy.Moving.StraightRun && this.atackStep == 0.0 && (this.atackStepTime == (int) (25.0 / this.model.AnimationSpeed) || this.atackStepTime == (int) (25.0 / this.model.AnimationSpeed + 5.0) || this.atackStepTime == (int) (25.0 / this.model.AnimationSpeed + 10.0)))
      {
        BishamonComponent bishamonComponent = new BishamonComponent(this.bManager, this.game);
        bishamonComponent.Initialize("tori", this.state.Position, Matrix.CreateRotationY(MathHelper.ToRadians(this.state.Rotate)), new Vector3(100f));
        bishamonComponent.Run = true;
        this.game.Components.Add(bishamonComponent);
        this.effects.Add(bishamonComponent);
      }
    }
  }
}
