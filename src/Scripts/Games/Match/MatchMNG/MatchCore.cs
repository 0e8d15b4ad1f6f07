/*
 * Keeps the score of the current match as a MatchResult and reads it as a victory, draw or defeat
 * from the player's side. Awake publishes the last component to wake as Instance. InitNewMatch
 * zeros the score and records whether the player is the home side, and AddGoal then adds to one
 * side. MatchResult pairs home and away goals with arithmetic for adding, subtracting, dividing
 * and splitting scores.
 */
using UnityEngine;
using Telvano.SS.AI;
using Telvano.SS;

public class MatchCore : MonoBehaviour
{
    private static MatchCore instance = null;

    public struct MatchResult
    {
        public int HomeGoals;
        public int AwayGoals;

        public MatchResult(int homeGoals, int awayGoals)
        {
            HomeGoals = homeGoals;
            AwayGoals = awayGoals;
        }

        public static MatchResult operator +(MatchResult c1, MatchResult c2)
        {
            return new MatchResult(c1.HomeGoals + c2.HomeGoals, c1.AwayGoals + c2.AwayGoals);
        }

        /// <summary>
        /// Subtraction moves a negative side onto the other. For example, (1,2) minus (3,0) gives
        /// (-2,2), then home becomes 0 and away 2 + 2, so the result is (0,4).
        /// </summary>
        public static MatchResult operator -(MatchResult c1, MatchResult c2)
        {
            MatchResult result = new MatchResult(c1.HomeGoals - c2.HomeGoals, c1.AwayGoals - c2.AwayGoals);

            if (result.HomeGoals >= 0 && result.AwayGoals >= 0)
                return result;
            if (result.HomeGoals < 0)
            {
                result.AwayGoals = result.AwayGoals + (result.HomeGoals * -1);
                result.HomeGoals = 0;
            }
            if (result.AwayGoals < 0)
            {
                result.HomeGoals = result.HomeGoals + (result.AwayGoals * -1);
                result.AwayGoals = 0;
            }
            return result;
        }

        /// <summary>
        /// Rest clamps negative sides to zero instead: (1,2) and (3,0) give (0,2).
        /// </summary>
        public static MatchResult Rest(MatchResult c1, MatchResult c2)
        {
            MatchResult result = new MatchResult(c1.HomeGoals - c2.HomeGoals, c1.AwayGoals - c2.AwayGoals);

            if (result.HomeGoals >= 0 && result.AwayGoals >= 0)
                return result;
            if (result.HomeGoals < 0)
            {
                result.HomeGoals = 0;
            }
            if (result.AwayGoals < 0)
            {
                result.AwayGoals = 0;
            }
            return result;
        }

        /// <summary>
        /// Integer division truncates each side, so (5,3) / 2 is (2,1); a zero divisor throws.
        /// </summary>
        public static MatchResult operator /(MatchResult c1, int c2)
        {
            return new MatchResult(c1.HomeGoals / c2, c1.AwayGoals / c2);
        }

        /// <summary>
        /// == and != compare both goal counts, while Equals and GetHashCode keep ValueType's
        /// field-based behaviour.
        /// </summary>
        public static bool operator ==(MatchResult c1, MatchResult c2)
        {
            return c1.HomeGoals == c2.HomeGoals && c1.AwayGoals == c2.AwayGoals ? true : false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public static bool operator !=(MatchResult c1, MatchResult c2)
        {
            return c1.HomeGoals == c2.HomeGoals && c1.AwayGoals == c2.AwayGoals ? false : true;
        }

        public int ToInt()
        {
            return HomeGoals + AwayGoals;
        }

        public bool IsDraw()
        {
            return HomeGoals == AwayGoals;
        }

        public bool IsHomeWin()
        {
            return HomeGoals > AwayGoals;
        }

        public bool IsAwayWin()
        {
            return AwayGoals > HomeGoals;
        }

        /// <summary>
        /// Divides each side by a random factor in [2 - margin, 2 + margin], rounds, then takes the
        /// rest by subtraction. For example, 5 home goals over 2.0 give 2.5, which RoundToInt
        /// rounds to 2, leaving 3. With the default margin and non-negative goals, the two parts
        /// add up to this result.
        /// </summary>
        public MatchResult[] Split(float margin = 0.5f)
        {
            MatchResult aux = new MatchResult(0, 0);
            aux.AwayGoals = Mathf.RoundToInt(AwayGoals / Random.Range(2 - margin, 2 + margin));
            aux.HomeGoals = Mathf.RoundToInt(HomeGoals / Random.Range(2 - margin, 2 + margin));
            return new MatchResult[2] { aux, this - aux };
        }
    }
    public enum ResultType
    {
        Defeat = -1,
        Draw = 0,
        Victory = 1,
    }

    public bool IsLastMatchSequence = false;

    /// <summary>
    /// Changed in place by AddGoal and InitNewMatch; the CurrentResult setter replaces it whole.
    /// </summary>
    private MatchResult currentResult;
    public bool IsPlayerLocal = true;

    public int Minute = 0;

    bool isTutorial = false;
    bool isFinal = false;    

    /// <summary>
    /// Null until some MatchCore has run Awake.
    /// </summary>
    public static MatchCore Instance
    {
        get
        {
            if (instance != null)
                return instance;
            return null;
        }
    }

    void Awake()
    {
        instance = this;
    }

    public MatchResult CurrentResult
    {
        get
        {
            return currentResult;
        }

        set
        {
            currentResult = value;
        }
    }

    /// <summary>
    /// Read from the player's side: with IsPlayerLocal false, a 1-2 score is a Victory.
    /// </summary>
    public ResultType GetResultType()
    {
        if (IsPlayerLocal)
        {
            if (currentResult.HomeGoals > currentResult.AwayGoals)
                return ResultType.Victory;
            else if (currentResult.HomeGoals < currentResult.AwayGoals)
                return ResultType.Defeat;
            return ResultType.Draw;
        }
        else
        {
            if (currentResult.AwayGoals > currentResult.HomeGoals)
                return ResultType.Victory;
            else if (currentResult.AwayGoals < currentResult.HomeGoals)
                return ResultType.Defeat;
            return ResultType.Draw;
        }
    }

    public bool IsTutorial
    {
        get
        {
            return isTutorial;
        }

        set
        {
            isTutorial = value;
        }
    }

    public bool IsFinal
    {
        get
        {
            return isFinal;
        }

        set
        {
            isFinal = value;
        }
    }

    /// <summary>
    /// local means the home side, not necessarily the player's.
    /// </summary>
    public void AddGoal(bool local)
    {
        if (local)
            currentResult.HomeGoals++;
        else
            currentResult.AwayGoals++;
    }

    /// <summary>
    /// Resets only the score and the side; Minute, IsTutorial and IsFinal keep their values.
    /// </summary>
    public void InitNewMatch(bool playerLocal)
    {
        currentResult.AwayGoals = 0;
        currentResult.HomeGoals = 0;
        IsPlayerLocal = playerLocal;
    }
}
