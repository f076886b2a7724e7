/*
 * Holds fixed screen positions and sizes as static readonly values for the intro, title, stage
 * select, pause screen, in-game display and end screens. Many rectangles are centered on or
 * anchored from GameRule.WindowWidth and WindowHeight, computed once when the type is initialized.
 * Static initializers run in declaration order, so vec_tt and vec_ps must stay above rect_tt and
 * rect_ps, which read them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TagGame
{
    /// <summary>
    /// 各シーンで表示する画像の位置と大きさ
    /// </summary>
    static class TexState
    {
        //イントロアウトロ
        public static readonly Point vec_se     = new Point(328, 52);                           //ビジョン(仮)
        /// <summary>
        /// Width and height of the title image, used to build rect_tt.
        /// </summary>
        static readonly Point vec_tt = new Point(800, 335);                                     //タイトル
        /// <summary>
        /// Width and height of the space-bar prompt, used to build rect_ps.
        /// </summary>
        static readonly Point vec_ps = new Point(500, 80);                                      //スペースバー
        /// <summary>
        /// Covers the whole window.
        /// </summary>
        public static readonly Rectangle rect_op  = new Rectangle(0, 0 ,GameRule.WindowWidth, GameRule.WindowHeight);                           //オープニング(仮)
        /// <summary>
        /// Centered: 442 and 92 are half of 884 and, rounded down, half of 185.
        /// </summary>
        public static readonly Rectangle rect_op2 = new Rectangle(GameRule.WindowWidth / 2 - 442, GameRule.WindowHeight / 2 - 92, 884, 185);   //オープニング2
        /// <summary>
        /// Centered horizontally by subtracting half the width. For example, a 1280-wide window
        /// gives X = 640 - 400 = 240, with the top fixed at 50.
        /// </summary>
        public static readonly Rectangle rect_tt  = new Rectangle(GameRule.WindowWidth / 2 - vec_tt.X / 2, 50, vec_tt.X, vec_tt.Y);             //タイトル
        public static readonly Rectangle rect_ps  = new Rectangle(GameRule.WindowWidth / 2 - vec_ps.X / 2, 500, vec_ps.X, vec_ps.Y);            //スペースバー
        /// <summary>
        /// Centered horizontally, 738 wide, with its top 50 above the bottom edge, so the 39-high
        /// strip ends 11 short of it.
        /// </summary>
        public static readonly Rectangle rect_cr  = new Rectangle(GameRule.WindowWidth / 2 - 369, GameRule.WindowHeight - 50, 738, 39);        //クレジット


        /// <summary>
        ///ゲームシーンで使わないゲーム情報
        /// </summary>
        public static readonly Point vec_stage1 = new Point(360, 260);                              //Stage(1)
        /// <summary>
        /// Per-stage point pairs. Several stages share values: stages 3, 4 and 9 are all 345 by
        /// 245, and stages 6 and 8 are both 355 by 265.
        /// </summary>
        public static readonly Point vec_stage2 = new Point(335, 225);                              //Stage(2)
        public static readonly Point vec_stage3 = new Point(345, 245);
        public static readonly Point vec_stage4 = new Point(345, 245);
        public static readonly Point vec_stage5 = new Point(340, 235);
        public static readonly Point vec_stage6 = new Point(355, 265);
        public static readonly Point vec_stage7 = new Point(365, 275);
        public static readonly Point vec_stage8 = new Point(355, 265);
        public static readonly Point vec_stage9 = new Point(345, 245);
        public static readonly Point vec_stage10 = new Point(370, 285);

        public static readonly Point vec_stageT = new Point(370, 280);                               //Stage(T)
        public static readonly Point vec_light = new Point(550, 550);                               //ライト(少年)
        /// <summary>
        /// The left selector sits 80 from the left edge. rect_selR mirrors it, because WindowWidth
        /// - 185 leaves 80 plus its 105 width on the right.
        /// </summary>
        public static readonly Rectangle rect_selL  = new Rectangle(80, GameRule.WindowHeight - 260, 105, 82);                //セレクトモード
        public static readonly Rectangle rect_selR = new Rectangle(GameRule.WindowWidth - 185, GameRule.WindowHeight - 260, 105, 82);         //セレクトモード

        /// <summary>
        /// ゲームの終了時の情報
        /// </summary>
        public static readonly Point vec_target     = new Point(780, 290);                          //ターゲット
        public static readonly Point vec_result     = new Point(800, 200);                          //リザルト
        public static readonly Point vec_resultB    = new Point(600, 150);                          //リザルトベース
        public static readonly Point vec_pauseA     = new Point(300, 55);                           //ポーズフォント
        public static readonly Point vec_pauseB     = new Point(320, 80);                           //ポーズベース
        public static readonly Point vec_pauseC     = new Point(280, 70);                           //ネクスト

        public static readonly Point vec_shadow     = new Point(2, 6);                              //影
        public static readonly Point vec_targetNum  = new Point(25, 43);                            //ターゲット数(小)
        public static readonly Point vec_targetNum2 = new Point(30, 55);                            //ターゲット数(大)
        public static readonly Point vec_eye  = new Point(350, 475);                                //噂
        /// <summary>
        /// Same values as vec_target.
        /// </summary>
        public static readonly Point vec_left = new Point(780, 290);                                //ねこ
        public static readonly Point vec_leftNum = new Point(110, 180);                             //ねこの数
        public static readonly Point vec_line = new Point(310, 32);                                 //左隅PainEye

        /// <summary>
        /// ゲームの終了時の、顔が出るあたりの場所と届ける所の場所
        /// </summary>
        public static readonly Rectangle rect_help  = new Rectangle(GameRule.WindowWidth / 2 - 440, GameRule.WindowHeight / 2 - 300, 880, 600);		//ヘルプ
        /// <summary>
        /// Two back buttons, both 130 by 120: one anchored from the bottom-right corner, the other
        /// 230 from the left and 200 above the bottom.
        /// </summary>
        public static readonly Rectangle rect_backA = new Rectangle(GameRule.WindowWidth - 280, GameRule.WindowHeight - 180, 130, 120);                     //戻る48
        public static readonly Rectangle rect_backB = new Rectangle(230, GameRule.WindowHeight - 200, 130, 120);                                            //戻る40
        /// <summary>
        /// Anchored at the origin, so only its 350 square size is fixed here. rect_circleT holds a
        /// separate 210 by 210 Vector2.
        /// </summary>
        public static readonly Rectangle rect_circle= new Rectangle(0,0, 350, 350);                                //把握サークル
        public static readonly Vector2 rect_circleT = new Vector2(210, 210);                        //Point　把握サークル
        public static readonly Vector2 vec_findMark = new Vector2(150, 147);                        //クエスチョンマーク
        public static readonly Rectangle rect_item  = new Rectangle(GameRule.WindowWidth - 300, GameRule.WindowHeight - 230, 230, 150);        //アイテム96
        /// <summary>
        /// ゲーム中に表示する「次ネコどこ?」と「噂」に関する表示
        /// </summary>
        public static readonly Rectangle rect_left2 = new Rectangle(148, 15, 398, 83);              //次ネコどこ?
        public static readonly Rectangle rect_eggleft    = new Rectangle(330, 20, 250, 95);         //猫
        /// <summary>
        /// Right-aligned with 50 to spare: it starts 350 from the right edge and is 300 wide.
        /// </summary>
        public static readonly Rectangle rect_timeLeft      = new Rectangle(GameRule.WindowWidth - 350, 15, 300, 100);      //時間
		
        /// <summary>
        /// ゲームの一時停止に関する画像
        /// </summary>
        public static readonly Rectangle rect_pause = new Rectangle(GameRule.WindowWidth / 2 - 230, GameRule.WindowHeight / 2 - 300, 460, 600);    //ポーズベース
        public static readonly Point point_cursor   = new Point(112, 140);                          //カーソル

        /// <summary>
        /// Button marks clustered near the bottom-right corner, each placed by its distance from
        /// the right and bottom edges.
        /// </summary>
        public static readonly Rectangle rect_mark1 = new Rectangle(GameRule.WindowWidth - 290, GameRule.WindowHeight - 220, 40, 75);       //推理
        public static readonly Rectangle rect_mark2 = new Rectangle(GameRule.WindowWidth - 138, GameRule.WindowHeight - 295, 100, 55);      //リリース
        public static readonly Rectangle rect_mark3 = new Rectangle(GameRule.WindowWidth - 132, GameRule.WindowHeight - 185, 95, 65);       //噂
        public static readonly Rectangle rect_markLB= new Rectangle(GameRule.WindowWidth - 295, GameRule.WindowHeight - 205, 85, 45);    //BA
        public static readonly Rectangle rect_markRB= new Rectangle(GameRule.WindowWidth - 135, GameRule.WindowHeight - 255, 90, 47);    //BB
        public static readonly Rectangle rect_markA = new Rectangle(GameRule.WindowWidth - 125, GameRule.WindowHeight - 165, 70, 70);    //A
        /// <summary>
        /// Centered: 292 and 263 are half of 584 and 526.
        /// </summary>
        public static readonly Rectangle rect_count = new Rectangle(GameRule.WindowWidth / 2 - 292, GameRule.WindowHeight / 2 - 263, 584, 526); //じ
        /// <summary>
        ///ゲームで必要な情報をまとめる
        /// </summary>
        public static readonly Rectangle rect_PaintEye = new Rectangle(GameRule.WindowWidth - 148, GameRule.WindowHeight - 295, 115, 57);          //BB噂
        /// <summary>
        /// Loading indicator, anchored from the bottom-right corner next to the loading text in
        /// rect_loadString.
        /// </summary>
        public static readonly Rectangle rect_loadCircle    = new Rectangle(GameRule.WindowWidth - 190, GameRule.WindowHeight - 140, 150, 150);     //ロード
        public static readonly Rectangle rect_loadString    = new Rectangle(GameRule.WindowWidth - 600, GameRule.WindowHeight - 150, 300, 70);      //ロード
      }
}
