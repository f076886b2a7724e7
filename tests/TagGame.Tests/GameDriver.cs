using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TagGame.Tests
{
    /// <summary>
    /// Starts the real game (Startup) and steps it frame by frame, feeding key presses as SDL key
    /// events, the way the window would hand them in. A frame does not wait for its time: it runs
    /// at least one 1/60 s update (more when drawing took longer, as the game's fixed time step
    /// does), then runs the work that loading threads queued for the UI thread, as the game's run
    /// loop does.
    /// </summary>
    sealed class GameDriver : IDisposable
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        static readonly Assembly MonoGame = typeof(Game).Assembly;
        static readonly Type ThreadingType = MonoGame.GetType("Microsoft.Xna.Framework.Threading");

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate int PushEvent(byte[] sdlEvent);

        public readonly Startup Game;
        readonly object platform;
        readonly MethodInfo sdlRunLoop;
        readonly FieldInfo accumulated;

        public GameDriver(int stageNumber = 0)
        {
            // Each test starts from the statics a fresh process would have.
            GameRule.Exit = false;
            GameRule.Error = false;
            GameRule.StageNumber = stageNumber;
            TakeUiThread();
            EnsureAudio();

            Game = new Startup();
            platform = typeof(Game).GetField("Platform", Any).GetValue(Game);
            sdlRunLoop = platform.GetType().GetMethod("SdlRunLoop", Any);
            accumulated = typeof(Game).GetField("_accumulatedElapsedTime", Any);
            Step();
        }

        /// <summary>
        /// MonoGame takes the first thread that touched it for its UI thread; xunit may run a test
        /// on another, so the test's thread takes that place before it makes a Game.
        /// </summary>
        public static void TakeUiThread()
        {
            ThreadingType.GetField("_mainThreadId", Any).SetValue(null, Environment.CurrentManagedThreadId);
        }

        /// <summary>
        /// Puts a key event into SDL's queue, as the window would (sym: 'z', 13 Enter,
        /// 0x40000000 | 82 Up ...); MonoGame reads it in its next SDL event loop.
        /// </summary>
        public static void PushKey(int sym, bool down)
        {
            byte[] e = new byte[56];
            BitConverter.GetBytes(down ? 0x300 : 0x301).CopyTo(e, 0);
            e[12] = (byte)(down ? 1 : 0);
            BitConverter.GetBytes(sym).CopyTo(e, 20);
            IntPtr sdl = (IntPtr)MonoGame.GetType("Sdl").GetField("NativeLibrary", Any).GetValue(null);
            Marshal.GetDelegateForFunctionPointer<PushEvent>(NativeLibrary.GetExport(sdl, "SDL_PushEvent"))(e);
        }

        /// <summary>
        /// Disposing any Game shuts OpenAL down for good in this process (SoundEffect.Initialize
        /// does not start it again), so a test that plays sound starts it here.
        /// </summary>
        public static void EnsureAudio()
        {
            MonoGame.GetType("Microsoft.Xna.Framework.Audio.OpenALSoundController").GetMethod("EnsureInitialized", Any).Invoke(null, null);
        }

        /// <summary>Runs <paramref name="frames"/> frames.</summary>
        public void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                sdlRunLoop.Invoke(platform, null);
                accumulated.SetValue(Game, Game.TargetElapsedTime);
                Game.RunOneFrame();
                RunUiThreadWork();
            }
        }

        /// <summary>What loader threads queued for the UI thread (texture creation and the like).</summary>
        static void RunUiThreadWork()
        {
            ThreadingType.GetMethod("Run", Any).Invoke(null, null);
        }

        /// <summary>
        /// Steps until <paramref name="done"/> holds; fails after <paramref name="maxFrames"/>, and
        /// not before the time they take in the game (60 a second): a frame that the game leaves
        /// while a loading thread holds the component lock passes here at once.
        /// </summary>
        public void StepUntil(Func<bool> done, int maxFrames = 3000)
        {
            Stopwatch clock = Stopwatch.StartNew();
            for (int i = 0; i < maxFrames || clock.Elapsed.TotalSeconds < maxFrames / 60.0; i++)
            {
                if (done()) return;
                Step();
            }
            throw new TimeoutException("condition not reached in " + maxFrames + " frames");
        }

        /// <summary>Holds a key down for two frames, then lets it go for two.</summary>
        public void Press(Keys key)
        {
            PushKey(Sym(key), true);
            Step(2);
            PushKey(Sym(key), false);
            Step(2);
        }

        static int Sym(Keys key)
        {
            switch (key)
            {
                case Keys.Escape: return 27;
                case Keys.Enter: return 13;
                case Keys.Up: return 0x40000000 | 82;
                case Keys.Down: return 0x40000000 | 81;
                case Keys.Left: return 0x40000000 | 80;
                case Keys.Right: return 0x40000000 | 79;
                default: return char.ToLowerInvariant((char)key);
            }
        }

        /// <summary>
        /// The first component of type T in the game, or null. A screen's loading thread may be
        /// adding components while this looks; then it looks again.
        /// </summary>
        public T Find<T>() where T : class
        {
            while (true)
            {
                try
                {
                    foreach (IGameComponent c in Game.Components)
                    {
                        if (c is T t) return t;
                    }
                    return null;
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        /// <summary>A private field of a component, as the screen holds it.</summary>
        public static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, Any).GetValue(owner);
        }

        /// <summary>Sets a private field of a component, as Field reads one.</summary>
        public static void SetField(object owner, string name, object value)
        {
            owner.GetType().GetField(name, Any).SetValue(owner, value);
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }
}
