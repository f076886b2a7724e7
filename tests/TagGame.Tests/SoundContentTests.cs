/*
 * Plays every sound effect and music track through the static sound layer, sets the two music
 * category volumes, then pumps the manager for about 1.2 seconds of wall-clock time. It then
 * checks that two tracks are still playing and that stopping one ends it. Dispose sits in the
 * finally block so the sound state is released even when an assertion fails.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Libraries;
using Microsoft.Xna.Framework;
using Xunit;

namespace TagGame.Tests
{
    public class SoundContentTests
    {
        [Fact]
        public void EveryGameSoundHasACueAndStageMusicLoopsUnderBothCategories()
        {
            GameDriver.EnsureAudio();
            SoundManager.Initialize(@"Content\Sound", "TagGame");
            try
            {
                foreach (GameSound.SE se in Enum.GetValues(typeof(GameSound.SE)))
                {
                    // None is skipped, so each other member is requested once.
                    if (se != GameSound.SE.None) GameSound.Play(se);
                }
                // This also exercises the positioned overload, with the emitter 100 units along x
                // from a default listener.
                GameSound.Play(GameSound.SE.galoss_run, new Microsoft.Xna.Framework.Audio.AudioListener(),
                    new Microsoft.Xna.Framework.Audio.AudioEmitter { Position = new Vector3(100, 0, 0) });
                foreach (GameSound.BGM bgm in Enum.GetValues(typeof(GameSound.BGM)))
                {
                    if (bgm != GameSound.BGM.None) GameSound.Play(bgm);
                }
                // MainGameScreen.UpdateMusic crossfades the day and night tracks by category.
                SoundManager.SetVolume("bgm_day", 0.25f);
                SoundManager.SetVolume("bgm_night", 0.75f);

                var clock = Stopwatch.StartNew();
                // The same GameTime is reused on every pass, with zero total time and a 16 ms
                // step, while Thread.Sleep supplies the real delay.
                var frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));
                while (clock.ElapsedMilliseconds < 1200)
                {
                    SoundManager.Update(frame);
                    Thread.Sleep(16);
                }
                // The music is started once per stage and never restarted, so it has to loop.
                Assert.True(SoundManager.IsPlayedBGM("bgm_daytime"));
                Assert.True(SoundManager.IsPlayedBGM("bgm_night2"));
                GameSound.Stop(GameSound.BGM.bgm_daytime);
                Assert.False(SoundManager.IsPlayedBGM("bgm_daytime"));
            }
            finally
            {
                SoundManager.Dispose();
            }
        }
    }
}
