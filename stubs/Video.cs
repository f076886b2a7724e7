// STAND-IN for XNA's video playback (Microsoft.Xna.Framework.Media.Video / VideoPlayer), which is not
// available: MonoGame DesktopGL has these types, but every member throws NotImplementedException.
// These source types take their place (the compiler prefers them; CS0436 is suppressed). A Video is
// read from a placeholder .xnb naming VideoStandInReader below, whose body is the duration as Int64
// ticks. Playing decodes nothing: the player reports Playing until the duration has passed in wall
// clock time (as a real video runs), then Stopped; GetTexture gives a blank black frame.
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    /// <summary>A video asset: only its length and the device its frames are made on.</summary>
    public sealed class Video
    {
        public TimeSpan Duration { get; internal set; }
        internal GraphicsDevice GraphicsDevice;
    }

    /// <summary>Plays a Video by letting its duration run out.</summary>
    public sealed class VideoPlayer : IDisposable
    {
        private readonly Stopwatch clock = new Stopwatch();
        private Video video;
        private MediaState state = MediaState.Stopped;
        private Texture2D frame;

        public bool IsLooped { get; set; }

        /// <summary>Playing until the video's duration has passed since Play (never, when looped).</summary>
        public MediaState State
        {
            get
            {
                if (state == MediaState.Playing && !IsLooped && clock.Elapsed >= video.Duration)
                {
                    Stop();
                }
                return state;
            }
        }

        public void Play(Video video)
        {
            if (video == null)
            {
                throw new ArgumentNullException("video");
            }
            this.video = video;
            clock.Restart();
            state = MediaState.Playing;
        }

        public void Stop()
        {
            clock.Reset();
            state = MediaState.Stopped;
        }

        /// <summary>The current frame: one black texel, also while stopped. Needs a video played once.</summary>
        public Texture2D GetTexture()
        {
            if (video == null)
            {
                throw new InvalidOperationException("No video has been played.");
            }
            if (frame == null || frame.IsDisposed)
            {
                frame = new Texture2D(video.GraphicsDevice, 1, 1);
                frame.SetData(new[] { Color.Black });
            }
            return frame;
        }

        public void Dispose()
        {
            Stop();
            if (frame != null)
            {
                frame.Dispose();
            }
            frame = null;
        }
    }

    /// <summary>Reads a placeholder video .xnb: the duration as Int64 ticks.</summary>
    public class VideoStandInReader : ContentTypeReader<Video>
    {
        protected override Video Read(ContentReader input, Video existingInstance)
        {
            var graphics = (IGraphicsDeviceService)input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService));
            return new Video { Duration = new TimeSpan(input.ReadInt64()), GraphicsDevice = graphics.GraphicsDevice };
        }
    }
}
