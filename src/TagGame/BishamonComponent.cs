/*
 * Plays one named effect from a shared BMManager as a game component. Initialize sets the effect
 * name and transform and must run before LoadContent, which creates the effect by that name;
 * UnloadContent hands it back to the manager. Update advances the effect only while Run is true
 * and it has not finished, and when it expires either restarts it (Loop) or marks it Finished.
 * Drawing happens only through UserDraw, not through the component's Draw.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Fenvarex;

namespace TagGame
{
    /// <summary>
    /// ビシャモンの開始・終了エフェクト
    /// </summary>
    class BishamonComponent : DrawableGameComponent
    {
        BMManager bManager;		//ビシャモンエフェクト用 (from Mtchlock)
        BMEffect bEffect;		//ビシャモンエフェクト用 (from Mtchlock)

        string name;            //臨時
        Vector3 position;
        Matrix matPosition;
        Matrix rotate;
        Vector3 scale;
        Matrix matScale;

        #region Accessor
        public Vector3 Position { get { return position; }
            // Position and Scale keep their cached matrices in step only through these setters,
            // which lets Update reuse them without rebuilding.
            set { position = value; matPosition = Matrix.CreateTranslation(position); } }
        public Matrix Rotate { get { return rotate; } set { rotate = value; } }
        public Vector3 Scale { get { return scale; }
            set { scale = value; matScale = Matrix.CreateScale(scale); } }
        public bool Finished { get; private set; }
        public bool Loop { get; set; }
        public bool Run { get; set; }
        #endregion

        public BishamonComponent(BMManager bManager, Game game)
            :base(game)
        {
            this.bManager = bManager;
        }

        public void Initialize(string name, Vector3 position, Matrix rotate, Vector3 scale)
        {
            this.name = name;
            Position = position;
            Rotate = rotate;
            Scale = scale;
        }

        protected override void LoadContent()
        {
            bEffect = bManager.CreateEffect(name);

            base.LoadContent();
        }

        protected override void UnloadContent()
        {
            if (bEffect != null)
            {
                // Cleared after release so a second unload does not release the same effect twice.
                bManager.ReleaseEffect(bEffect);
                bEffect = null;
            }
            base.UnloadContent();
        }

        public override void Update(GameTime gameTime)
        {
            if (bEffect != null && !Finished && Run)
            {
                // Steps by a fixed 1.0 on every update regardless of gameTime, so playback speed
                // follows the update rate.
                bEffect.Update(1.0f);
                // XNA row-vector order: scale first, then rotation, then translation.
                Matrix transform = matScale * rotate * matPosition;
                bEffect.SetMatrix(ref transform);

                if (bEffect.IsExpired())
                {
                    // Looping restarts the effect; otherwise Finished becomes true and both Update
                    // and UserDraw skip it from then on, since nothing here sets it back to false.
                    if (Loop)
                        bEffect.Reset();
                    else
                        Finished = true;
                }
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        public void UserDraw()
        {
            // Same gates as Update, so an effect that is not running or has finished is not drawn.
            if (bEffect == null || Finished == true || Run == false)
            {
                return;
            }
            bManager.DrawEffect(bEffect);
        }
    }
}
