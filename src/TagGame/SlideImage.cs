/*
 * A paged selection list: items are grouped slideNum to a page, and the page holding currentIndex
 * slides into view while other pages slide off screen. Add records each item's home rectangle;
 * Update eases the live rectangles toward home or off-screen targets and pulses a glow scale. Draw
 * then overlays the selected item with a yellow outline, a glow sprite and the item itself.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Libraries;

namespace TagGame
{
	public class SlideImage : SelectImage
	{
		private const float slideSpeed = 12.0f;
		private int slideNum;
		private Texture2D selectLight;
		/// <summary>
		/// Home rectangles as added. The entries in rects are overwritten while sliding, so this
		/// list is the only record of where on-page items rest.
		/// </summary>
		private List<Rectangle> firstRect = new List<Rectangle>();
		private float scaleSin;
		private float lightScale;

		public SlideImage(Game game)
			: this(game, 0, 4, Control.UpDown, GameSound.SE.count1,
			GameSound.SE.count1, GameSound.SE.count1, 1.12f)
		{
			// Four items a page, as the stage select shows them.
		}

		public SlideImage(Game game, int currentIndex, int slideNum,
			Control control, GameSound.SE decideSE, GameSound.SE cancelSE,
			GameSound.SE selectSE, float maxScale)
			: base(game, currentIndex, control, decideSE, cancelSE, selectSE, maxScale)
		{
	
			this.slideNum = slideNum;

			scaleSin = 0;
			lightScale = 0;
			selectLight = game.Content.Load<Texture2D>("Image\\UI\\selectLight");
		}

		public override void Add(Texture2D textureEnable, Texture2D textureDisable, Rectangle rect)
		{
			texturesEnable.Add(textureEnable);
			texturesDisable.Add(textureDisable);
			rects.Add(rect);
			indexScale.Add(1.0f);

			firstRect.Add(rect);
		}

		public void InitializePosition()
		{
			// Example with slideNum 4 and currentIndex 5: page is 1, items 0 to 3 go 50 px past
			// the left edge, items 4 to 7 go home, and items 8 and up go past the right edge.
			// slideNum must not be 0.
			int page = currentIndex / slideNum;
			for (int i=0; i < rects.Count; ++i)
			{
				int nextPos;
				if (i < slideNum * page)
				{
					nextPos = -rects[i].Width - 50;
				}
				else if (i >= slideNum * (page + 1))
				{
					nextPos = GameRule.WindowWidth + 50;
				}
				else
				{
					nextPos = firstRect[i].X;
				}
				
				rects[i] = new Rectangle(nextPos, rects[i].Y, rects[i].Width, rects[i].Height);
			}
		}

		private int Slide(int target, int pos)
		{
			if (target == pos)
				return pos;

			// Each frame moves 12% of the remaining distance, truncated. Example: 500 toward 100
			// gives a step of 48, landing on 452. Below a distance of 9 the step truncates to 0,
			// so one pixel a frame is forced to keep it from stalling.
			int speed = (int)((pos - target) * slideSpeed / 100.0f);
			if (speed == 0)
			{
				if (pos > target)
					return pos - 1;
				else
					return pos + 1;
			}
			else
				return pos - speed;
		}

		public override void Update(GameTime gameTime)
		{
			int page = currentIndex / slideNum;
			for (int i=0; i < rects.Count; ++i)
			{
				int nextPos;
				if (i < slideNum * page)
				{
					nextPos = Slide(-rects[i].Width - 50, rects[i].X);
				}
				else if (i >= slideNum * (page + 1))
				{
					nextPos = Slide(GameRule.WindowWidth + 50, rects[i].X);
				}
				else
				{
					nextPos = Slide(firstRect[i].X, rects[i].X);
				}

				rects[i] = new Rectangle(nextPos, rects[i].Y, rects[i].Width, rects[i].Height);
			}

			scaleSin += 0.05f;
			// The phase wraps to stay small. The glow scale swings between 0.87 and 1.13.
			if (scaleSin > Math.PI * 2)
				scaleSin -= Microsoft.Xna.Framework.MathHelper.TwoPi;
			lightScale = (float)Math.Sin(scaleSin) * 0.13f + 1.0f;
	
			base.Update(gameTime);
		}

		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);

			spriteBatch.Begin();

			Rectangle lightRect;
			lightRect.X = rects[currentIndex].X + rects[currentIndex].Width / 2;
			lightRect.Y = rects[currentIndex].Y + rects[currentIndex].Height / 2;
			lightRect.Width = (int)((TexState.vec_light.X) * lightScale);
			lightRect.Height = (int)((TexState.vec_light.Y) * lightScale);

			Rectangle outLine;
			// Both rectangles grow about the item's centre. The outline is 3% larger than the
			// scaled item, so a yellow rim shows around it.
			outLine.X = rects[currentIndex].X - ((int)(rects[currentIndex].Width * indexScale[currentIndex] * 1.03f) - rects[currentIndex].Width) / 2;
			outLine.Y = rects[currentIndex].Y - ((int)(rects[currentIndex].Height * indexScale[currentIndex] * 1.03f) - rects[currentIndex].Height) / 2;
			outLine.Width = (int)(rects[currentIndex].Width * indexScale[currentIndex] * 1.03f);
			outLine.Height = (int)(rects[currentIndex].Height * indexScale[currentIndex] * 1.03f);

			Rectangle rect;
			rect.X = rects[currentIndex].X - ((int)(rects[currentIndex].Width * indexScale[currentIndex]) - rects[currentIndex].Width) / 2;
			rect.Y = rects[currentIndex].Y - ((int)(rects[currentIndex].Height * indexScale[currentIndex]) - rects[currentIndex].Height) / 2;
			rect.Width = (int)(rects[currentIndex].Width * indexScale[currentIndex]);
			rect.Height = (int)(rects[currentIndex].Height * indexScale[currentIndex]);

			spriteBatch.Draw(texturesEnable[currentIndex], outLine, Color.Yellow);

			// The origin at the texture centre puts the glow's centre on the item's centre. It is
			// drawn between the outline and the item, so the item appears on top.
			spriteBatch.Draw(selectLight, lightRect, null, Color.White, 0.0f, new Vector2(selectLight.Width / 2, selectLight.Height / 2), SpriteEffects.None, 0);

			spriteBatch.Draw(texturesEnable[currentIndex], rect, Color.White);

			spriteBatch.End();
		}
	}
}
