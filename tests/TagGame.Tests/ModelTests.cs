/*
 * Checks the model components against the placeholder content: that every asset the game loads
 * exists with the clips it asks for, how a non-looping clip ends, holds and restarts, how speed
 * zero and Enabled stop it, and what an empty clip name does. NewGame runs one frame so that the
 * graphics device exists before components load. AddSkinned places a skinned model, and Step
 * advances it by calling Update directly, so Enabled has no effect there.
 */
using System;
using Microsoft.Xna.Framework;
using Models;
using Xunit;

namespace TagGame.Tests
{
    /// <summary>
    /// The model components on a bare Game, loading the placeholder models from Content/Model.
    /// Clip timing is stepped by calling Update with 1/60 s frames; Enabled goes through the Game.
    /// </summary>
    public class ModelTests
    {
        /// <summary>
        /// 166667 ticks is 16.6667 ms, one frame at 60 Hz.
        /// </summary>
        static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromTicks(166667));

        static Game NewGame()
        {
            GameDriver.TakeUiThread();
            Game game = new Game();
            // The manager registers itself with the Game, so no reference to it is kept.
            new GraphicsDeviceManager(game);
            game.Content.RootDirectory = "Content";
            // One frame creates the graphics device the models need in order to load.
            game.RunOneFrame();
            return game;
        }

        static SkinnedModelGameComponent AddSkinned(Game game, string asset)
        {
            var model = new SkinnedModelGameComponent(game);
            model.Initialize(asset, new Vector3(10, 0, 20), Matrix.Identity, new Vector3(2), 2f);
            game.Components.Add(model);
            return model;
        }

        static void Step(SkinnedModelGameComponent model, int frames)
        {
            // Calling Update directly ignores Enabled, unlike game.RunOneFrame.
            for (int i = 0; i < frames; i++) model.Update(Frame);
        }

        [Fact]
        public void EveryModelTheCodeLoadsIsThereWithTheClipsItAsksFor()
        {
            string[] statics = { "water04plt", "O_Cube1", "Sky\\Skydome02", "Sky\\AloundA01", "Sky\\AloundB01",
                "Effect\\tendo_line_efectr", "Effect\\tendo_item_efectr", "MapChip\\road03", "MapChip\\Straight05",
                "MapChip\\Curveout05", "MapChip\\Curve05", "MapChip\\Circle05", "MapChip\\oneJyuji05",
                "MapChip\\oneCurve05", "MapChip\\oneStraight05", "MapChip\\oneTg05", "MapChip\\oneTg05B",
                "MapChip\\BuildingIn04", "MapChip\\Building08", "MapChip\\Building09C", "MapChip\\Building05",
                "MapChip\\tower05B", "MapChip\\wall05", "MapChip\\wallend05", "MapChip\\wallL05",
                "MapChip\\BuildingB05B", "MapChip\\arch05fix", "MapChip\\Cover05", "MapChip\\water04plt" };
            string[][] skinned = {
                new[] { "player_model", "taiki", "walk", "run", "shot", "kamae", "win", "lose" },
                new[] { "Enemy\\cokanos", "Bound", "Glid" },
                new[] { "Enemy\\cokanotoss", "Fly", "Rise", "Attack" },
                new[] { "Enemy\\Egg01G", "Egg01" }, new[] { "Enemy\\Egg01R", "Egg01" },
                new[] { "Enemy\\hyunofas", "hyunofas_walk", "hyunofas_start", "hyunofas_roll", "hyunofas_fin", "hyunofas_run" },
                new[] { "Enemy\\nonofas", "nonofas_walk", "nonofas_start", "nonofas_roll", "nonofas_fin", "nonofas_run" },
                new[] { "Enemy\\nongaloss", "Walk", "Release", "Set", "Tackle" },
                new[] { "Enemy\\nonloss", "Walk", "Finding", "Rush" },
                new[] { "Enemy\\nonoss", "Walk", "Dive" }, new[] { "Enemy\\nonossB", "Walk", "Dive" },
                new[] { "Enemy\\nonossR", "Walk", "Dive" } };
            using Game game = NewGame();

            foreach (string name in statics)
            {
                var model = new ModelGameComponent(game);
                model.Initialize("Model\\" + name, Vector3.Zero, Vector3.One, 1);
                game.Components.Add(model);
                // The static placeholders have no meshes and one bone, so these checks only prove
                // that each asset loads.
                Assert.Empty(model.ModelData.Meshes);
                Assert.Single(model.BonesData);
            }
            foreach (string[] entry in skinned)
            {
                SkinnedModelGameComponent model = AddSkinned(game, "Model\\" + entry[0]);
                // Owners read the bones right after adding, before the first Update.
                Assert.Equal(model.World, model.BonesData[0]);
                for (int i = 1; i < entry.Length; i++)
                {
                    // Playing each listed clip in turn fails if the asset does not have that clip.
                    model.ChangeAnimationClip(entry[i], false);
                    Assert.Equal(entry[i], model.GetAnimationClip());
                }
            }
        }

        [Fact]
        public void SameClipAskedEveryFrameRunsToItsEndHoldsAndRestartsOnlyWhenOver()
        {
            using Game game = NewGame();
            SkinnedModelGameComponent model = AddSkinned(game, "Model\\player_model");
            model.AnimationSpeed = 3;

            // shot lasts 1 s: at speed 3 that is 20 frames, asked again every frame as Player does.
            for (int i = 0; i < 19; i++)
            {
                model.ChangeAnimationClip("shot", false);
                Step(model, 1);
                // Asking again for the clip that is playing does not restart it, so after 19
                // frames it is still short of its end.
                Assert.False(model.IsAnimationOver("shot"));
            }
            Step(model, 1);
            // The 20th frame reaches the 1 s end: 20 × 1/60 × 3 = 1.
            Assert.True(model.IsAnimationOver("shot"));
            Step(model, 30);
            // The clip holds at its end: still over, and still the current clip, 30 frames later.
            Assert.True(model.IsAnimationOver("shot"));
            Assert.Equal("shot", model.GetAnimationClip());
            // A clip that is not playing is not reported as over.
            Assert.False(model.IsAnimationOver("kamae"));

            // Asked again once over (as the enemies do), it starts from the beginning.
            model.ChangeAnimationClip("shot", false);
            // Asked for again once it is over, the clip restarts at once, before any Update.
            Assert.False(model.IsAnimationOver("shot"));

            // A looping clip never ends.
            model.ChangeAnimationClip("walk", true);
            Step(model, 200);
            Assert.Equal("walk", model.GetAnimationClip());
            Assert.False(model.IsAnimationOver("walk"));
        }

        [Fact]
        public void SpeedZeroAndDisabledFreezeTheClipWhileBonesFollowTheModel()
        {
            using Game game = NewGame();
            SkinnedModelGameComponent model = AddSkinned(game, "Model\\Enemy\\Egg01G");
            model.ChangeAnimationClip("Egg01", false);

            model.AnimationSpeed = 0;
            model.Position = new Vector3(500, 0, -300);
            // Speed 0 freezes the clip through 200 frames, while the root bone still moves with
            // Position.
            Step(model, 200);
            Assert.False(model.IsAnimationOver("Egg01"));
            Assert.Equal(model.Position, model.BonesData[0].Translation);

            // Egg01 lasts 1 s; at speed 3 it would end in 20 frames, but not while disabled.
            model.AnimationSpeed = 3;
            model.Enabled = false;
            // RunOneFrame goes through the Game, which skips Update for a disabled component.
            for (int i = 0; i < 30; i++) game.RunOneFrame();
            Assert.False(model.IsAnimationOver("Egg01"));
            model.Enabled = true;
            for (int i = 0; i < 30; i++) game.RunOneFrame();
            // Thirty enabled frames pass the 20 that speed 3 needs.
            Assert.True(model.IsAnimationOver("Egg01"));
        }

        [Fact]
        public void UnknownClipNameDoesNoHarm()
        {
            using Game game = NewGame();
            // Asked before the component is added: it starts once the model is loaded.
            var model = new SkinnedModelGameComponent(game);
            model.Initialize("Model\\Enemy\\cokanos", Vector3.Zero, Matrix.Identity, new Vector3(8), 2f);
            model.ChangeAnimationClip("Bound", false);
            game.Components.Add(model);
            Assert.Equal("Bound", model.GetAnimationClip());

            // Cokanos starts with motionName "" and hands it to ChangeAnimationClip until it picks one.
            for (int i = 0; i < 59; i++)
            {
                model.ChangeAnimationClip("", false);
                Step(model, 1);
            }
            // The empty name leaves Bound playing; 59 frames are one short of its end, which the
            // 60th frame reaches.
            Assert.Equal("Bound", model.GetAnimationClip());
            Assert.False(model.IsAnimationOver(""));
            Assert.False(model.IsAnimationOver("Bound"));
            Step(model, 1);
            Assert.True(model.IsAnimationOver("Bound"));

            SkinnedModelGameComponent fresh = AddSkinned(game, "Model\\Enemy\\cokanotoss");
            fresh.ChangeAnimationClip("", false);
            Step(fresh, 1);
            // On a model with no clip yet, the empty name is kept as the current clip and the
            // bones stay at World.
            Assert.Equal("", fresh.GetAnimationClip());
            Assert.Equal(fresh.World, fresh.BonesData[0]);
        }
    }
}
