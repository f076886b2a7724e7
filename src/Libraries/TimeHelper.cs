/*
 * Static frame-timing helpers: elapsed game time counted from the first query after Reset, the
 * last frame's length in milliseconds, the frame length as a multiple of a 60 fps frame, and a
 * varying random seed. The start time is captured lazily, so the first elapsed query after Reset()
 * returns 0 and later ones count from that moment. All state is static and shared by every caller.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Libraries
{
    /// <summary>
    /// フレームカウント管理
    /// </summary>
    public class TimeHelper
    {
        static bool initialized = false;
        /// <summary>
        /// 描画の間隔(60fpsにしたので60で割ってる)
        /// </summary>
        static float frameTime = 16.6667f;

        static int randNum = 0;
        static TimeSpan totalGameTime;

        public static void Reset()
        {
            initialized = false;
        }

        private static void Reset(GameTime gameTime)
        {
            if (!initialized)
            {
                totalGameTime = gameTime.TotalGameTime;
                initialized = true;
            }
        }

        private static int GetSeconds(TimeSpan timeSpan)
        {
            // Days are not counted, so a span of 25 hours gives 3600 seconds.
            return (timeSpan.Hours * 3600) + (timeSpan.Minutes * 60) + timeSpan.Seconds;
        }

        private static int GetMilliSeconds(TimeSpan timeSpan)
        {
            // Whole seconds times 1000 plus the milliseconds. For example, 2.7 s gives 2700.
            return GetSeconds(timeSpan) * 1000 + timeSpan.Milliseconds;
        }

        public static int GetElapsedGameMillisecond(GameTime gameTime)
        {
            Reset(gameTime);
            return GetMilliSeconds(gameTime.TotalGameTime) - GetMilliSeconds(totalGameTime);
        }

        public static int GetElapsedGameSecond(GameTime gameTime)
        {
            Reset(gameTime);
            return GetSeconds(gameTime.TotalGameTime) - GetSeconds(totalGameTime);
        }

        public static float GetFrameTicksRate(Game game, GameTime gameTime)
        {
            // ElapsedGameTime ticks are 100 ns, so 166667 ticks is one 60 fps frame; a 33.3 ms
            // frame gives about 2.0.
            return gameTime.ElapsedGameTime.Ticks / 166667.0f; //166667,0f = 1フレームの時間
        }

        public static float GetFrameMilliSeconds()
        {
            return frameTime;
        }

        public static void UpdateFrameTime(GameTime gameTime)
        {
            // Replaces the 60 fps default with the real length of the last frame, which
            // GetFrameMilliSeconds then returns.
            frameTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
        }

        public static int GetRondomSeed()
        {
            Random rand = new Random();
            // If two Random instances created close together return the same Next(), the counter
            // still makes the two seeds differ.
            randNum++;

            return rand.Next() + randNum;
        }
    }
}
