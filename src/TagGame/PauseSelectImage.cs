/*
 * A pause-menu selector that draws one texture, centred horizontally near the top of the window,
 * before the base SelectImage draws its own part.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TagGame
{
    public class PauseSelectImage : SelectImage
    {
        /// <summary>
        /// 画像
        /// </summary>
        Texture2D texture;
        Point size;

        /// <summary>
        /// Defaults: first index, up/down control, count1 for all three sounds, and a maximum scale
        /// of 1.12.
        /// </summary>
        public PauseSelectImage(Game game, string path, Point size) : this(game, path, size, 0, Control.UpDown, GameSound.SE.count1, GameSound.SE.count1, GameSound.SE.count1, 1.12f) { }

        public PauseSelectImage(Game game, string path, Point size, int currentIndex, Control control, GameSound.SE decideSE, GameSound.SE cancelSE, GameSound.SE selectSE, float maxScale)
            : base(game, currentIndex, control, decideSE, cancelSE, selectSE, maxScale)
        {
            // Keeps the menu above the other components.
            this.DrawOrder = int.MaxValue;
            //テクスチャの読み込み
            this.texture = game.Content.Load<Texture2D>(path);
            //サイズの設定
            this.size = size;
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();
            // spriteBatch comes from the base class; the image sits 50 pixels from the top at the
            // given size.
            spriteBatch.Draw(texture, new Rectangle(GameRule.WindowWidth / 2 - size.X / 2, 50, size.X, size.Y), Color.White);
            spriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
