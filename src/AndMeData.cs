using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary> 
/// Organises and stores the data for transmission
/// to the Submission service via Auth service, 
/// acompanying prepared JSON for the client.
/// </summary>
public class AndMeData : MonoBehaviour
{
    // Version of the current build of the app which is equal to the currently released version.
    private static int andMeAppVersion = 1;
    // Schema version value we are supporting.
    private static int andMeSchemaVersion = 2;
    // Build number gets reset for each version so first will always be 1.
    private static int andMeBuildNumber = 1;

    /// <summary>
    /// Per-quarter figures for one CRT session; dominantInputType is 0 for keyboard and 1 for
    /// anything else.
    /// </summary>
    private struct AndMeCRTTrialsData
    {
        public int meanLatencyOfCorrectResponses;
        public int numberOfTimeouts;
        public int numberOfAnticipationErrors;
        public int numberOfIncorrectResponses;
        public int dominantInputType;
    }

    /// <summary>
    /// Per-quarter figures for one DSST session, times in milliseconds.
    /// </summary>
    private struct AndMeDSSTTrialsData
    {
        public int longestTrialCompletionTime;
        public int meanTrialCompletionTime;
        public int numberOfIncorrectResponses;
        public int dominantInputType;
    }

    /// <summary>
    /// Per-quarter figures for one NBack session.
    /// </summary>
    private struct AndMeNBackTrialsData
    {
        public int numberOfCorrectResponses;
        public int numberOfTimeouts;
        public int numberOfIncorrectResponses;
        public int dominantInputType;
    }

    /// <summary> 
    /// Structure of our QData from the session data.
    /// </summary>
    /// <param name="session">Current session data to gather data from.</param>
    /// <returns> Collated data strucure for use in the REST API. </returns>
    public static DataSubmissionPDQ QData(SessionStorage session)
    {
        var submit = new DataSubmissionPDQ();
        submit.weltatia_pdq5001 = session.Questionaire.Score;
        // Requires at least five questionnaire trials; fewer throws an out-of-range exception.
        submit.weltatia_pdq5002 = (int)session.Questionaire.Trials[0].Id;
        submit.weltatia_pdq5003 = (int)session.Questionaire.Trials[1].Id;
        submit.weltatia_pdq5004 = (int)session.Questionaire.Trials[2].Id;
        submit.weltatia_pdq5005 = (int)session.Questionaire.Trials[3].Id;
        submit.weltatia_pdq5006 = (int)session.Questionaire.Trials[4].Id;
        submit.weltatia_pg001 = andMeAppVersion;
        submit.weltatia_pg002 = andMeBuildNumber;
        submit.weltatia_pg003 = andMeSchemaVersion;

        // CreateCSV reads these static settings, so both must be set right before each call and
        // calls must not overlap.
        ReportGenerator.specificGame = AppManager.Games.Questionnaire;
        ReportGenerator.context = "AndMe";

        submit.weltatia_pg004 = ReportGenerator.CreateCSV(false);

        return submit;
    }

    /// <summary> 
    /// Structure of our CRTData from the session data.
    /// </summary>
    /// <param name="session">Current session data to gather data from.</param>
    /// <returns> Collated data strucure for use in the REST API. </returns>
    public static DataSubmissionCRT CRTData(SessionStorage session)
    {
        var submit = new DataSubmissionCRT();
        submit.weltatia_s001 = session.CRT.CalculatedScore;
        submit.weltatia_s002 = session.CRT.CalculatedAverageLatencyForCorrecResponsesInMillisecs;
        submit.weltatia_s003 = session.CRT.CalculatedTimeouts;
        submit.weltatia_s004 = session.CRT.CalculatedAnticipations;
        submit.weltatia_s005 = session.CRT.CalculatedWrongButtonPresses;
        // The session value is shifted down by one to match the 0 and 1 coding used for the
        // quarter groups.
        submit.weltatia_s006 = session.CRT.CalculatedDominantInputType - 1;

        // The four groups split the trials into quarters; see CRTTrialsData for how the remainder
        // is handled.
        var group = CRTTrialsData(session, 'A');
        submit.weltatia_s007 = group.meanLatencyOfCorrectResponses;
        submit.weltatia_s008 = group.numberOfTimeouts;
        submit.weltatia_s009 = group.numberOfAnticipationErrors;
        submit.weltatia_s010 = group.numberOfIncorrectResponses;
        submit.weltatia_s011 = group.dominantInputType;

        group = CRTTrialsData(session, 'B');
        submit.weltatia_s012 = group.meanLatencyOfCorrectResponses;
        submit.weltatia_s013 = group.numberOfTimeouts;
        submit.weltatia_s014 = group.numberOfAnticipationErrors;
        submit.weltatia_s015 = group.numberOfIncorrectResponses;
        submit.weltatia_s016 = group.dominantInputType;

        group = CRTTrialsData(session, 'C');
        submit.weltatia_s017 = group.meanLatencyOfCorrectResponses;
        submit.weltatia_s018 = group.numberOfTimeouts;
        submit.weltatia_s019 = group.numberOfAnticipationErrors;
        submit.weltatia_s020 = group.numberOfIncorrectResponses;
        submit.weltatia_s021 = group.dominantInputType;

        group = CRTTrialsData(session, 'D');
        submit.weltatia_s022 = group.meanLatencyOfCorrectResponses;
        submit.weltatia_s023 = group.numberOfTimeouts;
        submit.weltatia_s024 = group.numberOfAnticipationErrors;
        submit.weltatia_s025 = group.numberOfIncorrectResponses;
        submit.weltatia_s026 = group.dominantInputType;

        submit.weltatia_sg001 = andMeAppVersion;
        submit.weltatia_sg002 = andMeBuildNumber;
        submit.weltatia_sg003 = andMeSchemaVersion;

        submit.weltatia_sg005 = session.CRT.environmentalPerformanceRatingAverage;
        submit.weltatia_sg006 = session.CRT.environmentalPerformanceRatingCritical;

        ReportGenerator.specificGame = AppManager.Games.CRT;
        ReportGenerator.context = "AndMe";
        submit.weltatia_sg004 = ReportGenerator.CreateCSV(false);

        return submit;
    }

    /// <summary> 
    /// Collates the data of the 4 trials each of 45 seconds seperately.
    /// Checks which inout type has been used more during a given group of data.
    /// </summary>
    /// <param name=session>Current session data to gather data from.</param>
    /// <param name=group>Group data to split the session data into manageable chunks.</param>
    /// <returns> Group data strucure for use in the sub data of the session data.</returns>
    private static AndMeCRTTrialsData CRTTrialsData(SessionStorage session, char group)
    {
        var submit = new AndMeCRTTrialsData();

        var trialData = new List<CRTStorage.CRTTrialStorage>();
        int start, end;

        // Quarters use integer division and any leftover trials fall into group D. With 10 trials:
        // A 0-1, B 2-4, C 5-6, D 7-9. Any char other than A, B or C is treated as D.
        if (group == 'A')
        {
            start = 0;
            end = (session.CRT.Trials.Count / 4);
        }
        else if (group == 'B')
        {
            start = (session.CRT.Trials.Count / 4);
            end = (session.CRT.Trials.Count / 2);
        }
        else if (group == 'C')
        {
            start = (session.CRT.Trials.Count / 2);
            end = (start + (session.CRT.Trials.Count / 4));
        }
        else
        {
            start = (session.CRT.Trials.Count / 2) + (session.CRT.Trials.Count / 4);
            end = session.CRT.Trials.Count;
        }

        for (var i = start; i < end; i++)
        {
            trialData.Add(session.CRT.Trials[i]);
        }

        int correctResponseCount = 0;
        int totalCorrectLatency = 0;
        int timeOutCount = 0;
        int anticipationErrorCount = 0;
        int incorrectResponseCount = 0;
        int keyboardInputCount = 0;
        int mouseInputCount = 0;

        for (var i = 0; i < trialData.Count; i++)
        {
            // A correct response is one with no error; only those contribute latency to the mean.
            if (trialData[i].ErrorType == CRTStorage.ErrorId.None)
            {
                correctResponseCount++;
                totalCorrectLatency += trialData[i].LatencyInMilisecs;
            }

            // A wrong button press counts as an incorrect response.
            if (trialData[i].ErrorType == CRTStorage.ErrorId.Timeout)
            {
                timeOutCount++;
            }
            else if (trialData[i].ErrorType == CRTStorage.ErrorId.Anticipation)
            {
                anticipationErrorCount++;
            }
            else if (trialData[i].ErrorType == CRTStorage.ErrorId.WrongButtonPress)
            {
                incorrectResponseCount++;
            }

            // Any input type other than keyboard counts as mouse, and a tie gives 1.
            if (trialData[i].inputType == AppManager.InputTypes.Keyboard)
            {
                keyboardInputCount++;
            }
            else
            {
                mouseInputCount++;
            }
        }

        // Guards the division when a quarter has no correct responses, which includes an empty
        // quarter.
        if (correctResponseCount <= 0 && totalCorrectLatency <= 0)
        {
            submit.meanLatencyOfCorrectResponses = 0;
        }
        else
        {
            submit.meanLatencyOfCorrectResponses = totalCorrectLatency / correctResponseCount;
        }
        submit.numberOfTimeouts = timeOutCount;
        submit.numberOfAnticipationErrors = anticipationErrorCount;
        submit.numberOfIncorrectResponses = incorrectResponseCount;
        submit.dominantInputType = keyboardInputCount > mouseInputCount ? 0 : 1;

        return submit;
    }

    /// <summary> 
    /// Structure of our TBYData from the session data.
    /// </summary>
    /// <param name="session">Current session data to gather data from.</param>
    /// <returns> Collated data strucure for use in the REST API. </returns>
    public static DataSubmissionTBT TBTData(SessionStorage session)
    {
        var submit = new DataSubmissionTBT();
        submit.weltatia_sy001 = session.NBack.CalculatedScore;
        submit.weltatia_sy002 = session.NBack.CalculatedCorrectResponses;
        submit.weltatia_sy003 = session.NBack.TrialCount;
        // Fields sy001 to sy006 come from the precomputed session totals, not from the quarter
        // groups below.
        submit.weltatia_sy004 = session.NBack.CalculatedTimeouts;
        submit.weltatia_sy005 = session.NBack.CalculatedIncorrectResponses;
        submit.weltatia_sy006 = session.NBack.CalculatedDominantInputType - 1;

        var group = NBackTrialsData(session, 'A');
        submit.weltatia_sy007 = group.numberOfCorrectResponses;
        submit.weltatia_sy008 = group.numberOfTimeouts;
        submit.weltatia_sy009 = group.numberOfIncorrectResponses;
        submit.weltatia_sy010 = group.dominantInputType;

        group = NBackTrialsData(session, 'B');
        submit.weltatia_sy011 = group.numberOfCorrectResponses;
        submit.weltatia_sy012 = group.numberOfTimeouts;
        submit.weltatia_sy013 = group.numberOfIncorrectResponses;
        submit.weltatia_sy014 = group.dominantInputType;

        group = NBackTrialsData(session, 'C');
        submit.weltatia_sy015 = group.numberOfCorrectResponses;
        submit.weltatia_sy016 = group.numberOfTimeouts;
        submit.weltatia_sy017 = group.numberOfIncorrectResponses;
        submit.weltatia_sy018 = group.dominantInputType;

        group = NBackTrialsData(session, 'D');
        submit.weltatia_sy019 = group.numberOfCorrectResponses;
        submit.weltatia_sy020 = group.numberOfTimeouts;
        submit.weltatia_sy021 = group.numberOfIncorrectResponses;
        submit.weltatia_sy022 = group.dominantInputType;

        submit.weltatia_syg001 = andMeAppVersion;
        submit.weltatia_syg002 = andMeBuildNumber;
        submit.weltatia_syg003 = andMeSchemaVersion;

        submit.weltatia_syg005 = session.NBack.environmentalPerformanceRatingAverage;
        submit.weltatia_syg006 = session.NBack.environmentalPerformanceRatingCritical;

        ReportGenerator.specificGame = AppManager.Games.NBack;
        ReportGenerator.context = "AndMe";
        submit.weltatia_syg004 = ReportGenerator.CreateCSV(false);

        return submit;
    }

    /// <summary> 
    /// Collates the data of the 4 trials each of 45 seconds seperately.
    /// Checks which inout type has been used more during a given group of data.
    /// </summary>
    /// <param name="session">Current session data to gather data from.</param>
    /// <param name="group">Group data to split the session data into manageable chunks.</param>
    /// <returns> Group data strucure for use in the sub data of the session data.</returns>
    private static AndMeNBackTrialsData NBackTrialsData(SessionStorage session, char group)
    {
        var submit = new AndMeNBackTrialsData();
        var trialData = new List<NBackStorage.NBackTrialStorage>();
        int start, end;

        if (group == 'A')
        {
            start = 0;
            end = (session.NBack.Trials.Count / 4);
        }
        else if (group == 'B')
        {
            start = (session.NBack.Trials.Count / 4);
            end = (session.NBack.Trials.Count / 2);
        }
        else if (group == 'C')
        {
            start = (session.NBack.Trials.Count / 2);
            end = (start + (session.NBack.Trials.Count / 4));
        }
        else
        {
            start = (session.NBack.Trials.Count / 2) + (session.NBack.Trials.Count / 4);
            end = session.NBack.Trials.Count;
        }

        for (var i = start; i < end; i++)
        {
            trialData.Add(session.NBack.Trials[i]);
        }

        int correctResponses = 0;
        int nullResponses = 0;
        int incorrectResponses = 0;
        int mouseInputs = 0;
        int keyboardInputs = 0;

        for (var i = 0; i < trialData.Count; i++)
        {
            // An empty response counts as a timeout here and, unless the stimulus is also empty,
            // as incorrect too, so the two counts overlap.
            if (string.IsNullOrEmpty(trialData[i].Response))
            {
                nullResponses++;
            }

            // Correctness is plain string equality between stimulus and response.
            if (trialData[i].Stimulus == trialData[i].Response)
            {
                correctResponses++;
            }
            else
            {
                incorrectResponses++;
            }

            if (trialData[i].inputType == AppManager.InputTypes.Keyboard)
            {
                keyboardInputs++;
            }
            else
            {
                mouseInputs++;
            }
        }

        submit.numberOfCorrectResponses = correctResponses;
        submit.numberOfTimeouts = nullResponses;
        submit.numberOfIncorrectResponses = incorrectResponses;
        submit.dominantInputType = keyboardInputs > mouseInputs ? 0 : 1;

        return submit;
    }

    /// <summary> 
    /// Structure of our DSSData from the session data.
    /// </summary>
    /// <param name="session">Current session data to gather data from.</param>
    /// <returns> Collated data strucure for use in the REST API. </returns>
    public static DataSubmissionDSS DSSData(SessionStorage session)
    {
        var submit = new DataSubmissionDSS();
        submit.weltatia_c001 = session.DSST.CalculatedScore;
        submit.weltatia_c002 = session.DSST.TrialCount;
        submit.weltatia_c003 = session.DSST.CalculatedLongestTrialCompletionTime;
        submit.weltatia_c004 = session.DSST.CalculatedErrorCount;
        // The overall mean is interquartile, while the quarter means below are plain arithmetic
        // means.
        submit.weltatia_c005 = session.DSST.CalculatedInterquartileMeanTrialCompletionTime;
        submit.weltatia_c006 = session.DSST.CalculatedDominantInputType - 1;

        var group = DSSTTrialsData(session, 'A');
        submit.weltatia_c007 = group.longestTrialCompletionTime;
        submit.weltatia_c008 = group.meanTrialCompletionTime;
        submit.weltatia_c009 = group.numberOfIncorrectResponses;
        submit.weltatia_c010 = group.dominantInputType;

        group = DSSTTrialsData(session, 'B');
        submit.weltatia_c011 = group.longestTrialCompletionTime;
        submit.weltatia_c012 = group.meanTrialCompletionTime;
        submit.weltatia_c013 = group.numberOfIncorrectResponses;
        submit.weltatia_c014 = group.dominantInputType;

        group = DSSTTrialsData(session, 'C');
        submit.weltatia_c015 = group.longestTrialCompletionTime;
        submit.weltatia_c016 = group.meanTrialCompletionTime;
        submit.weltatia_c017 = group.numberOfIncorrectResponses;
        submit.weltatia_c018 = group.dominantInputType;

        group = DSSTTrialsData(session, 'D');
        submit.weltatia_c019 = group.longestTrialCompletionTime;
        submit.weltatia_c020 = group.meanTrialCompletionTime;
        submit.weltatia_c021 = group.numberOfIncorrectResponses;
        submit.weltatia_c022 = group.dominantInputType;

        submit.weltatia_cg001 = andMeAppVersion;
        submit.weltatia_cg002 = andMeBuildNumber;
        submit.weltatia_cg003 = andMeSchemaVersion;

        submit.weltatia_cg005 = session.DSST.environmentalPerformanceRatingAverage;
        submit.weltatia_cg006 = session.DSST.environmentalPerformanceRatingCritical;

        ReportGenerator.specificGame = AppManager.Games.DSST;
        ReportGenerator.context = "AndMe";
        submit.weltatia_cg004 = ReportGenerator.CreateCSV(false);

        return submit;
    }

    /// <summary> 
    /// Collates the data of the 4 trials each of 45 seconds seperately.
    /// Checks which inout type has been used more during a given group of data.
    /// </summary>
    /// <param name=session>Current session data to gather data from.</param>
    /// <param name=group>Group data to split the session data into manageable chunks.</param>
    /// <returns> Group data strucure for use in the sub data of the session data.</returns>
    private static AndMeDSSTTrialsData DSSTTrialsData(SessionStorage session, char group)
    {
        var submit = new AndMeDSSTTrialsData();
        var trialData = new List<DSSTStorage.DSSTTrialStorage>();
        int start, end;

        if (group == 'A')
        {
            start = 0;
            end = (session.DSST.Trials.Count / 4);
        }
        else if (group == 'B')
        {
            start = (session.DSST.Trials.Count / 4);
            end = (session.DSST.Trials.Count / 2);
        }
        else if (group == 'C')
        {
            start = (session.DSST.Trials.Count / 2);
            end = (start + (session.DSST.Trials.Count / 4));
        }
        else
        {
            start = (session.DSST.Trials.Count / 2) + (session.DSST.Trials.Count / 4);
            end = session.DSST.Trials.Count;
        }

        for (var i = start; i < end; i++)
        {
            trialData.Add(session.DSST.Trials[i]);
        }

        int longestTrialTime = 0;
        int totalTrialTime = 0;
        int totalErrorTrials = 0;
        int mouseInputs = 0;
        int keyboardInputs = 0;

        for (var i = 0; i < trialData.Count; i++)
        {
            // Longest time starts at 0, so an empty quarter reports 0 for both longest and mean.
            if (trialData[i].CompletionTimeInMilisecs > longestTrialTime)
            {
                longestTrialTime = trialData[i].CompletionTimeInMilisecs;
            }

            totalTrialTime += trialData[i].CompletionTimeInMilisecs;
            // Adds up error counts per trial, so one trial can contribute more than one.
            totalErrorTrials += trialData[i].Errors;

            if (trialData[i].inputType == AppManager.InputTypes.Keyboard)
            {
                keyboardInputs++;
            }
            else
            {
                mouseInputs++;
            }
        }

        submit.longestTrialCompletionTime = longestTrialTime;
        // Dividing by 1 for an empty quarter keeps the mean at 0 instead of throwing. For example,
        // 3 trials of 900, 1200 and 1500 ms give a mean of 1200.
        submit.meanTrialCompletionTime = totalTrialTime / (trialData.Count == 0 ? 1 : trialData.Count);
        submit.numberOfIncorrectResponses = totalErrorTrials;
        submit.dominantInputType = keyboardInputs > mouseInputs ? 0 : 1;

        return submit;
    }

    /// <summary> 
    /// Structure of our TMTData from the session data.
    /// </summary>
    /// <param name="session">Current session data to gather data from.</param>
    /// <returns> Collated data strucure for use in the REST API. </returns>
    public static DataSubmissionTMT TMTData(SessionStorage session)
    {
        var submit = new DataSubmissionTMT();
        submit.weltatia_t001 = session.TMT.CalculatedScore;
        submit.weltatia_t002 = session.TMT.CalculatedTimeCompleteGameInMillisecs;
        submit.weltatia_t003 = session.TMT.GameVersion;
        submit.weltatia_t004 = session.TMT.CalculatedTotalWrongNodes;
        submit.weltatia_t005 = session.TMT.CalculatedLostContacts;
        submit.weltatia_t006 = session.TMT.CalculatedLongestIndividualTrialCompletionTime;
        submit.weltatia_t007 = session.TMT.CalculatedInterquartileMeanTrialCompletionTime;

        // Requires at least 17 trials; a shorter list throws before the submission is built.
        submit.weltatia_t008 = session.TMT.Trials[0].TransitionTimeInMilisecs;
        submit.weltatia_t009 = session.TMT.Trials[1].TransitionTimeInMilisecs;
        submit.weltatia_t010 = session.TMT.Trials[2].TransitionTimeInMilisecs;
        submit.weltatia_t011 = session.TMT.Trials[3].TransitionTimeInMilisecs;
        submit.weltatia_t012 = session.TMT.Trials[4].TransitionTimeInMilisecs;
        submit.weltatia_t013 = session.TMT.Trials[5].TransitionTimeInMilisecs;
        submit.weltatia_t014 = session.TMT.Trials[6].TransitionTimeInMilisecs;
        submit.weltatia_t015 = session.TMT.Trials[7].TransitionTimeInMilisecs;
        submit.weltatia_t016 = session.TMT.Trials[8].TransitionTimeInMilisecs;
        submit.weltatia_t017 = session.TMT.Trials[9].TransitionTimeInMilisecs;
        submit.weltatia_t018 = session.TMT.Trials[10].TransitionTimeInMilisecs;
        submit.weltatia_t019 = session.TMT.Trials[11].TransitionTimeInMilisecs;
        submit.weltatia_t020 = session.TMT.Trials[12].TransitionTimeInMilisecs;
        submit.weltatia_t021 = session.TMT.Trials[13].TransitionTimeInMilisecs;
        submit.weltatia_t022 = session.TMT.Trials[14].TransitionTimeInMilisecs;
        submit.weltatia_t023 = session.TMT.Trials[15].TransitionTimeInMilisecs;
        submit.weltatia_t024 = session.TMT.Trials[16].TransitionTimeInMilisecs;

        submit.weltatia_tg001 = andMeAppVersion;
        submit.weltatia_tg002 = andMeBuildNumber;
        submit.weltatia_tg003 = andMeSchemaVersion;

        submit.weltatia_tg005 = session.TMT.environmentalPerformanceRatingAverage;
        submit.weltatia_tg006 = session.TMT.environmentalPerformanceRatingCritical;

        ReportGenerator.specificGame = AppManager.Games.TMT;
        ReportGenerator.context = "AndMe";
        submit.weltatia_tg004 = ReportGenerator.CreateCSV(false);
        return submit;
    }
}
