/*
 * Builds one stage's static world from a comma-separated tile map. Initialize rebuilds the shared
 * static lists only when the stage number changes, and Reset forces the next Initialize to
 * rebuild. LoadField reads Data/Field<n>.txt twice: first to fill a grid of open and solid marks
 * from the tile ids, then to turn each tile id into FieldBlock volumes and FieldCircle points.
 * Search points come from Data/sChip<n>.txt or, when that fails, from SetSearchChip, which derives
 * them from the marks. They are then numbered into SearchManager, which pairs them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Fenvarex;
using Microsoft.Xna.Framework;

namespace TagGame
{
    internal class FieldManager
    {
        /// <summary>
        /// Stage number the static lists currently hold; -1 means none, so the next Initialize
        /// loads any stage number other than -1.
        /// </summary>
        private static int loadedStage = -1;
        /// <summary>
        /// Replaced on each fresh load and filled at the end of LoadField with one SearchChip per S
        /// mark, after which MakePairs is called on it.
        /// </summary>
        public static SearchChipManager SearchManager;

        public static List<Vector3> BlockChip { get; private set; }

        /// <summary>
        /// Every volume LoadField creates; one tile can add several entries, for example three for
        /// a 401 tile.
        /// </summary>
        public static List<FieldBlock> Block { get; private set; }

        /// <summary>
        ///     雷出現ポイント
        /// </summary>
        public static List<FieldCircle> Circle { get; private set; }

        /// <summary>
        /// Calling it again with the same number keeps the existing lists and search manager.
        /// loadedStage is set even when LoadField sets GameRule.Error, so a failed stage is only
        /// reloaded after Reset.
        /// </summary>
        public static void Initialize(int stageNumber)
        {
            if (stageNumber != loadedStage)
            {
                BlockChip = new List<Vector3>();

                Block = new List<FieldBlock>();

                Circle = new List<FieldCircle>();

                SearchManager = new SearchChipManager();

                // LoadField only appends, so the fresh empty lists and manager must exist before
                // it runs.
                LoadField(stageNumber);

                loadedStage = stageNumber;
            }
        }

        /// <summary>
        ///     読み込んだ状態をリセットします。
        /// </summary>
        public static void Reset()
        {
            // With -1 stored, the next Initialize reloads even when the stage number is unchanged.
            loadedStage = -1;
        }

        private static StreamReader LoadFieldFile(int stageNumber)
        {
            try
            {
                // The path is relative to the process working directory; any exception is printed
                // to the console and becomes a null return, which LoadField treats as a load
                // error.
                return new StreamReader("Data/Field" + stageNumber + ".txt");
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return null;
            }
        }

        /// <summary>
        ///     フィールドを生成する。
        /// </summary>
        /// <param name="stageNumber">読み込むステージ番号</param>
        private static void LoadField(int stageNumber)
        {
            StreamReader sr = LoadFieldFile(stageNumber);
            if (sr == null)
            {
                // Block, Circle and SearchManager stay empty when the map cannot be opened.
                GameRule.Error = true;
                return;
            }
            // field keeps the raw tile ids per row; chip is a parallel grid of marks: 0 open, 1
            // solid, S search point.
            List<string[]> field = new List<string[]>();
            List<string[]> chip = new List<string[]>();
            int height = 0;
            //フィールドマップの大きさてきなやつ
            while (sr.Peek() >= 0)
            {
                // The first pass only sizes chip: one row per line, with as many cells as the line
                // has comma-separated fields, all set to 0. Rows may therefore differ in length.
                string line = sr.ReadLine();
                string[] stArray = line.Split(',');
                for (int i = 0; i < stArray.Length; i++)
                {
                    stArray[i] = "0";
                }
                chip.Add(stArray);
                height++;
            }
            sr.Close();
            // The file is reopened so that the whole grid is classified before any volume is
            // built; the corner tests for tile 400 in the generation pass read marks in rows and
            // columns not yet visited.
            sr = LoadFieldFile(stageNumber);
            int chipZ = 0;
            while (sr.Peek() >= 0)
            {
                //改行ごとにろーどして
                string line = sr.ReadLine();
                //コンマで区切る
                string[] stArray = line.Split(',');
                //一文一文リストに突っ込む
                field.Add(stArray);
                for (int i = 0; i < stArray.Length; i++)
                {
                    // Every cell starts open; only the ids listed below make it solid, and -1 or
                    // any unlisted id leaves it at 0.
                    chip[chipZ][i] = "0";
                    // Every field must parse as an integer: int.Parse throws FormatException on an
                    // empty or non-numeric field, such as the empty field after a trailing comma,
                    // and nothing in this method catches it.
                    int id = int.Parse(stArray[i]);
                    if (id != -1)
                    {
                        if (id == 0)
                        {
                            chip[chipZ][i] = "0";
                        }
                        // Floor (0) and waterway ids 100 to 193 stay open.
                        if (id >= 100 && id <= 193)
                        {
                            chip[chipZ][i] = "0";
                        }
                        // Ids marked solid in this pass are 1, 210, 400, 401, 300 to 309, 320 to
                        // 329, 420 to 429, 200 and 2; 41x and 43x stay open.
                        if (id == 1)
                        {
                            chip[chipZ][i] = "1";
                        }
                        if (id == 210 || id == 400)
                        {
                            chip[chipZ][i] = "1";
                        }
                        if (id == 401)
                        {
                            chip[chipZ][i] = "1";
                        }
                        // The extra bound limits this to 300 to 309, so 310 to 319 stay open here,
                        // and the generation pass leaves them open as well.
                        if (id >= 300 && id <= 319 && id < 310)
                        {
                            chip[chipZ][i] = "1";
                        }
                        if (id >= 320 && id <= 329)
                        {
                            chip[chipZ][i] = "1";
                        }
                        // Integer division groups 420 to 429; these pieces cover two by two cells,
                        // so the marks below need a row z+1 and a column i+1, or they throw
                        // IndexOutOfRange on the last row or column. Their blocks are added by the
                        // second pass below.
                        if (id/10 == 42)
                        {
                            chip[chipZ][i] = "1";
                            chip[chipZ][i + 1] = "1";
                            chip[chipZ + 1][i] = "1";
                            chip[chipZ + 1][i + 1] = "1";
                        }
                        if (id == 200 || id == 2)
                        {
                            chip[chipZ][i] = "1";
                        }
                    }
                }
                chipZ++;
            }

            //生成開始！
            for (int z = 0; z < field.Count; z++)
            {
                // Second pass. Each tile id is checked against separate if blocks whose id ranges
                // do not overlap, so at most one branch adds volumes for a cell. Cell (x, z) maps
                // to world X = ChipSize*x and Z = ChipSize*z, and most ground pieces sit at Y =
                // -ChipHeight.
                string[] line = field[z];
                //二回目のループ 実際の処理に入る
                for (int x = 0; x < line.Length; x++)
                {
                    //ここからひとマス分の処理
                    int tileValue = int.Parse(line[x]);

                    //地面以外のブロック
                    if (tileValue != -1)
                    {
                        //床
                        if (tileValue == 0)
                        {
                            // Plain floor: one Floor volume, and the cell stays open.
                            Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x,
                                                                 -GameRule.ChipHeight, GameRule.ChipSize*z),
                                                     BlockType.Floor, int.Parse(line[x])));
                            chip[z][x] = "0";
                        }
                        //水路
                        if (tileValue >= 100 && tileValue <= 193)
                        {
                            // Each waterway tile adds a waterway volume whose height extent is 0.8
                            // of ChipHeight, plus a floor at the same spot, and the cell stays
                            // open.
                            Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x,
                                                                 -GameRule.ChipHeight,
                                                                 GameRule.ChipSize*z), BlockType.Waterway,
                                                     new Vector3(GameRule.ChipSize/2f,
                                                                 GameRule.ChipHeight*0.8f,
                                                                 GameRule.ChipSize/2f), int.Parse(line[x])));
                            Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x,
                                                                 -GameRule.ChipHeight, GameRule.ChipSize*z),
                                                     BlockType.Floor, int.Parse(line[x])));
                            chip[z][x] = "0";

                            if (tileValue >= 140 && tileValue < 150)
                            {
                                // Ids 140 to 149 also add a Circle point at the cell; the last
                                // argument is the ones digit, so 143 passes 3.
                                Circle.Add(new FieldCircle(new Vector3(GameRule.ChipSize*x,
                                                                       -GameRule.ChipHeight,
                                                                       GameRule.ChipSize*z), BlockType.Block,
                                                           int.Parse(line[x]), tileValue%10));
                            }
                        }

                        //ブロック追加
                        if (tileValue == 1)
                        {
                            // A solid block is raised to +ChipHeight and carries id 1.
                            Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x,
                                                                 GameRule.ChipHeight, GameRule.ChipSize*z),
                                                     BlockType.Block, 1));
                            chip[z][x] = "1";
                        }

                        //また追加
                        if (tileValue == 210 || tileValue == 400)
                        {
                            // Tiles 210 and 400 share the ground block and raised body below. Tile
                            // 210 first adds a waterway with id 200 and skips the corner tests;
                            // tile 400 runs them.
                            bool cornerBlockAdded = false;
                            //水路なら水路追加
                            if (tileValue == 210)
                            {
                                Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x,
                                                                     -GameRule.ChipHeight,
                                                                     GameRule.ChipSize*z), BlockType.Waterway,
                                                         new Vector3(GameRule.ChipSize/2f,
                                                                     GameRule.ChipHeight*0.8f,
                                                                     GameRule.ChipSize/2f), 200));
                            }
                            //もう一個下
                            if (z > 0 && x > 0 && tileValue != 210)
                                if (chip[z - 1][x - 1] == "1" && chip[z - 1][x] == "0" && chip[z][x] == "1" &&
                                    chip[z][x - 1] == "0")
                                {
                                    // This is a diagonal-only contact toward the upper left: this
                                    // cell and (z-1, x-1) are solid while (z-1, x) and (z, x-1)
                                    // are open. For example, a 1 at row 2 column 4 beside a 400 at
                                    // row 3 column 5, with both cells between them open, adds a
                                    // ground block with id 1000. The z and x guards keep every
                                    // neighbour index inside the grid.
                                    Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x,
                                                                         -GameRule.ChipHeight,
                                                                         GameRule.ChipSize*z), BlockType.Block,
                                                             1000));
                                    cornerBlockAdded = true;
                                }
                            //もう一個下
                            if (z < chip.Count - 1 && x > 0 && tileValue != 210)
                                if (chip[z + 1][x] == "0" && chip[z][x] == "1" && chip[z][x - 1] == "0" &&
                                    chip[z + 1][x - 1] == "1")
                                {
                                    // The same diagonal test toward (z+1, x-1), through the open
                                    // cells (z+1, x) and (z, x-1).
                                    Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x,
                                                                         -GameRule.ChipHeight,
                                                                         GameRule.ChipSize*z), BlockType.Block,
                                                             1000));
                                    cornerBlockAdded = true;
                                }
                            //もう一個下
                            if (z < chip.Count - 1 && x < line.Length - 1 && tileValue != 210)
                                if (chip[z + 1][x] == "0" && chip[z][x] == "1" && chip[z][x + 1] == "0" &&
                                    chip[z + 1][x + 1] == "1")
                                {
                                    // The same test toward (z+1, x+1), through the open cells
                                    // (z+1, x) and (z, x+1).
                                    Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x,
                                                                         -GameRule.ChipHeight,
                                                                         GameRule.ChipSize*z), BlockType.Block,
                                                             1000));
                                    cornerBlockAdded = true;
                                }
                            //もう一個下
                            if (z > 0 && x < line.Length - 1 && tileValue != 210)
                                if (chip[z - 1][x + 1] == "1" && chip[z - 1][x] == "0" && chip[z][x] == "1" &&
                                    chip[z][x + 1] == "0")
                                {
                                    // The same test toward (z-1, x+1). Each matching corner adds
                                    // its own id 1000 block, so a tile with two such diagonals
                                    // gets two.
                                    Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x,
                                                                         -GameRule.ChipHeight,
                                                                         GameRule.ChipSize*z), BlockType.Block,
                                                             1000));
                                    cornerBlockAdded = true;
                                }
                            // With no diagonal match, the ground block carries the tile id itself,
                            // 210 or 400.
                            if (!cornerBlockAdded)
                            {
                                //さっきのブロック
                                Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x,
                                                                     -GameRule.ChipHeight,
                                                                     GameRule.ChipSize*z), BlockType.Block,
                                                         int.Parse(line[x])));
                            }
                            // Both ids also add a raised body centred at 0.8 of ChipHeight with
                            // explicit extents and id -1.
                            Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x,
                                                                 GameRule.ChipHeight*0.8f, GameRule.ChipSize*z),
                                                     BlockType.Block, new Vector3(GameRule.ChipSize/2f,
                                                                                  GameRule.ChipHeight*0.8f,
                                                                                  GameRule.ChipSize/2f), -1));
                            // The cell counts as solid for both 210 and 400, matching the first
                            // pass.
                            chip[z][x] = "1";
                        }

                        //別
                        if (tileValue == 401)
                        {
                            //地面
                            Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x,
                                                                 -GameRule.ChipHeight, GameRule.ChipSize*z),
                                                     BlockType.Block, int.Parse(line[x])));
                            //なかのやつ
                            Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x, GameRule.ChipHeight*2,
                                                                 GameRule.ChipSize*z), BlockType.Block,
                                                     new Vector3(GameRule.ChipSize/2f, GameRule.ChipHeight*6,
                                                                 GameRule.ChipSize/2f), -1));
                            // A 401 tile stacks a solid column and an AntiBird volume with
                            // identical position and extents, centred at 2*ChipHeight with a
                            // 6*ChipHeight height extent, over its ground block.
                            Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x, GameRule.ChipHeight*2,
                                                                 GameRule.ChipSize*z), BlockType.AntiBird,
                                                     new Vector3(GameRule.ChipSize/2f, GameRule.ChipHeight*6,
                                                                 GameRule.ChipSize/2f), -1));
                            chip[z][x] = "1";
                        }

                        //よくわからないの
                        if (tileValue >= 300 && tileValue <= 319)
                        {
                            //床
                            Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x,
                                                                 -GameRule.ChipHeight, GameRule.ChipSize*z),
                                                     BlockType.Block, int.Parse(line[x])));
                            //柱
                            if (tileValue < 310)
                            {
                                //天板
                                if (tileValue%2 == 0)
                                {
                                    // Wall tiles 300 to 309 add a thin wall through the cell. Even
                                    // ids are narrow in X and span Z, and odd ids span X and are
                                    // narrow in Z, so 304 runs along Z and 305 along X.
                                    Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x, GameRule.ChipHeight,
                                                                         GameRule.ChipSize*z),
                                                             BlockType.Block, new Vector3(GameRule.ChipSize/10.0f,
                                                                                          GameRule.ChipHeight,
                                                                                          GameRule.ChipSize/2.0f),
                                                             -1));
                                }
                                else
                                {
                                    Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x, GameRule.ChipHeight,
                                                                         GameRule.ChipSize*z),
                                                             BlockType.Block, new Vector3(GameRule.ChipSize/2.0f,
                                                                                          GameRule.ChipHeight,
                                                                                          GameRule.ChipSize/10.0f),
                                                             -1));
                                }
                                chip[z][x] = "1";
                            }

                            // Posts for 310 to 313 are shifted 0.476 of a chip from the centre
                            // toward one edge: 310 toward lower Z, 312 toward higher Z, 311 toward
                            // higher X and 313 toward lower X. For example, 310 at z 3 centres its
                            // post at Z = ChipSize*2.524. Ids 314 to 319 get only the ground
                            // block.
                            float add = 0.476f;
                            if (tileValue == 310)
                            {
                                Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x, GameRule.ChipHeight,
                                                                     GameRule.ChipSize*(z - add)),
                                                         BlockType.Block, new Vector3(GameRule.ChipSize/10.0f,
                                                                                      GameRule.ChipHeight,
                                                                                      GameRule.ChipSize/20.0f),
                                                         -1));
                            }
                            if (tileValue == 312)
                            {
                                Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x, GameRule.ChipHeight,
                                                                     GameRule.ChipSize*(z + add)),
                                                         BlockType.Block, new Vector3(GameRule.ChipSize/10.0f,
                                                                                      GameRule.ChipHeight,
                                                                                      GameRule.ChipSize/20.0f),
                                                         -1));
                            }
                            if (tileValue == 311)
                            {
                                Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*(x + add), GameRule.ChipHeight,
                                                                     GameRule.ChipSize*z),
                                                         BlockType.Block, new Vector3(GameRule.ChipSize/20.0f,
                                                                                      GameRule.ChipHeight,
                                                                                      GameRule.ChipSize/10.0f),
                                                         -1));
                            }
                            if (tileValue == 313)
                            {
                                Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*(x - add), GameRule.ChipHeight,
                                                                     GameRule.ChipSize*z),
                                                         BlockType.Block, new Vector3(GameRule.ChipSize/20.0f,
                                                                                      GameRule.ChipHeight,
                                                                                      GameRule.ChipSize/10.0f),
                                                         -1));
                            }
                        }
                        //よくわからないの２
                        if (tileValue >= 320 && tileValue <= 329)
                        {
                            //床
                            Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x,
                                                                 -GameRule.ChipHeight, GameRule.ChipSize*z),
                                                     BlockType.Block, int.Parse(line[x])));
                            //壁
                            float wide = 0.3f;
                            // Ids 320 to 323 build an L of two slabs, each offset 0.2 of a chip
                            // from the cell centre with a 0.3-chip extent. The Z slab goes toward
                            // lower Z for 320 and 321 and toward higher Z for 322 and 323. The X
                            // slab goes toward higher X for 321 and 322 and toward lower X for 320
                            // and 323. Ids 324 to 329 get only the ground block, but they are
                            // still marked solid.
                            float depth = 0.2f;
                            if ((tileValue - 320) == 2)
                            {
                                Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x, GameRule.ChipHeight,
                                                                     GameRule.ChipSize*z + GameRule.ChipSize*depth),
                                                         BlockType.Block, new Vector3(GameRule.ChipSize/10.0f,
                                                                                      GameRule.ChipHeight,
                                                                                      GameRule.ChipSize*wide),
                                                         -1));
                                Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x + GameRule.ChipSize*depth,
                                                                     GameRule.ChipHeight, GameRule.ChipSize*z),
                                                         BlockType.Block, new Vector3(GameRule.ChipSize*wide,
                                                                                      GameRule.ChipHeight,
                                                                                      GameRule.ChipSize/10.0f),
                                                         -1));
                            }
                            if ((tileValue - 320) == 3)
                            {
                                Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x, GameRule.ChipHeight,
                                                                     GameRule.ChipSize*z + GameRule.ChipSize*depth),
                                                         BlockType.Block, new Vector3(GameRule.ChipSize/10.0f,
                                                                                      GameRule.ChipHeight,
                                                                                      GameRule.ChipSize*wide),
                                                         -1));
                                Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x - GameRule.ChipSize*depth,
                                                                     GameRule.ChipHeight, GameRule.ChipSize*z),
                                                         BlockType.Block, new Vector3(GameRule.ChipSize*wide,
                                                                                      GameRule.ChipHeight,
                                                                                      GameRule.ChipSize/10.0f),
                                                         -1));
                            }
                            if ((tileValue - 320) == 1)
                            {
                                Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x, GameRule.ChipHeight,
                                                                     GameRule.ChipSize*z - GameRule.ChipSize*depth),
                                                         BlockType.Block, new Vector3(GameRule.ChipSize/10.0f,
                                                                                      GameRule.ChipHeight,
                                                                                      GameRule.ChipSize*wide),
                                                         -1));
                                Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x + GameRule.ChipSize*depth,
                                                                     GameRule.ChipHeight, GameRule.ChipSize*z),
                                                         BlockType.Block, new Vector3(GameRule.ChipSize*wide,
                                                                                      GameRule.ChipHeight,
                                                                                      GameRule.ChipSize/10.0f),
                                                         -1));
                            }
                            if ((tileValue - 320) == 0)
                            {
                                Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x, GameRule.ChipHeight,
                                                                     GameRule.ChipSize*z - GameRule.ChipSize*depth),
                                                         BlockType.Block, new Vector3(GameRule.ChipSize/10.0f,
                                                                                      GameRule.ChipHeight,
                                                                                      GameRule.ChipSize*wide),
                                                         -1));
                                Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x - GameRule.ChipSize*depth,
                                                                     GameRule.ChipHeight, GameRule.ChipSize*z),
                                                         BlockType.Block, new Vector3(GameRule.ChipSize*wide,
                                                                                      GameRule.ChipHeight,
                                                                                      GameRule.ChipSize/10.0f),
                                                         -1));
                            }

                            // This mark covers every id from 320 to 329, whether or not walls were
                            // added.
                            chip[z][x] = "1";
                        }

                        // A 41x tile anchors a 2x2 area at its cell. It adds a floor-level slab
                        // centred at (x+0.5, z+0.5) chips, since (z - 0.5) + 1 is z + 0.5, with
                        // ChipSize+1 extents. It also adds four posts at x-0.37 or x+1.37 and
                        // z-0.37 or z+1.37 chips, which is 0.13 of a chip inside each outer corner
                        // of the area. The grid cells stay open.
                        if (tileValue/10 == 41)
                        {
                            Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x,
                                                                 -GameRule.ChipHeight, GameRule.ChipSize*z),
                                                     BlockType.Block, int.Parse(line[x])));
                            Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*((x + 0.5f)), -GameRule.ChipHeight,
                                                                 GameRule.ChipSize*((z - 0.5f) + 1)), BlockType.Block,
                                                     new Vector3(GameRule.ChipSize + 1, GameRule.ChipHeight,
                                                                 GameRule.ChipSize + 1), -1));
                            float wide = 0.15f;
                            float depth = 0.37f;
                            Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*(x - depth), GameRule.ChipHeight,
                                                                 GameRule.ChipSize*(z - depth)), BlockType.Block,
                                                     new Vector3(GameRule.ChipSize*wide,
                                                                 GameRule.ChipHeight,
                                                                 GameRule.ChipSize*wide), -1));
                            Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*(x + 1 + depth), GameRule.ChipHeight,
                                                                 GameRule.ChipSize*(z - depth)), BlockType.Block,
                                                     new Vector3(GameRule.ChipSize*wide,
                                                                 GameRule.ChipHeight,
                                                                 GameRule.ChipSize*wide), -1));
                            Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*(x - depth), GameRule.ChipHeight,
                                                                 GameRule.ChipSize*(z + 1 + depth)), BlockType.Block,
                                                     new Vector3(GameRule.ChipSize*wide,
                                                                 GameRule.ChipHeight,
                                                                 GameRule.ChipSize*wide), -1));
                            Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*(x + 1 + depth), GameRule.ChipHeight,
                                                                 GameRule.ChipSize*(z + 1 + depth)), BlockType.Block,
                                                     new Vector3(GameRule.ChipSize*wide,
                                                                 GameRule.ChipHeight,
                                                                 GameRule.ChipSize*wide), -1));
                        }
                        if (tileValue/10 == 42)
                        {
                            // The 42x ground block sits on row z+1, not z. The raised body and its
                            // AntiBird twin are centred over the 2x2 area at (x+0.5, z+0.5) chips
                            // and at 1.5 ChipHeight.
                            Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x,
                                                                 -GameRule.ChipHeight,
                                                                 GameRule.ChipSize*(z + 1)), BlockType.Block,
                                                     int.Parse(line[x])));
                            Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*((x + 0.5f)),
                                                                 GameRule.ChipHeight*1.5f,
                                                                 GameRule.ChipSize*
                                                                 ((z - 0.5f) + 1)), BlockType.Block,
                                                     new Vector3(GameRule.ChipSize + 1,
                                                                 GameRule.ChipHeight*2,
                                                                 GameRule.ChipSize + 1), -1));
                            Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*((x + 0.5f)),
                                                                 GameRule.ChipHeight*1.5f,
                                                                 GameRule.ChipSize*
                                                                 ((z - 0.5f) + 1)), BlockType.AntiBird,
                                                     new Vector3(GameRule.ChipSize + 1,
                                                                 GameRule.ChipHeight*2,
                                                                 GameRule.ChipSize + 1), -1));
                            chip[z][x] = "1";
                            chip[z][x + 1] = "1";
                            chip[z + 1][x] = "1";
                            chip[z + 1][x + 1] = "1";
                        }
                        if (tileValue/10 == 43)
                        {
                            // A 43x tile adds its ground block plus a Floor with id -1 on a
                            // neighbour: 430 on (x, z+1) and 431 on (x+1, z). Other ones digits
                            // add only the ground block, and the cell stays open.
                            Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x,
                                                                 -GameRule.ChipHeight, GameRule.ChipSize*z),
                                                     BlockType.Block, int.Parse(line[x])));
                            if (tileValue%10 == 0)
                            {
                                Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x,
                                                                     -GameRule.ChipHeight,
                                                                     GameRule.ChipSize*(z + 1)), BlockType.Floor,
                                                         -1));
                            }
                            if (tileValue%10 == 1)
                            {
                                Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*(x + 1),
                                                                     -GameRule.ChipHeight, GameRule.ChipSize*z),
                                                         BlockType.Floor, -1));
                            }
                        }

                        //水路の上のところ
                        if (tileValue == 200 || tileValue == 2)
                        {
                            // Ids 200 and 2 both add a waterway with id 200 and an AboveWaterway
                            // block at +ChipHeight with id 1, and both are solid in the grid.
                            Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x,
                                                                 -GameRule.ChipHeight,
                                                                 GameRule.ChipSize*z), BlockType.Waterway,
                                                     new Vector3(GameRule.ChipSize/2f,
                                                                 GameRule.ChipHeight*0.8f,
                                                                 GameRule.ChipSize/2f), 200));
                            Block.Add(new FieldBlock(new Vector3(GameRule.ChipSize*x, GameRule.ChipHeight,
                                                                 GameRule.ChipSize*z), BlockType.AboveWaterway,
                                                     1));
                            chip[z][x] = "1";
                        }
                    }
                }
            }
            // This closes the second reader; the first was closed before the file was reopened.
            sr.Close();
            // If sChip<n>.txt is missing, or a line cannot be parsed or is out of range, the catch
            // closes the reader and generates the search points. Points already read before the
            // failure stay marked.
            try
            {
                // Each line is column then row, so 5,3 marks chip[3][5] as a search point. When
                // this file is read to the end without error, SetSearchChip is not called.
                sr = new StreamReader("Data/sChip" + stageNumber + ".txt");
                int h = 0;
                while (sr.Peek() >= 0)
                {
                    string line = sr.ReadLine();
                    string[] stArray = line.Split(',');
                    chip[int.Parse(stArray[1])][int.Parse(stArray[0])] = "S";
                    h++;
                }
                sr.Close();
            }
            catch
            {
                sr.Close();
                SetSearchChip(chip);
            }


            // Search points are numbered from 1 in row-major order. For example, S marks at row 0
            // column 3 and row 2 column 1 get ids 1 and 2, positioned at Y 0 over their cells.
            int chipId = 1;
            for (int zChip = 0; zChip < chip.Count; zChip++)
            {
                for (int xChip = 0; xChip < chip[zChip].Length; xChip++)
                {
                    // Only S produces a SearchChip; 0 and 1 are skipped.
                    switch (chip[zChip][xChip])
                    {
                        case "0":
                            break;
                        case "1":
                            break;
                            //視覚通信が行うマスだったら
                        case "S":
                            SearchManager.Chips.Add(new SearchChip(
                                new Vector3(GameRule.ChipSize*xChip, 0,
                                            GameRule.ChipSize*zChip),
                                chipId++)
                                );
                            break;
                    }
                }
            }

            chipId++;
            // MakePairs is called after every chip has been added, so it works on the complete
            // list.
            SearchManager.MakePairs();
        }

        /// <summary>
        ///     視覚通信の確認点を入力がない場合自動で生成する。
        /// </summary>
        /// <param name="chip"></param>
        private static void SetSearchChip(List<string[]> chip)
        {
            // A 2x2 window slides over the grid, and the bounds stop one short of the last row and
            // column so the +1 reads stay in range. When exactly one of the four cells is solid,
            // the diagonally opposite cell becomes S, placing points just off the outer corners of
            // solid regions. For example, a window with only its top-left cell solid marks the
            // bottom-right cell.
            for (int zChip = 0; zChip < chip.Count - 1; zChip++)
            {
                for (int xChip = 0; xChip < chip[zChip].Length - 1; xChip++)
                {
                    // sPlace records which cell was solid (0 top-left, 1 top-right, 2 bottom-left,
                    // 3 bottom-right). It is read only when fourCount is 1, so it names the single
                    // solid cell.
                    int fourCount = 0;
                    int sPlace = 0;
                    if (chip[zChip][xChip] == "1")
                    {
                        fourCount++;
                        sPlace = 0;
                    }
                    if (chip[zChip][xChip + 1] == "1")
                    {
                        fourCount++;
                        sPlace = 1;
                    }
                    if (chip[zChip + 1][xChip] == "1")
                    {
                        fourCount++;
                        sPlace = 2;
                    }
                    if (chip[zChip + 1][xChip + 1] == "1")
                    {
                        fourCount++;
                        sPlace = 3;
                    }

                    // With a count of 1 the opposite cell is never solid, so only open or existing
                    // S cells are written; S cells count as open in later windows.
                    if (fourCount == 1)
                    {
                        switch (sPlace)
                        {
                            case 0:
                                chip[zChip + 1][xChip + 1] = "S";
                                break;
                            case 1:
                                chip[zChip + 1][xChip] = "S";
                                break;
                            case 2:
                                chip[zChip][xChip + 1] = "S";
                                break;
                            case 3:
                                chip[zChip][xChip] = "S";
                                break;
                        }
                    }
                }
            }
        }
    }
}
