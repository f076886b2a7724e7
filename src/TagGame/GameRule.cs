namespace TagGame
{
    /// <summary>
    /// ゲームルール
    /// </summary>
    class GameRule
    {
        /// <summary>
        /// データを読み込めなかった場合
        /// </summary>
        public static bool Error = false;
        /// <summary>
        /// Static and mutable, so a flag set by one screen stays visible to every other screen for
        /// the rest of the run.
        /// </summary>
        public static bool Exit = false;

        /// <summary>
        /// 画面サイズ
        /// </summary>
        public static readonly int WindowWidth = 1280;
        public static readonly int WindowHeight = 720;

        /// <summary>
        /// 当たり判定を何フレームごとにやるか（1で全フレームやる）
        /// </summary>
        public static readonly int PhysicsJudgeRate = 1;

        /// <summary>
        /// The stage picked on the select screen. 0 is the tutorial and 1 to MaxStageNumber are
        /// real stages, matching the slide index.
        /// </summary>
        public static int StageNumber = 0;

        /// <summary>
        /// ステージの数
        /// </summary>
        public static readonly int MaxStageNumber = 10;

        /// <summary>
        /// プレイヤーの移動速度
        /// </summary>
        public static readonly float PlayerMoveSpeed = 24f;

        /// <summary>
        /// プレイヤーの回転速度（ラジアン値）
        /// </summary>
        public static readonly float PlayerRotateSpeed = 2.5f;

        /// <summary>
        /// 敵の移動速度
        /// </summary>
        public static readonly float EnemyMoveSpeed = 19f;

        /// <summary>
        /// 敵がプレイヤーの動きに追従するか
        /// </summary>
        public static readonly bool EnemyFollow = true;

        /// <summary>
        /// 敵が卵から主人公になるまでの時間
        /// </summary>
        public static readonly int EnemyEggRate = 3;

        /// <summary>
        /// 透視能力をもつプレイヤーの割合
        /// </summary>
        public static readonly int EnemyClairvoyanceRate = 3;
        
        /// <summary>
        /// カメラ視点の高さ
        /// </summary>
        public static readonly float CameraHeight = 200;
        /// <summary>
        /// The other camera heights and distances are separate values for the clear, gameover and
        /// result views, not offsets from the base values.
        /// </summary>
        public static readonly float CameraClearHeight = 110;
        public static readonly float CameraLookHeight = 0;
        public static readonly float CameraResultHeight = 100;
        public static readonly float CameraGameoverHeight = 120;

        /// <summary>
        /// カメラ注視点の距離
        /// </summary>
        public static readonly float CameraDistante = 400;
        public static readonly float CameraGameoverDistante = 320;
        public static readonly float CameraResultDistante = 420;

        /// <summary>
        /// カメラフォーカス時の距離
        /// </summary>
        public static readonly float CameraFocusDistante = 150;

        /// <summary>
        /// ステージの１マスのサイズ
        /// </summary>
        public static readonly float ChipSize = 800;
        /// <summary>
        /// Stage files give positions in grid cells; they are multiplied by ChipSize to get world
        /// units, so cell (2, 3) becomes (1600, 0, 2400).
        /// </summary>
        public static readonly float ChipHeight = 400;

        /// <summary>
        /// 敵の視野範囲
        /// </summary>
        public static readonly float EnemyViewDistance = ChipSize * 20;
        
        /// <summary>
        /// 昼の長さ
        /// </summary>
        public static readonly double DaytimeLength = 10;
        
        /// <summary>
        /// 夜の長さ
        /// </summary>
        public static readonly double NightLength = 10;

        /// <summary>
        /// 昼と夜が入れ替わる時の切り替わり時間
        /// </summary>
        public static readonly double ChangeTimeLength = 1;

        /// <summary>
        /// 鳩時計による、加算される時間（単位：秒）
        /// </summary>
        public static readonly float BonusSec = 9f;

        /// <summary>
        /// 相撃ちの無敵時間
        /// </summary>
        public static readonly float attackSecond = 0.5f;

        /// <summary>
        /// 重力加速度
        /// </summary>
        public static readonly float GravityAccel = 0.7f;

        /// <summary>
        /// 跳ね阻止係数
        /// （重力を受け跳ねる運動は、この係数を掛ける事で段階的に弱くなる）
        /// </summary>
        public static readonly float ReboundCoefficient = 0.8f;
        
        /// <summary>
        /// オープニングのフェードの時間
        /// </summary>
        public static readonly double Title_OpTime = 2f;

        /// <summary>
        /// タイトル画面でのフェードの時間
        /// </summary>
        public static readonly double Title_FadeTime = 0.1;

        /// <summary>
        /// 画面の切り替わりの際のフェード時間
        /// </summary>
        public static readonly double Screen_FadeTime = 0.3;
    }
}
