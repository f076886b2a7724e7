/*
 * Maps keyboard keys and player one's gamepad onto game actions, so callers query one method per
 * action instead of two devices. Each method ORs a key check with a button or left-stick check,
 * and for sticks the sign of the 0.7f argument picks the direction. The IsFrame methods add key
 * repeat: they must be called once per frame, because each call advances a shared static counter.
 * The two stick getters return the gamepad vector and fall back to keys only when the stick
 * reports exactly zero.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Libraries;

namespace TagGame
{
	/// <summary>
	/// キー入力の格納（コントローラーとキーボードの差異を吸収する）
	/// </summary>
	class GameInput
	{
		/// <summary>
		/// With these values CheckFrameTime fires on the first held call and again from the
		/// sixteenth call on, every eighth call: counter values 0, 16, 24, 32 and so on, with 15
		/// skipped because it is not a multiple of 8.
		/// </summary>
		private const int waitTime = 15;
		private const int autoTime = 8;
		/// <summary>
		/// One counter per direction, so holding two directions repeats each on its own schedule.
		/// Being static, they are shared by every caller in the program.
		/// </summary>
		private static int upTimer = 0;
		private static int downTimer = 0;
		private static int rightTimer = 0;
		private static int leftTimer = 0;

		/// <summary>
		/// 上を押した瞬間
		/// </summary>
		/// <returns></returns>
		public static bool IsUp()
		{
			// The same 0.7f with opposite signs serves up and down, and IsDown passes -0.7f.
			return InputManager.IsJustKeyDown(Keys.Up) ||// キーボード
				InputManager.IsJustSticksLeftUD(PlayerIndex.One, 0.7f);	// コントローラー
		}

		/// <summary>
		/// 下を押した瞬間
		/// </summary>
		/// <returns></returns>
		public static bool IsDown()
		{
			return InputManager.IsJustKeyDown(Keys.Down) ||// キーボード
				InputManager.IsJustSticksLeftUD(PlayerIndex.One, -0.7f);	// コントローラー
		}

		/// <summary>
		/// 右を押した瞬間
		/// </summary>
		/// <returns></returns>
		public static bool IsRight()
		{
			return InputManager.IsJustKeyDown(Keys.Right) ||// キーボード
				InputManager.IsJustSticksLeftLR(PlayerIndex.One, 0.7f);	// コントローラー
		}

		/// <summary>
		/// 左を押した瞬間
		/// </summary>
		/// <returns></returns>
		public static bool IsLeft()
		{
			return InputManager.IsJustKeyDown(Keys.Left) ||// キーボード
				InputManager.IsJustSticksLeftLR(PlayerIndex.One, -0.7f);	// コントローラー
		}

		/// <summary>
		/// 上方押しっぱなし
		/// </summary>
		/// <returns></returns>
		public static bool IsFrameUp()
		{
			// The counter is read before it is incremented. Calling this twice in one frame
			// advances it twice and shifts the repeat timing.
			if (InputManager.IsKeyDown(Keys.Up) ||// キーボード
				InputManager.IsSticksLeftUD(PlayerIndex.One, 0.7f))	// コントローラー
			{
				if (CheckFrameTime(upTimer++))
				{
					return true;
				}
			}
			else
			{
				// Releasing both the key and the stick resets the counter, so the next press fires
				// at once.
				upTimer = 0;
			}
			return false;
		}

		/// <summary>
		/// 下方押しっぱなし
		/// </summary>
		/// <returns></returns>
		public static bool IsFrameDown()
		{
			if (InputManager.IsKeyDown(Keys.Down) ||// キーボード
				InputManager.IsSticksLeftUD(PlayerIndex.One, -0.7f))	// コントローラー
			{
				if (CheckFrameTime(downTimer++))
				{
					return true;
				}
			}
			else
			{
				downTimer = 0;
			}
			return false;
		}

		/// <summary>
		/// 右方押しっぱなし
		/// </summary>
		/// <returns></returns>
		public static bool IsFrameRight()
		{
			if (InputManager.IsKeyDown(Keys.Right) ||// キーボード
				InputManager.IsSticksLeftLR(PlayerIndex.One, 0.7f))	// コントローラー
			{
				if (CheckFrameTime(rightTimer++))
				{
					return true;
				}
			}
			else
			{
				rightTimer = 0;
			}
			return false;
		}

		/// <summary>
		/// 左方押しっぱなし
		/// </summary>
		/// <returns></returns>
		public static bool IsFrameLeft()
		{
			if (InputManager.IsKeyDown(Keys.Left) ||// キーボード
				InputManager.IsSticksLeftLR(PlayerIndex.One, -0.7f))	// コントローラー
			{
				if (CheckFrameTime(leftTimer++))
				{
					return true;
				}
			}
			else
			{
				leftTimer = 0;
			}
			return false;
		}

		/// <summary>
		/// 射ち方1を押した瞬間
		/// </summary>
		/// <returns></returns>
		public static bool IsShot1()
		{
			// Z and A are also bound to IsDecision and IsStart. X also drives IsCancel, and
			// RightShoulder also drives IsFocus, so one press can satisfy several of these
			// methods.
			return InputManager.IsJustKeyDown(Keys.Z) ||// キーボード
				InputManager.IsJustButtonDown(PlayerIndex.One, Buttons.A);	// コントローラー
		}

		/// <summary>
		/// 精密動作を押した瞬間
		/// </summary>
		/// <returns></returns>
		public static bool IsTiming()
		{
			return InputManager.IsJustKeyDown(Keys.X) ||// キーボード
				InputManager.IsJustButtonDown(PlayerIndex.One, Buttons.RightShoulder);	// コントローラー
		}

		/// <summary>
		/// 角度初期化を押した瞬間
		/// </summary>
		/// <returns></returns>
		public static bool IsAngleReset()
		{
			return InputManager.IsJustKeyDown(Keys.C) ||// キーボード
				InputManager.IsJustButtonDown(PlayerIndex.One, Buttons.LeftShoulder);	// コントローラー
		}

		/// <summary>
		/// サーチライトを押している
		/// </summary>
		/// <returns></returns>
		public static bool IsFocus()
		{
			return InputManager.IsKeyDown(Keys.Space) ||// キーボード
				InputManager.IsButtonDown(PlayerIndex.One, Buttons.RightShoulder);	// コントローラー
		}

		/// <summary>
		/// 決定を押した瞬間
		/// </summary>
		/// <returns></returns>
		public static bool IsDecision()
		{
			return InputManager.IsJustKeyDown(Keys.Z) ||// キーボード
				InputManager.IsJustButtonDown(PlayerIndex.One, Buttons.A);	// コントローラー
		}

		/// <summary>
		/// キャンセルを押した瞬間
		/// </summary>
		/// <returns></returns>
		public static bool IsCancel()
		{
			return InputManager.IsJustKeyDown(Keys.X) ||// キーボード
				InputManager.IsJustButtonDown(PlayerIndex.One, Buttons.B);	// コントローラー
		}

		/// <summary>
		/// スタートを押した瞬間
		/// </summary>
		/// <returns></returns>
		public static bool IsStart()
		{
			return InputManager.IsJustKeyDown(Keys.Z) ||// キーボード
				InputManager.IsJustButtonDown(PlayerIndex.One, Buttons.A) ||	// コントローラー
				InputManager.IsJustButtonDown(PlayerIndex.One, Buttons.Start);	// コントローラー
		}

		/// <summary>
		/// ゲームオーバー画面のリセットを押した瞬間
		/// </summary>
		/// <returns></returns>
		public static bool IsReset()
		{
			return InputManager.IsJustKeyDown(Keys.Enter) ||// キーボード
				InputManager.IsJustButtonDown(PlayerIndex.One, Buttons.Y);	// コントローラー
		}

		/// <summary>
		/// ゲーム終了を押した瞬間
		/// </summary>
		/// <returns></returns>
		public static bool IsExit()
		{
			return InputManager.IsJustKeyDown(Keys.Escape) ||// キーボード
				InputManager.IsJustButtonDown(PlayerIndex.One, Buttons.Start);	// コントローラー
		}

		/// <summary>
		/// 移動入力を返す
		/// </summary>
		/// <returns></returns>
		public static Vector2 GetThumbSticksLeft()
		{
			// The keys are only consulted when the stick vector equals Vector2.Zero, so any stick
			// deflection overrides the keyboard. D wins over A and W wins over S when both are
			// held.
			Vector2 result = InputManager.GetThumbSticksLeft(PlayerIndex.One);
			if (result == Vector2.Zero)
			{
				if (InputManager.IsKeyDown(Keys.D))
				{
					result.X = 1.0f;
				}
				else if (InputManager.IsKeyDown(Keys.A))
				{
					result.X = -1.0f;
				}
				if (InputManager.IsKeyDown(Keys.W))
				{
					result.Y = 1.0f;
				}
				else if (InputManager.IsKeyDown(Keys.S))
				{
					result.Y = -1.0f;
				}
				// Diagonals give (1,1), length about 1.414, which is scaled down to about
				// (0.707,0.707) so diagonal movement is no faster than straight.
				if (result.Length() > 1.0f)
				{
					result.Normalize();
				}
			}
			return result;
		}

		/// <summary>
		/// カメラ操作Ｙ入力を返す
		/// </summary>
		/// <returns></returns>
		public static Vector2 GetThumbSticksRight()
		{
			Vector2 result = InputManager.GetThumbSticksRight(PlayerIndex.One);
			if (result == Vector2.Zero)
			{
				// These are the arrow keys that IsUp, IsDown, IsLeft, IsRight and the IsFrame
				// methods also read, so one arrow press can both move the camera and count as a
				// direction press.
				if (InputManager.IsKeyDown(Keys.Right))
				{
					result.X = 1.0f;
				}
				else if (InputManager.IsKeyDown(Keys.Left))
				{
					result.X = -1.0f;
				}
				if (InputManager.IsKeyDown(Keys.Up))
				{
					result.Y = 1.0f;
				}
				else if (InputManager.IsKeyDown(Keys.Down))
				{
					result.Y = -1.0f;
				}
				if (result.Length() > 1.0f)
				{
					result.Normalize();
				}
			}
			return result;
		}

		private static bool CheckFrameTime(int time)
		{
			// Example: time 0 returns true, 1 to 15 return false, 16 returns true and 17 returns
			// false.
			return (time == 0) || (time >= waitTime && time % autoTime == 0);
		}
	}
}
