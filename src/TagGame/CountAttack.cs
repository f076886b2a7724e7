/*
 * Scores how close a timing press lands to the end of a day or night phase, and shows a countdown
 * near that end. Update and UserDraw are plain methods the caller invokes; this Update hides the
 * component's Update rather than overriding it. Update turns one timing press into paintRate from
 * its distance to the phase change, then blocks further presses for about three seconds. UserDraw
 * fades digit images over the last units of a phase and blinks a separate image during the
 * transition phases.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace TagGame
{
    class CountAttack : DrawableGameComponent
    {
        float paintRate = 0;
        public float PaintRate { get { return paintRate; } }
        bool paintchance = true;
        public bool PaintChance { get { return paintchance && paintRate == 0.0f; } }
        float second = GameRule.attackSecond;
        float paintSec = GameRule.BonusSec;
        SpriteBatch spriteBatch;
        Texture2D[] numbers;//秒数画像
        Texture2D eye;
        float chanceSec;


        public CountAttack(Game game)
            : base(game)
        {
            Initialize();
            spriteBatch = new SpriteBatch(game.GraphicsDevice);
            numbers = new Texture2D[10];
            // Loads the images named 1 through 10 into indexes 0 through 9, so numbers[n - 1]
            // holds the image named n.
            for (int i = 1; i <= numbers.Length; i++)
            {
                numbers[i - 1] = game.Content.Load<Texture2D>("Image\\Count\\" + i);
            }
            eye = game.Content.Load<Texture2D>("Image\\Count\\00");
            //全プレイヤーより最前面で描画
            DrawOrder = int.MaxValue;
        }

        protected override void UnloadContent()
        {
            if (spriteBatch != null) { spriteBatch.Dispose(); }
            spriteBatch = null;
            base.UnloadContent();
        }

        public void Initialize()
        {
            chanceSec = 0;
            paintRate = 0;
            paintchance = true;
        }

        public void Update(GameTime gameTime)
        {
            double timeleft = TimeManager.GetTimeleft();

            // A press counts only while a chance is open and no rate is held. It is scored once,
            // and then paintchance closes.
            if (GameInput.IsTiming() && paintchance && paintRate == 0.0f)
            {
                double val = 0;
                if (TimeManager.Day == TimeManager.DayState.Daytime || TimeManager.Day == TimeManager.DayState.Night)
                {
                    // In Daytime or Night only the last `second` units count, and val grows from 0
                    // to second as time runs out. With second at 3 and 0.5 left, val is 2.5.
                    if (timeleft <= second)
                    {
                        //val が second に近いほどパーフェクト
                        val = (second - timeleft);
                    }
                }
                else if (TimeManager.Day == TimeManager.DayState.InNight ||TimeManager.Day == TimeManager.DayState.InDaytime)
                {
                    // In the transition phases val equals second when timeleft equals
                    // ChangeTimeLength and falls to 0 at the window's lower edge.
                    if (timeleft >= GameRule.ChangeTimeLength - second)
                    {
                        val = timeleft - (GameRule.ChangeTimeLength - second );
                    }
                }

                // p runs from 0 to 1 and is squared, so p = 0.5 gives a quarter of paintSec. A
                // press outside both windows leaves val and paintRate at 0 but still uses up the
                // chance.
                double p = val / second;
                paintRate = (float)(p * p * paintSec);

                paintchance = false;
            }

            if (TimeManager.Day == TimeManager.DayState.Daytime || TimeManager.Day == TimeManager.DayState.Night)
            {
                // While a chance is open, a held rate is dropped once 10 minus the time left
                // reaches it; with paintRate 4, that happens when 6 remain.
                if (10.0f - TimeManager.GetTimeleft() >= paintRate && paintchance) { paintRate = 0; }
            }

            //3秒経過したら再度抽選できるようにする
            if (!paintchance)
            {
                // After a press, chanceSec counts real seconds and reopens the chance once it
                // passes 3. It resets to 0 on the next call with the chance open.
                chanceSec += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (chanceSec > 3.0f)
                {
                    paintchance = true;
                    return;
                }
            }
            else
            {
                chanceSec = 0.0f;
            }
        }

        public void UserDraw()
        {
            spriteBatch.Begin();
            // Rounds the remaining time up to a whole digit: with 2.3 left, second is 3, so
            // numbers[2] is drawn.
            int second = (int)TimeManager.GetTimeleft()+1;
            float alpha = 0.0f;
            //昼
            if (TimeManager.Day == TimeManager.DayState.Daytime && second <= 10 && second >= 4)
            {
                // The term (1 - second + timeleft) runs from 1 down to 0 within each digit, so
                // each digit fades out over its own unit. The squared factor makes earlier digits
                // stronger: the peak is 0.012 * 49 = 0.588 at 10 and 0.012 at 4.
                alpha = (float)(1 - second + TimeManager.GetTimeleft()) * 0.012f * ((second - 3) * (second - 3));
            }
            //夜
            else if (TimeManager.Day == TimeManager.DayState.Night && second <= 4 )
            {
                // At night the factor grows as the count falls instead, peaking at 0.015 * 16 =
                // 0.24 for the final digit 1.
                alpha = (float)(1 - second + TimeManager.GetTimeleft()) * 0.015f * ((5 - second) * (5 - second));
            }
            //ステージ切り替わりの画像
            if (TimeManager.Day == TimeManager.DayState.InDaytime || TimeManager.Day == TimeManager.DayState.InNight)
            {
                // Replaces any countdown alpha. The value is positive only while the fractional
                // part of the time left is above 0.5, and it reaches nearly 1, so the image blinks
                // once per unit.
                alpha = (float)(0.5f - second + TimeManager.GetTimeleft()) * 2f;
            }

            if (alpha > 0.0f)
            {
                if (TimeManager.Day == TimeManager.DayState.Daytime || TimeManager.Day == TimeManager.DayState.Night)
                {
                    // Only reached with second between 1 and 10, because outside those ranges
                    // alpha stays 0 in Daytime and Night.
                    spriteBatch.Draw(numbers[second - 1], TexState.rect_count, Color.White * alpha);
                }
                else
                {
                    // The transition image is skipped only when entering daytime with one day left
                    // before StageData.ClearDay.
                    if (StageData.ClearDay - TimeManager.DayCount != 1 || TimeManager.Day != TimeManager.DayState.InDaytime)
                    {
                        spriteBatch.Draw(eye, TexState.rect_count, Color.White * alpha);
                    }
                }
            }
            spriteBatch.End();
        }
    }
}
