/*
 * Drives an enemy that patrols a grid of search chips, chases a player it can see, and turns
 * toward the player by day. UpdateNight first flattens the height and applies a pending
 * Clairvoyance request. It then lets a subclass set speed in SetNewStatus and calls the mover for
 * the current Moving state, which acts only while stop is set. MoveNight steers, and CheckStop
 * detects arrival or stalling. The stop flag hands control back and forth: movers fill target and
 * clear stop, and CheckStop sets it again. Each chip's score grows while the enemy walks and drops
 * to 0 when reached, so patrol drifts toward places left unvisited longest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Fenvarex;
using Libraries;

namespace TagGame
{
    abstract class BaseAIEnemy : Enemy
    {
        #region ステータスの宣言
        public enum Moving { Patrol, RouteRun, StraightRun, Special, }//敵の移動種類
        public Moving MovingState { get { return moving; } }

        /// <summary>
        /// Shared small constant with several uses: the 1-in-10 chance in the daytime turn trigger,
        /// the cap on oldTarget, the length of an avoidance burst and the multiplier of its turn,
        /// and the upper bound of the random jitter added to the route refresh countdown.
        /// </summary>
        protected const int logNum = 10;//視認確率 数値が小さいほど見やすい
        /// <summary>
        /// Counted down only on sightings that choose a route. Those happen at most every third
        /// CheckStop tick, so a chase route is rebuilt after about 80 such sightings, not after 80
        /// calls.
        /// </summary>
        protected const int routeRefleshLate = 80;//経路探索を行う間隔
        /// <summary>
        /// MovePatrol routes to the single highest-scored chip when patrolRefleshConut is a
        /// multiple of this. Otherwise it asks RouteMaker.MakeRouteProbabilitys for a route.
        /// </summary>
        protected const int patrolRefleshLate = 4;//探索強制Bot経路切り替え間隔

        protected int routeNum = RouteMaker.routeNum;                       //経路探索の計算量
        protected int makeRouteLimit = RouteMaker.makeRouteLimit;           //経路探索の計算量

        protected Moving moving;                                        //移動状態
        protected Vector3 target;                                       //進路方向
        protected int targetChip;                                       //探査先のチップ

        /// <summary>
        /// Per-chip scores matched by ID. Each is raised by 1 on every moving call and set to 0
        /// when the enemy reaches or touches that chip.
        /// </summary>
        protected List<SearchProbability> searchProbabilitys;           //探査優先度像
        protected Vector3 routeTarget;                                  //経路探索目標
        /// <summary>
        /// Set by clairvoyance and by the daytime fold-back of a RouteRun. It lets MovePatrol route
        /// to routeTarget and then drop the route once routeTarget is in straight view.
        /// </summary>
        protected bool ifRouteTarget;                                   //経路探索の上書きを許可する
        /// <summary>
        /// Tick counter advanced only by CheckStop. Its parity picks which half of the chips are
        /// tested, and every third value enables the sight check in MoveNight.
        /// </summary>
        protected int syoriDivide;                                      //間引き処理用

        /// <summary>
        /// Recently visited chips, passed to MakeRouteProbabilitys. MoveNight drops the oldest
        /// entry while the list holds more than logNum.
        /// </summary>
        protected List<SearchChip> oldTarget;                           //前に到着した場所
        protected List<SearchChip> route;                               //経路

        protected int routeRefleshConut;                                //経路再探査を行うまでの時間
        protected int patrolRefleshConut;                               //パトロールを行うまでの時間
        /// <summary>
        /// True means there is no current target and the mover for the state should choose one.
        /// Movers clear it once a target is set, and CheckStop sets it again.
        /// </summary>
        protected bool stop;                                            //一時停止許可

        /// <summary>
        /// Degrees turned toward the target on each MoveNight call; 5 unless changed through
        /// HomingPower.
        /// </summary>
        protected float homingPower;                                    //移動角度の変化量
        protected bool clairvoyanceSet;                                 //今回の探査目標がセットされているか
        /// <summary>
        /// Signed sum of turning since the last snap. Once its magnitude passes 200, MoveNight
        /// snaps straight to the target heading.
        /// </summary>
        protected float homingedAngle;                                  //移動角度の累積

        /// <summary>
        /// Remaining calls of an avoidance burst. While it is positive, avoidRotate is added to the
        /// heading on each call.
        /// </summary>
        protected int avoidTime;                                        //回避演算する間隔
        protected int avoidRotate;                                      //回避量
        /// <summary>
        /// Avoidance bursts since the last abnormalReset. More than two makes CheckStop drop the
        /// route and replan.
        /// </summary>
        protected int avoidCount;                                       //回避行動を行った回数

        protected Random rand;                                          //不規則性

        /// <summary>
        /// Overwritten with the current position on each daytime call until the time left falls to
        /// GameRule.DaytimeLength - 0.5.
        /// </summary>
        protected Vector3 dayTimePos;                                   //日中に誘惑された時に行くべき位置
        /// <summary>
        /// Countdown that drives the daytime turn. Positive values turn the enemy, and a new burst
        /// may start only once it is below -4.
        /// </summary>
        protected int dayTurn;                                          //日中に敵が動いた時間

        public float HomingPower 
        { 
            get { return homingPower; }
            set { homingPower = value; }
        }
        #endregion
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="game"></param>
        /// <param name="bManager"></param>
        public BaseAIEnemy(Game game, BMManager bManager) : base(game, bManager)
        {
            // Starts with stop set, so the first night call plans a route. patrolRefleshConut
            // starts at a random 0 to 3, so enemies built together do not all jump to the top chip
            // on the same call.
            rand = new Random(TimeHelper.GetRondomSeed());
            target = Vector3.Zero;
            oldTarget = new List<SearchChip>();
            route = new List<SearchChip>();
            searchProbabilitys = FieldManager.SearchManager.GetProbabilityList();
            // Sorting by random Guid keys shuffles the list. Because OrderBy is stable, this order
            // decides which chip wins a tie for the highest score in MovePatrol.
            searchProbabilitys = searchProbabilitys.OrderBy(n => Guid.NewGuid()).ToList();
            patrolRefleshConut = rand.Next(patrolRefleshLate);
            Clairvoyance = false;
            moving = Moving.Patrol;
            stop = true;
            avoidTime = 0;
            abnormalReset();
            homingPower = 5;
            syoriDivide = 0;
            routeRefleshConut = routeRefleshLate;
        }
        /// <summary>
        /// 敵の特性に基づいた特殊効果処理
        /// </summary>
        public abstract void UpdateEffect();
        /// <summary>
        /// 日中の行動
        /// </summary>
        /// <param name="playerState"></param>
        protected void DayTimeFuriMuki(State playerState)
        {
            // Turns the enemy toward the player in short bursts and hops its height while it
            // turns. Atan2(X, Z) measures the heading from the +Z axis, the same convention
            // MoveNight uses when it builds Move from Sin and Cos of Rotate.
            Vector3 dirTarget = playerState.Position - State.Position;
            // When the time left is 0.5 or less, the height is put back to 0 and nothing else
            // runs.
            if (TimeManager.GetTimeleft() <= 0.5)
            {
                state.Position = new Vector3(state.Position.X, 0, state.Position.Z);
                return;
            }
            // While the time left is still above DaytimeLength - 0.5, only dayTimePos is recorded;
            // turning starts after that.
            if (TimeManager.GetTimeleft() <= GameRule.DaytimeLength - 0.5)
            {
                if (dayTurn > 0)
                {
                    float toPlayerArg = MathHelper.ToDegrees((float)Math.Atan2(dirTarget.X, dirTarget.Z));
                    // MyMath.CheckRotateLength picks the turning side. If its answer flips after
                    // the step, the heading has passed the player's direction and is snapped onto
                    // it.
                    if (MyMath.CheckRotateLength(state.Rotate, toPlayerArg))
                    {
                        // Step size scales with both dayTurn and height. For example, dayTurn 19
                        // at height 6 turns 19 * 0.01 * 6 = 1.14 degrees. At height 0 the step is
                        // 0, so the first call of a burst only lifts the enemy.
                        state.Rotate -= dayTurn * 0.01f * state.Position.Y;
                        if (!MyMath.CheckRotateLength(state.Rotate, toPlayerArg))
                        {
                            state.Rotate = toPlayerArg;
                            homingedAngle = 0;
                        }
                        else if (state.Position.Y < 7f)
                        {
                            // Height becomes dayTurn % 7, which is 0 to 6 while dayTurn is
                            // positive. It falls by one on each call and wraps: 20 gives 6, then
                            // 19 gives 5.
                            state.Position = new Vector3(state.Position.X, dayTurn % 7, state.Position.Z);
                        }
                    }
                    else
                    {
                        state.Rotate += dayTurn * 0.01f * state.Position.Y;
                        if (MyMath.CheckRotateLength(state.Rotate, toPlayerArg))
                        {
                            state.Rotate = toPlayerArg;
                            homingedAngle = 0;
                        }
                        else if (state.Position.Y < 7f)
                        {
                            state.Position = new Vector3(state.Position.X, dayTurn % 7, state.Position.Z);
                        }
                    }
                }
                // A new burst needs dayTurn at -5 or lower, a 1 in logNum chance, and the player
                // closer than two chips. This leaves at least five quiet calls after a burst ends.
                if(dayTurn < -4 && rand.Next(logNum) == 0 && dirTarget.Length() < GameRule.ChipSize * 2)
                {
                    // Next excludes its upper bound, so a burst lasts 15 to 29 calls.
                    dayTurn = rand.Next(15,30);
                }
                dayTurn--;
            }
            else
            {
                dayTimePos = state.Position;
            }
        }
        /// <summary>
        /// 日中の行動を決める
        /// </summary>
        /// <param name="playerState"></param>
        public override void UpdateDaytime(State playerState)
        {
            //画像系からセットするべき場合はPatrol以外にもセットされる
            Clairvoyance = false;
            // The sighting and clairvoyance flags are cleared on every daytime call, and any chase
            // state is folded back to Patrol below.
            ifRouteTarget = false;
            clairvoyanceSet = false;
            havingEgg = false;
            DayTimeFuriMuki(playerState);
            if (moving == Moving.RouteRun)
            {
                moving = Moving.Patrol;
                // A route chase becomes patrol that keeps routeTarget, so on the next night
                // MovePatrol can head straight there once it is in view.
                ifRouteTarget = true;
            }
            if (moving == Moving.StraightRun)
            {
                // A straight chase is dropped entirely. With stop false, the enemy keeps walking
                // to its old target on the next night until CheckStop sees it arrive.
                moving = Moving.Patrol;
                ifRouteTarget = false;
                targetChip = -1;
                route.Clear();
                stop = false;
            }
        }
        /// <summary>
        /// 夜の行動を決める
        /// </summary>
        /// <param name="playerState"></param>
        public override void UpdateNight(State playerState)
        {
            // Runs one night tick in a fixed order. Height is flattened, a Clairvoyance request
            // becomes a route target, and SetNewStatus lets a subclass set speed before anything
            // moves. The state mover then picks a target, MoveNight steers toward it, and
            // CheckStop runs last.
            state.Position = new Vector3(state.Position.X, 0, state.Position.Z);
            //特殊能力初期化
            clairvoyance(playerState.Position);

            SetNewStatus();

            // While state.Egg is true, no new target is chosen and CheckStop does not run, so
            // syoriDivide and stop keep their values.
            if (state.Egg == false)
            {
                switch (moving)
                {
                    case Moving.Patrol:
                        MovePatrol();
                        break;
                    case Moving.RouteRun:
                        MoveRouteRun();
                        break;
                    case Moving.StraightRun:
                        MoveStraightRun();
                        break;
                    default:
                        break;
                }
            }

            MoveNight(playerState.Position);

            if (state.Egg == false)
            {
                CheckStop();
            }
        }


        /// <summary>
        /// 状態を遷移する前に新しくセットするべき状態を書く
        /// </summary>
        protected virtual void SetNewStatus()
        {
        }
        /// <summary>
        /// パトロール状態を書く
        /// </summary>
        protected virtual void MovePatrol()
        {
            // Acts only once stop is set. It picks a new route when the old one is used up, then
            // takes the route's first chip as the target.
            if (stop)
            {
                //探査目標を決める
                if (route.Count <= 0)
                {
                    // With Clairvoyance set but ifRouteTarget false, nothing is planned on this
                    // call and route stays empty.
                    if (Clairvoyance)
                    {
                        //特殊能力で目標が決められているとき（カラスの鳴き声、カエルの死骸、嗅覚）
                        if (ifRouteTarget)
                        {
                            //一応MakeRouteで経路を作る
                            route = RouteMaker.MakeRouteToGoal(State.Position, routeTarget);
                            Clairvoyance = false;
                        }
                    }
                    else
                    {
                        //探査目標があまり変わらない時を防ぐための措置
                        if (patrolRefleshConut % patrolRefleshLate == 0)
                        {
                            // Orders by Probability ascending and takes the last element, which is
                            // the highest-scored chip, then routes to the chip with that ID.
                            route = RouteMaker.MakeRouteToGoal(State.Position, FieldManager.SearchManager.Chips.Find(n => n.ID == searchProbabilitys.OrderBy(o => o.Probability).ToArray()[searchProbabilitys.Count - 1].ID));
                        }
                        else
                        {
                            // Otherwise RouteMaker builds the route from the scores and the
                            // oldTarget history.
                            route = RouteMaker.MakeRouteProbabilitys(State.Position, oldTarget, searchProbabilitys);
                        }
                        ifRouteTarget = false;
                        patrolRefleshConut++;
                    }
                }

                //次のチップを現在のチップから受け取るように設定する
                if (route.Count > 0)
                {
                    // The first waypoint is popped into target and logged in oldTarget. Clearing
                    // stop hands control to MoveNight and CheckStop until arrival.
                    target = route[0].Position;
                    targetChip = route[0].ID;
                    oldTarget.Add(route[0]);
                    route.RemoveAt(0);
                    stop = false;
                }

                //ifRouteTargetを使うなら、最後に目標の座標を目的地にしたい
                //カラスの鳴き声などの実装があるため、分かりやすさを重視した設計にした
                if (ifRouteTarget && !FieldCollision.LineAndField(new Vector2(routeTarget.X, routeTarget.Z), new Vector2(State.Position.X, State.Position.Z), BlockHitType.walker))
                {
                    // When the line to routeTarget tests false for walker blocks, the route is
                    // dropped and the enemy heads directly there. targetChip -1 means arrival
                    // zeroes no chip score.
                    ifRouteTarget = false;
                    target = routeTarget;
                    targetChip = -1;
                    route.Clear();
                    stop = false;
                }
            }
        }
        /// <summary>
        /// 直進状態を書く
        /// </summary>
        protected virtual void MoveStraightRun()
        {
            // A straight run ends only through stop: once CheckStop marks arrival or stalling,
            // control returns to patrol.
            if (stop)
            {
                moving = Moving.Patrol;
            }
        }
        /// <summary>
        /// 経路移動状態を書く
        /// </summary>
        protected virtual void MoveRouteRun()
        {
            // Uses the same pop-first-waypoint flow as patrol, but always routes to routeTarget,
            // the position where the player was last seen.
            if (stop)
            {
                if (route.Count <= 0)
                {
                    route = RouteMaker.MakeRouteToGoal(State.Position, routeTarget);
                }

                if (route.Count > 0)
                {
                    target = route[0].Position;
                    targetChip = route[0].ID;
                    oldTarget.Add(route[0]);
                    route.RemoveAt(0);
                    stop = false;

                    // If the waypoint is already within one step, the chase counts as done and
                    // later planning falls back to patrol.
                    if (Vector2.Distance(new Vector2(target.X, target.Z), new Vector2(State.Position.X, State.Position.Z)) <= moveSpeed)
                    {
                        moving = Moving.Patrol;
                    }
                }
                else
                {
                    // No route could be built, so patrol takes over with stop still set and plans
                    // on the next call.
                    moving = Moving.Patrol;
                    stop = true;
                    return;
                }

                //途中から行先に直線で移動できるなら方向転換
                if (!FieldCollision.LineAndField(new Vector2(routeTarget.X, routeTarget.Z), new Vector2(State.Position.X, State.Position.Z), BlockHitType.walker))
                {
                    // A clear walker line to routeTarget replaces the rest of the route with a
                    // direct run.
                    target = routeTarget;
                    targetChip = -1;
                    route.Clear();
                    stop = false;

                    if (Vector2.Distance(new Vector2(target.X, target.Z), new Vector2(State.Position.X, State.Position.Z)) <= moveSpeed)
                    {
                        moving = Moving.Patrol;
                    }
                }
            }
        }
        /// <summary>
        /// 夜用の移動行動
        /// rand変数は変えないこと
        /// </summary>
        /// <param name="playerPos"></param>
        protected virtual void MoveNight(Vector3 playerPos)
        {
            // Steers only while a target is held. Each call checks sight every third tick and
            // turns at most homingPower degrees toward the target. It falls back to an avoidance
            // turn when walls cut the step short, and it raises every chip score. The computed
            // step is left in state.Move; this method does not change the position itself.
            if (!stop)
            {
                //視認判定
                if (syoriDivide % 3 == 0 &&
                    Vector3.Distance(playerPos, State.Position) < GameRule.EnemyViewDistance)
                {
                    // With GameRule.EnemyFollow on and no walker block in between, the enemy runs
                    // straight at the position the player holds on this tick.
                    if (GameRule.EnemyFollow == true
                        && FieldCollision.LineAndField(new Vector2(playerPos.X, playerPos.Z),
                        new Vector2(State.Position.X, State.Position.Z),
                        BlockHitType.walker) == false)
                    {
                        //直進の場合は「見つけた」判定とする
                        abnormalReset();
                        target = playerPos;
                        targetChip = -1;
                        moving = Moving.StraightRun;
                        Clairvoyance = false;
                    }
                    else if (FieldCollision.LineAndField(new Vector2(playerPos.X, playerPos.Z),
                        new Vector2(State.Position.X, State.Position.Z),
                        BlockHitType.jumper) == false)
                    {
                        // If only the jumper test is clear, the enemy instead chases by route to
                        // the player's position.
                        routeTarget = playerPos;
                        abnormalReset();

                        // The route is rebuilt only when switching into RouteRun or when the
                        // countdown has run out. For example, a jitter of 4 starts the countdown
                        // at 84. Setting stop makes MoveRouteRun plan on the next call.
                        if (moving != Moving.RouteRun || routeRefleshConut <= 0)
                        {
                            routeRefleshConut = routeRefleshLate + rand.Next(0, logNum);
                            route.Clear();
                            moving = Moving.RouteRun;
                            stop = true;
                        }
                        Clairvoyance = false;
                        routeRefleshConut--;
                    }
                }

                //行き止まり経路を作らないよう履歴を消す。隣接ステージの場合を考慮して余裕を見て消す。
                if (oldTarget.Count > logNum)
                {
                    // Drops the oldest history entry, one per call.
                    oldTarget.RemoveRange(0, 1);
                }
                //踏み込み角をセットする
                state.Move = Vector3.Normalize(target - State.Position);
                // Heading to the target in degrees, measured from +Z to match the Sin and Cos step
                // below.
                float toTargetArg = MathHelper.ToDegrees((float)Math.Atan2(state.Move.X, state.Move.Z));
                // The side reported by MyMath.CheckRotateLength picks the turn direction. When the
                // answer flips after a homingPower step, the heading has crossed the target
                // direction and is snapped onto it.
                if (MyMath.CheckRotateLength(state.Rotate, toTargetArg))
                {
                    state.Rotate -= homingPower;
                    homingedAngle -= homingPower;
                    if (!MyMath.CheckRotateLength(state.Rotate, toTargetArg))
                    {
                        state.Rotate = toTargetArg;
                        homingedAngle = 0;
                    }//誘導の角度変化量が問題ない場合は次回この処理はしない
                }
                else
                {
                    state.Rotate += homingPower;
                    homingedAngle += homingPower;
                    if (MyMath.CheckRotateLength(state.Rotate, toTargetArg))
                    {
                        state.Rotate = toTargetArg;
                        homingedAngle = 0;
                    }//誘導の角度変化量が問題ない場合は次回この処理はしない
                }
                //角加速度が大きすぎん場合は抑える
                if (Math.Abs(homingedAngle) > 200)
                {
                    // After more than 200 degrees of turning without settling, such as 41 steps of
                    // 5 degrees one way, the heading snaps to the target.
                    state.Rotate = toTargetArg;
                }
                //衝突回避が有効の時は回避加速を行う
                if (avoidTime > 0)
                {
                    // avoidRotate is added on top of the homing turn on every call of a burst.
                    state.Rotate += avoidRotate;
                }
                //移動量を算出
                state.Move = new Vector3((float)Math.Sin(MathHelper.ToRadians(state.Rotate)), 0f, (float)Math.Cos(MathHelper.ToRadians(state.Rotate))) * moveSpeed;
                // Wall push-out can shorten the step. The stall checks below and in CheckStop look
                // at its length.
                state.Move = FieldCollision.WallsPushOutForce(State.Position, state.Move, state.Radius, BlockHitType.walker, false);
                //回避ができるなら
                if (avoidTime <= 0)
                {
                    //移動低下した場合は回避行動に入る
                    if (state.Move.Length() < moveSpeed * 0.2)
                    {
                        // A step under 20% of moveSpeed starts a burst. The heading snaps to the
                        // target, then turns by RotateAvoid times logNum, and the step is
                        // recomputed so the enemy still moves on this call.
                        state.Rotate = toTargetArg;
                        avoidTime = logNum;
                        avoidRotate = RouteMaker.RotateAvoid(State.Position, state.Rotate, state.Radius * 2f, 40f) * logNum;
                        state.Rotate += avoidRotate;
                        state.Move = new Vector3((float)Math.Sin(MathHelper.ToRadians(state.Rotate)), 0f, (float)Math.Cos(MathHelper.ToRadians(state.Rotate))) * moveSpeed;
                        state.Move = FieldCollision.WallsPushOutForce(State.Position, state.Move, state.Radius, BlockHitType.walker, false);
                        avoidCount++;
                    }
                }
                if (avoidTime > 0)
                {
                    // Counted down after the check, so a burst set to logNum applies its extra
                    // turn on the following 9 calls.
                    avoidTime--;
                }
                //探索優先度を増やす
                foreach (SearchProbability search in searchProbabilitys)
                {
                    // Scores grow by 1 per moving call and stop at int.MaxValue rather than
                    // wrapping negative.
                    if (search.Probability < int.MaxValue)
                    {
                        search.Probability += 1;
                    }
                }
            }
        }
        /// <summary>
        /// 敵の足を止めるべきかどうかを決める  別間隔で回しているのは重い処理を間引くため
        /// </summary>
        protected void CheckStop()
        {
            //接触確認は一方向しか行わないので片方だけ判定すれば接触判定をしてくれる
            foreach (SearchChip searchChip in FieldManager.SearchManager.Chips.FindAll(n => n.ID % 2 == syoriDivide % 2))
            {
                // Only chips whose ID parity matches syoriDivide are tested, so the full set is
                // covered every two ticks. Both rectangles are ChipSize / 4 squares anchored at
                // their positions, so they intersect when X and Z each differ by less than that
                // size. For example, with a ChipSize of 400 the enemy touches a chip within 100 on
                // both axes.
                Rectangle chipCollision = new Rectangle((int)searchChip.Position.X, (int)searchChip.Position.Z, (int)GameRule.ChipSize / 4, (int)GameRule.ChipSize / 4);
                Rectangle enemyCollision = new Rectangle((int)state.Position.X, (int)state.Position.Z, (int)GameRule.ChipSize / 4, (int)GameRule.ChipSize / 4);
                //チップと接触するなら
                if (chipCollision.Intersects(enemyCollision))
                {
                    foreach (SearchProbability search in searchProbabilitys)
                    {
                        if (search.ID == searchChip.ID)
                        {
                            // A touched chip is marked as seen and logged. The same chip can be
                            // added to oldTarget on each tick the enemy stays on it.
                            search.Probability = 0;
                        }
                    }

                    oldTarget.Add(searchChip);//履歴に追加する
                }
            }
            //2D距離を確認して足を止めるべきか判定する
            if (Vector2.Distance(new Vector2(target.X, target.Z), new Vector2(state.Position.X, state.Position.Z)) <= moveSpeed)
            {
                //探査目標が決まっている場合は走行が終了されたのでフラグを制御する
                if (targetChip >= 0)
                {
                    // Arrival means being within one step of target. Reaching a chip target zeroes
                    // that chip's score; direct targets carry -1 and skip this.
                    foreach (SearchProbability search in searchProbabilitys)
                    {
                        if (search.ID == targetChip)
                        {
                            search.Probability = 0;
                        }
                    }
                }
                targetChip = -1;

                //設定完了する停止フラグを設定
                stop = true;

                //経路探索の終わりなら通常移動に移行する
                if (moving == Moving.RouteRun && route.Count <= 0)
                {
                    moving = Moving.Patrol;
                }
                //直進の場合はもう終わり
                if (moving == Moving.StraightRun)
                {
                    // After a straight chase, every score is reset to 100 and only the last chip
                    // in oldTarget is set to 0, so the search restarts evenly around where the
                    // player was lost.
                    foreach (SearchProbability search in searchProbabilitys)
                    {
                        search.Probability = 100;
                        if (oldTarget.Count > 0 && search.ID == oldTarget[oldTarget.Count - 1].ID)
                        {
                            search.Probability = 0;
                        }
                    }
                    moving = Moving.Patrol;
                }

                abnormalReset();
            }
            //移動量が小さいか回避が続いたなら探査を再設定する
            if (moveSpeed != 0 && state.Move.Length() < moveSpeed * 0.1 || avoidCount > 2)
            {
                // && binds tighter than ||, so this fires when moveSpeed is nonzero and the step
                // is under 10% of it, or whenever more than two avoidance bursts happened. The
                // moveSpeed check keeps a deliberate halt at speed 0 from counting as stuck.
                moving = Moving.Patrol;
                ifRouteTarget = false;
                route.Clear();
                stop = true;

                abnormalReset();
            }
            //処理間引きフラグを加算する
            syoriDivide++;
        }
        /// <summary>
        /// 異常事態を回復する
        /// </summary>
        protected void abnormalReset()
        {
            // Clears the stuck indicators. It is called when a sighting sets a new target, on
            // arrival, after a replan, and once at construction.
            avoidCount = 0;
            homingedAngle = 0;
        }
        /// <summary>
        /// プレイヤーの場所を明確に認識していたらプレイヤーが居るところを探査経路としてみる
        /// </summary>
        /// <param name="playerPos"></param>
        protected void clairvoyance(Vector3 playerPos)
        {
            // Turns a set Clairvoyance flag into a patrol plan toward the player's current
            // position. The route is cleared and stop is set, so MovePatrol builds the route on
            // this same tick unless state.Egg is true. The flag stays set until MovePatrol
            // consumes it.
            if (Clairvoyance)
            {
                route.Clear();
                routeTarget = playerPos;
                ifRouteTarget = true;
                moving = Moving.Patrol;
                clairvoyanceSet = true;
                stop = true;
            }
        }
    }
}
