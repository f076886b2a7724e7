/*
 * Shows a row or column of selectable button images, moves a highlight with directional input, and
 * reports decide and cancel presses for one frame. Add registers each button as four textures (day
 * and night, highlighted and plain) plus a rectangle. Update reads input, moves currentIndex, and
 * eases each button's scale toward maxScale when selected or back to minScale otherwise. UserDraw,
 * called by the owner, draws each button enlarged about its center and blends in the highlighted
 * texture in proportion to its scale. Run switches input and drawing, and SetNightAlpha crossfades
 * from the day set to the night set.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace TagGame
{
    public class TitleSelectImage : DrawableGameComponent
    {
        public enum Control
        {
            UpDown,
            LeftRight,
        }

        protected Control control;
        protected SpriteBatch spriteBatch;
        protected Rectangle rectImage;

        /// <summary>
        /// These are parallel lists: entry i of each texture list, rects and indexScale all
        /// describe button i. Add appends to every list, so MaxCount, taken from rects, matches
        /// them all.
        /// </summary>
        protected List<Texture2D> texturesEnable = new List<Texture2D>();
        protected List<Texture2D> texturesDisable = new List<Texture2D>();
        protected List<Texture2D> texturesEnableN = new List<Texture2D>();
        protected List<Texture2D> texturesDisableN = new List<Texture2D>();
        protected List<Rectangle> rects = new List<Rectangle>();
        protected int currentIndex;
        public int CurrentIndex
        {
            get { return currentIndex; }
            set{ currentIndex = value; }
        }
        protected List<float> indexScale = new List<float>();
        protected float minScale = 1.0f;
        /// <summary>
        /// maxScale is the selected button's target size; the second constructor replaces this
        /// default.
        /// </summary>
        protected float maxScale = 1.12f;
        protected bool enable = true;
        protected bool enter;
        public bool IsEnter
        {
            get { return enter; }
        }
        protected bool cancel;
        public bool IsCancel
        {
            get { return cancel; }
        }
        protected bool moved;
        public bool IsMoved
        {
            get { return moved; }
        }
        public bool Enable
        {
            get { return enable; }
        }
        public int MaxCount
        {
            get { return rects.Count; }
        }
        protected float nightAlpha;
        protected GameSound.SE decideSE;
        protected GameSound.SE cancelSE;
        protected GameSound.SE selectSE;

        /// <summary>
        /// The default constructor starts at the first button, moves with up and down, and plays
        /// count1 for all three sounds.
        /// </summary>
        public TitleSelectImage(Game game)
            : this(game, 0, Control.UpDown, GameSound.SE.count1, GameSound.SE.count1, GameSound.SE.count1, 1.12f)
        {
            nightAlpha = 0.0f;
        }

        public TitleSelectImage(Game game, int currentIndex, Control control, GameSound.SE decideSE, GameSound.SE cancelSE, GameSound.SE selectSE, float maxScale)
            : base(game)
        {
            this.currentIndex = currentIndex;
            this.control = control;
            this.decideSE = decideSE;
            this.cancelSE = cancelSE;
            this.selectSE = selectSE;
            this.maxScale = maxScale;
        }

        public void Reset()
        {
            enter = false;
            cancel = false;
        }
        
        public virtual void Add(Texture2D textureEnable, Texture2D textureDisable, 
            Texture2D textureEnableN, Texture2D textureDisableN, Rectangle rect)
        {
            texturesEnable.Add(textureEnable);
            texturesDisable.Add(textureDisable);
            texturesEnableN.Add(textureEnableN);
            texturesDisableN.Add(textureDisableN);
            rects.Add(rect);
            indexScale.Add(1f);
        }

        /// <summary>
        /// runUpdate turns input handling on or off, but this method only ever switches the
        /// component on. Update switches it off once every button has shrunk to minScale. runDraw
        /// sets Visible directly.
        /// </summary>
        public void Run(bool runUpdate, bool runDraw)
        {
            enable = runUpdate;

            if (enable && !this.Enabled)
            {
                this.Enabled = runUpdate;
            }
            this.Visible = runDraw;

            // Resets every scale to 1 when a visible menu is enabled, so buttons grow from their
            // base size.
            if (runUpdate && this.Visible)
            {
                for (int i = 0; i < MaxCount; i++)
                {
                    indexScale[i] = 1.0f;
                }
            }
        }

        public void SetNightAlpha(float alpha)
        {
            nightAlpha = alpha;
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            base.LoadContent();
        }

        protected override void UnloadContent()
        {
            if (spriteBatch != null)
            {
                spriteBatch.Dispose();
                spriteBatch = null;
            }
            base.UnloadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // Cleared every frame, so IsEnter, IsCancel and IsMoved are true only on the frame the
            // input arrives.
            enter = false;
            cancel = false;
            moved = false;

            if (enable)
            {
                if (control == Control.UpDown)
                {
                    // Movement stops at the first and last buttons and does not wrap around.
                    if (GameInput.IsFrameUp() && currentIndex > 0)
                    {
                        GameSound.Play(selectSE);
                        --CurrentIndex;
                        moved = true;
                    }
                    if (GameInput.IsFrameDown() && currentIndex < MaxCount - 1)
                    {
                        GameSound.Play(selectSE);
                        ++CurrentIndex;
                        moved = true;
                    }
                }
                else
                {
                    if (GameInput.IsFrameLeft() && currentIndex > 0)
                    {
                        GameSound.Play(selectSE);
                        --CurrentIndex;
                        moved = true;
                    }
                    if (GameInput.IsFrameRight() && currentIndex < MaxCount - 1)
                    {
                        GameSound.Play(selectSE);
                        ++CurrentIndex;
                        moved = true;
                    }
                }
                // Decide and cancel are checked independently, so both can be set in the same
                // frame.
                if (!enter && GameInput.IsDecision())
                {
                    GameSound.Play(decideSE);
                    enter = true;
                }
                if (!cancel && GameInput.IsCancel())
                {
                    GameSound.Play(cancelSE);
                    cancel = true;
                }
            }

            for (int i = 0; i < MaxCount; i++)
            {
                if (i == currentIndex && enable)
                {
                    if (indexScale[i] < maxScale)
                    {
                        // Grows by a quarter of the remaining gap each update: from 1.0 toward
                        // 1.12 the scale goes 1.03, then 1.0525. The clamp below keeps it from
                        // passing maxScale.
                        indexScale[i] += (maxScale - indexScale[i]) / 4f;
                        if (indexScale[i] >= maxScale)
                        {
                            indexScale[i] = maxScale;
                        }
                    }
                }
                else if (indexScale[i] > minScale)
                {
                    // Shrinks by a quarter of the gap to maxScale + 0.08, so the step grows as the
                    // scale falls. From 1.12 the scale drops by 0.02 to 1.10, then by 0.025 to
                    // 1.075.
                    indexScale[i] -= ((maxScale + 0.08f) - indexScale[i]) / 4f;
                    if (indexScale[i] <= minScale)
                    {
                        indexScale[i] = minScale;

                        if (!enable && indexScale.TrueForAll(n => n <= minScale))
                        {
                            // Turns the component off only once every button has shrunk back to
                            // minScale; a menu that is already at rest when disabled keeps
                            // updating.
                            base.Enabled = enable;
                        }
                    }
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
            // Returns before Begin when hidden, so no batch is opened.
            if (!Visible) return;

            spriteBatch.Begin();
            for (int i = 0; i < MaxCount; i++)
            {
                // Scales the rectangle about its center: a 200-wide button at 1.12 becomes 224
                // wide, and X moves left by 12.
                rectImage.X = rects[i].X - ((int)(rects[i].Width * indexScale[i]) - rects[i].Width) / 2;
                rectImage.Y = rects[i].Y - ((int)(rects[i].Height * indexScale[i]) - rects[i].Height) / 2;
                rectImage.Width = (int)(rects[i].Width * indexScale[i]);
                rectImage.Height = (int)(rects[i].Height * indexScale[i]);

                //スケール値から色の強さを決める値 0.0f～1.0fを求める
                float colorPower = (indexScale[i] - minScale) / (maxScale - minScale);

                //昼の画像
                if (nightAlpha < 1.0f)
                {
                    spriteBatch.Draw(texturesDisable[i], rectImage, Color.White);
                    spriteBatch.Draw(texturesEnable[i], rectImage, Color.White * colorPower);
                }

                //夜の画像 
                if (nightAlpha > 0.0f)
                {
                    spriteBatch.Draw(texturesDisableN[i], rectImage, Color.White * nightAlpha);
                    spriteBatch.Draw(texturesEnableN[i], rectImage, Color.White * colorPower * nightAlpha);
                }
            }
            spriteBatch.End();
        }
    }
}
