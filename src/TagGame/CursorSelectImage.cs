/*
 * Draws a pause-menu selection screen on top of the base selector. A cursor eases toward the
 * selected entry, and an underline reveals itself from left to right under that entry. Update
 * moves the cursor and line state before the base update, and Draw paints the background, cursor
 * and line in one sprite batch before the base draws.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TagGame
{
    public class CursorSelectImage : SelectImage
    {
        private Texture2D image, cursor;
        private Point currentPoint;
        private Texture2D penLine;
        private float lineRate;
        private int oldSelectIndex;
      
        public CursorSelectImage(Game game)
            : this(game, 0, Control.UpDown, GameSound.SE.count1, GameSound.SE.count1, GameSound.SE.count1, 1.12f)
        {
        }
       
        
        public CursorSelectImage(Game game, int currentIndex, Control control, GameSound.SE decideSE, GameSound.SE cancelSE, GameSound.SE selectSE, float maxScale)
            : base(game, currentIndex, control, decideSE, cancelSE, selectSE, maxScale)
        {
            // 一番手前になるよう設定する
            DrawOrder = int.MaxValue - 2;
            image = Game.Content.Load<Texture2D>("Image\\Pause\\pause_2");
            cursor = Game.Content.Load<Texture2D>("Image\\Pause\\pause_2_arrow");
            lineRate = 0.0f;
            oldSelectIndex = 0;
            penLine = Game.Content.Load<Texture2D>("Image\\Pause\\pause_line");
        }

        public override void Update(GameTime gameTime)
        {
            // The cursor closes half of the gap to its X target each frame; the target is 10
            // pixels right of half the window width minus the entry's width.
            currentPoint.X -= (int)((currentPoint.X - (GameRule.WindowWidth / 2 - rects[currentIndex].Width + 10)) * 0.5f);
            // The extra cursor height / 3 subtracted each frame makes Y settle at about twice that
            // offset above the entry's top: with an offset of 30, a gap of -60 gives -60 + 30 - 30
            // = -60.
            currentPoint.Y -= (int)((currentPoint.Y - rects[currentIndex].Y) * 0.5f) + TexState.point_cursor.Y / 3;
            if (oldSelectIndex != currentIndex)
            {
                oldSelectIndex = currentIndex;
                lineRate = 0;
            }
            // The line grows by 15% of what is left each frame (0, 0.15, 0.2775, ...) and
            // approaches 1 without reaching it.
            if (lineRate < 1) lineRate += (1 - lineRate) * 0.15f;

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();
            spriteBatch.Draw(image, TexState.rect_pause, Color.White);
            
            spriteBatch.Draw(cursor, new Rectangle(currentPoint.X, currentPoint.Y, TexState.point_cursor.X, TexState.point_cursor.Y), Color.White);
            // Both the destination width and the source width scale with lineRate, so the texture
            // is cropped rather than stretched, drawn 55 pixels below the entry's top.
            spriteBatch.Draw(penLine, new Rectangle(rects[currentIndex].X, rects[currentIndex].Y + 55, (int)(TexState.vec_line.X * lineRate), TexState.vec_line.Y), new Rectangle(0, 0, (int)(TexState.vec_line.X * lineRate), TexState.vec_line.Y), Color.White);

            spriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
