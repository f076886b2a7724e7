using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace TagGame.Tests
{
    /// <summary>
    /// The real game from Startup, driven by key presses through its screens.
    /// </summary>
    public class GameFlowTests
    {
        static string SceneOf(object screen)
        {
            return GameDriver.Field(screen, "scene").ToString();
        }

        /// <summary>Presses Z (skip, decide) until the title waits for Start.</summary>
        static TitleScreen ToTitle(GameDriver game)
        {
            game.StepUntil(() => game.Find<TitleScreen>() != null);
            TitleScreen title = game.Find<TitleScreen>();
            game.StepUntil(() =>
            {
                if (SceneOf(title) == "MainTitle") return true;
                game.Press(Keys.Z);
                return false;
            });
            return title;
        }

        /// <summary>Title menu Start, then the select tile <paramref name="stage"/> (0 is the tutorial).</summary>
        static SelectScreen ToSelect(GameDriver game, int stage)
        {
            ToTitle(game);
            game.Press(Keys.Z);
            game.Press(Keys.Z);
            game.StepUntil(() => game.Find<SelectScreen>() != null);
            game.Step(30);
            for (int i = 0; i < stage; i++) game.Press(Keys.Right);
            return game.Find<SelectScreen>();
        }

        /// <summary>Plays the stage intro (Z cuts the banner short) until the clock runs.</summary>
        static void PlayIntro(GameDriver game, MainGameScreen screen)
        {
            game.StepUntil(() =>
            {
                if (SceneOf(screen) == "Main") return true;
                game.Press(Keys.Z);
                return false;
            });
        }

        /// <summary>Pause menu Retry, then the reloaded stage's intro.</summary>
        static void Retry(GameDriver game, MainGameScreen screen)
        {
            game.Press(Keys.Escape);
            game.Press(Keys.Down);
            game.Press(Keys.Down);
            game.Press(Keys.Z);
            game.StepUntil(() => SceneOf(screen) == "None");
            PlayIntro(game, screen);
        }

        static MainGameScreen ToStage(GameDriver game, int stage)
        {
            ToSelect(game, stage);
            game.Press(Keys.Z);
            game.StepUntil(() => game.Find<MainGameScreen>() != null);
            MainGameScreen screen = game.Find<MainGameScreen>();
            PlayIntro(game, screen);
            return screen;
        }

        [Fact]
        public void TitleStartLeadsToSelectTutorialVideoAndBack()
        {
            using (GameDriver game = new GameDriver())
            {
                ToSelect(game, 0);
                game.Press(Keys.Z);
                game.StepUntil(() => game.Find<VideoComponent>() != null);
                game.Press(Keys.Escape);
                game.StepUntil(() => game.Find<SelectScreen>() != null);
                Assert.Null(game.Find<VideoComponent>());
                Assert.Equal(0, GameRule.StageNumber);

                game.Step(30);
                game.Press(Keys.X);
                ToTitle(game);
                Assert.Null(game.Find<SelectScreen>());

                // A slide control made with the game alone pages four items at a time.
                SlideImage slide = new SlideImage(game.Game);
                for (int i = 0; i < 5; i++) slide.Add(null, null, new Rectangle(100 * i, 0, 50, 50));
                slide.CurrentIndex = 4;
                slide.InitializePosition();
                List<Rectangle> rects = (List<Rectangle>)GameDriver.Field(slide, "rects");
                Assert.True(rects[3].X < 0);
                Assert.Equal(400, rects[4].X);
            }
        }

        [Fact]
        public void StaffPlaysTheEndingThenQuitEndsTheProgram()
        {
            using (GameDriver game = new GameDriver())
            {
                TitleScreen first = ToTitle(game);
                // The staff picture's fade: a fade-out registered after a finished one is not
                // finished before it has run.
                Libraries.ImageFade staff = (Libraries.ImageFade)GameDriver.Field(first, "staffRoll");
                staff.RegistEffect(Libraries.ImageFade.FadeType.Out, TimeSpan.Zero);
                game.Step(2);
                Assert.True(staff.FinishFadeOut);
                staff.RegistEffect(Libraries.ImageFade.FadeType.Out, TimeSpan.FromSeconds(1));
                Assert.False(staff.FinishFadeOut);
                staff.Reset();

                game.Press(Keys.Z);
                game.Press(Keys.Down);
                game.Press(Keys.Z);
                game.StepUntil(() => game.Find<VideoComponent>() != null);
                Assert.Null(game.Find<TitleScreen>());

                // The ending plays to its end by itself, then a title without the demo follows.
                TitleScreen title = ToTitle(game);
                Assert.NotSame(first, title);
                Assert.False((bool)GameDriver.Field(title, "demo"));

                game.Press(Keys.Z);
                game.Press(Keys.Down);
                game.Press(Keys.Down);
                game.Press(Keys.Z);
                game.Step(2);
                Assert.True(GameRule.Exit);
            }
        }

        [Fact]
        public void StagePlaysDayIntoNightWithPauseHelpRetryAndBackToSelect()
        {
            using (GameDriver game = new GameDriver())
            {
                MainGameScreen screen = ToStage(game, 1);
                Assert.True(TimeManager.IsStart);
                Assert.Equal(4, ((EnemyManager)GameDriver.Field(screen, "enemy")).GetEnemyNum());

                // Pause, open help, close it with X, resume with Esc: the clock stands meanwhile.
                game.Press(Keys.Escape);
                Assert.Equal("Pause", SceneOf(screen));
                double left = TimeManager.GetTimeleft();
                game.Press(Keys.Down);
                game.Press(Keys.Z);
                HelpImage help = (HelpImage)GameDriver.Field(screen, "help");
                Assert.True(help.IsRun);
                game.Press(Keys.X);
                Assert.False(help.IsRun);
                game.Step(10);
                Assert.Equal(left, TimeManager.GetTimeleft());
                game.Press(Keys.Escape);
                Assert.Equal("Main", SceneOf(screen));

                game.StepUntil(() => TimeManager.Day == TimeManager.DayState.Night);

                // Retry reloads the stage in place and starts the clock again from the morning.
                Retry(game, screen);
                Assert.Same(screen, game.Find<MainGameScreen>());
                Assert.Equal(TimeManager.DayState.Daytime, TimeManager.Day);

                game.Press(Keys.Escape);
                for (int i = 0; i < 3; i++) game.Press(Keys.Down);
                game.Press(Keys.Z);
                game.StepUntil(() => game.Find<SelectScreen>() != null);
                Assert.Null(game.Find<MainGameScreen>());
            }
        }

        [Fact]
        public void RetryingAgainAndAgainReloadsTheStageEveryTime()
        {
            using (GameDriver game = new GameDriver())
            {
                MainGameScreen screen = ToStage(game, 1);
                // Each reload's thread adds and removes components while the game runs its frames.
                for (int i = 0; i < 10; i++)
                {
                    Retry(game, screen);
                }
                Assert.Equal(4, ((EnemyManager)GameDriver.Field(screen, "enemy")).GetEnemyNum());

                // A loading thread that ends between Update's look at loaded and its start of the
                // thread is not started again, and the flags it raised stand.
                GameDriver.SetField(screen, "loaded", false);
                ((Libraries.Fade)GameDriver.Field(screen, "fade")).Reset();
                game.Step();
                GameDriver.SetField(screen, "loaded", true);
                Assert.True((bool)GameDriver.Field(screen, "drawStart"));
                Assert.False(((LoadingWindow)GameDriver.Field(screen, "loadWindow")).Run);
                PlayIntro(game, screen);
            }
        }

        [Fact]
        public void AShotBallsEffectsLeaveTheGameOnceFinished()
        {
            using (GameDriver game = new GameDriver())
            {
                ToStage(game, 1);
                // The flying ball leaves an effect every frame; each ends at its first update.
                game.Press(Keys.Z);
                game.StepUntil(() => game.Find<BishamonComponent>() != null);
                game.Step(60);
                Assert.Null(game.Find<BishamonComponent>());

                // A manager destroyed and then created again makes effects as before.
                Fenvarex.BMManager manager = new Fenvarex.BMManager(game.Game.GraphicsDevice, game.Game.Content, "BM/data", 2 * 1024 * 1024, false);
                manager.Destroy();
                manager.Create(game.Game.GraphicsDevice, game.Game.Content, "BM/data", 2 * 1024 * 1024, false);
                Assert.NotNull(manager.CreateEffect("ball"));
            }
        }

        [Fact]
        public void CaughtAtNightIsGameOverAndItsMenuLeadsToTheTitle()
        {
            using (GameDriver game = new GameDriver())
            {
                MainGameScreen screen = ToStage(game, 1);
                // The player stands at the start; the enemies find and reach it in the night.
                game.StepUntil(() => SceneOf(screen) == "Gameover");
                Assert.Equal(TimeManager.DayState.Night, TimeManager.Day);
                Assert.False(((Player)GameDriver.Field(screen, "player")).PState.live);

                PauseSelectImage menu = (PauseSelectImage)GameDriver.Field(screen, "gameover");
                game.StepUntil(() => menu.Enable);
                game.Press(Keys.Down);
                game.Press(Keys.Down);
                game.Press(Keys.Z);
                ToTitle(game);
                Assert.Null(game.Find<MainGameScreen>());
            }
        }

        [Fact]
        public void SurvivingTheClearDaysClearsTheStageAndNextStageLoads()
        {
            using (GameDriver game = new GameDriver())
            {
                MainGameScreen screen = ToStage(game, 1);
                // No enemy is left to catch the player (the clear's own removal of them).
                ((EnemyManager)GameDriver.Field(screen, "enemy")).BomberAllEnemy();
                game.StepUntil(() => SceneOf(screen) == "Clear");
                Assert.Equal(StageData.ClearDay, TimeManager.DayCount);

                PauseSelectImage menu = (PauseSelectImage)GameDriver.Field(screen, "clear");
                game.StepUntil(() => menu.Enable);
                game.Press(Keys.Z);
                game.StepUntil(() => SceneOf(screen) == "None");
                PlayIntro(game, screen);
                Assert.Equal(2, GameRule.StageNumber);
                Assert.Equal(2, StageData.StageNumber);
                Assert.Equal(4, ((EnemyManager)GameDriver.Field(screen, "enemy")).GetEnemyNum());
            }
        }

        [Fact]
        public void ClearingTheLastStagePlaysTheEndingThenTheTitle()
        {
            using (GameDriver game = new GameDriver())
            {
                // The tiles wrap: one step left of the tutorial is stage 10.
                ToSelect(game, 0);
                game.Press(Keys.Left);
                game.Press(Keys.Z);
                game.StepUntil(() => game.Find<MainGameScreen>() != null);
                MainGameScreen screen = game.Find<MainGameScreen>();
                PlayIntro(game, screen);
                Assert.Equal(10, GameRule.StageNumber);

                ((EnemyManager)GameDriver.Field(screen, "enemy")).BomberAllEnemy();
                game.StepUntil(() => SceneOf(screen) == "Clear2", 20000);
                game.StepUntil(() => game.Find<VideoComponent>() != null);
                Assert.Null(game.Find<MainGameScreen>());
                ToTitle(game);
            }
        }
    }
}
