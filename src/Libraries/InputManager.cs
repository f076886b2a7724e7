/*
 * Keeps the keyboard's and four game pads' states for this frame and the last, so callers can ask
 * whether a key, button or left-stick direction is held or was pressed this frame. Initialize
 * polls once and copies the fresh state into the previous slots. Update then shifts current into
 * previous and polls again, once a frame. Every query reads only these stored snapshots, so all
 * answers within one frame agree. The stick queries share Beyond, where the threshold's sign picks
 * the direction.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Libraries
{
    /// <summary>
    /// キーボードとゲームパッドの入力管理（今回のフレームと前回のフレームの状態を保持する）
    /// </summary>
    static class InputManager
    {
        // Indexed by PlayerIndex (One = 0 .. Four = 3).
        const int PadCount = 4;

        static KeyboardState currentKeys;
        static KeyboardState previousKeys;
        /// <summary>
        /// The arrays are created once and filled in place, so Array.Copy can move entries between
        /// them; before the first poll every entry is a default state with nothing pressed.
        /// </summary>
        static GamePadState[] currentPads = new GamePadState[PadCount];
        static GamePadState[] previousPads = new GamePadState[PadCount];

        /// <summary>
        /// 初期化。前回の状態も現在の状態にそろえるので、起動時に押されていたキーは「押した瞬間」にならない
        /// </summary>
        public static void Initialize()
        {
            Poll();
            previousKeys = currentKeys;
            Array.Copy(currentPads, previousPads, PadCount);
        }

        /// <summary>
        /// 更新。1フレームに1回、コンポーネントの更新より前に呼ぶ
        /// </summary>
        public static void Update()
        {
            previousKeys = currentKeys;
            // GamePadState is a struct, so this copies each snapshot rather than sharing it with
            // currentPads.
            Array.Copy(currentPads, previousPads, PadCount);
            // Polling must come after the copies: polling first would make previous equal current,
            // and every IsJust query would return false.
            Poll();
        }

        static void Poll()
        {
            currentKeys = Keyboard.GetState();
            for (int i = 0; i < PadCount; i++)
            {
                // The cast maps i = 0..3 to PlayerIndex One..Four, matching the array index used
                // by the queries.
                currentPads[i] = GamePad.GetState((PlayerIndex)i);
            }
        }

        /// <summary>
        /// キーが押されている
        /// </summary>
        public static bool IsKeyDown(Keys key)
        {
            return currentKeys.IsKeyDown(key);
        }

        /// <summary>
        /// キーを押した瞬間（今回押されていて前回は離されていた）
        /// </summary>
        public static bool IsJustKeyDown(Keys key)
        {
            return currentKeys.IsKeyDown(key) && previousKeys.IsKeyUp(key);
        }

        /// <summary>
        /// ボタンが押されている
        /// </summary>
        public static bool IsButtonDown(PlayerIndex index, Buttons button)
        {
            // The index doubles as the array slot, so any value outside One..Four throws
            // IndexOutOfRangeException.
            return currentPads[(int)index].IsButtonDown(button);
        }

        /// <summary>
        /// ボタンを押した瞬間
        /// </summary>
        public static bool IsJustButtonDown(PlayerIndex index, Buttons button)
        {
            return currentPads[(int)index].IsButtonDown(button) && previousPads[(int)index].IsButtonUp(button);
        }

        /// <summary>
        /// 左スティックの上下。th が正なら th 以上（上）、負なら th 以下（下）に倒れている
        /// </summary>
        public static bool IsSticksLeftUD(PlayerIndex index, float th)
        {
            return Beyond(currentPads[(int)index].ThumbSticks.Left.Y, th);
        }

        /// <summary>
        /// 左スティックの左右。th が正なら th 以上（右）、負なら th 以下（左）に倒れている
        /// </summary>
        public static bool IsSticksLeftLR(PlayerIndex index, float th)
        {
            return Beyond(currentPads[(int)index].ThumbSticks.Left.X, th);
        }

        /// <summary>
        /// 左スティックの上下が今回のフレームで th を越えた
        /// </summary>
        public static bool IsJustSticksLeftUD(PlayerIndex index, float th)
        {
            // With th = 0.5, Y at 0.3 last frame and 0.7 now gives true; at 0.8 the next frame it
            // gives false, since both frames are beyond.
            return Beyond(currentPads[(int)index].ThumbSticks.Left.Y, th) &&
                !Beyond(previousPads[(int)index].ThumbSticks.Left.Y, th);
        }

        /// <summary>
        /// 左スティックの左右が今回のフレームで th を越えた
        /// </summary>
        public static bool IsJustSticksLeftLR(PlayerIndex index, float th)
        {
            return Beyond(currentPads[(int)index].ThumbSticks.Left.X, th) &&
                !Beyond(previousPads[(int)index].ThumbSticks.Left.X, th);
        }

        /// <summary>
        /// 左スティックの値（そのまま）
        /// </summary>
        public static Vector2 GetThumbSticksLeft(PlayerIndex index)
        {
            return currentPads[(int)index].ThumbSticks.Left;
        }

        /// <summary>
        /// 右スティックの値（そのまま）
        /// </summary>
        public static Vector2 GetThumbSticksRight(PlayerIndex index)
        {
            return currentPads[(int)index].ThumbSticks.Right;
        }

        // The sign of th picks the direction: th >= 0 asks for value >= th, th < 0 for value <= th.
        static bool Beyond(float value, float th)
        {
            // A th of 0 counts as positive, so a centred stick (value 0) matches; with th = -0.3,
            // a value of -0.5 matches and 0 does not.
            return th >= 0 ? value >= th : value <= th;
        }
    }
}
