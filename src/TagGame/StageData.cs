/*
 * Holds the current stage's layout as static data read from "Data/Stage{n}.txt": the player's
 * start position and rotation, the clear day, enemy counts per kind and enemy start positions per
 * kind. Initialize resets the defaults and calls LoadStage only when the stage number changes. A
 * file that cannot be opened sets GameRule.Error and leaves the defaults in place. Positions in
 * the file are in chip units and are multiplied by GameRule.ChipSize.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TagGame
{
    /// <summary>
    /// ステージデータ
    /// </summary>
    class StageData
    {
        /// <summary>
        /// ステージ番号
        /// </summary>
        public static int StageNumber
        {
            get;
            private set;
        }

        /// <summary>
        /// プレイヤーの初期位置
        /// </summary>
        public static Vector3 PlayerFirstPos
        {
            get;
            private set;
        }

        /// <summary>
        /// プレイヤーの初期回転値
        /// </summary>
        public static float PlayerFirstRotate
        {
            get;
            private set;
        }

        /// <summary>
        /// The enum values serve as indexes into EnemyFirstPos and EnemyMaxNum, both created with
        /// length 3 to match.
        /// </summary>
        public enum EnemyKind
        {
            Green,  // 緑（追跡する）
            Red,    // 赤（縄張りを作る）
            Blue    // 青（やたら団体行動する）
        }

        /// <summary>
        /// EnemyFirstPos 用：敵 の Index
        /// <para>- EnemyKind.Green     ：緑（追跡する）</para>
        /// <para>- EnemyKind.Red       ：赤（縄張りを作る）</para>
        /// <para>- EnemyKind.Blue      ：青（やたら団体行動する）</para>
        /// </summary>

        /// <summary>
        /// 敵の初期位置（種類ごと）
        /// </summary>
        public static List<Vector3>[] EnemyFirstPos
        {
            get;
            private set;
        }

        /// <summary>
        /// 敵の出現数
        /// </summary>
        public static int[] EnemyMaxNum
        {
            get;
            private set;
        }

        /// <summary>
        /// クリア日数
        /// </summary>
        public static int ClearDay
        {
            get;
            private set;
        }

        /// <summary>
        /// 鳩時計の設置数
        /// </summary>
        public static int BallNum
        {
            get;
            private set;
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="stageNumber">ステージ番号</param>
        public static void Initialize(int stageNumber)
        {
            // Asking again for the stage already held keeps the existing data without rereading
            // the file.
            if (StageNumber != stageNumber)
            {
                StageNumber = stageNumber;
                PlayerFirstPos = Vector3.Zero;
                PlayerFirstRotate = 0f;

                EnemyFirstPos = new List<Vector3>[3];
                for (int i = 0; i < EnemyFirstPos.Length; i++)
                {
                    EnemyFirstPos[i] = new List<Vector3>();
                }
                
                EnemyMaxNum = new int[3];

                // BallNum is fixed at 50 here and is not read from the file.
                BallNum = 50;

                LoadStage(stageNumber);
            }
        }

        /// <summary>
        /// ステージを読み込む
        /// </summary>
        /// <param name="stageNumber">ステージ番号</param>
        private static void LoadStage(int stageNumber)
        {
            System.IO.StreamReader sr;

            try
            {
                // The path is relative to the working directory; stage 3 opens "Data/Stage3.txt".
                sr = new System.IO.StreamReader("Data/Stage" + stageNumber + ".txt");
            }
            catch (Exception e)
            {
                // On failure the exception is printed, the global error flag is raised, and all
                // values keep the defaults set in Initialize.
                Console.WriteLine(e);
                GameRule.Error = true;
                return;
            }

            EnemyKind kind = StageData.EnemyKind.Green;
            int lineIndex = 0;

            // Peek returns -1 at end of stream, which ends the loop.
            while (sr.Peek() >= 0)
            {
                string line = sr.ReadLine();
                string[] strs = line.Split(',');

                if (lineIndex == 0)  // プレイヤーの初期位置
                {
                    PlayerFirstPos = new Vector3(GameRule.ChipSize * Single.Parse(strs[0]), 0, GameRule.ChipSize * Single.Parse(strs[1]));
                    PlayerFirstRotate = Single.Parse(strs[2]);
                }

                if (lineIndex == 1)  // クリア日数
                {
                    ClearDay = Int32.Parse(strs[0]);

                    for (int i = 0; i < EnemyMaxNum.Length; i++)
                    {
                        EnemyMaxNum[i] = Int32.Parse(strs[i + 1]);
                    }
                }

                if (lineIndex >= 2)  // 敵の属性
                {
                    if (strs.Length == 1)
                    {
                        if (strs[0] == "T")
                            kind = StageData.EnemyKind.Green;
                        else if (strs[0] == "F")
                            kind = StageData.EnemyKind.Red;
                        else if (strs[0] == "S")
                            kind = StageData.EnemyKind.Blue;
                    }
                    else if (strs.Length == 2)
                    {
                        EnemyFirstPos[(int)kind].Add(new Vector3(
                            GameRule.ChipSize * Single.Parse(strs[0]), 0, GameRule.ChipSize * Single.Parse(strs[1])));
                    }
                }

                lineIndex++;
            }

            // The reader is closed only after every line has been read.
            sr.Close();
        }
    }
}
