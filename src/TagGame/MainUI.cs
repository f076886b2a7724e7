/*
 * Draws the in-play HUD as a game component: a rotating day/night clock dial, two-digit counters
 * for eggs and enemies, a days-left counter, a screen-filling eye flash and window when an enemy
 * is found at night, find markers, a paint gauge and button marks. LoadContent loads the textures,
 * creates the sprite batch and the FindMarker, then calls Initialize to reset the animation state.
 * Each frame, Update advances the animations from the counts it is given and from TimeManager's
 * phase. UserDraw then reads that state and cross-fades day and night texture layers by the
 * current transition rate. UserDraw also resets the blink counter dayFrame, which Update advances.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace TagGame
{
    /// <summary>
    /// HUD component whose animation state lives in plain fields; Update writes them and UserDraw
    /// reads them within the same frame.
    /// </summary>
    class MainUI : DrawableGameComponent
    {
        Texture2D timeCircle;
        Texture2D enemyLeft;
        Texture2D enemyLeft2;
        /// <summary>
        /// Each digit array holds ten textures indexed by digit value, so every two-digit display
        /// covers 0 to 99.
        /// </summary>
        Texture2D[] days;
        Texture2D[] enemys;
        /// <summary>
        /// Night-style digits; each is drawn over the matching entry of enemys at nightAlpha, so
        /// the two sets cross-fade with the time of day.
        /// </summary>
        Texture2D[] enemysN;
        /// <summary>
        /// Indexed by findEnemyKind - 1, so enemy kinds 1 to 3 pick one of the three textures.
        /// </summary>
        Texture2D[] findEye;
        Texture2D findWindow;

        /// <summary>
        /// Raises findEyeScale from 1 to about 1.5 in roughly 20 night updates.
        /// </summary>
        const float findEyeSpeed = 1f / 40f;
        /// <summary>
        /// Brings findWindowAlpha from 0 up to its 0.8 ceiling in about 30 updates, and fades it
        /// out at the same rate.
        /// </summary>
        const float findWindowSpeed = 4f / 150f;
        /// <summary>
        /// A count pulse adds this twice on the update where the count rises (1 to 1.03). It then
        /// adds it once per update, so the scale passes 2 and snaps back to 1 after about 66
        /// updates.
        /// </summary>
        const float ScaleSpeed = 0.015f;
        float findEyeScale;
        float findWindowAlpha;
        /// <summary>
        /// 0 means no eye is shown; a nonzero value is latched so the eye keeps one texture while
        /// its animation runs.
        /// </summary>
        int findEnemyKind;

        Texture2D target;
        Texture2D targetN;
        Texture2D target2;
        Texture2D target2N;
        Texture2D markA;
        Texture2D markLB;
        Texture2D markRB;

        Texture2D markShot;
        Texture2D markTarget;
        Texture2D markCamera;

        Texture2D paintEye;
        Texture2D paintEyeD;

        int enemyNum;
        int eggNum;
        /// <summary>
        /// 1 at rest; above 1 only while a pulse for a rising enemy count is under way.
        /// </summary>
        float enemyNumScale;
        float eggNumScale;


        SpriteBatch spriteBatch;
        FindMarker findMarker;
        Texture2D findMarkTex;
        /// <summary>
        /// Advanced by 5 per update while the last-day blink applies, and wrapped back to 0 by
        /// UserDraw once it passes 20.
        /// </summary>
        int dayFrame = 0;


        public MainUI(Game game)
            : base(game)
        {
        }
        /// <summary>
        /// Resets every animation to rest. It calls findMarker.Reset, so findMarker must already
        /// exist; LoadContent creates it just before calling this.
        /// </summary>
        public void Initialize()
        {
            findEyeScale = 1;
            findWindowAlpha = 0;
            findEnemyKind = 0;
            enemyNum = 0;
            eggNum = 0;
            enemyNumScale = 1;
            eggNumScale = 1;
            findMarker.Reset();
            dayFrame = 0;
        }

        /// <summary>
        /// The null checks make a second call do nothing, since both references are cleared on the
        /// first.
        /// </summary>
        public void Dispose()
        {
            if (spriteBatch != null)
            {
                spriteBatch.Dispose();
                spriteBatch = null;
            }
            if (findMarker != null)
            {
                findMarker.Reset();
                findMarker = null;
            }
        }

        protected override void LoadContent()
        {
            timeCircle = Game.Content.Load<Texture2D>(@"Image\UI\playing_time");
            enemyLeft = Game.Content.Load<Texture2D>(@"Image\UI\playing_days01");
            enemyLeft2 = Game.Content.Load<Texture2D>(@"Image\UI\playing_days02");
            // Digit textures are loaded by appending 0 to 9 to a base asset name; the enemys set
            // adds an "a" suffix.
            days = new Texture2D[10];
            for(int i=0;i<days.Length;++i)
            {
                days[i] = Game.Content.Load<Texture2D>(@"Image\UI\target_number_" + i.ToString());
            }
            enemys = new Texture2D[10];
            for (int i = 0; i < enemys.Length; ++i)
            {
                enemys[i] = Game.Content.Load<Texture2D>(@"Image\UI\playing_enemy_number_" + i.ToString()+"a");
            }
            enemysN = new Texture2D[10];
            for (int i = 0; i < enemysN.Length; ++i)
            {
                enemysN[i] = Game.Content.Load<Texture2D>(@"Image\UI\playing_enemy_number_" + i.ToString());
            }

            findEye = new Texture2D[3];
            findEye[0] = Game.Content.Load<Texture2D>(@"Image\UI\EYEG");
            findEye[1] = Game.Content.Load<Texture2D>(@"Image\UI\EYEB");
            findEye[2] = Game.Content.Load<Texture2D>(@"Image\UI\EYER");

            findWindow = Game.Content.Load<Texture2D>(@"Image\UI\find_window");

            target = Game.Content.Load<Texture2D>(@"Image\UI\target_02e");
            targetN = Game.Content.Load<Texture2D>(@"Image\UI\target_02b");

            target2 = Game.Content.Load<Texture2D>(@"Image\UI\target_03e");
            target2N = Game.Content.Load<Texture2D>(@"Image\UI\target_03b");

            markA = Game.Content.Load<Texture2D>(@"Image\UI\playing_mark_A");
            markLB = Game.Content.Load<Texture2D>(@"Image\UI\playing_mark_LB");
            markRB = Game.Content.Load<Texture2D>(@"Image\UI\playing_mark_RB");

            markShot = Game.Content.Load<Texture2D>(@"Image\UI\playing_mark_3");
            markTarget = Game.Content.Load<Texture2D>(@"Image\UI\playing_mark_2");
            markCamera = Game.Content.Load<Texture2D>(@"Image\UI\playing_mark_1");

            findMarkTex = Game.Content.Load<Texture2D>(@"Image\UI\finding");

            // paintEye loads the same asset as markTarget and is shown as the fill of the paint
            // gauge.
            paintEye = Game.Content.Load<Texture2D>(@"Image\UI\playing_mark_2");
            paintEyeD = Game.Content.Load<Texture2D>(@"Image\UI\playing_mark_4");

            spriteBatch = new SpriteBatch(GraphicsDevice);
            findMarker = new FindMarker();
            // Must follow the FindMarker construction above, because Initialize resets it.
            Initialize();
            base.LoadContent();
        }

        /// <summary>
        /// Must run before UserDraw in each frame. findEnemy is 0 when no enemy is found, otherwise
        /// a kind from 1 to 3. The counts drive the pulses, and the player pose and states feed the
        /// find markers.
        /// </summary>
        public void Update(int findEnemy,int enemyNum,int eggNum,Vector3 playerPos,float angle, List<State> findEnemyState)
        {
            // The eye and window only build up at night; in any other phase, or with nothing
            // found, both return to rest.
            if (findEnemy!=0&& TimeManager.Day == TimeManager.DayState.Night)
            {
                // Keeps the first kind seen, so a different nonzero kind arriving mid-animation
                // does not swap the eye texture.
                if (findEnemyKind == 0)
                {
                    findEnemyKind = findEnemy;
                }
                if (findEyeScale < 1.5f)
                {
                    findEyeScale += findEyeSpeed;
                }
                if (findWindowAlpha < 0.8f)
                {
                    findWindowAlpha += findWindowSpeed;
                }
            }
            else
            {
                findEyeScale = 1;
                // Outside the build-up the kind simply follows the input, which is 0 once nothing
                // is found.
                findEnemyKind = findEnemy;
                if (findWindowAlpha > 0)
                {
                    findWindowAlpha -= findWindowSpeed;
                }
            }
            // A rise in the count starts a pulse by lifting the scale above 1. A drop or no change
            // leaves the scale alone, but the new count is still stored.
            if(this.enemyNum<enemyNum)
            {
                enemyNumScale += ScaleSpeed;
            }
            this.enemyNum = enemyNum;
            // Once above 1 the scale keeps growing each update until it passes 2, then returns to
            // rest. A new rise during a pulse only adds one extra step.
            if (enemyNumScale > 1)
            {
                enemyNumScale += ScaleSpeed;
                if (enemyNumScale > 2)
                {
                    enemyNumScale = 1;
                }
            }

            // Same pulse logic as the enemy count, applied to the egg count.
            if (this.eggNum < eggNum)
            {
                eggNumScale += ScaleSpeed;
            }
            this.eggNum = eggNum;
            if (eggNumScale > 1)
            {
                eggNumScale += ScaleSpeed;
                if (eggNumScale > 2)
                {
                    eggNumScale = 1;
                }
            }


            // Markers are rebuilt from scratch every night frame, so only currently found enemies
            // get a mark; entering daytime clears them.
            if (TimeManager.Day == TimeManager.DayState.Night)
            {
                findMarker.Reset();
                findMarker.Update(playerPos, angle, findEnemyState);
            }
            else if (TimeManager.Day == TimeManager.DayState.InDaytime)
            {
                findMarker.Reset();
            }

            // Same condition UserDraw uses for the blink: during the daytime transition with one
            // day left after the decrement.
            if (TimeManager.Day == TimeManager.DayState.InDaytime && StageData.ClearDay - TimeManager.DayCount - 1 == 1)
            {
                dayFrame += 5;
            }
        }
        /// <summary>
        /// Draws the whole HUD in one sprite batch from the state Update left. paintRate above 0
        /// shows the gauge fill, and paintChance false dims the RB mark to 0.2 of its 0.65 opacity.
        /// </summary>
        public void UserDraw(float paintRate,bool paintChance)
        {
            spriteBatch.Begin();
            float RotateAngle = 0;
            float nightAlpha = 0;
            float dayAlpha = 1;
            // Progress through the current transition, taken as rising from 0 to 1; it is used
            // squared for rotation and linearly for the fades.
            float InRate = TimeManager.GetTimeRate();

            // Full night turns the dial half a turn and shows night layers fully, while dayAlpha
            // dims day-only marks to 0.2.
            if (TimeManager.Day == TimeManager.DayState.Night)
            {
                RotateAngle = 180;
                nightAlpha = 1;
                dayAlpha = 0.2f;

            }
            else if (TimeManager.Day == TimeManager.DayState.InNight)
            {
                // The squared rate starts the turn slowly, e.g. InRate 0.5 gives 45 degrees.
                RotateAngle = 180 * InRate * InRate;
                nightAlpha = InRate;
                dayAlpha = 1 - 0.8f * InRate;
            }
            else if (TimeManager.Day == TimeManager.DayState.InDaytime)
            {
                // Continues from 180 up to 360 degrees, bringing the dial back to its daytime pose
                // as night layers fade out.
                RotateAngle = 180 + 180 * InRate * InRate;
                nightAlpha = 1 - InRate;
                dayAlpha = 0.2f + 0.8f * InRate;
            }

            spriteBatch.Draw(enemyLeft, TexState.rect_left2, Color.White);
            spriteBatch.Draw(enemyLeft2, TexState.rect_left2, Color.White * nightAlpha);

            int posX = TexState.rect_left2.X + 340;
            int posX2 = TexState.rect_left2.X + 310;
            int posY = TexState.rect_left2.Y + 17;
            // Splits the count into two digit textures; a count outside 0 to 99 has no matching
            // texture.
            int onesDigit = eggNum % 10;
            int tensDigit = eggNum / 10;
            int sizeX = (int)(TexState.vec_targetNum.X * eggNumScale);
            int sizeY = (int)(TexState.vec_targetNum.Y * eggNumScale);
            // Centres the enlarged overlay on the base digit. For example, a width of 30 at scale
            // 1.5 gives sizeX 45 and posSubX -7, since C# integer division truncates -15/2.
            int posSubX = (TexState.vec_targetNum.X - sizeX) / 2;
            int posSubY = (TexState.vec_targetNum.Y - sizeY) / 2;
            // Overlay opacity falls from 1 to 0 as the pulse scale grows from 1 to 2.
            float Alpha = 2 - eggNumScale;

            // At rest Alpha is 1, so this sine factor is a fixed constant. During a pulse it
            // changes with Alpha, making the base digits flicker under the growing overlay.
            spriteBatch.Draw(enemys[onesDigit], new Rectangle(posX, posY, TexState.vec_targetNum.X, TexState.vec_targetNum.Y), Color.White * (float)Math.Sin(Alpha * 200 / Math.PI * 2));
            spriteBatch.Draw(enemys[tensDigit], new Rectangle(posX2, posY, TexState.vec_targetNum.X, TexState.vec_targetNum.Y), Color.White * (float)Math.Sin(Alpha * 200 / Math.PI * 2));
            spriteBatch.Draw(enemysN[onesDigit], new Rectangle(posX, posY, TexState.vec_targetNum.X, TexState.vec_targetNum.Y), Color.White * nightAlpha  * (float)Math.Sin(Alpha * 200 / Math.PI * 2));
            spriteBatch.Draw(enemysN[tensDigit], new Rectangle(posX2, posY, TexState.vec_targetNum.X, TexState.vec_targetNum.Y), Color.White * nightAlpha * (float)Math.Sin(Alpha * 200 / Math.PI * 2));

            // The enlarged, fading copy of the digits is drawn only while a pulse is running.
            if (eggNumScale > 1)
            {
                spriteBatch.Draw(enemys[onesDigit], new Rectangle(posX + posSubX, posY + posSubY, sizeX, sizeY), Color.White * Alpha);
                spriteBatch.Draw(enemys[tensDigit], new Rectangle(posX2 + posSubX, posY + posSubY, sizeX, sizeY), Color.White * Alpha);
                spriteBatch.Draw(enemysN[onesDigit], new Rectangle(posX + posSubX, posY + posSubY, sizeX, sizeY), Color.White *nightAlpha* Alpha);
                spriteBatch.Draw(enemysN[tensDigit], new Rectangle(posX2 + posSubX, posY + posSubY, sizeX, sizeY), Color.White *nightAlpha* Alpha);
            }

            // Enemy counter, laid out further left in the same panel with the same pulse drawing
            // as the egg counter.
            posX = TexState.rect_left2.X + 172;
            posX2 = TexState.rect_left2.X + 142;
            posY = TexState.rect_left2.Y + 17;
            onesDigit = enemyNum % 10;
            tensDigit = enemyNum / 10;
            sizeX = (int)(TexState.vec_targetNum.X * enemyNumScale);
            sizeY = (int)(TexState.vec_targetNum.Y * enemyNumScale);
            posSubX = (TexState.vec_targetNum.X - sizeX) / 2;
            posSubY = (TexState.vec_targetNum.Y - sizeY) / 2;
            Alpha = 2 - enemyNumScale;

            spriteBatch.Draw(enemys[onesDigit], new Rectangle(posX, posY, TexState.vec_targetNum.X, TexState.vec_targetNum.Y), Color.White * (float)Math.Sin(Alpha * 200 / Math.PI * 2));
            spriteBatch.Draw(enemys[tensDigit], new Rectangle(posX2, posY, TexState.vec_targetNum.X, TexState.vec_targetNum.Y), Color.White * (float)Math.Sin(Alpha * 200 / Math.PI * 2));
            spriteBatch.Draw(enemysN[onesDigit], new Rectangle(posX, posY, TexState.vec_targetNum.X, TexState.vec_targetNum.Y), Color.White * nightAlpha * (float)Math.Sin(Alpha * 200 / Math.PI * 2));
            spriteBatch.Draw(enemysN[tensDigit], new Rectangle(posX2, posY, TexState.vec_targetNum.X, TexState.vec_targetNum.Y), Color.White * nightAlpha * (float)Math.Sin(Alpha * 200 / Math.PI * 2));

            if (enemyNumScale > 1)
            {
                spriteBatch.Draw(enemys[onesDigit], new Rectangle(posX + posSubX, posY + posSubY, sizeX, sizeY), Color.White * Alpha );
                spriteBatch.Draw(enemys[tensDigit], new Rectangle(posX2 + posSubX, posY + posSubY, sizeX, sizeY), Color.White * Alpha );
                spriteBatch.Draw(enemysN[onesDigit], new Rectangle(posX + posSubX, posY + posSubY, sizeX, sizeY), Color.White *nightAlpha* Alpha);
                spriteBatch.Draw(enemysN[tensDigit], new Rectangle(posX2 + posSubX, posY + posSubY, sizeX, sizeY), Color.White *nightAlpha* Alpha);
            }

            // Drop shadow: the dial drawn in black at a fixed offset and never rotated, so it
            // stays put while the dial turns.
            spriteBatch.Draw(timeCircle,
        new Rectangle(TexState.rect_circle.X + TexState.vec_shadow.X,
            TexState.rect_circle.Y + TexState.vec_shadow.Y,
            TexState.rect_circle.Width, TexState.rect_circle.Height),
        null,
        Color.Black, 0,
        new Vector2(timeCircle.Width / 2, timeCircle.Height / 2),
        SpriteEffects.None, 0);

            // Rotating about the texture centre keeps the dial in place while it turns by
            // RotateAngle.
            spriteBatch.Draw(timeCircle,
                TexState.rect_circle,
                null,
                Color.White, MathHelper.ToRadians(RotateAngle),
                new Vector2(timeCircle.Width / 2, timeCircle.Height / 2),
                SpriteEffects.None, 0);



            if (findWindowAlpha > 0)
            {
                spriteBatch.Draw(findWindow, TexState.rect_op, Color.White * findWindowAlpha);
            }


            // Eye alpha rises with the scale up to 0.4, then falls to 0. For example, scale 1.45
            // gives (0.5 - 0.45) * 4 = 0.2. At rest (scale 1) nothing is drawn.
            if (findEyeScale > 1 && findEyeScale <= 1.5f)
            {
                float findAlpha = findEyeScale - 1;
                if(findAlpha>=0.4f){
                    findAlpha=(0.5f-findAlpha)*4;
                }
                // The rectangle grows from the screen size by findEyeScale and stays centred,
                // because the negative overhang is split evenly on both sides.
                spriteBatch.Draw(findEye[findEnemyKind - 1],
                    new Rectangle((int)(GameRule.WindowWidth - GameRule.WindowWidth * findEyeScale)/2,
                        (int)(GameRule.WindowHeight - GameRule.WindowHeight * findEyeScale)/2,
                        (int)(GameRule.WindowWidth * findEyeScale),
                        (int)(GameRule.WindowHeight * findEyeScale)),
                    Color.White * findAlpha);
            }

            // Days still left before the stage's clear day.
            int dayNum = StageData.ClearDay - TimeManager.DayCount;
            float dayOpac = 1;
            if (TimeManager.Day == TimeManager.DayState.InDaytime)
            {
                // During the daytime transition the count already shows one day fewer.
                dayNum--;
                if (dayNum == 1)//残りDayが１なら点滅
                {
                    // With dayFrame advancing 5 per update, values 0 to 10 show the counter and 15
                    // and 20 hide it; 25 wraps to 0, giving a blink cycle of about five updates.
                    if (dayFrame > 20)
                    {
                        dayFrame = 0;
                    }
                    else if (dayFrame > 10)
                    {
                        dayOpac = 0;
                    }
                }
            }
            // dayOpac hides the whole days panel, frame and digits, on the blink's off frames.
            spriteBatch.Draw(target2, TexState.rect_timeLeft, Color.White * dayOpac);
            spriteBatch.Draw(target2N, TexState.rect_timeLeft, Color.White * nightAlpha * dayOpac);
            spriteBatch.Draw(enemys[dayNum % 10], new Rectangle(TexState.rect_timeLeft.X + 163, TexState.rect_timeLeft.Y + 20, TexState.vec_targetNum2.X, TexState.vec_targetNum2.Y), Color.White * dayOpac);
            spriteBatch.Draw(enemys[dayNum / 10], new Rectangle(TexState.rect_timeLeft.X + 125, TexState.rect_timeLeft.Y + 20, TexState.vec_targetNum2.X, TexState.vec_targetNum2.Y), Color.White * dayOpac);
            spriteBatch.Draw(enemysN[dayNum % 10], new Rectangle(TexState.rect_timeLeft.X + 163, TexState.rect_timeLeft.Y + 20, TexState.vec_targetNum2.X, TexState.vec_targetNum2.Y), Color.White * nightAlpha * dayOpac);
            spriteBatch.Draw(enemysN[dayNum / 10], new Rectangle(TexState.rect_timeLeft.X + 125, TexState.rect_timeLeft.Y + 20, TexState.vec_targetNum2.X, TexState.vec_targetNum2.Y), Color.White * nightAlpha * dayOpac);


            // Markers are drawn only in full night, which matches when Update fills them.
            if (TimeManager.Day == TimeManager.DayState.Night)
            {
                foreach (var mark in findMarker.GetMark())
                {
                    Rectangle r1;
                    r1.X = (int)mark.Position.X;
                    r1.Y = (int)mark.Position.Y;
                    r1.Width = (int)(TexState.vec_findMark.X * mark.Scale);
                    r1.Height = (int)(TexState.vec_findMark.Y * mark.Scale);
                    // The origin at the texture centre puts mark.Position at the marker's centre,
                    // with rotation in degrees converted here.
                    spriteBatch.Draw(findMarkTex, r1, null, Color.White * mark.Alpha, MathHelper.ToRadians(mark.Rotate), new Vector2(findMarkTex.Width / 2, findMarkTex.Height / 2), SpriteEffects.None, 0);
                }
            }


            // Empty gauge background, drawn every frame; the fill is layered on top.
            spriteBatch.Draw(paintEyeD, TexState.rect_PaintEye, Color.White);
            if (paintRate > 0)
            {
                float Scale = 0;
                // Scale is the fraction of the gauge left empty: 0 draws the fill in full, and 1
                // or more draws none.
                float time = 10 - paintRate;
                // In steady day or night the empty share follows the time left against time, over
                // BonusSec. During transitions it uses the formula below instead.
                if (TimeManager.Day == TimeManager.DayState.Night || TimeManager.Day == TimeManager.DayState.Daytime)
                {
                    Scale = 1 - (float)(TimeManager.GetTimeleft() - time) / GameRule.BonusSec;
                }
                else
                {
                    Scale = 1 - (float)((1 - TimeManager.GetTimeleft()) * (paintRate / GameRule.BonusSec));
                }
                // A negative Scale skips the fill entirely.
                if (Scale >= 0)
                {
                    Rectangle r1 = new Rectangle(TexState.rect_PaintEye.X,
                        TexState.rect_PaintEye.Y + (int)(TexState.rect_PaintEye.Height * Scale),
                        TexState.rect_PaintEye.Width, TexState.rect_PaintEye.Height);
                    // Destination and source are shifted down by the same fraction, so the texture
                    // rows above 128 * Scale are cut off. The rest stays aligned with the
                    // background. For example, Scale 0.25 hides the top quarter.
                    Rectangle r2 = new Rectangle(0, (int)(128 * Scale), 256, 128);
                    spriteBatch.Draw(paintEye, r1, r2, Color.White);
                }
            }

            float opc = 1;
            // The RB mark drops to 0.2 of its opacity when no paint chance is available.
            if (!paintChance)
            {
                opc = 0.2f;
            }

            // The shot and A marks fade with dayAlpha, dimming to 0.2 of their opacity at night.
            spriteBatch.Draw(markShot, TexState.rect_mark3, Color.White *dayAlpha);
            spriteBatch.Draw(markRB, TexState.rect_markRB, Color.White * 0.65f*opc);
            spriteBatch.Draw(markA, TexState.rect_markA, Color.White * 0.65f * dayAlpha);

            spriteBatch.End();
        }
    }
}
