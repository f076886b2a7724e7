/*
 * Builds routes as lists of SearchChip waypoints, at most routeNum chips long, over the chip graph
 * held by FieldManager.SearchManager. Candidates for the first step come from CheckSearchPoint,
 * and candidates for each later step come from GetPairs of the previous chip. MakeRouteRandom and
 * MakeRouteProbabilitys make one greedy pick per step. Both MakeRouteToGoal overloads run a
 * depth-first search with backtracking and keep the shortest route by measureRoute. RotateAvoid is
 * a separate steering test, and the shared rand drives every random choice.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System;

namespace TagGame
{
    class RouteMaker
    {
        /// <summary>
        /// Maximum number of chips in any route built here; it also bounds the search depth in
        /// MakeRouteToGoal.
        /// </summary>
        public static readonly int routeNum = 15;
        /// <summary>
        /// Cap on the passes of the outer search loop in MakeRouteToGoal; the search normally ends
        /// earlier, when backtracking runs past depth 0.
        /// </summary>
        public static readonly int makeRouteLimit = 100000000;
        /// <summary>
        /// Random walk: at each step the candidates are filtered and one is picked uniformly with
        /// rand. The route is shorter than routeNum when a step has no candidates, and chips from
        /// oldRog are avoided where possible.
        /// </summary>
        public static List<SearchChip> MakeRouteRandom(Vector3 position, List<SearchChip> oldRog)
        {
            List<SearchChip> searchChips;
            List<SearchChip> Route = new List<SearchChip>();

            for (int i = 0; i < routeNum; i++)
            {
                if (i == 0)
                {
                    searchChips = CheckSearchPoint(position);
                }
                else
                {
                    searchChips = FieldManager.SearchManager.GetPairs(Route[i - 1]);
                }

                // Like the filters below, this runs only while more than one candidate remains.
                // Once a single candidate is left, it is kept even if it sits at the start
                // position, is already on the route or appears in oldRog.
                if (searchChips.Count > 1)
                {
                    searchChips.RemoveAll(n => n.Position == position);
                }

                if (i != 0 && Route.Count > 0)
                {
                    // Route.Count equals i here, because the method returns as soon as a step
                    // finds nothing; each chip already taken is tried for removal, newest first.
                    for (int j = Route.Count - 1; j >= 0; j--)
                    {
                        if (searchChips.Count > 1)
                        {
                            searchChips.RemoveAll(n => n.ID == Route[j].ID);
                        }
                    }
                }

                foreach (var oR in oldRog)
                {
                    if (searchChips.Count > 1)
                    {
                        searchChips.Remove(oR);
                    }
                }

                if (searchChips.Count > 0)
                {
                    Route.Add(searchChips[rand.Next(searchChips.Count)]);
                }
                else
                {
                    // A step with no candidates ends the route early; an empty list comes back
                    // when no chip is reachable from the start position.
                    return Route;
                }
            }

            return Route;
        }
        /// <summary>
        /// Uses the same walk and filters as MakeRouteRandom, but each step takes the candidate
        /// whose Probability, matched by ID, is highest. Ties are broken by the shorter XZ distance
        /// to the previous chip, or on the first step by a coin flip with rand.
        /// </summary>
        public static List<SearchChip> MakeRouteProbabilitys(Vector3 position, List<SearchChip> oldRog, List<SearchProbability> Probabilitys)
        {
            List<SearchChip> searchChips;
            List<SearchChip> Route = new List<SearchChip>();

            for (int i = 0; i < routeNum; i++)
            {
                if (i == 0)
                {
                    searchChips = CheckSearchPoint(position);
                }
                else
                {
                    searchChips = FieldManager.SearchManager.GetPairs(Route[i - 1]);
                }

                if (searchChips.Count > 1)
                {
                    searchChips.RemoveAll(n => n.Position == position);
                }

                if (i != 0 && Route.Count > 0)
                {
                    for (int j = Route.Count - 1; j >= 0; j--)
                    {
                        if (searchChips.Count > 1)
                        {
                            searchChips.RemoveAll(n => n.ID == Route[j].ID);
                        }
                    }
                }

                foreach (var oR in oldRog)
                {
                    if (searchChips.Count > 1)
                    {
                        searchChips.Remove(oR);
                    }
                }

                if (searchChips.Count > 0)
                {
                    // Starting the best probability at -1 lets the first candidate with a
                    // probability of 0 or more replace searchChips[0].
                    SearchChip targetChip = searchChips[0];
                    int targetProbability = -1;
                    float targetDistace = float.MaxValue;
                    foreach (var sl in searchChips)
                    {
                        // The lookup expects Probabilitys to hold an entry for every candidate ID.
                        int probability = Probabilitys.Find(n => n.ID == sl.ID).Probability;
                        if (targetProbability < probability)
                        {
                            targetProbability = probability;
                            targetChip = sl;
                            if (i != 0) targetDistace = Vector2.Distance(new Vector2(Route[i - 1].Position.X, Route[i - 1].Position.Z), new Vector2(sl.Position.X, sl.Position.Z));
                        }

                        // Right after a new maximum, this branch also matches that same chip, but
                        // its distance equals targetDistace, so nothing changes. Example on a
                        // later step: A has probability 3 at distance 5, B has 3 at distance 2,
                        // and C has 1. A is taken first, B then replaces it as nearer, and C is
                        // ignored.
                        if (targetProbability == probability)
                        {
                            if (i != 0)
                            {
                                var distance = Vector2.Distance(new Vector2(Route[i - 1].Position.X, Route[i - 1].Position.Z), new Vector2(sl.Position.X, sl.Position.Z));
                                if (targetDistace > distance)
                                {
                                    targetProbability = probability;
                                    targetChip = sl;
                                    targetDistace = distance;
                                }
                            }
                            else if (rand.Next(2) == 0)
                            {
                                // On the first step, each later tied candidate replaces the
                                // current pick with even odds, so the last tie wins half the time
                                // and earlier ties win less often.
                                targetProbability = probability;
                                targetChip = sl;
                                targetDistace = Vector2.Distance(new Vector2(position.X, position.Z), new Vector2(sl.Position.X, sl.Position.Z));
                            }
                        }
                    }

                    Route.Add(targetChip);
                }
                else
                {
                    return Route;
                }
            }

            return Route;
        }
        /// <summary>
        /// Depth-first search from startPosition to goalChip. Each pass keeps the route before
        /// depth crtIndex and rebuilds it from there, using candidate index[d] at each depth d. A
        /// pass stops at the goal, at a dead end, at a pruned chip or at routeNum chips, and
        /// backtracking then selects the next branch. The shortest route ending at the goal wins;
        /// if none reaches it, the first non-empty route built is returned.
        /// </summary>
        public static List<SearchChip> MakeRouteToGoal(Vector3 startPosition, SearchChip goalChip)
        {
            List<SearchChip> targetRoute = new List<SearchChip>();
            float targetMileage = float.MaxValue;

            List<SearchChip> currentRoute = new List<SearchChip>();
            // index[d] is the candidate chosen at depth d and routeCounts[d] is how many
            // candidates that depth had. Backtracking drops the entries deeper than the depth it
            // advances, so those depths restart at candidate 0.
            List<int> index = new List<int>();
            // Holds the deepest depth reached during a pass, then the depth being advanced while
            // backtracking; -1 means nothing has been tried yet.
            int crtIndex = -1;
            List<int> routeCounts = new List<int>();
            // Shortest cumulative distance found so far to each chip ID; it is kept across all
            // passes to prune longer ways to the same chip.
            List<ChipPointDistace> idList = new List<ChipPointDistace>();

            bool limitOver = false;
            for (int l = 0; !limitOver && l < makeRouteLimit; l++)
            {
                float mileage = 0;
                bool routeBreak = false;

                // Drops the chip at crtIndex and everything after it, so this pass rebuilds that
                // depth with its newly advanced index.
                if(crtIndex >=0 && currentRoute.Count - crtIndex > 0) currentRoute.RemoveRange(crtIndex, currentRoute.Count - crtIndex);

                for (int i = currentRoute.Count; i < routeNum; i++)
                {
                    if (crtIndex < i) crtIndex = i;
                    if (index.Count <= crtIndex) index.Add(0);
                    if (routeCounts.Count <= crtIndex) routeCounts.Add(0);

                    List<SearchChip> searchChips;
                    if (i == 0)
                    {
                        searchChips = CheckSearchPoint(startPosition);
                    }
                    else
                    {
                        searchChips = FieldManager.SearchManager.GetPairs(currentRoute[i - 1]);
                    }

                    if (i != 0)
                    {
                        foreach (var oR in currentRoute)
                        {
                            // Unlike in the greedy walks, every chip already on the route is
                            // removed without exception, so a route never repeats a chip ID.
                            searchChips.RemoveAll(n => n.ID == oR.ID);
                        }
                    }

                    // Recomputed on every pass so that backtracking knows how many branches this
                    // depth has.
                    routeCounts[i] = searchChips.Count;

                    if (searchChips.Count > 0)
                    {
                        currentRoute.Add(searchChips[index[i]]);
                    }

                    if (currentRoute.Count > 0 && goalChip.ID == currentRoute[currentRoute.Count - 1].ID)
                    {
                        routeBreak = true;
                        break;
                    }

                    if (searchChips.Count <= 0)
                    {
                        if (currentRoute.Count <= 0 || goalChip.ID != currentRoute[currentRoute.Count - 1].ID) break;
                        routeBreak = true;
                        break;
                    }

                    // The goal chip never gets here because of the break above. Reaching a
                    // recorded chip by a longer way ends the pass, while an equal or shorter way
                    // overwrites the stored Distance.
                    if (idList.FindAll(n => n.ID == currentRoute[currentRoute.Count - 1].ID).Count <= 0)
                    {
                        idList.Add(new ChipPointDistace(currentRoute[currentRoute.Count - 1].ID, measureRoute(startPosition, currentRoute)));
                    }
                    else
                    {
                        var result = idList.Find(n => n.ID == currentRoute[currentRoute.Count - 1].ID);
                        var nextRang = measureRoute(startPosition, currentRoute);
                        if (result.Distance < nextRang)
                            break;
                        else
                            result.Distance = nextRang;
                    }
                }

                if (!limitOver)
                {
                    if (routeBreak)
                    {
                        // Only routes ending at goalChip are compared; the first one found always
                        // replaces the fallback, since targetMileage is still float.MaxValue then.
                        mileage = measureRoute(startPosition, currentRoute);
                        if (mileage < targetMileage)
                        {
                            targetRoute = new List<SearchChip>(currentRoute);
                            targetMileage = mileage;
                        }
                    }

                    // Until some route reaches the goal, the first non-empty route built is kept
                    // as a fallback, and later failed passes do not replace it.
                    if (targetRoute.Count <= 0)
                    {
                        targetRoute = new List<SearchChip>(currentRoute);
                        targetMileage = float.MaxValue;
                    }
                }

                // Backtracks: advances the branch at the depth where the pass stopped if it placed
                // a chip there, else one depth up. When a depth still has untried branches, the
                // deeper bookkeeping is dropped and the search resumes. Going past depth 0 ends
                // the whole search.
                if (currentRoute.Count > crtIndex) crtIndex++;
                for (int i = 0; !limitOver && i < 1000; i++)
                {
                    crtIndex--;
                    if (crtIndex < 0)
                    {
                        limitOver = true;
                        break;
                    }

                    index[crtIndex]++;
                    if (routeCounts[crtIndex] > index[crtIndex])
                    {
                        routeCounts.RemoveRange(crtIndex + 1, routeCounts.Count - crtIndex - 1);
                        index.RemoveRange(crtIndex + 1, index.Count - crtIndex - 1);
                        break;
                    }
                }
            }

            return targetRoute;
        }

        /// <summary>
        /// Runs the same search as the goalChip overload, but any chip that CheckSearchPoint
        /// returns for goalPosition counts as a goal. A finished route's mileage also includes the
        /// straight distance from its last chip to goalPosition. When no chip is reachable from
        /// goalPosition, no route succeeds and the fallback comes back.
        /// </summary>
        public static List<SearchChip> MakeRouteToGoal(Vector3 startPosition, Vector3 goalPosition)
        {
            List<SearchChip> targetRoute = new List<SearchChip>();
            float targetMileage = float.MaxValue;

            List<SearchChip> currentRoute = new List<SearchChip>();
            List<SearchChip> goalChips = CheckSearchPoint(goalPosition);
            List<int> index = new List<int>();
            int crtIndex = -1;
            List<int> routeCounts = new List<int>();
            List<ChipPointDistace> idList = new List<ChipPointDistace>();

            bool limitOver = false;
            for (int l = 0; !limitOver && l < makeRouteLimit; l++)
            {
                float mileage = 0;
                bool routeBreak = false;

                if (crtIndex >= 0 && currentRoute.Count - crtIndex > 0) currentRoute.RemoveRange(crtIndex, currentRoute.Count - crtIndex);

                for (int i = currentRoute.Count; i < routeNum; i++)
                {
                    if (crtIndex < i) crtIndex = i;
                    if (index.Count <= crtIndex) index.Add(0);
                    if (routeCounts.Count <= crtIndex) routeCounts.Add(0);

                    List<SearchChip> searchChips;
                    if (i == 0)
                    {
                        searchChips = CheckSearchPoint(startPosition);
                    }
                    else
                    {
                        searchChips = FieldManager.SearchManager.GetPairs(currentRoute[i - 1]);
                    }

                    if (i != 0)
                    {
                        foreach (var oR in currentRoute)
                        {
                            searchChips.RemoveAll(n => n.ID == oR.ID);
                        }
                    }

                    routeCounts[i] = searchChips.Count;

                    if (searchChips.Count > 0)
                    {
                        currentRoute.Add(searchChips[index[i]]);
                    }

                    if (currentRoute.Count > 0)
                    {
                        if (goalChips.FindAll(n => currentRoute[currentRoute.Count - 1].ID == n.ID).Count > 0)
                        {
                            routeBreak = true;
                            break;
                        }
                    }

                    if (searchChips.Count <= 0)
                    {
                        if (currentRoute.Count <= 0) break;
                        if (goalChips.FindAll(n => currentRoute[currentRoute.Count - 1].ID == n.ID).Count <= 0) break;
                        routeBreak = true;
                        break;
                    }

                    if (idList.FindAll(n => n.ID == currentRoute[currentRoute.Count - 1].ID).Count <= 0)
                    {
                        idList.Add(new ChipPointDistace(currentRoute[currentRoute.Count - 1].ID, measureRoute(startPosition, currentRoute)));
                    }
                    else
                    {
                        var result = idList.Find(n => n.ID == currentRoute[currentRoute.Count - 1].ID);
                        var nextRang = measureRoute(startPosition, currentRoute);
                        if (result.Distance < nextRang)
                            break;
                        else
                            result.Distance = nextRang;
                    }
                }

                if (!limitOver)
                {
                    if (routeBreak)
                    {
                        mileage = measureRoute(startPosition, currentRoute);
                        // Example: a route measuring 20 whose last chip is 3 from goalPosition
                        // scores 23, so it beats a route measuring 21 that ends 4 away and scores
                        // 25.
                        mileage += Vector3.Distance(currentRoute[currentRoute.Count - 1].Position, goalPosition);
                        if (mileage < targetMileage)
                        {
                            targetRoute = new List<SearchChip>(currentRoute);
                            targetMileage = mileage;
                        }
                    }

                    if (targetRoute.Count <= 0)
                    {
                        targetRoute = new List<SearchChip>(currentRoute);
                        targetMileage = float.MaxValue;
                    }
                }

                // Example: if a pass placed a chip at depth 3 and stopped there, crtIndex becomes
                // 4, then 3, and index[3] advances. If depth 3 had no candidates, crtIndex drops
                // to 2 and index[2] advances instead. A depth whose branches are used up passes
                // the step on to the depth above.
                if (currentRoute.Count > crtIndex) crtIndex++;
                for (int i = 0; !limitOver && i < 1000; i++)
                {
                    crtIndex--;
                    if (crtIndex < 0)
                    {
                        limitOver = true;
                        break;
                    }

                    index[crtIndex]++;
                    if (routeCounts[crtIndex] > index[crtIndex])
                    {
                        routeCounts.RemoveRange(crtIndex + 1, routeCounts.Count - crtIndex - 1);
                        index.RemoveRange(crtIndex + 1, index.Count - crtIndex - 1);
                        break;
                    }
                }
            }

            return targetRoute;
        }

        /// <summary>
        /// Needs at least one chip because of route[0]. Example: a start at (0,0,0) with chips at
        /// (3,0,4) and (3,0,10) gives 5 + 6 = 11, using full 3D distances.
        /// </summary>
        public static float measureRoute(Vector3 position, List<SearchChip> route)
        {
            float mileagePlus = Vector3.Distance(position, route[0].Position);
            for (int i = 0; i < route.Count - 1; i++)
            {
                mileagePlus += Vector3.Distance(route[i].Position, route[i + 1].Position);
            }

            return mileagePlus;
        }

        /// <summary>
        /// Candidates lie within ten times GameRule.ChipSize of position, measured in 3D. A chip is
        /// kept only when FieldCollision.LineAndField returns false for the XZ segment between the
        /// chip and position, and the result may be empty.
        /// </summary>
        public static List<SearchChip> CheckSearchPoint(Vector3 position)
        {
            List<SearchChip> chips;
            chips = FieldManager.SearchManager.Chips.FindAll(n => Vector3.Distance(position, n.Position) <= GameRule.ChipSize * 10f);
            List<SearchChip> reachableChips = new List<SearchChip>();
            foreach (var chip in chips)
            {
                if (!FieldCollision.LineAndField(new Vector2(chip.Position.X, chip.Position.Z), new Vector2(position.X, position.Z), BlockHitType.walker))
                {
                    reachableChips.Add(chip);
                }
            }

            return reachableChips;
        }

        /// <summary>
        /// Probes two points sensorDistance away, at rotate plus and minus sensorAngle degrees,
        /// with sine for X and cosine for Z. Each point is tested with CheckHitField at a radius of
        /// sensorDistance / 3. Example: rotate 0, angle 30 and distance 3 probe offsets (1.5, 0,
        /// 2.6) and (-1.5, 0, 2.6) with radius 1.
        /// </summary>
        public static int RotateAvoid(Vector3 position, float rotate, float sensorDistance, float sensorAngle)
        {
            Vector3 leftPosition = position + new Vector3((float)Math.Sin(MathHelper.ToRadians(rotate + sensorAngle)), 0f, (float)Math.Cos(MathHelper.ToRadians(rotate + sensorAngle))) * sensorDistance;
            Vector3 rightPosition = position + new Vector3((float)Math.Sin(MathHelper.ToRadians(rotate - sensorAngle)), 0f, (float)Math.Cos(MathHelper.ToRadians(rotate - sensorAngle)))*sensorDistance;

            bool leftFlag = FieldCollision.CheckHitField(leftPosition, BlockHitType.walker, sensorDistance / 3f);
            bool rightFlag = FieldCollision.CheckHitField(rightPosition, BlockHitType.walker, sensorDistance / 3f);

            // Both probes hitting and neither probe hitting return the same 0, so a caller cannot
            // tell those cases apart from the result.
            if (leftFlag && !rightFlag)
            {
                return -1;
            }
            else if (!leftFlag && rightFlag)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// One generator, seeded once from Libraries.TimeHelper.GetRondomSeed, is shared by
        /// MakeRouteRandom and MakeRouteProbabilitys.
        /// </summary>
        private static Random rand = new Random(Libraries.TimeHelper.GetRondomSeed());
    }

    /// <summary>
    /// Per-chip record for the pruning in both MakeRouteToGoal overloads. Because this is a class,
    /// the entry that List.Find returns is the stored one, so writing Distance updates idList
    /// directly.
    /// </summary>
    class ChipPointDistace
    {
        public int ID;
        public float Distance;
        public ChipPointDistace(int idP, float distanceP)
        {
            ID = idP;
            Distance = distanceP;
        }
    }
}
