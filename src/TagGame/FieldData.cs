/*
 * Builds the static field scenery: one large water plane, plus one model for each walkable map
 * block, chosen from that block's Design code. Initialize first tears down anything built before,
 * then walks FieldManager.Block and picks a model asset, rotation and scale for each block,
 * storing the result in a list. AddComponent must be called afterwards to register those block
 * models with the game, whereas the water plane is registered at once. UpdataRenderData copies
 * every model's drawing data into the renderer, and PausingModel enables or disables the block
 * models. A fixed random seed makes the building variants and turns repeat on every rebuild.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Renderer;
using Models;

namespace TagGame
{
    /// <summary>
    /// フィールド関連のデータを作成
    /// </summary>
    class FieldData
    {

        /// <summary>
        /// Block models in FieldManager.Block order; the list index becomes the number in the
        /// "field" render key.
        /// </summary>
        List<ModelGameComponent> models = new List<ModelGameComponent>();

        /// <summary>
        /// The single water plane is kept apart from the block list, so it gets the water render
        /// flag and PausingModel does not touch it.
        /// </summary>
        ModelGameComponent water;

        public FieldData(Microsoft.Xna.Framework.Game game)
        {

            Initialize(game);

        }



        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="game"></param>
        public void Initialize(Microsoft.Xna.Framework.Game game)
        {

            // Dispose runs first, so calling Initialize again replaces the old models instead of
            // stacking a second set on top of them.
            Dispose();

            // 水モデル
            water = new ModelGameComponent(game);
            water.Initialize("Model\\water04plt", new Vector3(6000, -140, 6000), new Vector3(3000), 1);
            game.Components.Add(water);

            // Fixed seed: the same block list always yields the same building variants and random
            // quarter turns. Every r.Next call advances the sequence, though, so adding or
            // reordering blocks shifts the choices of all later blocks.
            Random r = new Random(141421356);

            // Blocks of type AboveWaterway, NoEntry or Waterway get no model here.
            foreach (FieldBlock block in FieldManager.Block.FindAll(n => n.EntryType != BlockType.AboveWaterway && n.EntryType != BlockType.NoEntry && n.EntryType != BlockType.Waterway))
            {

                // A negative Design means no model. Design 0 is skipped only at or below Y 0, so a
                // design-0 block above ground still gets a cube.
                if (block.Design >= 0)
                {
                    if (block.Design == 0 && block.Position.Y <= 0)
                    {
                        continue;
                    }
                    // ブロックの上にあるのが水路以外なら生成
                    ModelGameComponent model = new ModelGameComponent(game);
                    // Shared scale factor for all map-chip assets: each chip is scaled to ChipSize
                    // * 0.041675 across and twice ChipHeight * 0.041675 high.
                    float size = 0.041675f;
                    // Chip models are raised by 0.418 of ChipHeight above the block position;
                    // plain cubes are not raised.
                    Vector3 sinkLeng = new Vector3(0, GameRule.ChipHeight * 0.418f, 0);

                    // 位置だけ
                    model.Initialize("Model\\O_Cube1", block.Position, Matrix.Identity, new Vector3((block.BoundingBox.Max.X - block.BoundingBox.Min.X) / 20f, (block.BoundingBox.Max.Y - block.BoundingBox.Min.Y) / 20f, (block.BoundingBox.Max.Z - block.BoundingBox.Min.Z) / 20f), 1);

                    switch (block.EntryType)
                    {
                        case BlockType.Floor:
                        case BlockType.Block:
                            // ブロック系
                            model.Initialize("Model\\O_Cube1", block.Position, Matrix.Identity, new Vector3((block.BoundingBox.Max.X - block.BoundingBox.Min.X) / 20f, (block.BoundingBox.Max.Y - block.BoundingBox.Min.Y) / 20f, (block.BoundingBox.Max.Z - block.BoundingBox.Min.Z) / 20f), 1);
                            // Design is read as family * 10 + turn: Design / 10 picks the asset
                            // family and Design % 10 the number of quarter turns. For example,
                            // Design 123 gives family 12, Curveout05, turned by -(3 * 90) = -270
                            // degrees about Y.
                            if (block.Design / 10 == 10)
                            {
                                // Family 10 ignores the turn digit and is never rotated.
                                model.Initialize("Model\\MapChip\\road03", block.Position + sinkLeng, Matrix.Identity, new Vector3(GameRule.ChipSize * size, GameRule.ChipHeight * size * 2, GameRule.ChipSize * size), 1);
                            }
                            if (block.Design / 10 == 11)
                            {
                                model.Initialize("Model\\MapChip\\Straight05", block.Position + sinkLeng, Matrix.CreateRotationY(-MathHelper.ToRadians((block.Design % 10) * 90)), new Vector3(GameRule.ChipSize * size, GameRule.ChipHeight * size * 2, GameRule.ChipSize * size), 1);
                            }
                            if (block.Design / 10 == 12)
                            {
                                model.Initialize("Model\\MapChip\\Curveout05", block.Position + sinkLeng, Matrix.CreateRotationY(-MathHelper.ToRadians((block.Design % 10) * 90)), new Vector3(GameRule.ChipSize * size, GameRule.ChipHeight * size * 2, GameRule.ChipSize * size), 1);
                            }
                            if (block.Design / 10 == 13)
                            {
                                model.Initialize("Model\\MapChip\\Curve05", block.Position + sinkLeng, Matrix.CreateRotationY(-MathHelper.ToRadians((block.Design % 10) * 90)), new Vector3(GameRule.ChipSize * size, GameRule.ChipHeight * size * 2, GameRule.ChipSize * size), 1);
                            }
                            if (block.Design / 10 == 14)
                            {
                                // Family 14 adds an extra 90 degrees, so turn digit 0 already
                                // yields -90 degrees.
                                model.Initialize("Model\\MapChip\\Circle05", block.Position + sinkLeng, Matrix.CreateRotationY(-MathHelper.ToRadians((block.Design % 10) * 90 + 90)), new Vector3(GameRule.ChipSize * size, GameRule.ChipHeight * size * 2, GameRule.ChipSize * size), 1);
                            }
                            if (block.Design / 10 == 15)
                            {
                                model.Initialize("Model\\MapChip\\oneJyuji05", block.Position + sinkLeng, Matrix.CreateRotationY(-MathHelper.ToRadians((block.Design % 10) * 90)), new Vector3(GameRule.ChipSize * size, GameRule.ChipHeight * size * 2, GameRule.ChipSize * size), 1);
                            }
                            if (block.Design / 10 == 16)
                            {
                                model.Initialize("Model\\MapChip\\oneCurve05", block.Position + sinkLeng, Matrix.CreateRotationY(-MathHelper.ToRadians((block.Design % 10) * 90)), new Vector3(GameRule.ChipSize * size, GameRule.ChipHeight * size * 2, GameRule.ChipSize * size), 1);
                            }
                            if (block.Design / 10 == 17)
                            {
                                model.Initialize("Model\\MapChip\\oneStraight05", block.Position + sinkLeng, Matrix.CreateRotationY(-MathHelper.ToRadians((block.Design % 10) * 90)), new Vector3(GameRule.ChipSize * size, GameRule.ChipHeight * size * 2, GameRule.ChipSize * size), 1);
                            }
                            if (block.Design / 10 == 18)
                            {
                                model.Initialize("Model\\MapChip\\oneTg05", block.Position + sinkLeng, Matrix.CreateRotationY(-MathHelper.ToRadians((block.Design % 10) * 90)), new Vector3(GameRule.ChipSize * size, GameRule.ChipHeight * size * 2, GameRule.ChipSize * size), 1);
                            }
                            if (block.Design / 10 == 19)
                            {
                                model.Initialize("Model\\MapChip\\oneTg05B", block.Position + sinkLeng, Matrix.CreateRotationY(-MathHelper.ToRadians((block.Design % 10) * 90)), new Vector3(GameRule.ChipSize * size, GameRule.ChipHeight * size * 2, GameRule.ChipSize * size), 1);
                            }
                            if (block.Design / 10 == 21)
                            {
                                // Family 21 ignores its turn digit and takes a random quarter turn
                                // from the seeded generator.
                                model.Initialize("Model\\MapChip\\BuildingIn04", block.Position + sinkLeng, Matrix.CreateRotationY(-MathHelper.ToRadians((r.Next(4)) * 90)), new Vector3(GameRule.ChipSize * size, GameRule.ChipHeight * size * 2, GameRule.ChipSize * size), 1);
                            }
                            // Design 400 is tested as a whole value; 400 / 10 is 40, which matches
                            // no family, so only this branch applies.
                            if (block.Design == 400)
                            {
                                // r.Next(1000) returns 0 to 999. Values 0 to 500 (501 of 1000)
                                // give Building08, 501 to 890 (390) give Building09C, and 891 to
                                // 999 (109) give Building05; the rotation then draws one more
                                // random number.
                                int rnd = r.Next(1000);
                                if (rnd <= 500)
                                {
                                    model.Initialize("Model\\MapChip\\Building08", block.Position + sinkLeng, Matrix.CreateRotationY(-MathHelper.ToRadians((r.Next(4)) * 90)), new Vector3(GameRule.ChipSize * size, GameRule.ChipHeight * size * 2, GameRule.ChipSize * size), 1);
                                }
                                else if (rnd <= 890)
                                {
                                    model.Initialize("Model\\MapChip\\Building09C", block.Position + sinkLeng, Matrix.CreateRotationY(-MathHelper.ToRadians((r.Next(4)) * 90)), new Vector3(GameRule.ChipSize * size, GameRule.ChipHeight * size * 2, GameRule.ChipSize * size), 1);
                                }
                                else
                                {
                                    model.Initialize("Model\\MapChip\\Building05", block.Position + sinkLeng, Matrix.CreateRotationY(-MathHelper.ToRadians((r.Next(4)) * 90)), new Vector3(GameRule.ChipSize * size, GameRule.ChipHeight * size * 2, GameRule.ChipSize * size), 1);
                                }
                            }
                            if (block.Design == 401)
                            {
                                // 401 % 10 is 1, so the tower is always turned by -90 degrees.
                                model.Initialize("Model\\MapChip\\tower05B", block.Position + sinkLeng, Matrix.CreateRotationY(-MathHelper.ToRadians((block.Design % 10) * 90)), new Vector3(GameRule.ChipSize * size, GameRule.ChipHeight * size * 2, GameRule.ChipSize * size), 1);
                            }
                            if (block.Design / 10 == 30)
                            {
                                model.Initialize("Model\\MapChip\\wall05", block.Position + sinkLeng, Matrix.CreateRotationY(-MathHelper.ToRadians((block.Design % 10) * 90)), new Vector3(GameRule.ChipSize * size, GameRule.ChipHeight * size * 2, GameRule.ChipSize * size), 1);
                            }
                            if (block.Design / 10 == 31)
                            {
                                model.Initialize("Model\\MapChip\\wallend05", block.Position + sinkLeng, Matrix.CreateRotationY(-MathHelper.ToRadians((block.Design % 10) * 90)), new Vector3(GameRule.ChipSize * size, GameRule.ChipHeight * size * 2, GameRule.ChipSize * size), 1);
                            }
                            if (block.Design / 10 == 32)
                            {
                                model.Initialize("Model\\MapChip\\wallL05", block.Position + sinkLeng, Matrix.CreateRotationY(-MathHelper.ToRadians((block.Design % 10) * 90)), new Vector3(GameRule.ChipSize * size, GameRule.ChipHeight * size * 2, GameRule.ChipSize * size), 1);
                            }
                            if (block.Design / 10 == 42)
                            {
                                model.Initialize("Model\\MapChip\\BuildingB05B", block.Position + sinkLeng, Matrix.CreateRotationY(-MathHelper.ToRadians((block.Design % 10) * 90)), new Vector3(GameRule.ChipSize * size, GameRule.ChipHeight * size * 2, GameRule.ChipSize * size), 1);
                            }
                            if (block.Design / 10 == 43)
                            {
                                // Family 43 turns the other way and one step back: turn digit 0
                                // gives -90 degrees and 2 gives +90.
                                model.Initialize("Model\\MapChip\\arch05fix", block.Position + sinkLeng, Matrix.CreateRotationY(MathHelper.ToRadians((block.Design % 10 - 1) * 90)), new Vector3(GameRule.ChipSize * size, GameRule.ChipHeight * size * 2, GameRule.ChipSize * size), 1);

                            }
                            if (block.Design / 10 == 41)
                            {
                                model.Initialize("Model\\MapChip\\Cover05", block.Position + sinkLeng, Matrix.CreateRotationY(-MathHelper.ToRadians((block.Design % 10) * 90)), new Vector3(GameRule.ChipSize * size, GameRule.ChipHeight * size * 2, GameRule.ChipSize * size), 1);
                            }
                            // Design 1000 / 10 is 100, which matches no family, so only this exact
                            // test applies and places Building05 with a random turn.
                            if (block.Design == 1000)
                            {
                                model.Initialize("Model\\MapChip\\Building05", block.Position + sinkLeng, Matrix.CreateRotationY(-MathHelper.ToRadians((r.Next(4)) * 90)), new Vector3(GameRule.ChipSize * size, GameRule.ChipHeight * size * 2, GameRule.ChipSize * size), 1);
                            }
                            break;
                        case BlockType.Waterway:
                            // The water chip scales its height by ChipHeight once, half the height
                            // factor of the other chips.
                            model.Initialize("Model\\MapChip\\water04plt", block.Position + sinkLeng, Matrix.Identity, new Vector3(GameRule.ChipSize * size, GameRule.ChipHeight * size, GameRule.ChipSize * size), 1);
                            break;

                        default:
                            // Other block types get a cube sized from ChipSize and ChipHeight
                            // instead of from the bounding box.
                            model.Initialize("Model\\O_Cube1", block.Position, Matrix.Identity, new Vector3(GameRule.ChipSize / 20, GameRule.ChipHeight / 10, GameRule.ChipSize / 20), 1);
                            break;
                    }

                    // Block models are only stored here; AddComponent is what registers them with
                    // the game.
                    models.Add(model);
                }
            }
        }

        /// <summary>
        /// FirstのSceneにコンポーネント登録
        /// </summary>
        /// <param name="game"></param>
        public void AddComponent(Microsoft.Xna.Framework.Game game)
        {

            // Registers the block models built by the last Initialize; the water plane was already
            // registered there.
            foreach (ModelGameComponent c in models)
            {

                game.Components.Add(c);

            }

        }

        /// <summary>
        /// 終了処理
        /// </summary>
        public void Dispose()
        {

            for (int i = 0; i < models.Count; i++)
            {

                // Each model is disposed before the list is cleared; the water plane is handled
                // separately because it is not in the list.
                models[i].Dispose();
                models[i] = null;
            }

            if (water != null)
            {

                water.Dispose();
                water = null;

            }
            models.Clear();
        }

        /// <summary>
        /// フィールド更新処理
        /// </summary>
        public void UpdateModel()
        {

        }

        /// <summary>
        /// フィールドの描画
        /// </summary>
        /// <param name="renderData"></param>
        public void UpdataRenderData(RenderData renderData)
        {

            // count follows list order, so the keys run "field0", "field1" and so on, and they
            // name the same models each frame as long as the list is unchanged.
            int count = 0;
            foreach (ModelGameComponent component in models)
            {

                ObjectData data = new ObjectData();

                data.ModelData = component.ModelData;
                data.bones = component.BonesData;
                data.World = component.World;
                data.Alpha = component.Alpha;
                data.MaxImageNumber = component.MaxImageNumber;
                data.ImageNumber = component.ImageNumber;
                // Block entries get the shadow flag; the water entry below gets the water flag
                // instead.
                data.ShadowEffectuse = true;
                renderData.SetObjectData("field" + count, data);
                ++count;

            }

            {

                // The water entry always uses the single key "water" and reads the water field
                // directly, so Initialize must have run first.
                ObjectData data = new ObjectData();

                data.ModelData = water.ModelData;
                data.bones = water.BonesData;
                data.World = water.World;
                data.Alpha = water.Alpha;
                data.MaxImageNumber = water.MaxImageNumber;
                data.ImageNumber = water.ImageNumber;
                data.WaterEffect = true;
                renderData.SetObjectData("water", data);
                
            }
        }

        /// <summary>
        /// ポーズ中処理
        /// </summary>
        /// <param name="run"></param>
        public void PausingModel(bool run)
        {

            foreach (ModelGameComponent model in models)
            {

                // Only the block models are switched; true enables them, false stops them, and the
                // water plane keeps its own Enabled state.
                model.Enabled = run;

            }

        }
    }
}
