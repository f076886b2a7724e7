using Microsoft.Xna.Framework;

namespace TagGame
{
	/// <summary>
	/// 時間管理（ｽﾄｯﾌﾟｳｫｯﾁ機能追加）
	/// </summary>
	class TimeManager
	{
		/// <summary>
		/// 時の状態
		/// </summary>
		public enum DayState
		{
			Daytime = 0,	// 昼モード
			InNight,		// 変化時間（昼→夜）
			Night,			// 夜モード
			InDaytime,		// 変化時間（夜→昼）
			None			// 次の日
		}

		/// <summary>
		/// ゲーム開始からの時間
		/// </summary>
		private static double stopWatch;

		/// <summary>
		/// 音を鳴らすタイミングを比較する為の値
		/// </summary>
		private static double bellCount;

		/// <summary>
		/// 音を鳴らすタイミングを合わせる為の値
		/// </summary>
		private static readonly double FirstCount = 0;

		/// <summary>
		/// 経過日数
		/// </summary>
		public static int DayCount { get; private set; }

		/// <summary>
		/// 時の状態
		/// </summary>
		public static DayState Day { get; private set; }

		/// <summary>
		/// 時を進めているか の状態
		/// </summary>
		public static bool IsStart { get; private set; }

		/// <summary>
		/// 敵の拍子音を出す状態か
		/// </summary>
		private static bool isBeat;

		/// <summary>
		/// ロードメイン時の初期化
		/// </summary>
		public static void Initialize()
		{
			Day = DayState.Daytime;
			bellCount = FirstCount;
			IsStart = false;
			stopWatch = 0.0f;
			DayCount = 0;
			isBeat = false;
		}

		/// <summary>
		/// 止まってた時間を再スタートさせる
		/// </summary>
		public static void Start()
		{
			IsStart = true;
		}

		/// <summary>
		/// 更新
		/// </summary>
		/// <param name="gameTime">ゲーム時間</param>
		/// <param name="bell">音は立てるか</param>
		public static void Update(GameTime gameTime, bool bell)
		{
			// While stopped, neither time nor bells advance, and isBeat keeps its last value.
			if (!IsStart) return;
			stopWatch += gameTime.ElapsedGameTime.TotalSeconds;
			CheckDaystate(GetTimeLength());
			if (bell)
			{
				// UpdateBeat must run before PlayBell: PlayBell raises bellCount, after which
				// stopWatch > bellCount is false and the beat for this tick would be missed.
				UpdateBeat();
				PlayBell();
			}
		}

		/// <summary>
		/// 今の状態の残り時間を返す
		/// </summary>
		/// <returns></returns>
		public static double GetTimeleft()
		{
			return GetTimeLength() - stopWatch;
		}

		/// <summary>
		/// 今の状態の進行度を返す
		/// </summary>
		/// <returns></returns>
		public static float GetTimeRate()
		{
			// Goes from 0 up to about 1 within a phase and drops back to 0 at each phase change.
			return (float)(stopWatch / GetTimeLength());
		}

		/// <summary>
		/// 時間を進めるかを設定する
		/// </summary>
		public static void IsCount(bool start)
		{
			IsStart = start;
		}

		/// <summary>
		/// 今の状態の時間を返す
		/// </summary>
		/// <returns></returns>
		private static double GetTimeLength()
		{
			if (Day == DayState.Daytime) return GameRule.DaytimeLength;
			else if (Day == DayState.Night) return GameRule.NightLength;
			return GameRule.ChangeTimeLength;
		}

		/// <summary>
		/// 状態変更のチェック
		/// </summary>
		/// <param name="time">今の状態の時間</param>
		private static void CheckDaystate(double time)
		{
			if (stopWatch > time)
			{
				// Overshoot past the phase length is dropped, and bells restart from FirstCount in
				// the new phase.
				stopWatch = 0;
				bellCount = FirstCount;
				// Relies on the enum order Daytime, InNight, Night, InDaytime, None; reordering or
				// inserting members changes the cycle.
				Day++;
				// None is never kept as a state; it only marks the end of a full cycle, counts one
				// day, and wraps to Daytime.
				if (Day == DayState.None)
				{
					DayCount++;
					Day = DayState.Daytime;
				}
			}
		}

		/// <summary>
		/// 時を告げる音
		/// </summary>
		private static void PlayBell()
		{
			// bellCount rises by 1 per ring, so a ring comes about once per second of phase time,
			// the first on the first tick after a reset.
			if (stopWatch > bellCount)
			{
				bellCount++;
				if (Day == DayState.Daytime)
				{
					GameSound.Play(GameSound.SE.count1);	// "ちゃらーん"
				}
				else if (Day == DayState.Night)
				{
					GameSound.Play(GameSound.SE.count2);	// "ちゃらんちゃらん"
				}
				else
				{
					GameSound.Play(GameSound.SE.count3);	// "ちゃらんちゃらんちゃらん"
				}
			}
		}

		/// <summary>
		/// 敵の拍子音を出す状態か
		/// </summary>
		/// <returns></returns>
		public static bool IsPlayBeat()
		{
			return isBeat;
		}

		/// <summary>
		/// 敵音の状態を更新
		/// </summary>
		public static void UpdateBeat()
		{
			isBeat = ((stopWatch > bellCount) && (Day == DayState.Daytime || Day == DayState.Night));
		}
	}
}
