using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Fenvarex;

namespace TagGame
{
    /// <summary>
    /// ステージの敵（卵を含む）をまとめて管理する。
    /// Builds the stage's starting enemies, runs them by day and by night, lays, hatches and
    /// evolves them, and keeps one State list in step with them for the hit tests.
    /// </summary>
    class EnemyManager
    {
        #region 系統（色ごとの進化の規則）
        // The whole birth and evolution rule is kept in this region.
        //   Green (stage file T): EggG -> NonossG -> Nonoloss -> Nonogaloss
        //   Red   (stage file F): EggR -> NonossR -> Cokanos  -> Cokanotos
        //   Blue  (stage file S):          NonossB -> Nonofass -> Hyunofass
        // Only green and red have eggs, so only they carry and lay them. A colour never has more
        // than StageData.EnemyMaxNum of its kind (enemies and eggs together) on the field; the
        // stage starts with its first EnemyMaxNum positions of each kind.
        // Eggs hatch and enemies evolve on the first frame of a night when IsEvolveTiming(DayCount)
        // holds (stage 3 is final). At that moment the non-egg enemies take turns in list order:
        // with t = n + DayCount (n = 0, 1, 2 ... counting non-egg enemies), t % EnemyEggRate == 0
        // carries an egg and t % EnemyClairvoyanceRate == EnemyClairvoyanceRate - 1 is
        // clairvoyant. A carrier lays its egg where it stands once NightLength / 2 is left.

        const int EggStage = 0;
        const int FirstStage = 1;
        const int LastStage = 3;

        /// <summary>
        /// 発見した敵の色ごとの目（MainUI の findEye[value - 1] = EYEG, EYEB, EYER）。
        /// Indexed by StageData.EnemyKind: Green 1, Red 3, Blue 2.
        /// </summary>
        static readonly int[] FindEye = { 1, 3, 2 };

        /// <summary>
        /// 卵があるか
        /// </summary>
        static bool HasEgg(StageData.EnemyKind kind)
        {
            return kind != StageData.EnemyKind.Blue;
        }

        /// <summary>
        /// 色と段階から敵を作る
        /// </summary>
        BaseAIEnemy Create(StageData.EnemyKind kind, int stage, Vector3 pos, float rotate, State.BuffEffect buff, int birthDay)
        {
            switch (kind)
            {
                case StageData.EnemyKind.Green:
                    if (stage == EggStage) return new EggG(game, bManager, pos, rotate, birthDay);
                    if (stage == FirstStage) return new NonossG(game, bManager, pos, rotate, birthDay);
                    if (stage == 2) return new Nonoloss(game, bManager, pos, rotate, buff, birthDay);
                    return new Nonogaloss(game, bManager, pos, rotate, buff, birthDay);
                case StageData.EnemyKind.Red:
                    if (stage == EggStage) return new EggR(game, bManager, pos, rotate, birthDay);
                    if (stage == FirstStage) return new NonossR(game, bManager, pos, rotate, birthDay);
                    if (stage == 2) return new Cokanos(game, bManager, pos, rotate, buff, birthDay);
                    return new Cokanotos(game, bManager, pos, rotate, buff, birthDay);
                default:
                    if (stage == FirstStage) return new NonossB(game, bManager, pos, rotate, birthDay);
                    if (stage == 2) return new Nonofass(game, bManager, pos, rotate, buff, birthDay);
                    return new Hyunofass(game, bManager, pos, rotate, buff, birthDay);
            }
        }
        #endregion

        /// <summary>
        /// 敵一体分（色と段階を覚えておく）
        /// </summary>
        class Member
        {
            public BaseAIEnemy Enemy;
            public StageData.EnemyKind Kind;
            public int Stage;
        }

        Game game;
        BMManager bManager;
        List<Member> members = new List<Member>();
        /// <summary>
        /// members と同じ順の State。ItemBallManager.CheckHit が書き込み、UpdateEnemyState で戻す
        /// </summary>
        List<State> states = new List<State>();
        List<BishamonComponent> effects = new List<BishamonComponent>();
        bool night;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EnemyManager(Game game, BMManager bManager)
        {
            Initialize(game, bManager);
        }

        /// <summary>
        /// 初期化（古い敵を消してステージの最初の敵を作り直す）
        /// </summary>
        public void Initialize(Game game, BMManager bManager)
        {
            Dispose();
            this.game = game;
            this.bManager = bManager;
            night = false;

            for (int k = 0; k < StageData.EnemyFirstPos.Length; k++)
            {
                List<Vector3> firstPos = StageData.EnemyFirstPos[k];
                for (int i = 0; i < firstPos.Count && i < StageData.EnemyMaxNum[k]; i++)
                {
                    Add((StageData.EnemyKind)k, FirstStage, firstPos[i], 0f, State.BuffEffect.None);
                }
            }
            RefreshState();
        }

        /// <summary>
        /// メモリ解放
        /// </summary>
        public void Dispose()
        {
            foreach (Member m in members)
            {
                m.Enemy.Dispose();
            }
            members.Clear();
            states.Clear();
            foreach (BishamonComponent c in effects)
            {
                c.Dispose();
            }
            effects.Clear();
        }

        /// <summary>
        /// ゲームシーンの更新
        /// </summary>
        /// <param name="playerState">プレイヤーのステータス</param>
        /// <param name="playerAngle">プレイヤーの向き（音の聞こえ方）</param>
        /// <param name="paintRate">索敵ボーナスの残り（0より大きい間は敵が壁越しに見える）</param>
        public void Update(State playerState, float playerAngle, float paintRate)
        {
            bool nowNight = TimeManager.Day == TimeManager.DayState.Night;
            if (nowNight && !night)
            {
                Evolve();
                AssignNightRoles();
            }
            night = nowNight;

            foreach (Member m in members)
            {
                if (night)
                {
                    m.Enemy.UpdateNight(playerState);
                    m.Enemy.UpdateEffect();
                }
                else
                {
                    m.Enemy.UpdateDaytime(playerState);
                }
                m.Enemy.UpdateSound(playerState.Position, playerAngle);

                // The bonus shows every enemy by sonar; the sonar mark goes when the bonus ends.
                State s = m.Enemy.State;
                if (paintRate > 0 && s.Buff == State.BuffEffect.None)
                {
                    s.Buff = State.BuffEffect.Sonar;
                }
                else if (paintRate <= 0 && s.Buff == State.BuffEffect.Sonar)
                {
                    s.Buff = State.BuffEffect.None;
                }
                m.Enemy.State = s;
            }

            if (night && TimeManager.GetTimeleft() <= GameRule.NightLength / 2)
            {
                LayEggs();
            }
            RefreshState();
        }

        /// <summary>
        /// 敵の State の一覧（敵と同じ順。書き込みは UpdateEnemyState で敵に戻る）
        /// </summary>
        public List<State> GetEnemyState()
        {
            return states;
        }

        /// <summary>
        /// 書き換えられた State を敵に戻し、倒された敵を消す
        /// </summary>
        public void UpdateEnemyState()
        {
            for (int i = members.Count - 1; i >= 0; i--)
            {
                members[i].Enemy.State = states[i];
                if (!states[i].live)
                {
                    members[i].Enemy.Dispose();
                    members.RemoveAt(i);
                }
            }
            RefreshState();
        }

        /// <summary>
        /// プレイヤーを見つけている（直進で追っている）敵の State
        /// </summary>
        public List<State> GetFindEnemy()
        {
            List<State> find = new List<State>();
            for (int i = 0; i < members.Count; i++)
            {
                if (IsFinding(i))
                {
                    find.Add(states[i]);
                }
            }
            return find;
        }

        /// <summary>
        /// 0: 誰も見つけていない、1..3: 最初に見つけた敵の色の目（EYEG, EYEB, EYER）
        /// </summary>
        public int GetFindState()
        {
            for (int i = 0; i < members.Count; i++)
            {
                if (IsFinding(i))
                {
                    return FindEye[(int)members[i].Kind];
                }
            }
            return 0;
        }

        /// <summary>
        /// 生きている敵の数（卵を除く）
        /// </summary>
        public int GetEnemyNum()
        {
            return states.FindAll(n => n.live && !n.Egg).Count;
        }

        /// <summary>
        /// 生きている卵の数
        /// </summary>
        public int GetEnemyEggNum()
        {
            return states.FindAll(n => n.live && n.Egg).Count;
        }

        /// <summary>
        /// モデル情報の更新
        /// </summary>
        public void UpdateModel()
        {
            foreach (Member m in members)
            {
                m.Enemy.UpdateModel();
            }
            for (int i = effects.Count - 1; i >= 0; i--)
            {
                if (effects[i].Finished)
                {
                    effects[i].Dispose();
                    effects.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// レンダリングする前に描画データを更新する
        /// </summary>
        public void UpdataRenderData(Renderer.RenderData renderData)
        {
            for (int i = 0; i < members.Count; i++)
            {
                members[i].Enemy.UpdataRenderData(i, renderData);
            }
        }

        /// <summary>
        /// エフェクトを表示する
        /// </summary>
        public void DrawModel(GameTime gameTime)
        {
            foreach (Member m in members)
            {
                m.Enemy.Draw();
            }
            foreach (BishamonComponent c in effects)
            {
                c.UserDraw();
            }
        }

        /// <summary>
        /// ポーズ画面中の処理（true で動かす、false で止める）
        /// </summary>
        public void PausingModel(bool run)
        {
            foreach (Member m in members)
            {
                m.Enemy.PausingModel(run);
            }
            foreach (BishamonComponent c in effects)
            {
                c.Enabled = run;
            }
        }

        /// <summary>
        /// クリア時に全ての敵を爆発させて消す
        /// </summary>
        public void BomberAllEnemy()
        {
            foreach (Member m in members)
            {
                AddEffect("iwa", m.Enemy.State.Position);
                m.Enemy.Dispose();
            }
            members.Clear();
            RefreshState();
        }

        /// <summary>
        /// 敵を加える
        /// </summary>
        void Add(StageData.EnemyKind kind, int stage, Vector3 pos, float rotate, State.BuffEffect buff)
        {
            Member m = new Member();
            m.Kind = kind;
            m.Stage = stage;
            m.Enemy = Create(kind, stage, pos, rotate, buff, TimeManager.DayCount);
            members.Add(m);
        }

        /// <summary>
        /// 孵化・進化（夜の始まり）
        /// </summary>
        void Evolve()
        {
            foreach (Member m in members)
            {
                if (m.Stage >= LastStage || !m.Enemy.IsEvolveTiming(TimeManager.DayCount))
                {
                    continue;
                }
                State s = m.Enemy.State;
                Vector3 pos = new Vector3(s.Position.X, 0, s.Position.Z);
                BaseAIEnemy next = Create(m.Kind, m.Stage + 1, pos, s.Rotate, s.Buff, TimeManager.DayCount);
                AddEffect("sinnka", pos);
                m.Enemy.Dispose();
                m.Enemy = next;
                m.Stage++;
            }
        }

        /// <summary>
        /// 今夜、卵を持つ敵と透視する敵を決める（順番制）
        /// </summary>
        void AssignNightRoles()
        {
            int[] count = new int[StageData.EnemyMaxNum.Length];
            foreach (Member m in members)
            {
                count[(int)m.Kind]++;
            }

            int n = 0;
            foreach (Member m in members)
            {
                if (m.Stage == EggStage)
                {
                    continue;
                }
                int turn = n + TimeManager.DayCount;
                n++;

                m.Enemy.havingEgg = false;
                if (turn % GameRule.EnemyEggRate == 0 && HasEgg(m.Kind)
                    && count[(int)m.Kind] < StageData.EnemyMaxNum[(int)m.Kind])
                {
                    m.Enemy.havingEgg = true;
                    count[(int)m.Kind]++;
                }
                if (turn % GameRule.EnemyClairvoyanceRate == GameRule.EnemyClairvoyanceRate - 1)
                {
                    m.Enemy.Clairvoyance = true;
                }
            }
        }

        /// <summary>
        /// 卵を持つ敵がその場に卵を産む（夜の半ば）
        /// </summary>
        void LayEggs()
        {
            int memberCount = members.Count;
            for (int i = 0; i < memberCount; i++)
            {
                Member m = members[i];
                if (!m.Enemy.havingEgg)
                {
                    continue;
                }
                m.Enemy.havingEgg = false;
                if (members.FindAll(o => o.Kind == m.Kind).Count < StageData.EnemyMaxNum[(int)m.Kind])
                {
                    Add(m.Kind, EggStage, m.Enemy.State.Position, m.Enemy.State.Rotate, State.BuffEffect.None);
                }
            }
        }

        /// <summary>
        /// 見つけているか
        /// </summary>
        bool IsFinding(int i)
        {
            return states[i].live && !states[i].Egg
                && members[i].Enemy.MovingState == BaseAIEnemy.Moving.StraightRun;
        }

        /// <summary>
        /// State の一覧を敵に合わせる
        /// </summary>
        void RefreshState()
        {
            states.Clear();
            foreach (Member m in members)
            {
                states.Add(m.Enemy.State);
            }
        }

        /// <summary>
        /// 管理するエフェクトを出す
        /// </summary>
        void AddEffect(string name, Vector3 pos)
        {
            BishamonComponent b = new BishamonComponent(bManager, game);
            b.Initialize(name, pos, Matrix.Identity, new Vector3(100f));
            b.Run = true;
            game.Components.Add(b);
            effects.Add(b);
        }
    }
}
