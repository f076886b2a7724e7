// STAND-IN for one behaviour of XNA 4.0's GameComponent and DrawableGameComponent that MonoGame
// does not copy: XNA removed a component from Game.Components when it was disposed. The game's
// screens and images end themselves with Dispose() and never call Remove, so these classes, which
// take the XNA names (the compiler prefers them to MonoGame's, warning CS0436), do that removal.
extern alias MonoGame;

namespace Microsoft.Xna.Framework
{
    public class GameComponent : MonoGame::Microsoft.Xna.Framework.GameComponent
    {
        public GameComponent(Game game) : base(game) { }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Game.Components.Remove(this);
            base.Dispose(disposing);
        }
    }

    public class DrawableGameComponent : MonoGame::Microsoft.Xna.Framework.DrawableGameComponent
    {
        public DrawableGameComponent(Game game) : base(game) { }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Game.Components.Remove(this);
            base.Dispose(disposing);
        }
    }
}
