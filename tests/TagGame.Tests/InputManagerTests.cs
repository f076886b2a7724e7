/*
 * Drives the game's InputManager and GameInput with real SDL events. SdlInput builds a bare
 * MonoGame Game, reaches its platform's SDL run loop and SDL library handle through reflection,
 * and calls SDL exports by name to attach a virtual pad. A test sets keys, buttons or axes, then
 * calls Frame, which pumps SDL into MonoGame's Keyboard and GamePad and then updates InputManager,
 * and asserts on the result. The tests check that a press counts only on its first frame, that a
 * key held at Initialize gives no press, and how stick values cross thresholds and take over from
 * keys.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Libraries;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TagGame;
using Xunit;

namespace TagGame.Tests
{
    /// <summary>
    /// Real SDL input fed to InputManager: key events pushed into SDL's queue and a virtual pad
    /// (SDL's virtual joystick with a controller mapping), both read by MonoGame's own event loop.
    /// </summary>
    sealed class SdlInput : IDisposable
    {
        /// <summary>
        /// Delegate shapes for the SDL exports fetched through Fn; each has to match the native
        /// signature, or the call through the pointer goes wrong.
        /// </summary>
        delegate int AttachFn(int type, int axes, int buttons, int hats);
        delegate int DetachFn(int index);
        delegate IntPtr OpenFn(int index);
        delegate void CloseFn(IntPtr joystick);
        delegate int SetAxisFn(IntPtr joystick, int axis, short value);
        delegate int SetButtonFn(IntPtr joystick, int button, byte value);
        delegate Guid16 GetGuidFn(int index);
        delegate void GuidStringFn(Guid16 guid, byte[] text, int size);
        delegate int AddMappingFn([MarshalAs(UnmanagedType.LPStr)] string mapping);
        /// <summary>
        /// Two longs make up the 16-byte GUID that SDL passes by value.
        /// </summary>
        public struct Guid16 { public long A, B; }

        // SDL_GameControllerAxis / SDL_GameControllerButton order.
        public const int LeftX = 0, LeftY = 1;
        public const int ButtonA = 0;

        readonly Game game;
        readonly object platform;
        readonly MethodInfo runLoop;
        readonly IntPtr sdl;
        readonly HashSet<int> held = new HashSet<int>();
        /// <summary>
        /// Stays -1 until PlugPad attaches a pad; Dispose closes and detaches only when it has been
        /// set.
        /// </summary>
        int padIndex = -1;
        IntPtr pad;

        public SdlInput()
        {
            GameDriver.TakeUiThread();
            game = new Game();
            // Platform and SdlRunLoop are non-public in MonoGame, so reflection fetches them; one
            // call to the run loop pumps pending SDL events into MonoGame's input state.
            platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
            runLoop = platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance);
            sdl = (IntPtr)typeof(Game).Assembly.GetType("Sdl")
                .GetField("NativeLibrary", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Events are pumped once before Initialize, so InputManager takes its starting state
            // from SDL's current state.
            runLoop.Invoke(platform, null);
            InputManager.Initialize();
        }

        T Fn<T>(string name)
        {
            // Looks up the export in the library MonoGame itself loaded, so virtual devices and
            // keys act on the same SDL that MonoGame reads.
            return Marshal.GetDelegateForFunctionPointer<T>(NativeLibrary.GetExport(sdl, name));
        }

        /// <summary>sym: 'z', 'x', 13 Enter, 0x40000000 | 82 Up ...</summary>
        public void Key(int sym, bool down)
        {
            GameDriver.PushKey(sym, down);
            // held keeps the keys still down so that Dispose can release them.
            if (down) held.Add(sym); else held.Remove(sym);
        }

        /// <summary>Plugs in a virtual game pad as player one.</summary>
        public void PlugPad()
        {
            // Attaches 6 axes and 15 buttons, which match the a0..a5 and b0..b14 entries of the
            // mapping below; the device index it returns is kept.
            padIndex = Fn<AttachFn>("SDL_JoystickAttachVirtual")(2, 6, 15, 0);
            var guid = new byte[33];
            // SDL writes the GUID as 32 characters plus a terminator into the 33-byte buffer; only
            // those 32 characters start the mapping line.
            Fn<GuidStringFn>("SDL_JoystickGetGUIDString")(Fn<GetGuidFn>("SDL_JoystickGetDeviceGUID")(padIndex), guid, guid.Length);
            Fn<AddMappingFn>("SDL_GameControllerAddMapping")(Encoding.ASCII.GetString(guid, 0, 32) +
                ",Virtual,a:b0,b:b1,x:b2,y:b3,back:b4,guide:b5,start:b6,leftstick:b7,rightstick:b8," +
                "leftshoulder:b9,rightshoulder:b10,dpup:b11,dpdown:b12,dpleft:b13,dpright:b14," +
                "leftx:a0,lefty:a1,rightx:a2,righty:a3,lefttrigger:a4,righttrigger:a5,");
            // Opening the pad and then pumping once lets MonoGame see it as a controller before
            // the first Frame.
            pad = Fn<OpenFn>("SDL_JoystickOpen")(padIndex);
            runLoop.Invoke(platform, null);
        }

        /// <summary>Raw SDL axis, -1..1; SDL's Y grows downward (MonoGame flips it).</summary>
        public void Axis(int axis, float value)
        {
            // Scales -1..1 to SDL's short range and clamps it, e.g. -0.95 gives -31128 and 1 gives
            // 32767; the game sees the value only at the next Frame.
            Fn<SetAxisFn>("SDL_JoystickSetVirtualAxis")(pad, axis, (short)Math.Clamp(value * 32767, -32768, 32767));
        }

        public void Button(int button, bool down)
        {
            Fn<SetButtonFn>("SDL_JoystickSetVirtualButton")(pad, button, (byte)(down ? 1 : 0));
        }

        /// <summary>One game frame's input step: MonoGame reads SDL, then the game's InputManager.</summary>
        public void Frame()
        {
            // SDL is pumped first, so InputManager.Update reads this frame's MonoGame state and
            // not the one before.
            runLoop.Invoke(platform, null);
            InputManager.Update();
        }

        public void Dispose()
        {
            // Keyboard and GamePad keep static state across Games: release and unplug first.
            foreach (int sym in new List<int>(held))
            {
                // Goes over a copy, because Key removes each symbol from held.
                Key(sym, false);
            }
            if (padIndex >= 0)
            {
                // The opened handle is closed before the virtual device is detached.
                Fn<CloseFn>("SDL_JoystickClose")(pad);
                Fn<DetachFn>("SDL_JoystickDetachVirtual")(padIndex);
            }
            // One last pump lets the static Keyboard and GamePad state take the releases and the
            // unplug before the Game is disposed.
            Frame();
            game.Dispose();
        }
    }

    public class InputManagerTests
    {
        /// <summary>
        /// The SDL key symbols that Key takes for Z and Up.
        /// </summary>
        const int Z = 'z';
        const int Up = 0x40000000 | 82;

        [Fact]
        public void HeldKeyIsJustDownOnlyOnItsFirstFrame()
        {
            using (var input = new SdlInput())
            {
                input.Key(Z, true);
                input.Frame();
                // The press counts only on its first frame, so IsDecision fires here.
                Assert.True(GameInput.IsDecision());

                input.Frame();
                Assert.True(InputManager.IsKeyDown(Keys.Z));
                // On the second frame the key is still down, but the press no longer counts.
                Assert.False(GameInput.IsDecision());

                input.Key(Z, false);
                input.Frame();
                Assert.False(InputManager.IsKeyDown(Keys.Z));

                input.Key(Z, true);
                input.Frame();
                // After a frame with the key released, a new press counts again.
                Assert.True(GameInput.IsDecision());
            }
        }

        [Fact]
        public void KeyHeldAtInitializeIsNotJustDown()
        {
            using (var input = new SdlInput())
            {
                input.Key(Up, true);
                input.Frame();
                // Initialize runs while Up is already down: the key reads as held, yet IsUp
                // reports no press.
                InputManager.Initialize();

                Assert.True(InputManager.IsKeyDown(Keys.Up));
                Assert.False(GameInput.IsUp());
            }
        }

        [Fact]
        public void StickCountsOnlyPastThresholdInItsSignsDirectionAndOnceWhenCrossed()
        {
            using (var input = new SdlInput())
            {
                input.PlugPad();

                // MonoGame's dead zone rescales: raw 0.5 reads about 0.34, raw 0.95 about 0.93.
                input.Axis(SdlInput.LeftY, -0.5f);
                input.Frame();
                Assert.False(GameInput.IsUp());

                input.Axis(SdlInput.LeftY, -0.95f);
                input.Frame();
                // Raw -0.95 means up, because MonoGame flips SDL's Y; its rescaled 0.93 passes the
                // threshold that 0.34 missed, and IsDown stays false because of the sign.
                Assert.True(GameInput.IsUp());
                Assert.False(GameInput.IsDown());

                input.Frame();
                // Holding past the threshold gives no second IsUp; IsSticksLeftUD with a positive
                // threshold still sees the stick held up.
                Assert.False(GameInput.IsUp());
                Assert.True(InputManager.IsSticksLeftUD(PlayerIndex.One, 0.7f));

                input.Axis(SdlInput.LeftY, 0.95f);
                input.Frame();
                // Swinging straight over to the other side counts as a new crossing, downward.
                Assert.True(GameInput.IsDown());
                Assert.False(GameInput.IsUp());

                input.Axis(SdlInput.LeftY, 0);
                input.Axis(SdlInput.LeftX, -0.95f);
                input.Frame();
                Assert.True(GameInput.IsLeft());
                Assert.False(GameInput.IsRight());
                // With Y at rest, a negative threshold finds nothing, so the X movement does not
                // show up in the up-down check.
                Assert.False(InputManager.IsSticksLeftUD(PlayerIndex.One, -0.7f));
            }
        }

        [Fact]
        public void HeldPadButtonIsJustDownOnlyOnItsFirstFrame()
        {
            using (var input = new SdlInput())
            {
                input.PlugPad();
                input.Button(SdlInput.ButtonA, true);
                input.Frame();
                // A pad button follows the same first-frame rule as a key.
                Assert.True(GameInput.IsDecision());

                input.Frame();
                Assert.True(InputManager.IsButtonDown(PlayerIndex.One, Buttons.A));
                Assert.False(GameInput.IsDecision());
            }
        }

        [Fact]
        public void MoveInputIsTheRawStickAndFallsBackToKeysOnlyWhenItRests()
        {
            using (var input = new SdlInput())
            {
                input.PlugPad();
                input.Key('d', true);
                input.Frame();
                // With the stick at rest, 'd' alone gives the unit vector to the right.
                Assert.Equal(new Vector2(1, 0), GameInput.GetThumbSticksLeft());

                input.Axis(SdlInput.LeftX, -0.95f);
                input.Frame();
                Vector2 stick = GameInput.GetThumbSticksLeft();
                // Once the stick moves, GameInput hands back the raw stick value and the held key
                // no longer counts.
                Assert.Equal(InputManager.GetThumbSticksLeft(PlayerIndex.One), stick);
                Assert.True(stick.X < -0.9f);
            }
        }
    }
}
