/*
 * Runs EnemyManager through whole days and nights on stage 1 inside a small Game that sets up
 * sound and the effect manager, stepping frames and the game clock by hand. Start resets the
 * shared statics, builds the game and steps it once before the manager is made. Frame updates the
 * enemies, steps the game and moves TimeManager on by 1/60 s, while NextPhase and ToMidnight jump
 * the clock ahead. Private members of single enemies are reached through reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using TagGame;
using Xunit;

namespace TagGame.Tests
{
    /// <summary>
    /// EnemyManager on stage 1 (Stage1.txt: one green, one red, two blue, at most two of each),
    /// with the real enemy classes, their models and the clock driven by hand.
    /// </summary>
    public class EnemyManagerTests
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        /// <summary>What Startup sets up for the enemies: sound and the effect manager.</summary>
        class EnemyGame : Game
        {
            public EnemyGame()
            {
                new GraphicsDeviceManager(this);
                Content.RootDirectory = "Content";
            }

            protected override void Initialize()
            {
                // Disposing an earlier test's Game shuts OpenAL down for the whole process, so it
                // is started again before SoundManager uses it.
                GameDriver.EnsureAudio();
                Libraries.SoundManager.Initialize(@"Content\Sound", "TagGame");
                // EnemyManager and ItemBallManager are handed this through Startup.bManager, so it
                // must exist before either of them is built.
                Startup.bManager = new Fenvarex.BMManager(GraphicsDevice, Content, "BM/data", 2 * 1024 * 1024, false);
                base.Initialize();
            }

            protected override void Dispose(bool disposing)
            {
                Libraries.SoundManager.Dispose();
                base.Dispose(disposing);
            }

            /// <summary>One full 1/60 s frame without waiting for it.</summary>
            public void Step()
            {
                // Setting the accumulated time to a full target step makes RunOneFrame update at
                // once instead of waiting on the wall clock.
                typeof(Game).GetField("_accumulatedElapsedTime", Any).SetValue(this, TargetElapsedTime);
                RunOneFrame();
            }
        }

        EnemyGame game;
        EnemyManager enemy;
        State player;

        void Start()
        {
            GameDriver.TakeUiThread();
            // The statics are reset so that each test sees stage 1 from its start, whatever
            // earlier tests left behind.
            GameRule.Error = false;
            TimeManager.Initialize();
            TimeManager.Start();
            StageData.Initialize(1);
            FieldManager.Reset();
            FieldManager.Initialize(1);
            game = new EnemyGame();
            // The first frame runs Initialize, which creates Startup.bManager; the manager on the
            // next line needs it, so this step must come first.
            game.Step();
            enemy = new EnemyManager(game, Startup.bManager);
            player.Initialize();
            player.Position = StageData.PlayerFirstPos;
            player.Radius = 50;
        }

        /// <summary>One frame of the Main scene, as MainGameScreen runs it, clock included.</summary>
        void Frame()
        {
            // Enemy logic runs first, then the enemy states, then their models, and only then the
            // game step.
            enemy.Update(player, 0, 0);
            enemy.UpdateEnemyState();
            enemy.UpdateModel();
            game.Step();
            // The clock moves only after the frame, so each frame sees the time the previous one
            // left.
            Pass(1.0 / 60);
        }

        static void Pass(double seconds)
        {
            TimeManager.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds)), false);
        }

        /// <summary>Jumps to the next phase (dusk, night, dawn, day) and runs one frame in it.</summary>
        void NextPhase(TimeManager.DayState until)
        {
            do
            {
                // Passing the time left plus 0.01 s ends the current phase. Starting from daytime,
                // reaching Night takes two turns: dusk, then night.
                Pass(TimeManager.GetTimeleft() + 0.01);
                Frame();
            } while (TimeManager.Day != until);
        }

        void ToNight() { NextPhase(TimeManager.DayState.Night); }

        void ToNextDay() { NextPhase(TimeManager.DayState.Daytime); }

        /// <summary>
        /// Call this right after nightfall, when about GameRule.NightLength (N) is left. Passing
        /// that time minus N/2, plus 0.01, leaves N/2 − 0.01, which is just past midnight.
        /// </summary>
        void ToMidnight()
        {
            Pass(TimeManager.GetTimeleft() - GameRule.NightLength / 2 + 0.01);
            Frame();
        }

        int EnemyModels()
        {
            // This is counted to check that models come and go with the enemies.
            return game.Components.OfType<Models.SkinnedModelGameComponent>().Count();
        }

        [Fact]
        public void StageStartsWithTheEnemiesItsFileNamesAndRetryRebuildsThem()
        {
            Start();
            using (game)
            {
                // These are the stage file's start cells for each kind, flattened: one green, one
                // red and two blue make 4.
                Vector3[] cells = StageData.EnemyFirstPos.SelectMany(p => p).ToArray();
                Assert.Equal(4, cells.Length);
                // The states come in the same order in which the stage file lists the cells.
                Assert.Equal(cells, enemy.GetEnemyState().Select(s => s.Position));
                Assert.Equal(4, enemy.GetEnemyNum());
                Assert.Equal(0, enemy.GetEnemyEggNum());
                Assert.Equal(4, EnemyModels());

                Frame();
                // This is a retry: after one frame the manager is built again, and every enemy is
                // back on its start cell.
                enemy.Initialize(game, Startup.bManager);
                Assert.Equal(cells, enemy.GetEnemyState().Select(s => s.Position));
                // The count is still 4, not 8, so no model from the first set stays in the game.
                Assert.Equal(4, EnemyModels());
                enemy.Dispose();
            }
        }

        [Fact]
        public void EnemiesFreezeByDayAndChaseThePlayerByNight()
        {
            Start();
            using (game)
            {
                Vector3[] start = enemy.GetEnemyState().Select(s => s.Position).ToArray();
                for (int i = 0; i < 120; i++) Frame();
                // Only X and Z are compared; height is left out.
                Assert.Equal(start.Select(p => new Vector2(p.X, p.Z)),
                    enemy.GetEnemyState().Select(s => new Vector2(s.Position.X, s.Position.Z)));
                Assert.Equal(0, enemy.GetFindState());

                // Red (9,2) and blue (2,5) see the player at (2,2) along open rows.
                ToNight();
                for (int i = 0; i < 300 && enemy.GetFindState() == 0; i++) Frame();
                Assert.InRange(enemy.GetFindState(), 1, 3);
                Assert.NotEmpty(enemy.GetFindEnemy());
                Assert.NotEqual(start.Select(p => new Vector2(p.X, p.Z)),
                    enemy.GetEnemyState().Select(s => new Vector2(s.Position.X, s.Position.Z)));
                enemy.Dispose();
            }
        }

        [Fact]
        public void AGreenEnemyLaysAnEggAtMidnightAndABallDestroysIt()
        {
            Start();
            using (game)
            {
                ToNight();
                Assert.Equal(0, enemy.GetEnemyEggNum());
                ToMidnight();
                // The green enemy's egg appears once midnight passes, yet the enemy count stays 4,
                // so eggs are counted apart from enemies.
                Assert.Equal(1, enemy.GetEnemyEggNum());
                Assert.Equal(4, enemy.GetEnemyNum());

                ToNextDay();
                State egg = enemy.GetEnemyState().Single(s => s.Egg);
                ItemBallManager balls = new ItemBallManager(game, Startup.bManager, StageData.BallNum);
                // This is counted before firing. The ball adds one model, and losing both the egg
                // and the ball takes away two, which leaves models − 1.
                int models = game.Components.OfType<Models.ModelGameComponent>().Count();
                // The ball starts on the egg with no velocity, so the hit check below finds it.
                balls.Fire(game, egg.Position, Vector3.Zero, 2, State.BuffEffect.Sonar);
                enemy.Update(player, 0, 0);
                balls.CheckHit(enemy.GetEnemyState());
                enemy.UpdateEnemyState();
                Assert.Equal(0, enemy.GetEnemyEggNum());
                Assert.Equal(4, enemy.GetEnemyNum());
                Assert.Equal(4, EnemyModels());
                // The egg and the ball are gone, and so are both their models.
                Assert.Equal(models - 1, game.Components.OfType<Models.ModelGameComponent>().Count());
                balls.Dispose();
                enemy.Dispose();
            }
        }

        [Fact]
        public void EggsHatchAndEnemiesEvolveAtNightfallUntilTheirFinalForm()
        {
            Start();
            using (game)
            {
                // Radius tells the form: green 50 -> 120 -> 200, red 50 -> 80 -> 100.
                Func<int, float> radius = i => enemy.GetEnemyState()[i].Radius;
                ToNight();
                ToMidnight();
                // Index 4 is the egg laid at midnight, after the four enemies, and it has radius
                // 150.
                Assert.Equal(new float[] { 50, 50, 150 }, new[] { radius(0), radius(1), radius(4) });

                ToNextDay();
                ToNight();   // day 1: the first forms evolve, the day-0 egg is not due yet
                Assert.Equal(new float[] { 120, 80 }, new[] { radius(0), radius(1) });
                Assert.Equal(1, enemy.GetEnemyEggNum());

                ToNextDay();
                ToNight();   // day 2: second forms evolve, the egg hatches into a green first form
                // The hatched enemy keeps index 4 and starts at radius 50, which takes the enemy
                // count from 4 to 5.
                Assert.Equal(new float[] { 200, 100, 50 }, new[] { radius(0), radius(1), radius(4) });
                Assert.Equal(0, enemy.GetEnemyEggNum());
                Assert.Equal(5, enemy.GetEnemyNum());

                ToNextDay();
                ToNight();   // day 3: final forms stay
                // Only index 4 evolves, from 50 to 120, while 200 and 100 are final forms.
                Assert.Equal(new float[] { 200, 100, 120 }, new[] { radius(0), radius(1), radius(4) });
                Assert.Equal(5, EnemyModels());
                enemy.Dispose();
            }
        }

        static object Call(object enemy, string method, params object[] args)
        {
            // Looks the method up on the object's runtime type with the wide flags, so that
            // private methods of each enemy class can be called.
            return enemy.GetType().GetMethod(method, Any).Invoke(enemy, args);
        }

        [Fact]
        public void NightMovesOfTheLaterFormsFollowTheirRules()
        {
            Start();
            using (game)
            {
                // A red flyer standing on a search chip crosses off that chip alone.
                SearchChip chip = FieldManager.SearchManager.Chips[0];
                Cokanos flyer = new Cokanos(game, Startup.bManager, chip.Position, 0, State.BuffEffect.None, 0);
                GameDriver.SetField(flyer, "syoriDivide", chip.ID % 3);
                Call(flyer, "CheckStopCokanos");
                // oldTarget ends up holding that one chip and no other.
                Assert.Equal(new[] { chip }, (List<SearchChip>)GameDriver.Field(flyer, "oldTarget"));

                // A fixed move whose countdown has run out lands on its target.
                Cokanotos bird = new Cokanotos(game, Startup.bManager, Vector3.Zero, 0);
                Vector3 landing = new Vector3(300, 0, 400);
                GameDriver.SetField(bird, "fixMoving", true);
                // A fixTime of 0 means the countdown is over. MoveNight is given the far point
                // (5000,0,5000), yet the bird lands on fixedPos.
                GameDriver.SetField(bird, "fixTime", 0);
                GameDriver.SetField(bird, "fixedPos", landing);
                Call(bird, "MoveNight", new Vector3(5000, 0, 5000));
                Assert.Equal(landing, bird.State.Position);

                // A tackle at animation speed 2 drops back to slow at frame 27 / 2.
                Nonogaloss galoss = new Nonogaloss(game, Startup.bManager, Vector3.Zero, 0);
                GameDriver.SetField(galoss, "motionName", "Tackle");
                ((Models.SkinnedModelGameComponent)GameDriver.Field(galoss, "model")).AnimationSpeed = 2;
                GameDriver.SetField(galoss, "countFlame", 12);
                // accel starts at 1.5 so that the assert can tell SetNewStatus set it to 0.5.
                GameDriver.SetField(galoss, "accel", 1.5f);
                Call(galoss, "SetNewStatus");
                Assert.Equal(0.5f, (float)GameDriver.Field(galoss, "accel"));
                enemy.Dispose();
            }
        }

        [Fact]
        public void RoutesToAGoalAreTheShortestThroughTheSearchChips()
        {
            // An open field (no stage file) with three chips: X and A near the start, goal G far
            // beyond A. Going X -> A -> G first, the search must still find A -> G.
            FieldManager.Reset();
            // Stage 99 has no stage file, so the field is open and has no chips of its own.
            FieldManager.Initialize(99);
            GameRule.Error = false;
            float c = GameRule.ChipSize;
            SearchChip x = new SearchChip(new Vector3(c, 0, 0), 1);
            SearchChip a = new SearchChip(new Vector3(0, 0, c), 2);
            // Each RoutePairs entry is a neighbour's ID, which links X with A and A with G.
            SearchChip g = new SearchChip(new Vector3(0, 0, 12 * c), 3);
            x.RoutePairs.Add(2);
            a.RoutePairs.AddRange(new[] { 1, 3 });
            g.RoutePairs.Add(2);
            FieldManager.SearchManager.Chips.AddRange(new[] { x, a, g });

            // From the origin, X and A are both c away. The route X, A, G costs c + 1.41c + 11c ≈
            // 13.4c, against 12c for A, G, so the route is A then G.
            Assert.Equal(new[] { a, g }, RouteMaker.MakeRouteToGoal(Vector3.Zero, g));
            Assert.Equal(new[] { a, g }, RouteMaker.MakeRouteToGoal(Vector3.Zero, g.Position));
            FieldManager.Reset();
        }

        [Fact]
        public void ClearBlowsUpEveryEnemyAndTheManagerKeepsWorking()
        {
            Start();
            using (game)
            {
                ToNight();
                Frame();
                enemy.BomberAllEnemy();
                Assert.Empty(enemy.GetEnemyState());
                // Enemies, eggs and finds must add up to 0: nothing is left, not even a find.
                Assert.Equal(0, enemy.GetEnemyNum() + enemy.GetEnemyEggNum() + enemy.GetFindState());
                Assert.Equal(0, EnemyModels());
                enemy.UpdateModel();
                enemy.DrawModel(new GameTime());
                game.Step();
                enemy.Dispose();
            }
        }
    }
}
