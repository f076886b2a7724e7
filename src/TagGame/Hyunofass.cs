/*
 * An enemy whose night behaviour is a chain of animation clips: walk, run, start, roll, fin. The
 * Move overrides pick the next clip name, MoveNight advances the chain when a clip ends and
 * restarts the model clip, and SetNewStatus sets speed and animation rate from the current name.
 * The spin flag, recomputed each night update from the distance to the player, decides whether
 * walk or run turns into the start clip. Rolling spawns whirlwind effects every other frame, and
 * daytime clears the counters.
 */
using Microsoft.Xna.Framework;

namespace TagGame
{
	internal class Hyunofass : BaseAIEnemy
	{
		private const float BaseSpeed = 1.0f;
		private const float SpinStartDistance = 1200.0f;

		/// <summary>
		/// Frames since the current clip was (re)started. MoveNight sets it to 0 whenever the clip
		/// changes or finishes.
		/// </summary>
		private int countFlame;
		private string motionName;
		private bool spin;

		private float accel;

		/// <summary>
		/// How many times the roll clip has been started in a row. It is reset to 0 whenever any
		/// other clip starts.
		/// </summary>
		private int spinCount;

		public Hyunofass(Game game,
				Fenvarex.BMManager bManager,
				Vector3 firstPos,
				int birthDay)
			: base(game, bManager)
		{
			model = new Models.SkinnedModelGameComponent(game);
			model.Initialize(
				"Model\\Enemy\\hyunofas",
				firstPos,
				Matrix.Identity,
				new Vector3(8.0f),
				1.0f);
			game.Components.Add(model);
			model.ChangeAnimationClip("hyunofas_walk", false);
			state.Initialize();
			state.Position = firstPos;
			state.Radius = 100.0f;
			this.birthDay = birthDay;

			evolveTiming = -1;

			countFlame = 0;
			motionName = model.GetAnimationClip();
		}

		public Hyunofass(Game game,
				Fenvarex.BMManager bManager,
				Vector3 firstPos,
				float firstRotate,
				State.BuffEffect buff,
				int birthDay)
			: this(game, bManager, firstPos, birthDay)
		{
			state.Rotate = firstRotate;
			state.Buff = buff;
		}

		public override void UpdateDaytime(State playerState)
		{
			base.UpdateDaytime(playerState);
			countFlame = 0;
			model.AnimationSpeed = 0;
			spinCount = 0;
			spin = false;
			model.ImageNumber = 1;
		}

		protected override void SetNewStatus()
		{
			++countFlame;
			if (motionName == "hyunofas_walk")
			{
				// At AnimationSpeed 2 these are frames 15 and 35, where accel jumps to 1 and then
				// drops by 0.03 a frame, giving a surge of speed twice per walk cycle. The divisor
				// is the speed left by the previous call, because the speed is assigned only
				// afterwards.
				if (countFlame == (int)(30.0f / model.AnimationSpeed) || countFlame == (int)(70.0f / model.AnimationSpeed))
				{
					accel = 1.0f;
				}
				else if (accel > 0)
				{
					accel -= 0.03f;
				}
				moveSpeed = GameRule.EnemyMoveSpeed * BaseSpeed * accel * 1.5f;
				model.AnimationSpeed = 2.0f;
			}
			else if (motionName == "hyunofas_run")
			{
				moveSpeed = GameRule.EnemyMoveSpeed * BaseSpeed;
				model.AnimationSpeed = 1.5f;
			}
			else if (motionName == "hyunofas_start")
			{
				moveSpeed = GameRule.EnemyMoveSpeed * BaseSpeed * 0.2f;
				model.AnimationSpeed = 1.0f;
			}
			else if (motionName == "hyunofas_roll")
			{
				moveSpeed = GameRule.EnemyMoveSpeed * BaseSpeed * 4.0f;
				model.AnimationSpeed = 2.5f;
				// At speed 2.5, 2/2.5 truncates to 0, so the sound is chosen on frame 1 of the
				// roll.
				if (countFlame == (int)(2.0f / model.AnimationSpeed) + 1)
				{
					moveSound = GameSound.SE.fass_atack2;
				}
			}
			else if (motionName == "hyunofas_fin")
			{
				moveSpeed = 0.0f;
				model.AnimationSpeed = 2.0f;
			}
		}

		protected override void MovePatrol()
		{
			base.MovePatrol();

			// While patrolling, a run is dropped back to walk. Start, roll and fin are left to
			// finish.
			if (motionName == "hyunofas_walk" || motionName == "hyunofas_run")
			{
				motionName = "hyunofas_walk";
			}
		}

		protected override void MoveStraightRun()
		{
			base.MoveStraightRun();

			if (spin)
			{
				if (motionName == "hyunofas_walk" || motionName == "hyunofas_run")
				{
					motionName = "hyunofas_start";
				}
			}
			else
			{
				if (motionName == "hyunofas_walk" || motionName == "hyunofas_run")
				{
					motionName = "hyunofas_run";
				}
			}
		}

		protected override void MoveRouteRun()
		{
			base.MoveRouteRun();

			if (spin)
			{
				if (motionName == "hyunofas_walk" || motionName == "hyunofas_run")
				{
					motionName = "hyunofas_start";
				}
			}
			else
			{
				if (motionName == "hyunofas_walk" || motionName == "hyunofas_run")
				{
					motionName = "hyunofas_run";
				}
			}
		}

		protected override void MoveNight(Vector3 playerPos)
		{
			base.MoveNight(playerPos);

			state.Position += state.Move;

			// Start leads to roll, roll leads to fin once spinCount reaches 2, and fin leads back
			// to walk. Each step happens only after the current clip has played to the end.
			if (motionName == "hyunofas_start" && model.IsAnimationOver("hyunofas_start"))
			{
				motionName = "hyunofas_roll";
			}
			else if (spinCount >= 2 && motionName == "hyunofas_roll" && model.IsAnimationOver("hyunofas_roll"))
			{
				motionName = "hyunofas_fin";
			}
			else if (motionName == "hyunofas_fin" && model.IsAnimationOver("hyunofas_fin"))
			{
				motionName = "hyunofas_walk";
			}

			// A roll that has ended with spinCount below 2 keeps its name, so it is restarted here
			// and spinCount becomes 2. This makes roll play twice before fin.
			if (model.IsAnimationOver(motionName) || model.GetAnimationClip() != motionName)
			{
				countFlame = 0;
				model.ChangeAnimationClip(motionName, false);
				if (model.GetAnimationClip() == "hyunofas_roll")
				{
					++spinCount;
				}
				else
				{
					spinCount = 0;
				}
			}
			// This is computed after the clip logic, so the next Move call sees the new value.
			spin = Vector3.Distance(playerPos, state.Position) <= SpinStartDistance;
			model.ImageNumber = 0.0f;
		}

		public override void UpdateEffect()
		{
			// Effects are created on even frames, roughly every other frame, at height 100 above
			// the enemy's ground position. Each one is registered both with the game and with the
			// effects list.
			if (motionName == "hyunofas_roll" && countFlame % 2 == 0)
			{
				// ビシャモンの効果を流用
				var ef = new BishamonComponent(bManager, game);
				ef.Initialize("tatumaki4",
							new Vector3(state.Position.X, 100.0f, state.Position.Z),
							Matrix.Identity,
							new Vector3(100.0f));
				ef.Run = true;
				game.Components.Add(ef);
				effects.Add(ef);
			}
		}
	}
}
