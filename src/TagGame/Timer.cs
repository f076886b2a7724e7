/*
 * Counts seconds of game time while Counting is true; Stop keeps Time, and Start resets it only
 * when the timer is not already running.
 */
using Microsoft.Xna.Framework;

namespace TagGame
{
	internal static class Timer
	{
		public static double Time { get; private set; }
		public static bool Counting { get; private set; }

		public static void Stop()
		{
			Counting = false;
		}

		public static void Start()
		{

			if (Counting)
				return;

			Counting = true;
			Time = 0.0f;
		}

		public static void Update(GameTime gameTime)
		{
			if (Counting)
				Time += gameTime.ElapsedGameTime.TotalSeconds;
		}
	}
}
