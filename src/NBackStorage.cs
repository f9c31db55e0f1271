/*
 * Holds one N-back run as a list of trials and derives its statistics from them; a trial is
 * correct when its Stimulus and Response strings are equal. OnBeforeSave copies the derived values
 * into the Stored fields. The static methods load every saved N-back game, session and ad hoc
 * alike, through MasterStorage and combine the per-game values into averages and records.
 */
using System.Collections.Generic;

public class NBackStorage : AbstractStorage
{
    public System.DateTime TimeStarted;
    public System.DateTime TimeCompleted;

    /// <summary>
    /// Snapshot of the Calculated values set by SetGamificationScores. BestStreak and
    /// AverageBestStreak read StoredBestStreak from each loaded game instead of recomputing it.
    /// </summary>
    public int StoredBestStreak;
    public int StoredCorrectResponses;
    public int StoredIncorrectResponses;
    public int StoredAverageLatencyForCorrectResponsesInMilisecs;
    public int StoredQuickestCorrectAnswerInMillisecs;
    public int StoredTimeouts;
    public int StoredDominantInputType;

    public int environmentalPerformanceRatingAverage;
    public int environmentalPerformanceRatingCritical;

    public override void OnBeforeSave()
    {
        SetGamificationScores();
    }

    public void SetGamificationScores()
    {
        StoredBestStreak = CalculatedBestStreak;
        StoredCorrectResponses = CalculatedCorrectResponses;
        StoredIncorrectResponses = CalculatedIncorrectResponses;
        StoredAverageLatencyForCorrectResponsesInMilisecs = CalculatedAverageLatencyForCorrectResponsesInMilisecs;
        StoredQuickestCorrectAnswerInMillisecs = CalculatedQuickestCorrectAnswerInMillisecs;
        StoredTimeouts = CalculatedTimeouts;
        StoredDominantInputType = CalculatedDominantInputType;
    }

    /// <summary>
    /// 28 correct maps to 2000, and each correct answer above or below that moves the score by 167,
    /// clamped to 0..AppManager.MaxIndexScore. For example, 30 correct gives 2334 before clamping,
    /// and 16 gives -4, which becomes 0.
    /// </summary>
    public int CalculatedScore
    {
        get
        {
            return UnityEngine.Mathf.Clamp((CalculatedCorrectResponses - 28) * 167 + 2000, 0, AppManager.MaxIndexScore);
        }
    }

    /// <summary>
    /// Finds the longest run of consecutive correct trials, since a wrong trial resets the run.
    /// Correct, correct, wrong, correct gives 2, and an empty list gives 0.
    /// </summary>
    public int CalculatedBestStreak
    {
        get
        {
            int streak = 0;
            int best = 0;
            
            for (int i = 0; i < Trials.Count; i++)
            {
                if (Trials[i].Stimulus == Trials[i].Response)
                    streak++;
                else
                    streak = 0;

                if (streak > best)
                    best = streak;
            }     

            return best;
        }
    }
    /// <summary>
    /// Returns int.MaxValue when no trial is correct, including when the list is empty.
    /// </summary>
    public int CalculatedQuickestCorrectAnswerInMillisecs
    {
        get
        {
            int lowest = int.MaxValue;

            for (int i = 0; i < Trials.Count; i++)
            {
                if (Trials[i].Stimulus == Trials[i].Response)
                {
                    if (Trials[i].LatencyInMilisecs < lowest)
                        lowest = Trials[i].LatencyInMilisecs;
                }
            }

            return lowest;
        }
    }

    /// <summary>
    /// With no correct trials there is no latency to average, and 0 is returned.
    /// </summary>
    public int CalculatedAverageLatencyForCorrectResponsesInMilisecs
    {
        get
        {
            int correct = 0;
            float latencies = 0;
            for (int i = 0; i < Trials.Count; i++)
            {
                if (Trials[i].Stimulus == Trials[i].Response)
                {
                    correct++;
                    latencies += Trials[i].LatencyInMilisecs;
                }
            }

            // The float sum is divided and then truncated, so latencies of 100 and 101 give 100.5,
            // which becomes 100.
            return correct == 0 ? 0 : (int)(latencies / correct);
        }
    }

    public int CalculatedCorrectResponses
    {
        get
        {
            int count = 0;

            for (int i = 0; i < Trials.Count; i++)
            {
                if (Trials[i].Stimulus == Trials[i].Response)
                    count++;
            }

            return count;
        }
    }

    /// <summary>
    /// Every trial is either correct or incorrect, so this value plus CalculatedCorrectResponses
    /// equals TrialCount.
    /// </summary>
    public int CalculatedIncorrectResponses
    {
        get
        {
            int count = 0;

            for (int i = 0; i < Trials.Count; i++)
            {
                if (Trials[i].Stimulus != Trials[i].Response)
                    count++;
            }

            return count;
        }
    }

    public int TrialCount { get { return Trials.Count; } }

    /// <summary>
    /// Any latency of 2000 ms or more counts, whether the response was correct or not.
    /// </summary>
    public int CalculatedTimeouts
    {
        get
        {
            int count = 0;

            for (int i = 0; i < Trials.Count; i++)
            {
                if (Trials[i].LatencyInMilisecs >= 2000)
                    count++;
            }
            
            return count;
        }
    }

    /// <summary>
    /// Keyboard wins only if it beats both mouse and touch, then mouse only if it beats touch; touch
    /// wins ties.
    /// </summary>
    public int CalculatedDominantInputType
    {
        get
        {
            int keyboardResponses = 0;
            int mouseResponses = 0;
            int touchResponses = 0;

            // Trials with any other input type add to no count. With no trials, all three counts
            // are 0 and Touch is returned.
            for (int i = 0; i < Trials.Count; i++)
            {
                if (Trials[i].inputType == AppManager.InputTypes.Keyboard)
                {
                    keyboardResponses++;
                    continue;
                }
                else if(Trials[i].inputType == AppManager.InputTypes.Mouse)
                {
                    mouseResponses++;
                    continue;
                }
                else if(Trials[i].inputType == AppManager.InputTypes.Touch)
                {
                    touchResponses++;
                    continue;
                }
            }

            // For example, keyboard 3, mouse 3 and touch 1: keyboard does not beat mouse, mouse
            // beats touch, so the result is Mouse.
            if (keyboardResponses > mouseResponses && keyboardResponses > touchResponses)
            {
                return (int)AppManager.InputTypes.Keyboard;
            }
            else if (mouseResponses > touchResponses)
            {
                return (int)AppManager.InputTypes.Mouse;
            }
            else
            {
                return (int)AppManager.InputTypes.Touch;
            }
        }
    }

    /// <summary>
    /// Averages each game's truncated average, so a game with no correct answers adds 0 but still
    /// counts. extra joins as one more game: games at 300 and 400 with extra 500 give 1200 / 3 =
    /// 400. With no games and no extra, the float division 0 / 0 gives NaN.
    /// </summary>
    public static float AverageCorrectResponseTime(int? extra = null)
    {
        int count = MasterStorage.Instance.GetGameDataCount<NBackStorage>(MasterStorage.RetrievalId.Both);
        var storages = MasterStorage.Instance.GetGameData<NBackStorage>(0, count, MasterStorage.RetrievalId.Both);

        int total = 0;

        for (int i = 0; i < storages.Count; i++)
        {
            total += storages[i].CalculatedAverageLatencyForCorrectResponsesInMilisecs;
        }

        if (extra.HasValue)
        {
            total += extra.Value;
            return (float)total / (float)(storages.Count + 1);
        }

        return ((float)total / (float)storages.Count);
    }

    /// <summary>
    /// A game with no correct trial reports int.MaxValue and so never lowers the result.
    /// </summary>
    public static int QuickestCorrectResponseTime()
    {
        int count = MasterStorage.Instance.GetGameDataCount<NBackStorage>(MasterStorage.RetrievalId.Both);
        var storages = MasterStorage.Instance.GetGameData<NBackStorage>(0, count, MasterStorage.RetrievalId.Both);

        int lowest = int.MaxValue;
        // With no games int.MaxValue is returned.
        for (int i = 0; i < storages.Count; i++)
        {
            if (storages[i].CalculatedQuickestCorrectAnswerInMillisecs < lowest)
            {
                lowest = storages[i].CalculatedQuickestCorrectAnswerInMillisecs;
            }
        }

        return lowest;
    }

    /// <summary>
    /// Averages correct-answer counts the same way. For example, games with 10 and 14 correct plus
    /// extra 12 give 36 / 3 = 12.
    /// </summary>
    public static float AverageCorrectAnswers(int? extra = null)
    {
        int count = MasterStorage.Instance.GetGameDataCount<NBackStorage>(MasterStorage.RetrievalId.Both);
        var storages = MasterStorage.Instance.GetGameData<NBackStorage>(0, count, MasterStorage.RetrievalId.Both);

        int total = 0;

        for (int i = 0; i < storages.Count; i++)
        {
            total += storages[i].CalculatedCorrectResponses;
        }

        if (extra.HasValue)
        {
            total += extra.Value;
            return (float)total / (float)(storages.Count + 1);
        }

        return ((float)total / (float)storages.Count);
    }

    /// <summary>
    /// Recomputed from each game's trials; returns 0 when there are no games.
    /// </summary>
    public static int MostCorrectAnswers()
    {
        int count = MasterStorage.Instance.GetGameDataCount<NBackStorage>(MasterStorage.RetrievalId.Both);
        var storages = MasterStorage.Instance.GetGameData<NBackStorage>(0, count, MasterStorage.RetrievalId.Both);

        int most = 0;
        for (int i = 0; i < storages.Count; i++)
        {
            if (storages[i].CalculatedCorrectResponses > most)
            {
                most = storages[i].CalculatedCorrectResponses;
            }
        }

        return most;
    }

    /// <summary>
    /// Reads the streak stored in each file, so each value reflects that game's state when its
    /// Stored fields were last set.
    /// </summary>
    public static int BestStreak()
    {
        int count = MasterStorage.Instance.GetGameDataCount<NBackStorage>(MasterStorage.RetrievalId.Both);
        var storages = MasterStorage.Instance.GetGameData<NBackStorage>(0, count, MasterStorage.RetrievalId.Both);

        int best = 0;
        for (int i = 0; i < storages.Count; i++)
        {
            if (storages[i].StoredBestStreak > best)
            {
                best = storages[i].StoredBestStreak;
            }
        }

        return best;
    }

    /// <summary>
    /// extra counts as one more game, and with no games and no extra the result is NaN.
    /// </summary>
    public static float AverageBestStreak(int? extra = null)
    {
        int count = MasterStorage.Instance.GetGameDataCount<NBackStorage>(MasterStorage.RetrievalId.Both);
        var storages = MasterStorage.Instance.GetGameData<NBackStorage>(0, count, MasterStorage.RetrievalId.Both);

        int total = 0;

        for (int i = 0; i < storages.Count; i++)
        {
            total += storages[i].StoredBestStreak;
        }

        if (extra.HasValue)
        {
            total += extra.Value;
            return (float)total / (storages.Count + 1);
        }

        return ((float)total / (float)storages.Count);
    }

    /// <summary>
    /// Stimulus and Response are compared with string ==, so a trial is correct only when their
    /// contents match exactly.
    /// </summary>
    public class NBackTrialStorage : AbstractStorage
    {     
        public string Stimulus;
        public int LatencyInMilisecs;
        public string Response;
        public AppManager.InputTypes inputType;
    }

    public List<NBackTrialStorage> Trials = new List<NBackTrialStorage>();
}
