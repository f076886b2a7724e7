/*
 * Wraps an XACT audio engine, wave bank and sound bank behind static methods for background music
 * and sound effects. Initialize must run first, because every other method uses the banks and
 * lists it creates. Update must run each frame to advance the engine, start delayed music and
 * release finished effects. Music is tracked in parallel lists of names and cues, with a second
 * parallel pair for music still waiting out a delay. Effects are kept in two plain lists, one for
 * 3D cues. Dispose stops everything and then releases the banks and the engine.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Libraries
{
    public class SoundManager
    {
        static AudioEngine audioEngine;
        static WaveBank waveBank;
        static SoundBank soundBank;
        /// <summary>
        /// bgmCuesName and bgmCues are parallel, so entry i of one belongs to entry i of the other,
        /// and Play and StopBGM change both together. bgmDelayName and bgmDelay are paired the same
        /// way, with the remaining wait in milliseconds.
        /// </summary>
        static List<string> bgmCuesName;
        static List<Cue> bgmCues;
        static List<string> bgmDelayName;
        static List<double> bgmDelay;
        static List<Cue> seCues;
        static List<Cue> se3dCues;
         
        /// <summary>
        /// 指定した engine、wave、sound CUE を初期化
        /// </summary>
        public static void Initialize(string xapDirectory, string xgsFileName)
        {
            // Adds a trailing backslash so the file names below can be appended directly. An empty
            // directory string throws here, because index -1 is out of range.
            if (!xapDirectory[xapDirectory.Length - 1].Equals('\\'))
            {
                xapDirectory += '\\';
            }
            audioEngine = new AudioEngine(xapDirectory + xgsFileName + ".xgs");
            // The wave and sound bank file names are fixed; only the directory and the settings
            // file name vary.
            waveBank = new WaveBank(audioEngine, xapDirectory + "Wave Bank.xwb");
            soundBank = new SoundBank(audioEngine, xapDirectory + "Sound Bank.xsb");

            bgmCuesName = new List<string>();
            bgmCues = new List<Cue>();
            bgmDelayName = new List<string>();
            bgmDelay = new List<double>();
            seCues = new List<Cue>();
            se3dCues = new List<Cue>();
        }

        /// <summary>
        /// SoundManager で使用しているすべてのサウンド リソースを解放
        /// </summary>
        public static void Dispose()
        {
            // StopAll runs while the lists still exist, because StopBGM and StopSE read them.
            StopAll();
            bgmCuesName = null;
            bgmCues = null;
            bgmDelayName = null;
            bgmDelay = null;
            seCues = null;
            se3dCues = null;
            // The banks are disposed before the engine they were created from.
            soundBank.Dispose();
            waveBank.Dispose();
            audioEngine.Dispose();
        }

        /// <summary>
        /// 指定した名前の BGM を再生
        /// </summary>
        public static void PlayBGM(string cueName)
        {
            PlayBGM(cueName, 0);
        }

        /// <summary>
        /// 指定した名前、ディレイの BGM を再生
        /// </summary>
        public static void PlayBGM(string cueName, int delay)
        {
            if (delay == 0)     // 即時再生
            {
                Play(cueName);
            }
            else                // ディレイ再生
            {
                // Queued with its delay in milliseconds; Update counts it down and calls Play when
                // it reaches 0. Queuing the same name twice adds a second entry.
                bgmDelayName.Add(cueName);
                bgmDelay.Add(delay);
            }
        }

        /// <summary>
        /// 指定した名前の BGM を再生
        /// </summary>
        private static void Play(string cueName)
        {
            // StopBGM stops an earlier cue with this name and also drops a queued delayed entry
            // for it. Each name therefore has at most one playing cue, and starting a track
            // cancels its pending delay.
            StopBGM(cueName);                               // 指定した名前の BGM があるなら停止
            Cue cue = soundBank.GetCue(cueName);            // 取得
            cue.Play();                                     // 再生
            bgmCuesName.Add(cueName);
            bgmCues.Add(cue);
        }

        /// <summary>
        /// 指定した名前の SE を再生
        /// </summary>
        public static void PlaySE(string cueName)
        {
            // Effects are not replaced by name: each call fetches a fresh cue, so the same effect
            // can overlap itself until Update disposes finished cues.
            Cue cue = soundBank.GetCue(cueName);            // 取得
            cue.Play();                                     // 再生
            seCues.Add(cue);
        }

        /// <summary>
        /// 指定した名前の 3D SE を再生
        /// </summary>
        public static Cue Play3DSE(string cueName, AudioListener listener, AudioEmitter emitter)
        {
            Cue cue = soundBank.GetCue(cueName);            // 取得
            cue.Apply3D(listener, emitter);                 // 設定
            cue.Play();                                     // 再生
            // The returned cue stays in se3dCues, so Update disposes it after it stops even if the
            // caller still holds it.
            se3dCues.Add(cue);

            return cue;
        }

        /// <summary>
        /// 指定した名前の BGM を停止
        /// </summary>
        public static void StopBGM(string cueName)
        {
            if (bgmCuesName.Contains(cueName))              // 指定した名前の BGM があるなら
            {
                int index = bgmCuesName.IndexOf(cueName);   // index 位置にある
                Cue cue = bgmCues[index];   
                cue.Stop(AudioStopOptions.Immediate);       // すぐに停止
                bgmCuesName.Remove(cueName);
                bgmCues.Remove(cue);
                cue.Dispose();
                cue = null;
            }
            if (bgmDelayName.Contains(cueName))             // 指定した名前の BGM が待機リストにあるなら
            {
                int index = bgmDelayName.IndexOf(cueName);  // index 位置にある
                bgmDelayName.RemoveAt(index);
                bgmDelay.RemoveAt(index);
            }
        }

        /// <summary>
        /// 指定した名前の BGM が再生されているかどうかを返す
        /// </summary>
        public static bool IsPlayedBGM(string cueName)
        {
            if (bgmCuesName.Contains(cueName))
            {
                int index = bgmCuesName.IndexOf(cueName);
                Cue cue = bgmCues[index];
                // A name stays listed after its track ends, because only StopBGM removes it. The
                // IsStopped check is what reports a finished track as not playing.
                return !cue.IsStopped;
            }
            return false;
        }
        
        /// <summary>
        /// BGM をすべて停止
        /// </summary>
        public static void StopBGM()
        {
            // Walks backwards because each StopBGM call removes the entry being visited. The
            // second loop clears names still waiting on a delay.
            for (int i = bgmCuesName.Count - 1; i >= 0; i--)
            {
                StopBGM(bgmCuesName[i]);
            }
            for (int i = bgmDelayName.Count - 1; i >= 0; i--)
            {
                StopBGM(bgmDelayName[i]);
            }
        }

        /// <summary>
        /// SE をすべて停止
        /// </summary>
        public static void StopSE()
        {
            // Effects are only stopped here; they stay in the lists until Update finds them
            // stopped and disposes them.
            for (int i = seCues.Count - 1; i >= 0; i--)
            {
                seCues[i].Stop(AudioStopOptions.Immediate);
            }
            for (int i = se3dCues.Count - 1; i >= 0; i--)
            {
                se3dCues[i].Stop(AudioStopOptions.Immediate);
            }
        }

        /// <summary>
        /// SE をすべて一時停止
        /// </summary>
        public static void PauseSE()
        {
            for (int i = seCues.Count - 1; i >= 0; i--)
            {
                // Only cues still playing are paused, and ResumeSE resumes whatever is paused.
                if (!seCues[i].IsStopped)
                {
                    seCues[i].Pause();
                }
            }
            for (int i = se3dCues.Count - 1; i >= 0; i--)
            {
                if (!se3dCues[i].IsStopped)
                {
                    se3dCues[i].Pause();
                }
            }
        }

        /// <summary>
        /// SE をすべて再開
        /// </summary>
        public static void ResumeSE()
        {
            for (int i = seCues.Count - 1; i >= 0; i--)
            {
                if (seCues[i].IsPaused)
                {
                    seCues[i].Resume();
                }
            }
            for (int i = se3dCues.Count - 1; i >= 0; i--)
            {
                if (se3dCues[i].IsPaused)
                {
                    se3dCues[i].Resume();
                }
            }
        }

        /// <summary>
        /// 再生されているすべてのサウンドを停止
        /// </summary>
        public static void StopAll()
        {
            StopBGM();
            StopSE();
        }

        /// <summary>
        /// カテゴリのボリュームを設定
        /// </summary>
        public static void SetVolume(string categoryName, float volume)
        {
            // Out-of-range volumes are ignored rather than clamped, so 1.2 leaves the category
            // volume unchanged.
            if (volume < 0.0f || volume > 1.0f)
            {
                return;
            }
            audioEngine.GetCategory(categoryName).SetVolume(volume);
        }

        /// <summary>
        /// 定期的に呼ぶ処理
        /// </summary>
        public static void Update(GameTime gameTime)
        {
            // AudioEngine 更新
            audioEngine.Update();

            // ディレイ待ちの BGM
            for (int i = bgmDelayName.Count - 1; i >= 0; i--)
            {
                // Counts down by elapsed milliseconds. The loop runs backwards because Play
                // removes this entry from both delay lists through StopBGM. A 2000 ms delay at
                // about 16.7 ms per frame starts after about 120 updates.
                bgmDelay[i] -= gameTime.ElapsedGameTime.TotalMilliseconds;
                if (bgmDelay[i] <= 0)
                {
                    Play(bgmDelayName[i]);
                }
            }

            // 再生が終わった SE を Dispose して Remove
            for (int i = seCues.Count - 1; i >= 0; i--)
            {
                // Paused effects are kept so that ResumeSE can still reach them; only cues that
                // are stopped and not paused are disposed.
                if (seCues[i].IsStopped && !seCues[i].IsPaused)
                {
                    seCues[i].Dispose();
                    seCues.RemoveAt(i);
                }
            }
            for (int i = se3dCues.Count - 1; i >= 0; i--)
            {
                if (se3dCues[i].IsStopped && !se3dCues[i].IsPaused)
                {
                    se3dCues[i].Dispose();
                    se3dCues.RemoveAt(i);
                }
            }
        }
    }
}
