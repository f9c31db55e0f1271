/*
 * Turns a finished session's stored results for five tasks into the RadarSchemas payload structs.
 * Each public builder copies totals already computed by the matching storage on SessionStorage and
 * stamps the shared app version. It converts the stored dominant input type to the schema enum and
 * adds two epoch-second timestamps. The Spotter, SymbolCheck and CodeBreaker builders also split
 * their trial list into four consecutive quarters and tally per-quarter counts through private
 * helpers. Those helpers share the same index arithmetic and the same rule for picking a dominant
 * input. All methods are static and keep no state beyond the version constant.
 */
using System.Collections.Generic;
using UnityEngine;

public class RadarData : MonoBehaviour
{
	/// <summary>
	/// Written into the appVersion field of every payload built here, so all five payloads report
	/// the same value.
	/// </summary>
	private static readonly int RadarAppVersion = 1;

	/// <summary>
	/// Builds the Spotter payload from session.CRT; overall counts and the mean latency are taken
	/// as the storage already computed them, and only the four quarter summaries are derived here.
	/// </summary>
	public static RadarSchemas.Spotter_Data CRTData(SessionStorage session)
	{
		// time is the moment this payload is built and timeCompleted the moment the task ended,
		// both as seconds since 1970-01-01 with milliseconds kept as the fraction, e.g. 1500 ms
		// after the epoch gives 1.5; ToUniversalTime converts a local completion time first so
		// both values are on the UTC clock.
		return new RadarSchemas.Spotter_Data()
		{
			anticipations = session.CRT.CalculatedAnticipations,
			appVersion = RadarAppVersion,
			incorrect = session.CRT.CalculatedWrongButtonPresses,
			inputType = ConvertInputType(session.CRT.CalculatedDominantInputType),
			meanLatency = session.CRT.CalculatedAverageLatencyForCorrecResponsesInMillisecs,
			quarterSummaryOne = CRTQuarterSummery(session, 'A'),
			quarterSummaryTwo = CRTQuarterSummery(session, 'B'),
			quarterSummaryThree = CRTQuarterSummery(session, 'C'),
			quarterSummaryFour = CRTQuarterSummery(session, 'D'),
			score = session.CRT.CalculatedScore,
			time = (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalMilliseconds / 1000d,
			timeCompleted = (session.CRT.TimeCompleted.ToUniversalTime() - new System.DateTime(1970, 1, 1)).TotalMilliseconds / 1000d,
			timeouts = session.CRT.CalculatedTimeouts
		};
	}

	/// <summary>
	/// Summarises one quarter of session.CRT.Trials: group 'A', 'B' and 'C' select the first three
	/// quarters and any other char selects the last, then a single pass tallies error types and
	/// input types.
	/// </summary>
	private static RadarSchemas.SpotterQuarterSummary CRTQuarterSummery(SessionStorage session, char group)
	{
		var result = new RadarSchemas.SpotterQuarterSummary();

		List<CRTStorage.CRTTrialStorage> tempList = new List<CRTStorage.CRTTrialStorage>();

		int start;
		int end;

		// Boundaries use integer division, so the four ranges are contiguous and cover every trial
		// exactly once, with the remainder going to the second and last quarters; for 10 trials A
		// is [0,2), B [2,5), C [5,7), D [7,10), and for 3 trials A and C are empty.
		if (group == 'A')
		{
			start = 0;
			end = session.CRT.Trials.Count / 4;
		}
		else if (group == 'B')
		{
			start = session.CRT.Trials.Count / 4;
			end = session.CRT.Trials.Count / 2;
		}
		else if (group == 'C')
		{
			start = session.CRT.Trials.Count / 2;
			end = start + session.CRT.Trials.Count / 4;
		}
		else
		{
			start = session.CRT.Trials.Count / 2 + session.CRT.Trials.Count / 4;
			end = session.CRT.Trials.Count;
		}

		// Copies the quarter's trials so the tally loop below can index from zero.
		for (int index = start; index < end; ++index)
		{
			tempList.Add(session.CRT.Trials[index]);
		}

		int completions = 0,
		totalLatency = 0,
		incorrect = 0,
		timeouts = 0,
		anticipations = 0,
		keyboardCount = 0,
		mouseCount = 0,
		touchscreenCount = 0;

		// Error types are checked in sequence, so each trial lands in at most one error bucket; a
		// trial whose input type is none of the three named ones is tallied under no input, and a
		// quarter made only of such trials reports UNKNOWN.
		for (int tIndex = 0; tIndex < tempList.Count; ++tIndex)
		{
			#region Errors
			if (tempList[tIndex].ErrorType == CRTStorage.ErrorId.Timeout)
			{
				timeouts++;
			}
			else if (tempList[tIndex].ErrorType == CRTStorage.ErrorId.Anticipation)
			{
				anticipations++;
			}
			else if (tempList[tIndex].ErrorType == CRTStorage.ErrorId.WrongButtonPress)
			{
				incorrect++;
			}
			else if (tempList[tIndex].ErrorType == CRTStorage.ErrorId.None)
			{
				completions++;
				totalLatency += tempList[tIndex].LatencyInMilisecs;
			}
			#endregion

			#region InputType
			if (tempList[tIndex].inputType == AppManager.InputTypes.Keyboard)
			{
				keyboardCount++;
			}
			else if (tempList[tIndex].inputType == AppManager.InputTypes.Mouse)
			{
				mouseCount++;
			}
			else if (tempList[tIndex].inputType == AppManager.InputTypes.Touchscreen)
			{
				touchscreenCount++;
			}
			#endregion
		}

		result.anticipations = anticipations;
		result.incorrect = incorrect;
		var inputType = RadarSchemas.InputType.UNKNOWN;
		// Chooses the dominant input: keyboard must beat mouse and touch, mouse must beat touch. A
		// quarter with no trials returns UNKNOWN.
		if (keyboardCount > mouseCount && keyboardCount > touchscreenCount)
		{
			inputType = RadarSchemas.InputType.KEYBOARD;
		}
		else if (mouseCount > touchscreenCount)
		{
			inputType = RadarSchemas.InputType.MOUSE;
		}
		else if (touchscreenCount > 0)
		{
			inputType = RadarSchemas.InputType.TOUCHSCREEN;
		}
		result.inputType = inputType;
		result.timeouts = timeouts;

		return result;
	}

	/// <summary>
	/// Builds the SymbolCheck payload from session.NBack in the same shape as CRTData, with
	/// completed taken from the trial count and the correct and incorrect totals copied from the
	/// storage.
	/// </summary>
	public static RadarSchemas.SymbolCheck_Data NBackData(SessionStorage session)
	{
		return new RadarSchemas.SymbolCheck_Data()
		{
			appVersion = RadarAppVersion,
			completed = session.NBack.TrialCount,
			correct = session.NBack.CalculatedCorrectResponses,
			incorrect = session.NBack.CalculatedIncorrectResponses,
			inputType = ConvertInputType(session.NBack.CalculatedDominantInputType),
			quarterSummaryOne = NBackQuarterSummary(session, 'A'),
			quarterSummaryTwo = NBackQuarterSummary(session, 'B'),
			quarterSummaryThree = NBackQuarterSummary(session, 'C'),
			quarterSummaryFour = NBackQuarterSummary(session, 'D'),
			score = session.NBack.CalculatedScore,
			time = (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalMilliseconds / 1000d,
			timeCompleted = (session.NBack.TimeCompleted.ToUniversalTime() - new System.DateTime(1970, 1, 1)).TotalMilliseconds / 1000d,
			timeouts = session.NBack.CalculatedTimeouts
		};
	}

	/// <summary>
	/// Summarises one quarter of session.NBack.Trials with the same boundaries as
	/// CRTQuarterSummery, e.g. 9 trials split as [0,2), [2,4), [4,6) and [6,9).
	/// </summary>
	private static RadarSchemas.SymbolCheckQuarterSummary NBackQuarterSummary(SessionStorage session, char group)
	{
		var result = new RadarSchemas.SymbolCheckQuarterSummary();

		List<NBackStorage.NBackTrialStorage> tempList = new List<NBackStorage.NBackTrialStorage>();

		int start;
		int end;

		if (group == 'A')
		{
			start = 0;
			end = session.NBack.Trials.Count / 4;
		}
		else if (group == 'B')
		{
			start = session.NBack.Trials.Count / 4;
			end = session.NBack.Trials.Count / 2;
		}
		else if (group == 'C')
		{
			start = session.NBack.Trials.Count / 2;
			end = start + session.NBack.Trials.Count / 4;
		}
		else
		{
			start = session.NBack.Trials.Count / 2 + session.NBack.Trials.Count / 4;
			end = session.NBack.Trials.Count;
		}

		for (int index = start; index < end; ++index)
		{
			tempList.Add(session.NBack.Trials[index]);
		}

		int correct = 0,
			timeouts = 0,
			incorrect = 0,
			keyboardCount = 0,
			mouseCount = 0,
			touchscreenCount = 0;

		for (int tIndex = 0; tIndex < tempList.Count; ++tIndex)
		{
			// A null or empty response counts as a timeout; the trial still goes through the
			// comparison below, so it is also counted incorrect unless the stimulus equals that
			// response.
			if (string.IsNullOrEmpty(tempList[tIndex].Response))
			{
				timeouts++;
			}
			// Correct means the response string equals the stimulus exactly; string == compares
			// contents and is case-sensitive.
			if (tempList[tIndex].Stimulus == tempList[tIndex].Response)
			{
				correct++;
			}
			else
			{
				incorrect++;
			}

			#region InputType
			if (tempList[tIndex].inputType == AppManager.InputTypes.Keyboard)
			{
				keyboardCount++;
			}
			else if (tempList[tIndex].inputType == AppManager.InputTypes.Mouse)
			{
				mouseCount++;
			}
			else if (tempList[tIndex].inputType == AppManager.InputTypes.Touchscreen)
			{
				touchscreenCount++;
			}
			#endregion
		}

		result.correct = correct;
		result.incorrect = incorrect;
		var inputType = RadarSchemas.InputType.UNKNOWN;
		// Same dominance rule as the Spotter summary, where ties fall through: 2 keyboard, 2 mouse
		// and 0 touch give MOUSE, and 1 mouse with 1 touch gives TOUCHSCREEN.
		if (keyboardCount > mouseCount && keyboardCount > touchscreenCount)
		{
			inputType = RadarSchemas.InputType.KEYBOARD;
		}
		else if (mouseCount > touchscreenCount)
		{
			inputType = RadarSchemas.InputType.MOUSE;
		}
		else if (touchscreenCount > 0)
		{
			inputType = RadarSchemas.InputType.TOUCHSCREEN;
		}
		result.inputType = inputType;
		result.timeouts = timeouts;

		return result;
	}

	/// <summary>
	/// Builds the CodeBreaker payload from session.DSST; the interquartile mean and longest trial
	/// come precomputed from the storage, while the quarter summaries are computed here, and unlike
	/// the Spotter and SymbolCheck payloads it carries no timeouts field.
	/// </summary>
	public static RadarSchemas.CodeBreaker_Data DSSTData(SessionStorage session)
	{
		return new RadarSchemas.CodeBreaker_Data()
		{
			appVersion = RadarAppVersion,
			completed = session.DSST.TrialCount,
			incorrect = session.DSST.CalculatedErrorCount,
			inputType = ConvertInputType(session.DSST.CalculatedDominantInputType),
			iqrCompletion = session.DSST.CalculatedInterquartileMeanTrialCompletionTime,
			longestTrial = session.DSST.CalculatedLongestTrialCompletionTime,
			quarterSummaryOne = DSSTTrialsData(session, 'A'),
			quarterSummaryTwo = DSSTTrialsData(session, 'B'),
			quarterSummaryThree = DSSTTrialsData(session, 'C'),
			quarterSummaryFour = DSSTTrialsData(session, 'D'),
			score = session.DSST.CalculatedScore,
			time = (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalMilliseconds / 1000d,
			timeCompleted = (session.DSST.TimeCompleted.ToUniversalTime() - new System.DateTime(1970, 1, 1)).TotalMilliseconds / 1000d
		};
	}

	/// <summary>
	/// Summarises one quarter of session.DSST.Trials with the shared boundary arithmetic, tracking
	/// the longest completion time, the summed completion time and the summed per-trial error
	/// counts.
	/// </summary>
	private static RadarSchemas.CodeBreakerQuarterSummary DSSTTrialsData(SessionStorage session, char group)
	{
		var result = new RadarSchemas.CodeBreakerQuarterSummary();

		List<DSSTStorage.DSSTTrialStorage> tempList = new List<DSSTStorage.DSSTTrialStorage>();

		int start;
		int end;

		if (group == 'A')
		{
			start = 0;
			end = session.DSST.Trials.Count / 4;
		}
		else if (group == 'B')
		{
			start = session.DSST.Trials.Count / 4;
			end = session.DSST.Trials.Count / 2;
		}
		else if (group == 'C')
		{
			start = session.DSST.Trials.Count / 2;
			end = start + session.DSST.Trials.Count / 4;
		}
		else
		{
			start = session.DSST.Trials.Count / 2 + session.DSST.Trials.Count / 4;
			end = session.DSST.Trials.Count;
		}

		for (int index = start; index < end; ++index)
		{
			tempList.Add(session.DSST.Trials[index]);
		}

		// longestTrial starts at 0, so an empty quarter reports 0 and a trial time is kept only if
		// it exceeds the largest seen so far.
		int longestTrial = 0,
			completionTimeTotal = 0,
			totalErrors = 0,
			keyboardCount = 0,
			mouseCount = 0,
			touchscreenCount = 0;

		for (int tIndex = 0; tIndex < tempList.Count; ++tIndex)
		{
			if (tempList[tIndex].CompletionTimeInMilisecs > longestTrial)
			{
				longestTrial = tempList[tIndex].CompletionTimeInMilisecs;
			}
			completionTimeTotal += tempList[tIndex].CompletionTimeInMilisecs;
			// Errors is a count per trial, so the quarter's incorrect value totals mistakes rather
			// than counting failed trials.
			totalErrors += tempList[tIndex].Errors;

			#region InputType
			if (tempList[tIndex].inputType == AppManager.InputTypes.Keyboard)
			{
				keyboardCount++;
			}
			else if (tempList[tIndex].inputType == AppManager.InputTypes.Mouse)
			{
				mouseCount++;
			}
			else if (tempList[tIndex].inputType == AppManager.InputTypes.Touchscreen)
			{
				touchscreenCount++;
			}
			#endregion
		}

		result.incorrect = totalErrors;
		var inputType = RadarSchemas.InputType.UNKNOWN;
		if (keyboardCount > mouseCount && keyboardCount > touchscreenCount)
		{
			inputType = RadarSchemas.InputType.KEYBOARD;
		}
		else if (mouseCount > touchscreenCount)
		{
			inputType = RadarSchemas.InputType.MOUSE;
		}
		else if (touchscreenCount > 0)
		{
			inputType = RadarSchemas.InputType.TOUCHSCREEN;
		}
		result.inputType = inputType;
		result.longestTrial = longestTrial;
		// Guards the division for an empty quarter; otherwise the mean truncates, e.g. times of
		// 1000, 700 and 800 ms sum to 2500 over 3 trials and give 833.
		if (completionTimeTotal == 0 || tempList.Count == 0)
		{
			result.meanTime = 0;
		}
		else
		{
			result.meanTime = completionTimeTotal / tempList.Count;
		}

		return result;
	}

	/// <summary>
	/// Builds the Trails payload from session.TMT, copying the first 17 trials' transition times
	/// into the seventeen interval fields in order; Trials must hold at least 17 entries, and any
	/// beyond the seventeenth are not sent.
	/// </summary>
	public static RadarSchemas.Trails_Data TMTData(SessionStorage session)
	{
		return new RadarSchemas.Trails_Data()
		{
			appVersion = RadarAppVersion,
			duration = session.TMT.CalculatedTimeCompleteGameInMillisecs,
			intervalOne = session.TMT.Trials[0].TransitionTimeInMilisecs,
			intervalTwo = session.TMT.Trials[1].TransitionTimeInMilisecs,
			intervalThree = session.TMT.Trials[2].TransitionTimeInMilisecs,
			intervalFour = session.TMT.Trials[3].TransitionTimeInMilisecs,
			intervalFive = session.TMT.Trials[4].TransitionTimeInMilisecs,
			intervalSix = session.TMT.Trials[5].TransitionTimeInMilisecs,
			intervalSeven = session.TMT.Trials[6].TransitionTimeInMilisecs,
			intervalEight = session.TMT.Trials[7].TransitionTimeInMilisecs,
			intervalNine = session.TMT.Trials[8].TransitionTimeInMilisecs,
			intervalTen = session.TMT.Trials[9].TransitionTimeInMilisecs,
			intervalEleven = session.TMT.Trials[10].TransitionTimeInMilisecs,
			intervalTwelve = session.TMT.Trials[11].TransitionTimeInMilisecs,
			intervalThirteen = session.TMT.Trials[12].TransitionTimeInMilisecs,
			intervalFourteen = session.TMT.Trials[13].TransitionTimeInMilisecs,
			intervalFifteen = session.TMT.Trials[14].TransitionTimeInMilisecs,
			intervalSixteen = session.TMT.Trials[15].TransitionTimeInMilisecs,
			intervalSeventeen = session.TMT.Trials[16].TransitionTimeInMilisecs,
			iqrCompletion = session.TMT.CalculatedInterquartileMeanTrialCompletionTime,
			layoutVersion = session.TMT.GameVersion,
			longestTrial = session.TMT.CalculatedLongestIndividualTrialCompletionTime,
			lostContact = session.TMT.CalculatedLostContacts,
			score = session.TMT.CalculatedScore,
			time = (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalMilliseconds / 1000d,
			timeCompleted = (session.TMT.TimeCompleted.ToUniversalTime() - new System.DateTime(1970, 1, 1)).TotalMilliseconds / 1000d,
			wrongNode = session.TMT.CalculatedTotalWrongNodes
		};
	}

	/// <summary>
	/// Builds the PDQ payload from session.Questionaire: the Id values of the first five trials
	/// become the five answers, so Trials must hold at least five entries, and the score is copied
	/// as stored.
	/// </summary>
	public static RadarSchemas.PDQ_Data QuestionnaireData(SessionStorage session)
	{
		return new RadarSchemas.PDQ_Data()
		{
			appVersion = RadarAppVersion,
			questionOne = ConvertAnswer((int)session.Questionaire.Trials[0].Id),
			questionTwo = ConvertAnswer((int)session.Questionaire.Trials[1].Id),
			questionThree = ConvertAnswer((int)session.Questionaire.Trials[2].Id),
			questionFour = ConvertAnswer((int)session.Questionaire.Trials[3].Id),
			questionFive = ConvertAnswer((int)session.Questionaire.Trials[4].Id),
			score = session.Questionaire.Score,
			time = (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalMilliseconds / 1000d,
			timeCompleted = (session.Questionaire.TimeCompleted.ToUniversalTime() - new System.DateTime(1970, 1, 1)).TotalMilliseconds / 1000d
		};
	}

	// Helper conversions
	private static RadarSchemas.InputType ConvertInputType(int inputType)
	{
		// Maps the stored AppManager.InputTypes value, passed as an int, by comparing it with each
		// member rather than casting, so the result does not depend on the two enums sharing
		// numbers; any other value becomes UNKNOWN.
		if (inputType == (int)AppManager.InputTypes.Touchscreen)
		{
			return RadarSchemas.InputType.TOUCHSCREEN;
		}
		else if (inputType == (int)AppManager.InputTypes.Keyboard)
		{
			return RadarSchemas.InputType.KEYBOARD;
		}
		else if (inputType == (int)AppManager.InputTypes.Mouse)
		{
			return RadarSchemas.InputType.MOUSE;
		}

		return RadarSchemas.InputType.UNKNOWN;
	}

	/// <summary>
	/// Maps a QuestionaireStorage.AnswerId value, passed as an int, to the schema answer; the first
	/// four are compared explicitly, and every other value, including any out-of-range int, becomes
	/// VERYOFTEN.
	/// </summary>
	private static RadarSchemas.PDQAnswer ConvertAnswer(int answer)
	{
		if (answer == (int)QuestionaireStorage.AnswerId.Never)
		{
			return RadarSchemas.PDQAnswer.NEVER;
		}
		else if (answer == (int)QuestionaireStorage.AnswerId.Rarely)
		{
			return RadarSchemas.PDQAnswer.RARELY;
		}
		else if (answer == (int)QuestionaireStorage.AnswerId.Sometimes)
		{
			return RadarSchemas.PDQAnswer.SOMETIMES;
		}
		else if (answer == (int)QuestionaireStorage.AnswerId.Often)
		{
			return RadarSchemas.PDQAnswer.OFTEN;
		}
		else
		{
			return RadarSchemas.PDQAnswer.VERYOFTEN;
		}
	}
}
