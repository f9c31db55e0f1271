/*
 * Holds one session of an arrow test in which each trial records a signal direction, a response, a
 * latency and an error kind. Each Calculated property rescans Trials whenever it is read, counting
 * trials by ErrorType, by direction or by input type. SetGamificationScores copies those values
 * into the Stored fields, and OnBeforeSave runs it so the saved snapshot matches Trials at that
 * moment. The static methods work across sessions: each loads every saved CRTStorage record
 * through MasterStorage and reduces one Stored field to a minimum, a maximum or a mean, without
 * recomputing anything from trials.
 */
using System.Collections.Generic;
using System;

public class CRTStorage : AbstractStorage
{
    /// <summary>
    /// Refreshes the Stored snapshot from Trials just before saving, because the static
    /// cross-session methods later read only those Stored fields.
    /// </summary>
    public override void OnBeforeSave()
    {
        SetGamificationScores();
    }

    /// <summary>
    /// Left and Right are the signal and response directions; None is the starting value of
    /// ImperativeSignalPosition.
    /// </summary>
    public enum CRTTestArrowDirection
    {
        Left, Right, None
    }

    /// <summary>
    /// None marks a correct trial. The counting properties below treat any other value as an error,
    /// except CalculatedAverageWrongAnswers, which compares directions instead.
    /// </summary>
    public enum ErrorId
    {
        None,
        Anticipation,
        Timeout,
        WrongButtonPress
    }

    /// <summary>
    /// One trial record; the summary properties read only its ErrorType, LatencyInMilisecs,
    /// ImperativeSignal, Response and inputType.
    /// </summary>
    public class CRTTrialStorage : AbstractStorage
    {
        /// <summary>
        /// Used as the starting value of CalculatedQuickestResponseInMillisecs, so that property
        /// never reports more than 2000.
        /// </summary>
        public const int TimeOutMilisecs = 2000;
        public int TrialNumber = 0;
        public CRTTestArrowDirection ImperativeSignal;
        public CRTTestArrowDirection ImperativeSignalPosition = CRTTestArrowDirection.None;
        public CRTTestArrowDirection Response;
        public int LatencyInMilisecs;
        public int InterStimulusIntervalFromPreviousToThisInMilisecs;
        public ErrorId ErrorType;
        public AppManager.InputTypes inputType;
    }

    /// <summary>
    /// Copies each Calculated value into its Stored twin. Each getter rescans Trials, so this makes
    /// one pass per property. Within this class the Stored fields are written only here, and
    /// CalculatedScore is not stored.
    /// </summary>
    public void SetGamificationScores()
    {
        StoredBestStreak = CalculatedBestStreak;
        StoredCorrectResponses = CalculatedCorrectResponses;
        StoredErrorCount = CalculatedErrorCount;
        StoredWrongButtonPresses = CalculatedWrongButtonPresses;
        StoredTimeouts = CalculatedTimeouts;
        StoredAnticipations = CalculatedAnticipations;
        StoredQuickestResponseInMillisecs = CalculatedQuickestResponseInMillisecs;
        StoredAverageLatencyForCorrecResponsesInMillisecs = CalculatedAverageLatencyForCorrecResponsesInMillisecs;
        StoredAverageLatencyForCorrecResponsesRightInMillisecs = CalculatedAverageLatencyForCorrecResponsesRightInMillisecs;
        StoredAverageLatencyForCorrecResponsesLeftInMillisecs = CalculatedAverageLatencyForCorrecResponsesLeftInMillisecs;
        StoredAverageCorrectAnswers = CalculatedAverageCorrectAnswers;
        StoredAverageCorrectResponseTimeInMillisecs = CalculatedAverageCorrectResponseTimeInMillisecs;
        StoredAveragePrematurePresses = CalculatedAveragePrematurePresses;
        StoredAverageWrongAnswers = CalculatedAverageWrongAnswers;
        StoredAverageNumberOfErrors = CalculatedAverageNumberOfErrors;
        StoredDominantInputType = CalculatedDominantInputType;
    }

    public DateTime TimeStarted;
    public DateTime TimeCompleted;
    /// <summary>
    /// Source for every Calculated property; list order matters only to CalculatedBestStreak.
    /// </summary>
    public List<CRTTrialStorage> Trials = new List<CRTTrialStorage>();

    /// <summary>
    /// Snapshot fields that keep their defaults until SetGamificationScores runs; the static
    /// methods read these rather than Trials.
    /// </summary>
    public int StoredCorrectResponses;
    public int StoredErrorCount;
    public int StoredWrongButtonPresses;
    public int StoredTimeouts;
    public int StoredAnticipations;
    public int StoredBestStreak;
    public int StoredQuickestResponseInMillisecs;
    public int StoredAverageLatencyForCorrecResponsesInMillisecs;
    public int StoredAverageLatencyForCorrecResponsesRightInMillisecs;
    public int StoredAverageLatencyForCorrecResponsesLeftInMillisecs;
    /// <summary>
    /// These float averages are fractions of the trial count, from 0 to 1, except
    /// StoredAverageCorrectResponseTimeInMillisecs, which is in milliseconds.
    /// </summary>
    public float StoredAverageCorrectAnswers;
    public float StoredAverageCorrectResponseTimeInMillisecs;
    public float StoredAveragePrematurePresses;
    public float StoredAverageWrongAnswers;
    public float StoredAverageNumberOfErrors;
    public int StoredDominantInputType;
    public int environmentalPerformanceRatingAverage;
    public int environmentalPerformanceRatingCritical;

    /// <summary>
    /// Fraction of trials with any error: 3 errors in 12 trials give 0.25. With no trials the float
    /// division 0/0 yields NaN.
    /// </summary>
    public float CalculatedAverageNumberOfErrors
    {
        get
        {
            float count = 0;
            for (int i = 0; i < Trials.Count; i++)
            {
                if (Trials[i].ErrorType != ErrorId.None)
                {
                    ++count;
                }
            }
            return count / Trials.Count;
        }
    }
    /// <summary>
    /// Complement of CalculatedAverageNumberOfErrors: 9 correct of 12 trials give 0.75, and no
    /// trials give NaN.
    /// </summary>
    public float CalculatedAverageCorrectAnswers
    {
        get
        {
            float count = 0;
            for (int i = 0; i < Trials.Count; i++)
            {
                if (Trials[i].ErrorType == ErrorId.None)
                {
                    ++count;
                }
            }
            return count / Trials.Count;
        }
    }
    /// <summary>
    /// Mean latency of the correct trials. For example, 2 correct trials of 400 ms out of 4 give
    /// 400. With no correct trials it returns 0.
    /// </summary>
    public float CalculatedAverageCorrectResponseTimeInMillisecs
    {
        get
        {
            float count = 0;
            int correct = 0;
            for (int i = 0; i < Trials.Count; i++)
            {
                if (Trials[i].ErrorType == ErrorId.None)
                {
                    count += Trials[i].LatencyInMilisecs;
                    correct++;
                }
            }
            return correct == 0 ? 0 : count / correct;
        }
    }
    /// <summary>
    /// Counts only Anticipation, so timeouts and wrong presses are left out of this fraction.
    /// </summary>
    public float CalculatedAveragePrematurePresses
    {
        get
        {
            float count = 0;
            for (int i = 0; i < Trials.Count; i++)
            {
                if (Trials[i].ErrorType == ErrorId.Anticipation)
                {
                    ++count;
                }
            }
            return count / Trials.Count;
        }
    }
    /// <summary>
    /// Counts a direction mismatch rather than an ErrorType, so a trial counts whenever its
    /// Response differs from ImperativeSignal, whatever its error kind, and a trial whose
    /// directions match counts as right even if it is flagged.
    /// </summary>
    public float CalculatedAverageWrongAnswers
    {
        get
        {
            float count = 0;
            for (int i = 0; i < Trials.Count; i++)
            {
                if (Trials[i].ImperativeSignal != Trials[i].Response)
                {
                    ++count;
                }
            }
            return count / Trials.Count;
        }
    }
    /// <summary>
    /// Longest run of consecutive correct trials in list order. Example: correct, correct, error,
    /// correct gives streaks 1, 2, 0, 1, so the result is 2.
    /// </summary>
    public int CalculatedBestStreak
    {
        get
        {
            int bestStreak = 0;
            int streak = 0;
            for (int i = 0; i < Trials.Count; i++)
            {
                if (Trials[i].ErrorType == ErrorId.None)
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
    /// <summary>
    /// Ten or more errors of any kind give -1 instead of a score; no correct trial at all gives 0.
    /// </summary>
    public int CalculatedScore
    {
        get
        {
            if(CalculatedErrorCount >= 10)
            {
                return -1;
            }
            else
            {
                // Each millisecond of mean correct latency below 577 adds 8 points to a base of
                // 2000. A 500 ms mean gives (577-500)*8+2000 = 2616. A mean of 827 ms or more
                // gives 0 or less, which is clamped to 0, and AppManager.MaxIndexScore caps the
                // top.
                return CalculatedCorrectResponses == 0 ? 0 : UnityEngine.Mathf.Clamp((577- CalculatedAverageLatencyForCorrecResponsesInMillisecs)*8+2000,0, AppManager.MaxIndexScore);
            }
        }
    }
    /// <summary>
    /// Smallest latency among correct trials. A correct trial must be strictly under 2000 ms to
    /// lower the result, and with none the result stays 2000.
    /// </summary>
    public int CalculatedQuickestResponseInMillisecs
    {
        get
        {
            int highestTime = CRTTrialStorage.TimeOutMilisecs;
            for (int i = 0; i < Trials.Count; i++)
            {
                if (Trials[i].ErrorType == ErrorId.None && Trials[i].LatencyInMilisecs < highestTime)
                {
                    highestTime = Trials[i].LatencyInMilisecs;
                }
            }
            return highestTime;
        }
    }
    /// <summary>
    /// Mean latency of correct trials, truncated to int: 410 and 425 ms give 417. count grows only
    /// when submittedAnswers does, so the zero branch covers a session with no correct trials.
    /// </summary>
    public int CalculatedAverageLatencyForCorrecResponsesInMillisecs
    {
        get
        {
            int submittedAnswers = 0;
            float count = 0;
            for (int i = 0; i < Trials.Count; i++)
            {
                if (Trials[i].ErrorType == ErrorId.None)
                {
                    ++submittedAnswers;
                    count += Trials[i].LatencyInMilisecs;
                }
            }
            return ((count <= 0 && submittedAnswers <= 0)) ? 0 : (int)(count / submittedAnswers);
        }
    }
    /// <summary>
    /// Only correct trials whose signal pointed left are averaged; with none it returns 0.
    /// </summary>
    public int CalculatedAverageLatencyForCorrecResponsesLeftInMillisecs
    {
        get
        {
            int submittedAnswers = 0;
            float count = 0;
            for (int i = 0; i < Trials.Count; i++)
            {
                if (Trials[i].ErrorType == ErrorId.None && Trials[i].ImperativeSignal == CRTTestArrowDirection.Left)
                {
                    ++submittedAnswers;
                    count += Trials[i].LatencyInMilisecs;
                }
            }
            return submittedAnswers == 0 ? 0 : (int)(count / submittedAnswers);
        }
    }
    /// <summary>
    /// Only correct trials whose signal pointed right are averaged; with none it returns 0.
    /// </summary>
    public int CalculatedAverageLatencyForCorrecResponsesRightInMillisecs
    {
        get
        {
            int submittedAnswers = 0;
            float count = 0;
            for (int i = 0; i < Trials.Count; i++)
            {
                if (Trials[i].ErrorType == ErrorId.None && Trials[i].ImperativeSignal == CRTTestArrowDirection.Right)
                {
                    ++submittedAnswers;
                    count += Trials[i].LatencyInMilisecs;
                }
            }
            return submittedAnswers == 0 ? 0 : (int)(count / submittedAnswers);
        }
    }
    /// <summary>
    /// Raw count behind CalculatedAverageCorrectAnswers; CalculatedScore reads it.
    /// </summary>
    public int CalculatedCorrectResponses
    {
        get
        {
            int count = 0;
            for (int i = 0; i < Trials.Count; i++)
            {
                if (Trials[i].ErrorType == ErrorId.None)
                {
                    ++count;
                }
            }
            return count;
        }
    }
    /// <summary>
    /// Counts every non-None kind together, so for the declared ErrorId values it equals wrong
    /// presses plus timeouts plus anticipations.
    /// </summary>
    public int CalculatedErrorCount
    {
        get
        {
            int count = 0;
            for (int i = 0; i < Trials.Count; i++)
            {
                if (Trials[i].ErrorType != ErrorId.None)
                {
                    ++count;
                }
            }
            return count;
        }
    }
    /// <summary>
    /// This property and the next two each count a single ErrorId value, and their Stored copies
    /// feed the cross-session minimum methods.
    /// </summary>
    public int CalculatedWrongButtonPresses
    {
        get
        {
            int count = 0;
            for (int i = 0; i < Trials.Count; i++)
            {
                if (Trials[i].ErrorType == ErrorId.WrongButtonPress)
                {
                    ++count;
                }
            }
            return count;
        }
    }
    public int CalculatedTimeouts
    {
        get
        {
            int count = 0;
            for (int i = 0; i < Trials.Count; i++)
            {
                if (Trials[i].ErrorType == ErrorId.Timeout)
                {
                    ++count;
                }
            }
            return count;
        }
    }
    public int CalculatedAnticipations
    {
        get
        {
            int count = 0;
            for (int i = 0; i < Trials.Count; i++)
            {
                if (Trials[i].ErrorType == ErrorId.Anticipation)
                {
                    ++count;
                }
            }
            return count;
        }
    }
    public int CalculatedDominantInputType
    {
        get
        {
            int numberKeyboard = 0;
            int numberMouse = 0;
            int numberTouch = 0;

            // A trial whose input type is none of these three adds to no counter and cannot affect
            // the result.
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

            // Keyboard wins only by strictly beating Mouse and Touch. Otherwise Mouse must strictly
            // beat Touch, so equal Mouse and Touch counts, and an empty trial list, give Touch.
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
    /// Mean of the saved sessions' StoredQuickestResponseInMillisecs. A session with no correct
    /// trial under the timeout stored 2000, and that value is averaged in like any other. Passing
    /// extra adds one more value and divides by count + 1: saved 300 and 400 with extra 500 give
    /// 1200 / 3 = 400.
    /// </summary>
    public static float AverageQuickestCorrectResponseTimeInMillisecs(int? extra = null)
    {
        // Fetches the count first so that the range request from index 0 asks for every saved
        // record.
        int gameDataCount = MasterStorage.Instance.GetGameDataCount<CRTStorage>(MasterStorage.RetrievalId.Both);
        List<CRTStorage> gameData = MasterStorage.Instance.GetGameData<CRTStorage>(0, gameDataCount, MasterStorage.RetrievalId.Both);

        float avg = 0;
        for (int i = 0; i < gameData.Count; i++)
        {
            avg += gameData[i].StoredQuickestResponseInMillisecs;
        }

        // With extra and no saved records the result is extra itself; without extra and with no
        // records, 0f/0 gives NaN.
        if (extra != null)
        {
            {
                avg += (int)extra;
            }
            return avg / ((float)gameData.Count + 1.0f);
        }

        return avg / gameData.Count;
    }
    /// <summary>
    /// Same shape as the method above, applied to
    /// StoredAverageLatencyForCorrecResponsesInMillisecs. A session with no correct trials stored 0
    /// there, and that 0 lowers the mean.
    /// </summary>
    public static float AverageCorrectResponseTimeInMillisecs(int? extra = null)
    {
        int gameDataCount = MasterStorage.Instance.GetGameDataCount<CRTStorage>(MasterStorage.RetrievalId.Both);
        List<CRTStorage> gameData = MasterStorage.Instance.GetGameData<CRTStorage>(0, gameDataCount, MasterStorage.RetrievalId.Both);

        float avg = 0;
        for (int i = 0; i < gameData.Count; i++)
        {
            avg += gameData[i].StoredAverageLatencyForCorrecResponsesInMillisecs;
        }

        if (extra != null)
        {
            {
                avg += (int)extra;
            }
            return avg / ((float)gameData.Count + 1.0f);
        }

        return avg / gameData.Count;
    }
    /// <summary>
    /// Averages raw anticipation counts per session, not the stored fractions: counts of 2 and 4
    /// give 3.
    /// </summary>
    public static float AveragePrematurePresses()
    {
        int gameDataCount = MasterStorage.Instance.GetGameDataCount<CRTStorage>(MasterStorage.RetrievalId.Both);
        List<CRTStorage> gameData = MasterStorage.Instance.GetGameData<CRTStorage>(0, gameDataCount, MasterStorage.RetrievalId.Both);

        float avg = 0;
        for (int i = 0; i < gameData.Count; i++)
        {
            avg += gameData[i].StoredAnticipations;
        }
        return avg / gameData.Count;
    }
    /// <summary>
    /// Averages the per-session fractions in StoredAverageWrongAnswers, so the result lies between
    /// 0 and 1, and no records give NaN.
    /// </summary>
    public static float AverageWrongAnswers()
    {
        int gameDataCount = MasterStorage.Instance.GetGameDataCount<CRTStorage>(MasterStorage.RetrievalId.Both);
        List<CRTStorage> gameData = MasterStorage.Instance.GetGameData<CRTStorage>(0, gameDataCount, MasterStorage.RetrievalId.Both);

        float avg = 0;
        for (int i = 0; i < gameData.Count; i++)
        {
            avg += gameData[i].StoredAverageWrongAnswers;
        }
        return avg / gameData.Count;
    }
    /// <summary>
    /// Lowest stored quickest time across sessions; with no saved records int.MaxValue is returned.
    /// </summary>
    public static int QuickestCorrectResponseTime()
    {
        int gameDataCount = MasterStorage.Instance.GetGameDataCount<CRTStorage>(MasterStorage.RetrievalId.Both);
        List<CRTStorage> gameData = MasterStorage.Instance.GetGameData<CRTStorage>(0, gameDataCount, MasterStorage.RetrievalId.Both);

        int lowestLatency = int.MaxValue;
        for (int i = 0; i < gameData.Count; i++)
        {
            if (gameData[i].StoredQuickestResponseInMillisecs < lowestLatency)
            {
                lowestLatency = gameData[i].StoredQuickestResponseInMillisecs;
            }
        }
        return lowestLatency;
    }
    /// <summary>
    /// Highest StoredCorrectResponses of any session; 0 when no records exist.
    /// </summary>
    public static int HighestNumberOfCorrectAnswers()
    {
        int gameDataCount = MasterStorage.Instance.GetGameDataCount<CRTStorage>(MasterStorage.RetrievalId.Both);
        List<CRTStorage> gameData = MasterStorage.Instance.GetGameData<CRTStorage>(0, gameDataCount, MasterStorage.RetrievalId.Both);

        int highestCorrectTrials = 0;
        for (int i = 0; i < gameData.Count; i++)
        {
            if (gameData[i].StoredCorrectResponses > highestCorrectTrials)
            {
                highestCorrectTrials = gameData[i].StoredCorrectResponses;
            }
        }
        return highestCorrectTrials;
    }
    /// <summary>
    /// Sums into an int and casts before dividing so the fraction is kept: 7 correct over 2
    /// sessions gives 3.5, not 3.
    /// </summary>
    public static float AverageCorrectAnswers(int? extra = null)
    {
        int gameDataCount = MasterStorage.Instance.GetGameDataCount<CRTStorage>(MasterStorage.RetrievalId.Both);
        List<CRTStorage> gameData = MasterStorage.Instance.GetGameData<CRTStorage>(0, gameDataCount, MasterStorage.RetrievalId.Both);

        int avg = 0;
        for (int i = 0; i < gameData.Count; i++)
        {
            avg += gameData[i].StoredCorrectResponses;
        }

        if (extra != null)
        {
            {
                avg += (int)extra;
            }
            return (float)avg / ((float)gameData.Count + 1.0f);
        }

        return (float)avg / (float)gameData.Count;
    }
    /// <summary>
    /// Fewest anticipations in any saved session; int.MaxValue when there are no records.
    /// </summary>
    public static int LeastAmountOfPrematurePresses()
    {
        int gameDataCount = MasterStorage.Instance.GetGameDataCount<CRTStorage>(MasterStorage.RetrievalId.Both);
        List<CRTStorage> gameData = MasterStorage.Instance.GetGameData<CRTStorage>(0, gameDataCount, MasterStorage.RetrievalId.Both);

        int leastPremature = int.MaxValue;
        for (int i = 0; i < gameData.Count; i++)
        {
            if (gameData[i].StoredAnticipations < leastPremature)
            {
                leastPremature = gameData[i].StoredAnticipations;
            }
        }
        return leastPremature;
    }
    /// <summary>
    /// Reads StoredWrongButtonPresses, the count of WrongButtonPress errors only, not the
    /// direction-mismatch fraction that AverageWrongAnswers uses.
    /// </summary>
    public static int LeastAmountOfWrongAnswers()
    {
        int gameDataCount = MasterStorage.Instance.GetGameDataCount<CRTStorage>(MasterStorage.RetrievalId.Both);
        List<CRTStorage> gameData = MasterStorage.Instance.GetGameData<CRTStorage>(0, gameDataCount, MasterStorage.RetrievalId.Both);

        int leastWrongAnswers = int.MaxValue;
        for (int i = 0; i < gameData.Count; i++)
        {
            if (gameData[i].StoredWrongButtonPresses < leastWrongAnswers)
            {
                leastWrongAnswers = gameData[i].StoredWrongButtonPresses;
            }
        }
        return leastWrongAnswers;
    }
    /// <summary>
    /// Fewest errors of any kind in one session; int.MaxValue when none are saved.
    /// </summary>
    public static int LeastNumberOfErrors()
    {
        int gameDataCount = MasterStorage.Instance.GetGameDataCount<CRTStorage>(MasterStorage.RetrievalId.Both);
        List<CRTStorage> gameData = MasterStorage.Instance.GetGameData<CRTStorage>(0, gameDataCount, MasterStorage.RetrievalId.Both);

        int lowestErrors = int.MaxValue;
        for (int i = 0; i < gameData.Count; i++)
        {
            if (gameData[i].StoredErrorCount < lowestErrors)
            {
                lowestErrors = gameData[i].StoredErrorCount;
            }
        }
        return lowestErrors;
    }
    /// <summary>
    /// Mean of the per-session error fractions, not of raw error counts.
    /// </summary>
    public static float AverageNumberOfErrors()
    {
        int gameDataCount = MasterStorage.Instance.GetGameDataCount<CRTStorage>(MasterStorage.RetrievalId.Both);
        List<CRTStorage> gameData = MasterStorage.Instance.GetGameData<CRTStorage>(0, gameDataCount, MasterStorage.RetrievalId.Both);

        float avg = 0;
        for (int i = 0; i < gameData.Count; i++)
        {
            avg += gameData[i].StoredAverageNumberOfErrors;
        }
        return avg / gameData.Count;
    }
    /// <summary>
    /// Reads the same field and divides the same way as AverageWrongAnswers, so the two return the
    /// same value.
    /// </summary>
    public static float AverageNumberOfWrongAnswers()
    {
        int gameDataCount = MasterStorage.Instance.GetGameDataCount<CRTStorage>(MasterStorage.RetrievalId.Both);
        List<CRTStorage> gameData = MasterStorage.Instance.GetGameData<CRTStorage>(0, gameDataCount, MasterStorage.RetrievalId.Both);

        float avg = 0;
        for (int i = 0; i < gameData.Count; i++)
        {
            avg += gameData[i].StoredAverageWrongAnswers;
        }
        return avg / gameData.Count;
    }
    /// <summary>
    /// Highest StoredBestStreak across sessions; 0 if none are saved.
    /// </summary>
    public static int BestStreak()
    {
        int gameDataCount = MasterStorage.Instance.GetGameDataCount<CRTStorage>(MasterStorage.RetrievalId.Both);
        List<CRTStorage> gameData = MasterStorage.Instance.GetGameData<CRTStorage>(0, gameDataCount, MasterStorage.RetrievalId.Both);

        int highestStreak = 0;
        for (int i = 0; i < gameData.Count; i++)
        {
            if (gameData[i].StoredBestStreak > highestStreak)
            {
                highestStreak = gameData[i].StoredBestStreak;
            }
        }
        return highestStreak;
    }
    /// <summary>
    /// Mean best streak, with extra counted as one more session: streaks 4 and 6 with extra 8 give
    /// 18 / 3 = 6.
    /// </summary>
    public static float AverageBestStreak(int? extra = null)
    {
        int gameDataCount = MasterStorage.Instance.GetGameDataCount<CRTStorage>(MasterStorage.RetrievalId.Both);
        List<CRTStorage> gameData = MasterStorage.Instance.GetGameData<CRTStorage>(0, gameDataCount, MasterStorage.RetrievalId.Both);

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
        return (float)avg / (float)gameData.Count;
    }
}
