/*
 * Holds one session of a timed item test in which each trial records a completion time, an error
 * count and an input type. The Calculated properties rescan Trials on each read and treat a
 * positive completion time as a correct response. SetGamificationScores copies most of them into
 * Stored fields, and OnBeforeSave runs it before each save. The static methods load all saved
 * DSSTStorage records through MasterStorage and reduce one Stored field to a minimum, a maximum or
 * a mean, so their results depend on what was stored at save time.
 */
using System.Collections.Generic;
using System;
using System.Linq;

public class DSSTStorage : AbstractStorage
{
    /// <summary>
    /// Keeps the Stored snapshot in step with Trials at save time; the static methods read only
    /// that snapshot.
    /// </summary>
    public override void OnBeforeSave()
    {
        SetGamificationScores();
    }

    /// <summary>
    /// One trial record. A positive CompletionTimeInMilisecs marks it as answered, and Errors is
    /// summed rather than counted, so a single trial can add several errors.
    /// </summary>
    public class DSSTTrialStorage : AbstractStorage
    {
        public int CompletionTimeInMilisecs;
        public int Errors;
        public bool IsError;
        public int GameVersion;
        public AppManager.InputTypes inputType;
    }

    /// <summary>
    /// Copies each Calculated value into its Stored twin; CalculatedScore is not stored and is
    /// recomputed on every read.
    /// </summary>
    public void SetGamificationScores()
    {
        StoredBestStreak = CalculatedBestStreak;
        StoredorrectResponses = CalculatedCorrectResponses;
        StoredErrorCount = CalculatedErrorCount;
        StoredAverageCorrectResponseTimeInMillisecs = CalculatedAverageCorrectResponseTimeInMillisecs;
        StoredQuickestCorrectResponseTimeInMillisecs = CalculatedQuickestCorrectResponseTimeInMillisecs;
        StoredLongestTrialCompletionTime = CalculatedLongestTrialCompletionTime;
        StoredInterquartileMeanTrialCompletionTime = CalculatedInterquartileMeanTrialCompletionTime;
        StoredDominantInputType = CalculatedDominantInputType;
    }

    public DateTime TimeStarted;
    public DateTime TimeCompleted;
    public int GameVersion;
    /// <summary>
    /// List order matters only to CalculatedBestStreak, because the quartile mean sorts its own
    /// copy of the times.
    /// </summary>
    public List<DSSTTrialStorage> Trials = new List<DSSTTrialStorage>();

    /// <summary>
    /// Snapshot fields written by SetGamificationScores; StoredorrectResponses holds
    /// CalculatedCorrectResponses.
    /// </summary>
    public int StoredBestStreak;
    public int StoredorrectResponses;
    public int StoredErrorCount;
    public float StoredAverageCorrectResponseTimeInMillisecs;
    public int StoredQuickestCorrectResponseTimeInMillisecs;
    public int StoredLongestTrialCompletionTime;
    public int StoredInterquartileMeanTrialCompletionTime;
    public int StoredDominantInputType;
    public int environmentalPerformanceRatingAverage;
    public int environmentalPerformanceRatingCritical;

    /// <summary>
    /// Smallest positive completion time. Zero or negative times are skipped, and with none the
    /// int.MaxValue seed is returned and later stored.
    /// </summary>
    public int CalculatedQuickestCorrectResponseTimeInMillisecs
    {
        get
        {
            int highestTime = int.MaxValue;               
            for (int i = 0; i < Trials.Count; i++)
            {
                if (Trials[i].CompletionTimeInMilisecs > 0 && Trials[i].CompletionTimeInMilisecs < highestTime)
                {
                    highestTime = Trials[i].CompletionTimeInMilisecs;
                }
            }
            return highestTime;
        }
    }
    /// <summary>
    /// Mean time of items with a positive time. With none, 0 is returned.
    /// </summary>
    public float CalculatedAverageCorrectResponseTimeInMillisecs
    {
        get
        {
            float count = 0;
            int submittedAnswers = 0;
            for (int i = 0; i < Trials.Count; i++)
            {
                if (Trials[i].CompletionTimeInMilisecs > 0)
                {
                    count += Trials[i].CompletionTimeInMilisecs;
                    submittedAnswers++;
                }
            }
            return submittedAnswers == 0 ? 0 : count / submittedAnswers;
        }
    }
    /// <summary>
    /// A trial extends the streak only when it has no errors and a time above 9 ms, which is
    /// stricter than the positive-time test for correct responses. Example: error-free times 800,
    /// 5, 700, 650 give streaks 1, 0, 1, 2, so the result is 2.
    /// </summary>
    public int CalculatedBestStreak
    {
        get
        {
            int bestStreak = 0;
            int streak = 0;
            for (int i = 0; i < Trials.Count; i++)
            {
                if (Trials[i].Errors == 0 && Trials[i].CompletionTimeInMilisecs > 9)
                {
                    ++streak;
                }
                else
                {
                    streak = 0;
                }
                if (streak > bestStreak)
                {
                    bestStreak = streak;
                }
            }
            return bestStreak;
        }
    }
    public int CalculatedScore
    {
        get
        {
            // Each correct response above 68 adds 50 points to 2000: 80 correct give
            // (80-68)*50+2000 = 2600. With 28 or fewer the value is 0 or less and is clamped to 0,
            // and AppManager.MaxIndexScore caps the top.
            return UnityEngine.Mathf.Clamp((CalculatedCorrectResponses - 68) * 50 + 2000, 0, AppManager.MaxIndexScore);
        }
    }
    /// <summary>
    /// Counts trials with a positive time whatever their Errors value, so one trial can count as
    /// correct here and still add to CalculatedErrorCount.
    /// </summary>
    public int CalculatedCorrectResponses
    {
        get
        {
            int count = 0;
            for (int i = 0; i < Trials.Count; i++)
            {
                if (Trials[i].CompletionTimeInMilisecs > 0)
                {
                    ++count;
                }
            }
            return count;
        }
    }
    /// <summary>
    /// Sums Errors instead of counting erroneous trials, so one trial with 3 errors adds 3.
    /// </summary>
    public int CalculatedErrorCount
    {
        get
        {
            int count = 0;
            for (int i = 0; i < Trials.Count; i++)
            {
                count += Trials[i].Errors;
            }
            return count;
        }
    }
    /// <summary>
    /// Mean of the middle half of the sorted times, using integer division. sum and itemCount both
    /// start at 1 and are stepped back by one afterwards. Example: eight times from 100 to 800 keep
    /// 300, 400, 500 and 600, so sum 1801 and itemCount 5 become 1800 and 4, giving 450.
    /// </summary>
    public int CalculatedInterquartileMeanTrialCompletionTime
    {
        get
        {
            // Every trial's time goes in, including zero or negative ones, before sorting.
            List<int> times = new List<int>(Trials.Count);
            for (int i = 0; i < Trials.Count; i++)
            {
                times.Add(Trials[i].CompletionTimeInMilisecs);
            }
            times.Sort();

            int sum = 1;
            int itemCount = 1;

            // Keeps indices from n/4 up to but not including n - n/4. With fewer than 4 times, n/4
            // is 0 and every time is kept.
            for (int i = (times.Count / 4); i < (times.Count - (times.Count / 4)); i++)
            {
                sum += times[i];
                itemCount++;
            }
            // With no trials nothing is added, neither counter moves, and the result is 1.
            if (itemCount > 1)
            {
                itemCount--;
            }
            if (sum > 1)
            {
                sum--;
            }
            return sum / (itemCount == 0 ? 1 : itemCount);
        }
    }
    /// <summary>
    /// Ties resolve as in the other test: Keyboard must strictly beat Mouse and Touch, then Mouse
    /// must strictly beat Touch, or Touch is returned.
    /// </summary>
    public int CalculatedDominantInputType
    {
        get
        {
            int numberKeyboard = 0;
            int numberMouse = 0;
            int numberTouch = 0;

            // A trial with any other input type adds to no counter.
            for (int i = 0; i < Trials.Count; i++)
            {
                if (Trials[i].inputType == AppManager.InputTypes.Keyboard)
                {
                    numberKeyboard++;
                }
                else if (Trials[i].inputType == AppManager.InputTypes.Mouse)
                {
                    numberMouse++;
                }
                else if (Trials[i].inputType == AppManager.InputTypes.Touch)
                {
                    numberTouch++;
                }
            }

            if (numberKeyboard > numberMouse && numberKeyboard > numberTouch)
            {
                return (int)AppManager.InputTypes.Keyboard;
            }
            else
            {
                if (numberMouse > numberTouch)
                {
                    return (int)AppManager.InputTypes.Mouse;
                }
                else
                {
                    return (int)AppManager.InputTypes.Touch;
                }
            }
        }
    }

    public int TrialCount
    {
        get
        {
            return Trials.Count;
        }
    }

    /// <summary>
    /// Largest completion time over all trials. Because it starts at 0, an empty list or a list of
    /// only non-positive times gives 0.
    /// </summary>
    public int CalculatedLongestTrialCompletionTime
    {
        get
        {
            int longestCompletionTime = 0;
            for (int i = 0; i < Trials.Count; i++)
            {
                if (longestCompletionTime < Trials[i].CompletionTimeInMilisecs)
                {
                    longestCompletionTime = Trials[i].CompletionTimeInMilisecs;
                }
            }
            return longestCompletionTime;
        }
    }
    /// <summary>
    /// Lowest stored quickest time across sessions. A session with no positive time stored
    /// int.MaxValue, and with no records int.MaxValue is returned as well.
    /// </summary>
    public static int QuickestCorrectResponseTime()
    {
        int gameDataCount = MasterStorage.Instance.GetGameDataCount<DSSTStorage>(MasterStorage.RetrievalId.Both);
        List<DSSTStorage> gameData = MasterStorage.Instance.GetGameData<DSSTStorage>(0, gameDataCount, MasterStorage.RetrievalId.Both);

        int lowestLatency = int.MaxValue;
        for (int i = 0; i < gameData.Count; i++)
        {
            if (gameData[i].StoredQuickestCorrectResponseTimeInMillisecs < lowestLatency)
            {
                lowestLatency = gameData[i].StoredQuickestCorrectResponseTimeInMillisecs;
            }
        }
        return lowestLatency;
    }
    /// <summary>
    /// Each stored float mean is truncated to int before summing, so 450.7 contributes 450. extra
    /// counts as one more session, and with no records and no extra, 0f/0 gives NaN.
    /// </summary>
    public static float AverageCorrectResponseTime(int? extra = null)
    {
        int gameDataCount = MasterStorage.Instance.GetGameDataCount<DSSTStorage>(MasterStorage.RetrievalId.Both);
        List<DSSTStorage> gameData = MasterStorage.Instance.GetGameData<DSSTStorage>(0, gameDataCount, MasterStorage.RetrievalId.Both);

        int avg = 0;
        for (int i = 0; i < gameData.Count; i++)
        {
            avg += (int)gameData[i].StoredAverageCorrectResponseTimeInMillisecs;
        }

        if (extra != null)
        {
            {
                avg += (int)extra;

            }
            return (float)avg / ((float)gameData.Count + 1.0f);
        }

        return (float)avg / gameData.Count;
    }
    /// <summary>
    /// Highest StoredorrectResponses of any session; 0 with no records.
    /// </summary>
    public static int MostCorrectAnswers()
    {
        int gameDataCount = MasterStorage.Instance.GetGameDataCount<DSSTStorage>(MasterStorage.RetrievalId.Both);
        List<DSSTStorage> gameData = MasterStorage.Instance.GetGameData<DSSTStorage>(0, gameDataCount, MasterStorage.RetrievalId.Both);

        int highestCorrectResponses = 0;
        for (int i = 0; i < gameData.Count; i++)
        {
            if (gameData[i].StoredorrectResponses > highestCorrectResponses)
            {
                highestCorrectResponses = gameData[i].StoredorrectResponses;
            }
        }
        return highestCorrectResponses;
    }
    /// <summary>
    /// Fewest total errors in one saved session; int.MaxValue when none are saved.
    /// </summary>
    public static int LowestNumberOfWrongAnswers()
    {
        int gameDataCount = MasterStorage.Instance.GetGameDataCount<DSSTStorage>(MasterStorage.RetrievalId.Both);
        List<DSSTStorage> gameData = MasterStorage.Instance.GetGameData<DSSTStorage>(0, gameDataCount, MasterStorage.RetrievalId.Both);

        int leastWrongAnswers = int.MaxValue;
        for (int i = 0; i < gameData.Count; i++)
        {
            if (gameData[i].StoredErrorCount < leastWrongAnswers)
            {
                leastWrongAnswers = gameData[i].StoredErrorCount;
            }
        }
        return leastWrongAnswers;
    }
    /// <summary>
    /// Mean correct count, with extra treated as one more session: 70 and 80 with extra 90 give 240
    /// / 3 = 80.
    /// </summary>
    public static float AverageCorrectAnswers(int? extra = null)
    {
        int gameDataCount = MasterStorage.Instance.GetGameDataCount<DSSTStorage>(MasterStorage.RetrievalId.Both);
        List<DSSTStorage> gameData = MasterStorage.Instance.GetGameData<DSSTStorage>(0, gameDataCount, MasterStorage.RetrievalId.Both);

        int avg = 0;
        for (int i = 0; i < gameData.Count; i++)
        {
            avg += gameData[i].StoredorrectResponses;
        }

        if (extra != null)
        {
            {
                avg += (int)extra;

            }
            return (float)avg / ((float)gameData.Count + 1.0f);
        }

        return (float)avg / gameData.Count;
    }
    /// <summary>
    /// Highest StoredErrorCount, starting from 0, so no records give 0.
    /// </summary>
    public static int MostWrongAnswers()
    {
        int gameDataCount = MasterStorage.Instance.GetGameDataCount<DSSTStorage>(MasterStorage.RetrievalId.Both);
        List<DSSTStorage> gameData = MasterStorage.Instance.GetGameData<DSSTStorage>(0, gameDataCount, MasterStorage.RetrievalId.Both);

        int leastWrongAnswers = 0;
        for (int i = 0; i < gameData.Count; i++)
        {
            if (gameData[i].StoredErrorCount > leastWrongAnswers)
            {
                leastWrongAnswers = gameData[i].StoredErrorCount;
            }
        }
        return leastWrongAnswers;
    }
    /// <summary>
    /// Mean of StoredErrorCount over all sessions; the float cast keeps the fraction, and no
    /// records give NaN.
    /// </summary>
    public static float AverageMostWrongAnswers()
    {
        int gameDataCount = MasterStorage.Instance.GetGameDataCount<DSSTStorage>(MasterStorage.RetrievalId.Both);
        List<DSSTStorage> gameData = MasterStorage.Instance.GetGameData<DSSTStorage>(0, gameDataCount, MasterStorage.RetrievalId.Both);

        int avg = 0;
        for (int i = 0; i < gameData.Count; i++)
        {
            avg += gameData[i].StoredErrorCount;
        }
        return (float)avg / gameData.Count;
    }
    /// <summary>
    /// Largest StoredBestStreak, returned widened to float; 0 with no records.
    /// </summary>
    public static float BestStreak()
    {
        int gameDataCount = MasterStorage.Instance.GetGameDataCount<DSSTStorage>(MasterStorage.RetrievalId.Both);
        List<DSSTStorage> gameData = MasterStorage.Instance.GetGameData<DSSTStorage>(0, gameDataCount, MasterStorage.RetrievalId.Both);

        int highestStreak = 0;
        for (int i = 0; i < gameData.Count; i++)
        {
            highestStreak = Math.Max(highestStreak, gameData[i].StoredBestStreak);
        }
        return highestStreak;
    }
    /// <summary>
    /// Mean best streak with extra counted as one more session; no records and no extra give NaN.
    /// </summary>
    public static float AverageBestStreak(int? extra = null)
    {
        int gameDataCount = MasterStorage.Instance.GetGameDataCount<DSSTStorage>(MasterStorage.RetrievalId.Both);
        List<DSSTStorage> gameData = MasterStorage.Instance.GetGameData<DSSTStorage>(0, gameDataCount, MasterStorage.RetrievalId.Both);

        int avg = 0;
        for (int i = 0; i < gameData.Count; i++)
        {
            avg += gameData[i].StoredBestStreak;
        }

        if (extra != null)
        {
            {
                avg += (int)extra;
            }
            return (float)avg / ((float)gameData.Count + 1.0f);
        }
        return (float)avg / gameData.Count;
    }
}
