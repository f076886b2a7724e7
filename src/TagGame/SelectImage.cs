/*
 * Draws a row or column of selectable images, moves the selection with up/down or left/right input
 * with wrap-around, and reports decide and cancel for a single frame each. Add keeps four parallel
 * lists aligned by index. Update eases the selected item's scale toward maxScale and every other
 * item back to minScale. Draw uses each scale both to enlarge the image around its centre and to
 * fade the enabled texture in over the disabled one. Run switches input and drawing on and off;
 * after input is turned off, the component keeps updating until every item has shrunk back.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TagGame
{
    public class SelectImage : Microsoft.Xna.Framework.DrawableGameComponent
    {
        public enum Control
        {
            UpDown,
            LeftRight,
        }

        protected List<Texture2D> texturesEnable = new List<Texture2D>();
        protected List<Texture2D> texturesDisable = new List<Texture2D>();
        protected List<Rectangle> rects = new List<Rectangle>();
        /// <summary>
        /// Each item's current scale, kept between minScale and maxScale.
        /// </summary>
        protected List<float> indexScale = new List<float>();

        //画像を移動、拡大する際の画像の大きさの最大・最小係数
        protected float minScale = 1.0f;
        protected float maxScale = 1.12f;

        protected Control control;
        protected SpriteBatch spriteBatch;
        protected Rectangle rectImage;
        protected int currentIndex;

        /// <summary>
        /// 現在選んでいる項目の要素数
        /// </summary>
        public int CurrentIndex
        {
            get { return currentIndex; }
            set { currentIndex = value; }
        }

        /// <summary>
        /// All three are cleared at the start of every Update, so each is true only for the frame
        /// in which its input happened.
        /// </summary>
        protected bool enter, cancel, moved;
        public bool IsEnter
        {
            get { return enter; }
        }
        public bool IsCancel
        {
            get { return cancel; }
        }
        public bool IsMoved
        {
            get { return moved; }
        }
        //このGameComponentの作動、表示に関わる部分を実装するための変数と値取得
        protected bool enable = true;
        public bool Enable
        {
            get { return enable; }
        }

        protected GameSound.SE decideSE, cancelSE, selectSE;

        public int MaxCount { get { return rects.Count; } }

        public SelectImage(Game game)
            :this(game,0, Control.UpDown, GameSound.SE.count1, GameSound.SE.count1, GameSound.SE.count1, 1.12f)
        {
            // Only this constructor sets it: the largest DrawOrder draws this component after
            // components with lower values.
            DrawOrder = int.MaxValue; 
        }

        public SelectImage(Game game, int currentIndex, Control control,
                            GameSound.SE decideSE, GameSound.SE cancelSE, GameSound.SE selectSE, float maxScale)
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
        public virtual void Add(Texture2D textureEnable, Texture2D textureDisable, Rectangle rect)
        {
            texturesEnable.Add(textureEnable);
            texturesDisable.Add(textureDisable);
            rects.Add(rect);
            // New items start at scale 1.0, and all four lists grow together so that one index
            // addresses all of them.
            indexScale.Add(1.0f);
        }

        public void Run(bool runUpdate, bool runDraw)
        {
            enable = runUpdate;
            // Enabled is set only when turning input on; turning it off leaves Enabled true so
            // Update can finish shrinking the items, and Update clears it afterwards.
            if (enable&&!this.Enabled)
            {
                this.Enabled = runUpdate;
            }
            this.Visible = runDraw;
            // When both are on, every scale is reset to 1.0, the default minScale, so the
            // selection grows in from the start.
            if (runUpdate == true && this.Visible == true)
            {
                for (int i = 0; i < MaxCount; ++i)
                {
                    indexScale[i] = 1.0f;
                }
            }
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
            enter = false;
            cancel = false;
            moved = false;
            if (enable)
            {
                // Pressing both directions in one frame plays the sound twice and leaves the index
                // where it was.
                if (control == Control.UpDown)
                {
                    if (GameInput.IsFrameUp())
                    {
                        GameSound.Play(selectSE);
                        CurrentIndex--;
                        moved = true;
                    }
                    if (GameInput.IsFrameDown())
                    {
                        GameSound.Play(selectSE);
                        CurrentIndex++;
                        moved = true;
                    }
                }
                else
                {
                    if (GameInput.IsFrameLeft())
                    {
                        GameSound.Play(selectSE);
                        CurrentIndex--;
                        moved = true;
                    }
                    if (GameInput.IsFrameRight())
                    {
                        GameSound.Play(selectSE);
                        CurrentIndex++;
                        moved = true;
                    }
                }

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

                // Wrap-around: with 3 items, -1 becomes 2 and 3 becomes 0.
                if (CurrentIndex < 0)
                {
                    CurrentIndex = MaxCount - 1;
                }
                if (CurrentIndex >= MaxCount)
                {
                    CurrentIndex = 0;
                }

            }
            for (int i = 0; i < MaxCount; i++)
            {
                if (i == currentIndex&&enable)
                {
                    if (indexScale[i] < maxScale)
                    {
                        // Moves a quarter of the remaining distance each frame: with maxScale
                        // 1.12, a scale of 1.0 becomes 1.03 and then 1.0525; the clamp fixes it at
                        // maxScale once it reaches it.
                        indexScale[i] += (maxScale - indexScale[i]) / 4;
                        if (indexScale[i] >= maxScale)
                        {
                            indexScale[i] = maxScale;
                        }
                    }
                    continue;
                }
                if (indexScale[i] > minScale)
                {
                    // Shrinking speeds up as the scale falls: from 1.12 it drops by (1.2 - 1.12) /
                    // 4 = 0.02 to 1.10, then by 0.025 to 1.075, until it is clamped at minScale.
                    indexScale[i] -= (maxScale + 0.08f - indexScale[i]) / 4;
                    if (indexScale[i] <= minScale)
                    {
                        indexScale[i] = minScale;
                        if (!enable && indexScale.TrueForAll(n => n <= minScale))
                        {
                            // Only when disabled, once every item's scale is back at minScale, does
                            // the component stop updating.
                            this.Enabled = enable;
                        }
                    }
                }
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();
            for (int i = 0; i < MaxCount; i++)
            {
                // The image grows around its centre: a rect 200 wide at scale 1.12 becomes 224
                // wide and moves 12 to the left.
                rectImage.X = rects[i].X - ((int)(rects[i].Width * indexScale[i]) - rects[i].Width) / 2;
                rectImage.Y = rects[i].Y - ((int)(rects[i].Height * indexScale[i]) - rects[i].Height) / 2;
                rectImage.Width = (int)(rects[i].Width * indexScale[i]);
                rectImage.Height = (int)(rects[i].Height * indexScale[i]);
                // Alpha is 0 at minScale and 1 at maxScale, so the enabled texture fades in over
                // the disabled one, which is always drawn.
                float alpha = (indexScale[i] - minScale) / (maxScale - minScale);
                spriteBatch.Draw(texturesDisable[i], rectImage, Color.White);
                spriteBatch.Draw(texturesEnable[i], rectImage, Color.White * alpha);
            }
            spriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
