using Microsoft.Xna.Framework;

namespace TagGame
{
    /// <summary>
    /// MarkTimer.csで扱う、UIデータの受け渡しクラスの定義
    /// </summary>
    class MarkState
    {
        /// <summary>ポジション情報</summary>
        public Vector2 Position { get; set; }
        /// <summary>回転角度</summary>
        public float Rotate { get; set; }
        /// <summary>拡大率</summary>
        public float Scale { get; set; }
        /// <summary>アルファ値</summary>
        public float Alpha { get; set; }
    }
}
