/*
 * Defines saved records: a user profile with plain fields, and a TMT session that holds per-trial
 * results and the whole session's start and finish times. The Calculated properties derive values
 * from Trials and the two times, such as best clean streak, error totals, longest trial, an
 * interquartile mean and a score. OnBeforeSave copies them into the Stored fields so each saved
 * record keeps them. The static gamification methods load every saved TMTStorage through
 * MasterStorage and combine those stored fields across games. Some can also fold in one extra
 * value for a game that is not yet saved.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

////////////// DATA STORAGE /////////////////////

// USER ///
public class UserStorage : AbstractStorage  {
    public string patientCode;
    public string physicianEmail;
    public string educationLevel;
    public string location;
    public string notes;

    public int age;
    public bool male;
    public bool leftHanded;
    public bool dataCollection;
}

//////////////// TMT ///////////////////////////

public class TMTStorage : AbstractStorage  {

    public TMTStorage() {
    }

    /// <summary>
    /// One trial's result. A trial counts as clean only when both WrongNodes and LostContacts are
    /// zero, which is the test CalculatedBestStreak uses.
    /// </summary>
    public class TMTTrialStorage : AbstractStorage {
        public int TransitionTimeInMilisecs;
        public int WrongNodes;
        public int LostContacts;
        public int GameVersion;

        public AppManager.InputTypes inputType;

        public TMTTrialStorage() {

        }
    }

    /// <summary>
    /// The whole session's start and finish times. CalculatedScore and the completion-time
    /// aggregates use their difference, not the per-trial times.
    /// </summary>
    public DateTime TimeStarted;
    public DateTime TimeCompleted;
    public int GameVersion;
    public List<TMTTrialStorage> Trials = new List<TMTTrialStorage>();

    /// <summary>
    /// Copies of the matching Calculated properties. They stay zero until SetGamificationScores
    /// runs. The all-games statics read these fields rather than recalculating from Trials.
    /// </summary>
    public int StoredBestTreak;
    public int StoredTotalWrongNodes;
    public int StoredLostContacts;
    public int StoredErrorCount;
    public int StoredTrailsCompletionTimeInMillisecs;
    public int StoredLongestIndividualTrialCompletionTime;
    public int StoredInterquartileMeanTrialCompletionTime;

    public int environmentalPerformanceRatingAverage;
    public int environmentalPerformanceRatingCritical;

    /// <summary>
    /// Refreshes the stored copies just before saving, so they match the trial list as it is at
    /// save time.
    /// </summary>
    public override void OnBeforeSave() {
        SetGamificationScores();
    }

    public void SetGamificationScores() {
        StoredBestTreak = CalculatedBestStreak;
        StoredTotalWrongNodes = CalculatedTotalWrongNodes;
        StoredLostContacts = CalculatedLostContacts;
        StoredErrorCount = CalculatedErrorCount;
        StoredTrailsCompletionTimeInMillisecs = CalculatedTimeCompleteGameInMillisecs;
        StoredLongestIndividualTrialCompletionTime = CalculatedLongestIndividualTrialCompletionTime;
        StoredInterquartileMeanTrialCompletionTime = CalculatedInterquartileMeanTrialCompletionTime;
    }

    /// <summary>
    /// Longest run of clean trials in a row; any wrong node or lost contact resets the run to zero.
    /// Example: clean, clean, error, clean gives 2. An empty list gives 0.
    /// </summary>
    public int CalculatedBestStreak {
        get {
            int highestStreak = 0;
            int currentStreak = 0;
            for (int i = 0; i < Trials.Count; i++) {
                if (Trials[i].WrongNodes == 0 && Trials[i].LostContacts == 0) {
                    currentStreak++;
                } else { // clean break
                    currentStreak = 0;
                }

                if (currentStreak > highestStreak) {
                    highestStreak = currentStreak;
                }
            }
            return highestStreak;
        }
    }
    /// <summary>
    /// 27000 ms maps to 2000, and each millisecond faster adds 0.09. Example: 20000 ms gives 7000 *
    /// 0.09 + 2000 = 2630. The result is clamped to 0..MaxIndexScore, so any session slower than
    /// about 49222 ms scores 0.
    /// </summary>
    public int CalculatedScore {
        get { return Mathf.Clamp((int)((27000 - CalculatedTimeCompleteGameInMillisecs) * 0.09f + 2000f), 0, AppManager.MaxIndexScore); }
    }
    /// <summary>
    /// The cast truncates the fractional milliseconds. The value is negative if TimeCompleted is
    /// earlier than TimeStarted, and 0 when both are unset.
    /// </summary>
    public int CalculatedTimeCompleteGameInMillisecs {
        get { return (int)(TimeCompleted - TimeStarted).TotalMilliseconds; }
    }
    public int CalculatedTotalWrongNodes {
        get {
            int totalWrongNodes = 0;
            for (int i = 0; i < Trials.Count; i++) {
                totalWrongNodes += Trials[i].WrongNodes;
            }
            return totalWrongNodes;
        }
    }
    public int CalculatedLostContacts {
        get {
            int lostContacts = 0;
            for (int i = 0; i < Trials.Count; i++) {
                lostContacts += Trials[i].LostContacts;
            }
            return lostContacts;
        }
    }
    /// <summary>
    /// Walks Trials twice, once for each total.
    /// </summary>
    public int CalculatedErrorCount {
        get {
            return CalculatedLostContacts + CalculatedTotalWrongNodes;
        }
    }
    /// <summary>
    /// Returns 0 for an empty list.
    /// </summary>
    public int CalculatedLongestIndividualTrialCompletionTime {
        get {
            int longestTime = 0;
            for (int i = 0; i < Trials.Count; i++) {
                if (Trials[i].TransitionTimeInMilisecs > longestTime) {
                    longestTime = Trials[i].TransitionTimeInMilisecs;
                }
            }
            return longestTime;
        }
    }

    /// <summary>
    /// Sorts a copy of the trial times, drops floor(n/4) values from each end and averages the rest
    /// with integer division. Example: with 10 trials, 2 are cut from each end and indices 2 to 7
    /// (6 values) are averaged. With fewer than 4 trials nothing is dropped. With none, the divisor
    /// is forced to 1 and the result is 0.
    /// </summary>
    public int CalculatedInterquartileMeanTrialCompletionTime {
        get {
            List<int> times = new List<int>(Trials.Count);
            for (int i = 0; i < Trials.Count; i++) {
                times.Add(Trials[i].TransitionTimeInMilisecs);
            }
            times.Sort();
            int timesSum = 0;
            int consideredValuesCount = 0;
            for (int i = times.Count / 4; i < times.Count - times.Count / 4; i++) {
                timesSum += times[i];
                consideredValuesCount++;
            }
            return timesSum / (consideredValuesCount == 0 ? 1 : consideredValuesCount);
        }
    }


    //////////// GAMIFICATION METHODS /////////////////////////
    public static int BestStreakForAllGames() {
        // Asks for the count first, then requests that many records from offset 0, so the list
        // holds every saved TMT game. The other statics use the same pattern.
        int count = MasterStorage.Instance.GetGameDataCount<TMTStorage>(MasterStorage.RetrievalId.Both);
        List<TMTStorage> allData = MasterStorage.Instance.GetGameData<TMTStorage>(0, count, MasterStorage.RetrievalId.Both); // use count as the amount to return, we already get the right one above

        // Highest stored streak over all games; returns 0 when there are no saved games.
        int longestStreakForAllGames = 0;
        for (int i = 0; i < allData.Count; i++) {
            if (allData[i].StoredBestTreak > longestStreakForAllGames) {
                longestStreakForAllGames = allData[i].StoredBestTreak;
            }
        }

        return longestStreakForAllGames;
    }

    /// <summary>
    /// The extra value counts as one more game in both the sum and the divisor. Example: stored
    /// streaks 2 and 4 with extra 3 give 9 / 3 = 3. With no saved games and no extra, the float
    /// division is 0 / 0 and yields NaN.
    /// </summary>
    public static float AverageBestStreakForAllGames(int? extra = null) {
        int count = MasterStorage.Instance.GetGameDataCount<TMTStorage>(MasterStorage.RetrievalId.Both);
        List<TMTStorage> allData = MasterStorage.Instance.GetGameData<TMTStorage>(0, count, MasterStorage.RetrievalId.Both); // use count as the amount to return, we already get the right one above

        int totalStreaks = 0;
        for (int i = 0; i < allData.Count; i++) {
            totalStreaks += allData[i].StoredBestTreak;
        }

        if (extra != null) {
            totalStreaks += extra.Value;
            return (float)totalStreaks / (allData.Count + 1);
        } else {
            return (float)totalStreaks / allData.Count;
        }
    }

    public static int ShortestTimeToCompleteForAllGamesInMillisecs() {
        int count = MasterStorage.Instance.GetGameDataCount<TMTStorage>(MasterStorage.RetrievalId.Both);
        List<TMTStorage> allData = MasterStorage.Instance.GetGameData<TMTStorage>(0, count, MasterStorage.RetrievalId.Both); // use count as the amount to return, we already get the right one above

        // Starts at int.MaxValue, so it returns int.MaxValue when no games are saved. It uses each
        // game's raw start and finish times, not a stored field. Math.Min is taken before the int
        // cast, so the value passed to the cast is never above the running minimum.
        int shortestCompletionForAllTimeMS = int.MaxValue;
        for (int i = 0; i < allData.Count; i++) {
            int ms = (int)Math.Min(shortestCompletionForAllTimeMS, (allData[i].TimeCompleted - allData[i].TimeStarted).TotalMilliseconds);
            if (ms < shortestCompletionForAllTimeMS) {
                shortestCompletionForAllTimeMS = ms;
            }
        }

        return shortestCompletionForAllTimeMS;
    }

    public static int LeastAmountOfErrorsForAllGames() {
        int count = MasterStorage.Instance.GetGameDataCount<TMTStorage>(MasterStorage.RetrievalId.Both);
        List<TMTStorage> allData = MasterStorage.Instance.GetGameData<TMTStorage>(0, count, MasterStorage.RetrievalId.Both); // use count as the amount to return, we already get the right one above

        // Returns int.MaxValue when no games are saved.
        int leastAmountOfErrorsForAllGames = int.MaxValue;
        for (int i = 0; i < allData.Count; i++) {
            leastAmountOfErrorsForAllGames = Mathf.Min(leastAmountOfErrorsForAllGames, allData[i].StoredErrorCount);
        }

        return leastAmountOfErrorsForAllGames;
    }

    /// <summary>
    /// Sums raw session durations as a float, then truncates the average to whole milliseconds. An
    /// extra value counts as one more game. With no saved games and no extra, the divisor is zero.
    /// </summary>
    public static int AverageCompletionTimeForAllGamesInMillisecs(int? extra = null) {
        int count = MasterStorage.Instance.GetGameDataCount<TMTStorage>(MasterStorage.RetrievalId.Both);
        List<TMTStorage> allData = MasterStorage.Instance.GetGameData<TMTStorage>(0, count, MasterStorage.RetrievalId.Both); // use count as the amount to return, we already get the right one above

        float averageCompletionTimeForAllGamesInMillisecs = 0;
        for (int i = 0; i < allData.Count; i++) {
            averageCompletionTimeForAllGamesInMillisecs += (float)(allData[i].TimeCompleted - allData[i].TimeStarted).TotalMilliseconds;
        }

        if (extra != null) {
            averageCompletionTimeForAllGamesInMillisecs += extra.Value;
            return (int)(averageCompletionTimeForAllGamesInMillisecs / (allData.Count + 1));
        } else {
            return (int)(averageCompletionTimeForAllGamesInMillisecs / allData.Count);
        }
    }

    public static float AverageErrorCountPerGameForAllGames(int? extra = null) {
        int count = MasterStorage.Instance.GetGameDataCount<TMTStorage>(MasterStorage.RetrievalId.Both);
        List<TMTStorage> allData = MasterStorage.Instance.GetGameData<TMTStorage>(0, count, MasterStorage.RetrievalId.Both); // use count as the amount to return, we already get the right one above

        // Error counts are summed as integers; only the division is done in float. An extra value
        // adds one game to the divisor.
        int averageErrorCountPerGameForAllGames = 0;
        for (int i = 0; i < allData.Count; i++) {
            averageErrorCountPerGameForAllGames += allData[i].StoredErrorCount;
        }

        if (extra != null) {
            averageErrorCountPerGameForAllGames += extra.Value;
            return (float)averageErrorCountPerGameForAllGames / (allData.Count + 1);
        } else {
            return (float)averageErrorCountPerGameForAllGames / allData.Count;
        }
    }
}
