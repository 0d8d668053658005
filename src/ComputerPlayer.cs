/*
 * Automated opponent that, on its own turn and after a random 1–3 second delay, either places a
 * stone or slides one along a path. Free board points are scored from a fixed table of weights:
 * completing an own line, blocking an enemy line, then centre, corners and edges. When moving,
 * each friendly stone is also scored for the point it would leave. Each path from a friendly stone
 * to a scored point is rated by adding the two scores, and the best rating is chosen, with ties
 * broken at random. Board points are numbered 1 to 9 row by row, with 5 the centre.
 */
using UnityEngine;
using System.Collections.Generic;

public class ComputerPlayer : BasicPlayer
{
    /// <summary>
    /// Weights that are summed in SelectPath. Take values rate a destination point and Lose values
    /// rate the point a stone leaves, so moving a corner stone (-10) to the centre (100) rates 90.
    /// </summary>
    private enum Reasons
    {
        Win = 1000,
        AvoidLoseNextTurn = 500,
        OpenPlaceToLose = -200,
        TakeCenter = 100,
        LoseCenter = -100,
        TakeDiag = 10,
        LoseDiag = -10,
        TakeOther = 1,
        LoseOther = -1
    }
    
    /// <summary>
    /// The eight three-in-a-row lines of the 3x3 board, by point index: three rows, three columns
    /// and two diagonals.
    /// </summary>
    private readonly int[][] lines = new[]
        {
                new [] { 1, 2, 3 },
                new [] { 1, 4, 7 },
                new [] { 1, 5, 9 },
                new [] { 2, 5, 8 },
                new [] { 3, 6, 9 },
                new [] { 4, 5, 6 },
                new [] { 7, 8, 9 },
                new [] { 3, 5, 7 } 
        };

    public bool pause;
    
    /// <summary>
    /// Seconds left before acting; startCountdown records that a delay has already been drawn for
    /// the pending action.
    /// </summary>
    private float waitTime;
    private bool startCountdown;

    private List<List<int>> linesList;

    /// <summary>
    /// Copies each line into a List so lines can be searched with Contains.
    /// </summary>
    private void Start()
    {
        linesList = new List<List<int>>();
        for (int i = 0; i < lines.Length; i++)
        {
            var line = new List<int>();
            line.AddRange(lines[i]);
            linesList.Add(line);
        }
    }

    private void Update()
    {
        // Acts only on this player's turn, when not paused and not in multiplayer mode.
        if (GameField.Instance.currentPlayer != player || pause || UIController.Instance.currentGameMode == GameMode.Multiplayer)
        {
            return;
        }

        // A delay is drawn once per action. Clearing startCountdown after acting makes the next
        // action draw a fresh one.
        if (!startCountdown)
        {
            waitTime = UnityEngine.Random.Range(1f, 3f);
            startCountdown = true;
        }

        waitTime -= Time.deltaTime;
        if (waitTime <= 0)
        {
            SoundEffectsController.Instance.PlayEffect(SoundEffectsTypes.ButtonClick);
            startCountdown = false;
            
            if (GameField.Instance.currentGameStage == GameStage.MoveStones)
            {
                // A slide still running keeps currentPath set, so no second move starts until
                // Release clears it.
                if (currentPath == null)
                {
                    currentPath = SelectPath();
                    // No qualifying path was found; the countdown restarts and another attempt
                    // follows after the next delay.
                    if (currentPath == null)
                    {
                        return;
                    }

                    // The stone to slide is the one on the path's start point.
                    currentStone = currentPath.point1.stone;
                    StartCoroutine(Move());
                }
            }
            else if (GameField.Instance.currentGameStage == GameStage.PutStonesToThePoints)
            {
                var canUseStone = 0;
                foreach (var stone in GameField.Instance.stones)
                {
                    if (stone.gameObject.activeInHierarchy)
                    {
                        canUseStone++;
                    }
                }
                Stone temp;
                var stonePoints = GetOrderedStonePoints(false, out temp);
                // Every score given during placement is positive, so starting at 0 still finds the
                // best one.
                int maxReason = 0;
                foreach (var stone in stonePoints)
                {
                    if ((int) stone.Value > maxReason)
                    {
                        maxReason = (int) stone.Value;
                    }
                }
                var list = new List<StonePoint>();
                foreach (var stone in stonePoints)
                {
                    if ((int) stone.Value == maxReason)
                    {
                        list.Add(stone.Key);
                    }
                }
                // Picks uniformly among all points that share the best score.
                GameField.Instance.StonePointPressed(list[UnityEngine.Random.Range(0, list.Count)]);
            }
        }
    }

    /// <summary>
    /// Scores free points from the point of view of GameField's current player, deciding friend or
    /// enemy by stone colour. Once a point is scored it is removed from freePoints, so later, lower
    /// rules skip it. With checkNeighbours, which is used while moving, a point that completes a
    /// line counts only if that side's remaining stone has a path to it, and stoneToMove reports
    /// the friendly stone that can win.
    /// </summary>
    private Dictionary<StonePoint, Reasons> GetOrderedStonePoints(bool checkNeighbours, out Stone stoneToMove)
    {
        stoneToMove = null;
        var freePoints = new List<StonePoint>();
        var friendlyPoints = new List<StonePoint>();
        var enemyPoints = new List<StonePoint>();
        var Result = new Dictionary<StonePoint, Reasons>();
        foreach (var point in GameField.Instance.stonePoints)
        {
            if (point.stone == null)
            {
                freePoints.Add(point);
            }
            else
            {
                if (point.stone.isBlue)
                {
                    if (GameField.Instance.currentPlayer == Player.Blue)
                    {
                        friendlyPoints.Add(point);
                    }
                    else
                    {
                        enemyPoints.Add(point);
                    }
                }
                else
                {
                    if (GameField.Instance.currentPlayer == Player.Yellow)
                    {
                        friendlyPoints.Add(point);
                    }
                    else
                    {
                        enemyPoints.Add(point);
                    }
                }
            }
        }
        // Each unordered pair of friendly stones is checked once. When the pair shares a line
        // whose third point is free, that point completes the line.
        for (int i = 0; i < friendlyPoints.Count - 1;i++)
        {
            for (int j = i + 1; j < friendlyPoints.Count; j++)
            {
                var lastPoint = GetLastLinePoint(friendlyPoints[i], friendlyPoints[j]);
                if (lastPoint != null)
                {
                    if (freePoints.Contains(lastPoint))
                    {
                        // Moving phase: the pair is already in place, so the win depends on
                        // whether another stone among the first three friendly points, skipping i
                        // and j, can reach the free point by a path.
                        if (checkNeighbours)
                        {
                            for (int k = 0; k < 3; k++)
                            {
                                if (k == i || k == j)
                                {
                                    continue;
                                }
                                if (GameField.Instance.FindStonePathFromStonePoints(friendlyPoints[k], lastPoint) != null)
                                {
                                    freePoints.Remove(lastPoint);
                                    Result.Add(lastPoint, Reasons.Win);
                                    stoneToMove = friendlyPoints[k].stone;
                                }
                            }
                        }
                        else
                        {
                            freePoints.Remove(lastPoint);
                            Result.Add(lastPoint, Reasons.Win);
                        }
                    }
                }
            }
        }

        // The same pair search over enemy stones scores a free point that would complete an enemy
        // line, so it can be blocked.
        if (enemyPoints.Count >= 2)
        {
            for (int i = 0; i < enemyPoints.Count; i++)
            {
                for (int j = i + 1; j < enemyPoints.Count; j ++)
                {
                    var lastPoint = GetLastLinePoint(enemyPoints[i], enemyPoints[j]);
                    if (lastPoint != null)
                    {
                        if (freePoints.Contains(lastPoint))
                        {
                            if (checkNeighbours)
                            {
                                for (int k = 0; k < 3; k++)
                                {
                                    if (k == i || k == j)
                                    {
                                        continue;
                                    }
                                    if (GameField.Instance.FindStonePathFromStonePoints(enemyPoints[k], lastPoint) != null)
                                    {
                                        freePoints.Remove(lastPoint);
                                        Result.Add(lastPoint, Reasons.AvoidLoseNextTurn);
                                    }
                                }
                            }
                            else
                            {
                                freePoints.Remove(lastPoint);
                                Result.Add(lastPoint, Reasons.AvoidLoseNextTurn);
                            }
                        }
                    }
                }
            }
        }


        for (int i = 0; i < freePoints.Count; i++)
        {
            if (freePoints[i].index == 5)
            {
                Result.Add(freePoints[i], Reasons.TakeCenter);
                freePoints.RemoveAt(i);
            }
        }
        // The centre has already been removed, so the remaining odd indices 1, 3, 7 and 9 are the
        // corners. Walking backwards stops RemoveAt from shifting entries not yet visited.
        for (int i = freePoints.Count - 1; i >= 0; i--)
        {
            if (freePoints[i].index % 2 > 0)
            {
                Result.Add(freePoints[i], Reasons.TakeDiag);
                freePoints.RemoveAt(i);
            }
        }
        // Edge points 2, 4, 6 and 8 are added in random order, all with the lowest score.
        while (freePoints.Count > 0)
        {
            var index = UnityEngine.Random.Range(0, freePoints.Count);
            Result.Add(freePoints[index], Reasons.TakeOther);
            freePoints.RemoveAt(index);
        }
        return Result;
    }

    /// <summary>
    /// Returns the board point that completes the line through the two given points, or null when
    /// no line holds both. For points 1 and 9 the line {1, 5, 9} matches and point 5 is returned;
    /// points 1 and 6 share no line.
    /// </summary>
    private StonePoint GetLastLinePoint(StonePoint stonePoint1, StonePoint stonePoint2)
    {
        var lastPointIndex = -1;
        foreach (var line in linesList)
        {
            if (line.Contains(stonePoint1.index) && line.Contains(stonePoint2.index))
            {
                foreach(var index in line)
                {
                    if (index != stonePoint1.index && index != stonePoint2.index)
                    {
                        lastPointIndex = index;
                    }
                }

                // Two distinct points lie on at most one line, so the search stops at the first
                // match.
                break;
            }
        }

        if (lastPointIndex == -1)
        {
            return null;
        }

        // Turns the index back into the board's StonePoint with a linear search.
        foreach (var point in GameField.Instance.stonePoints)
        {
            if (point.index == lastPointIndex)
            {
                return point;
            }
        }

        return null;
    }

    /// <summary>
    /// Chooses the path for this turn's slide. A winning path for stoneToMove is returned at once.
    /// Otherwise each path from a friendly stone to a scored free point is rated as the destination
    /// score plus the score for leaving the start, and null is returned when no such path exists.
    /// </summary>
    private StonePath SelectPath()
    {
        Stone stoneToMove;
        var stonePoints = GetOrderedStonePoints(true, out stoneToMove);

        if (stoneToMove != null)
        {
            // Returns the first scored point, in dictionary enumeration order, that stoneToMove
            // can reach.
            foreach (var stonePoint in stonePoints)
            {
                var currentPath = GameField.Instance.FindStonePathFromStonePoints(stoneToMove.stonePoint, stonePoint.Key);
                if (currentPath != null)
                {
                    return currentPath;
                }
            }
        }

        var stones = GetOrderedStones();

        var paths = new Dictionary<StonePath, int>();

        foreach (var path in GameField.Instance.allPathes)
        {
            // A path qualifies only if it starts at a friendly stone, since GetOrderedStones holds
            // only those, and ends at a free, scored point.
            if ((path.point1.stone != null) && (stones.ContainsKey(path.point1.stone)) && (stonePoints.ContainsKey(path.point2)))
            {
                paths.Add(path, (int)stonePoints[path.point2] + (int)stones[path.point1.stone]);
            }
        }
        // The lowest possible rating is -199 (an edge destination scored 1 from a stone scored
        // -200), so -1000 is below any real rating.
        var maxReason = -1000;
        foreach (var path in paths)
        {
            if (path.Value > maxReason)
            {
                maxReason = path.Value;
            }
        }

        var list = new List<StonePath>();
        foreach (var path in paths)
        {
            if (path.Value == maxReason)
            {
                list.Add(path.Key);
            }
        }
        // Ties are broken at random; when no path qualifies the result is null.
        return list.Count > 0 ? list[UnityEngine.Random.Range(0, list.Count)] : null;
    }

    /// <summary>
    /// Scores each friendly stone by the cost of leaving its point. If the stone lies on a line
    /// holding two enemy stones, and an enemy stone off that line has a path to its point, it gets
    /// OpenPlaceToLose. Otherwise it is scored by standing on the centre, a corner or an edge.
    /// </summary>
    private Dictionary<Stone, Reasons> GetOrderedStones()
    {
        var Result = new Dictionary<Stone, Reasons>();
        foreach (var stone in GameField.Instance.stones)
        {
            if (stone.isFriendly)
            {
                foreach (var line in linesList)
                {
                    if (line.Contains(stone.stonePoint.index))
                    {
                        var enemyCount = 0;
                        foreach (var point in GameField.Instance.stonePoints)
                        {
                            if (line.Contains(point.index))
                            {
                                if (point.stone != null)
                                {
                                    if (!point.stone.isFriendly)
                                    {
                                        enemyCount ++;
                                    }
                                }
                            }
                        }

                        // Two enemy stones on a line through this friendly stone mean this stone
                        // alone blocks that line.
                        if (enemyCount == 2)
                        {
                            foreach (var point in GameField.Instance.stonePoints)
                            {
                                if (!line.Contains(point.index))
                                {
                                    if (point.stone != null)
                                    {
                                        if (!point.stone.isFriendly)
                                        {
                                            if (GameField.Instance.FindStonePathFromStonePoints(point, stone.stonePoint) != null)
                                            {
                                                Result.Add(stone, Reasons.OpenPlaceToLose);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // A stone already marked OpenPlaceToLose keeps that score.
                if (Result.ContainsKey(stone))
                {
                    continue;
                }
                // Index 5 is the centre, the other odd indices are corners and even indices are
                // edges.
                if (stone.stonePoint.index == 5)
                {
                    Result.Add(stone, Reasons.LoseCenter);
                }
                else if (stone.stonePoint.index % 2 == 1)
                {
                    Result.Add(stone, Reasons.LoseDiag);
                }
                else
                {
                    Result.Add(stone, Reasons.LoseOther);
                }
            }
        }
        return Result;
    }

    /// <summary>
    /// Drops any pending selection and passes true to UpdateActiveStone for this player's stones if
    /// it is this player's turn.
    /// </summary>
    private void OnDisable()
    {
        Release();
        UpdateActiveStones(true);
    }

    /// <summary>
    /// Passes value to GameField.UpdateActiveStone for each stone of this player's colour, but only
    /// while it is this player's turn.
    /// </summary>
    private void UpdateActiveStones(bool value)
    {
        foreach (var stone in GameField.Instance.stones)
        {
            if (player == Player.Blue && player == GameField.Instance.currentPlayer && stone.isBlue)
            {
                GameField.Instance.UpdateActiveStone(stone, value);
            }
            else if (player == Player.Yellow && player == GameField.Instance.currentPlayer && !stone.isBlue)
            {
                GameField.Instance.UpdateActiveStone(stone, value);
            }
        }
    }

    /// <summary>
    /// Drops any pending selection and passes false to UpdateActiveStone for this player's stones
    /// if it is already this player's turn.
    /// </summary>
    private void OnEnable()
    {
        Release();
        UpdateActiveStones(false);
    }

    /// <summary>
    /// Clears the selection through Release, which still notifies GameField if both a stone and a
    /// path were set.
    /// </summary>
    public void CancelMove()
    {
        Release();
    }
}
