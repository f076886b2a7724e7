using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TagGame.Tests
{
    /// <summary>
    /// Starts the real game (Startup) and steps it frame by frame, feeding key presses as SDL key
    /// events, the way the window would hand them in. A frame waits for nothing: it runs at least
    /// one 1/60 s update (more when drawing took longer, as the game's fixed time step does), then
    /// the work that loader threads queued for the UI thread.
    /// </summary>
    sealed class GameDriver : IDisposable
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        static readonly Assembly MonoGame = typeof(Game).Assembly;
        static readonly Type ThreadingType = MonoGame.GetType("Microsoft.Xna.Framework.Threading");

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate int PushEvent(IntPtr sdlEvent);

        public readonly Startup Game;
        readonly object platform;
        readonly MethodInfo sdlRunLoop;
        readonly FieldInfo accumulated;
        readonly PushEvent push;

        public GameDriver(int stageNumber = 0)
        {
            // Each test starts from the statics a fresh process would have.
            GameRule.Exit = false;
            GameRule.Error = false;
            GameRule.StageNumber = stageNumber;
            ThreadingType.GetField("_mainThreadId", Any).SetValue(null, Environment.CurrentManagedThreadId);
            EnsureAudio();

            Game = new Startup();
            platform = typeof(Game).GetField("Platform", Any).GetValue(Game);
            sdlRunLoop = platform.GetType().GetMethod("SdlRunLoop", Any);
            accumulated = typeof(Game).GetField("_accumulatedElapsedTime", Any);
            IntPtr sdl = (IntPtr)MonoGame.GetType("Sdl").GetField("NativeLibrary", Any).GetValue(null);
            push = Marshal.GetDelegateForFunctionPointer<PushEvent>(NativeLibrary.GetExport(sdl, "SDL_PushEvent"));
            Step();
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
                ThreadingType.GetMethod("Run", Any).Invoke(null, null);
            }
        }

        /// <summary>Steps until <paramref name="done"/> holds; fails after <paramref name="maxFrames"/>.</summary>
        public void StepUntil(Func<bool> done, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return;
                Step();
            }
            throw new TimeoutException("condition not reached in " + maxFrames + " frames");
        }

        /// <summary>Holds a key down for two frames, then lets it go for two.</summary>
        public void Press(Keys key)
        {
            Send(0x300, key);
            Step(2);
            Send(0x301, key);
            Step(2);
        }

        public void KeyDown(Keys key) { Send(0x300, key); }

        public void KeyUp(Keys key) { Send(0x301, key); }

        void Send(int type, Keys key)
        {
            int sym;
            switch (key)
            {
                case Keys.Escape: sym = 27; break;
                case Keys.Enter: sym = 13; break;
                case Keys.Up: sym = 0x40000000 | 82; break;
                case Keys.Down: sym = 0x40000000 | 81; break;
                case Keys.Left: sym = 0x40000000 | 80; break;
                case Keys.Right: sym = 0x40000000 | 79; break;
                default: sym = char.ToLowerInvariant((char)key); break;
            }
            IntPtr e = Marshal.AllocHGlobal(56);
            try
            {
                for (int i = 0; i < 56; i++) Marshal.WriteByte(e, i, 0);
                Marshal.WriteInt32(e, 0, type);
                Marshal.WriteByte(e, 12, (byte)(type == 0x300 ? 1 : 0));
                Marshal.WriteInt32(e, 20, sym);
                push(e);
            }
            finally
            {
                Marshal.FreeHGlobal(e);
            }
        }

        /// <summary>
        /// The first component of type T in the game, or null. The screens' loader threads add
        /// components while this looks; then it answers null and the caller looks again.
        /// </summary>
        public T Find<T>() where T : class
        {
            try
            {
                foreach (IGameComponent c in Game.Components)
                {
                    if (c is T t) return t;
                }
            }
            catch (InvalidOperationException)
            {
            }
            return null;
        }

        /// <summary>A private field of a component, as the screen holds it.</summary>
        public static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, Any).GetValue(owner);
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }
}
