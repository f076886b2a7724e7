/*
 * Checks that elapsed game time keeps its sub-second part: after a 1 s baseline, a reading at 2.7
 * s gives 2700 − 1000 = 1700 ms.
 */
using System;
using Libraries;
using Microsoft.Xna.Framework;
using Xunit;

namespace TagGame.Tests
{
    public class TimeHelperTests
    {
        [Fact]
        public void ElapsedMillisecondsCountTheMillisecondsToo()
        {
            TimeHelper.Reset();
            TimeHelper.GetElapsedGameMillisecond(new GameTime(TimeSpan.FromSeconds(1), TimeSpan.Zero));

            Assert.Equal(1700, TimeHelper.GetElapsedGameMillisecond(new GameTime(TimeSpan.FromSeconds(2.7), TimeSpan.Zero)));
        }
    }
}
