using Libraries;
using Microsoft.Xna.Framework.Audio;

namespace TagGame
{
    /// <summary>
    /// ゲーム中に鳴る音に関するクラスです。
    /// </summary>
    public class GameSound
    {
        /// <summary>
        /// BGM一覧
        /// </summary>
        public enum BGM : int
        {
            bgm_daytime = 0,    //昼の音楽
            bgm_night = 1,      //夜の音楽(体験版)
            bgm_daytime2 = 2,    //昼の音楽2
            bgm_night2 = 3,      //夜の音楽2
            bgm_title = 4,      //title
            bgm_select = 5,      //セレクト

            None = 6,       //鳴らさない
        }

        /// <summary>
        /// SE一覧
        /// </summary>
        public enum SE : int
        {
            /* ステージ共通 */
            count1 = 0,
            /// <summary>
            /// Members after count1 take consecutive values, so attack_hit is 20. Inserting a
            /// member before None pushes attack_hit to 21, the same value as None, and ToString
            /// then cannot tell them apart.
            /// </summary>
            count2,
            count3,
            nonoss_ground,      //地上ノノス
            galoss_run,         //走りガロス
            notoss_wing,        //飛行ノトス
            notoss_jump,        //ジャンプノトス
            notoss_jump2,        //ジャンプノトス
            shot,               //チッキ射出
            fass_atack,          //ファス突進
            fass_atack2,          //ファス突進
            decide,      //選択
            cancel,     //キャンセル
            select_pause,      //ポーズ中にカーソル移動
            select_picture,    //アルバム内にカーソル移動
            select_stone,      //キャラ紹介中にカーソル移動
            game_clear,      //ゲームクリア
            game_over,       //ゲームオーバー
            white,       //フラッシュ
            attack,       //攻撃音
            attack_hit,       //攻撃が当たったとき

            None = 21,           //鳴らさない
        }

        /// <summary>
        /// 指定したBGMを鳴らします。
        /// </summary>
        /// <param name="bgmNumber">BGM</param>
        public static void Play(BGM bgmNumber)
        {
            // The enum member name is passed as the sound name, so renaming a member changes which
            // sound SoundManager is asked for.
            SoundManager.PlayBGM(bgmNumber.ToString());
        }

        /// <summary>
        /// 指定したBGMを指定時間後に鳴らします
        /// </summary>
        /// <param name="bgmNumber">BGM</param>
        /// <param name="delay">遅延させる時間</param>
        public static void Play(BGM bgmNumber, int delay)
        {
            // The delay is passed straight through without conversion.
            SoundManager.PlayBGM(bgmNumber.ToString(), delay);
        }

        /// <summary>
        /// 指定したSEを鳴らします。
        /// </summary>
        public static void Play(SE seNumber)
        {
            SoundManager.PlaySE(seNumber.ToString());
        }

        /// <summary>
        /// 3次元的な視点や発音球を調整して音を鳴らします。
        /// </summary>
        /// <param name="seNumber">鳴らす音</param>
        /// <param name="listener">聞こえ方のボリューム調整（視点）</param>
        /// <param name="emitter">鳴らす音のボリューム調整（発音球）</param>
        public static Cue Play(SE seNumber, AudioListener listener, AudioEmitter emitter)
        {
            // Only this overload returns the Cue, so the caller can keep hold of the 3D sound
            // after it starts.
            return SoundManager.Play3DSE(seNumber.ToString(), listener, emitter);
        }

        /// <summary>
        /// 引数の音を止めます。
        /// </summary>
        /// <param name="bgmNumber">止める音</param>
        public static void Stop(BGM bgmNumber)
        {
            // Stops one BGM by its member name. StopBGM() with no argument stops them all.
            SoundManager.StopBGM(bgmNumber.ToString());
        }

        /// <summary>
        /// BGM全部止めます。
        /// </summary>
        public static void StopBGM()
        {
            SoundManager.StopBGM();
        }

        /// <summary>
        /// すべての音を止めます。
        /// </summary>
        public static void StopAll()
        {
            SoundManager.StopAll();
        }

        /// <summary>
        /// Pauses only sound effects and leaves BGM playing. Pair it with ResumeSE.
        /// </summary>
        public static void PauseSE()
        {
            SoundManager.PauseSE();
        }

        public static void ResumeSE()
        {
            SoundManager.ResumeSE();
        }
    }
}
