using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

/**
 * Helper object for submitting data to the Radar server
 */

public class RadarSubmissionHandler : MonoBehaviour
{
	/// <summary>
	/// Progress of one submission run: each payload flag is true once that payload is sent or when
	/// none was given, refreshDone is reset at the start of every run, and error holds the failure
	/// that ended the run until Retry clears it.
	/// </summary>
	private struct Status
	{
		public bool refreshDone;
		public bool pdqDone;
		public bool codeBreakerDone;
		public bool symbolCheckDone;
		public bool trailsDone;
		public bool spotterDone;

		public Errors error;
	}

	private struct Schema
	{
		public int id;
		public string schema;
	}

	/// <summary>
	/// USER_REGISTRATION comes only from a refresh-token failure; every failed POST and every other
	/// refresh failure give OTHER.
	/// </summary>
	public enum Errors
	{
		NONE,
		USER_REGISTRATION,
		OTHER
	}

	public enum State
	{
		SUBMITTING,
		DONE,
		ERROR_REGISTRATION,
		ERROR_OTHER
	}

	// Error handler
	public delegate void ErrorHandler(Errors error);

	// Submission packaging
	private interface IDataSubmissionSchema
	{
		/// <summary>
		/// Lets SubmitData_CR attach schema texts to any packaged payload without knowing its
		/// record type.
		/// </summary>
		void SetKeySchema(string schema);
		void SetValueSchema(string schema);
	}

	/// <summary>
	/// Key sent with every record; the three fields are filled from RadarPrefs when a package is
	/// built, and projectId is later rewritten in the JSON text before sending.
	/// </summary>
	[System.Serializable]
	private struct DataSubmissionSchema_RecordKey
	{
		public string projectId;
		public string userId;
		public string sourceId;
	}

	private class DataSubmissionSchema_Record<T>
	{
		public DataSubmissionSchema_RecordKey key;
		public T value;
	}

	[System.Serializable]
	private class DataSubmissionSchema_RecordPDQ : DataSubmissionSchema_Record<RadarSchemas.PDQ_Data>
	{
	}

	[System.Serializable]
	private class DataSubmissionSchema_RecordCodeBreaker : DataSubmissionSchema_Record<RadarSchemas.CodeBreaker_Data>
	{
	}

	[System.Serializable]
	private class DataSubmissionSchema_RecordSpotter : DataSubmissionSchema_Record<RadarSchemas.Spotter_Data>
	{
	}

	[System.Serializable]
	private class DataSubmissionSchema_RecordSymbolCheck : DataSubmissionSchema_Record<RadarSchemas.SymbolCheck_Data>
	{
	}

	[System.Serializable]
	private class DataSubmissionSchema_RecordTrails : DataSubmissionSchema_Record<RadarSchemas.Trails_Data>
	{
	}

	/// <summary>
	/// Package posted to one topic: both schema texts plus a single-element records array holding
	/// the key and the payload. The field names are what JsonUtility writes into the body, so
	/// renaming them changes the JSON sent. The subclasses below fix T1 and T2 for each payload
	/// type.
	/// </summary>
	private class DataSubmissionSchema<T1, T2> : IDataSubmissionSchema where T1 : DataSubmissionSchema_Record<T2>, new()
	{
		public string key_schema;
		public string value_schema;
		public T1[] records = new T1[1];

		/// <summary>
		/// Reads RadarPrefs at construction, so a package built in Submit_CR uses the IDs current
		/// at that moment; the payload types used here are structs, since SubmitData takes them as
		/// Nullable, so the record holds its own copy.
		/// </summary>
		public DataSubmissionSchema(T2 data)
		{
			records[0] = new T1();
			records[0].key = new DataSubmissionSchema_RecordKey()
			{
				userId = RadarPrefs.UserID,
				sourceId = RadarPrefs.SourceId,
				projectId = RadarPrefs.ProjectId
			};
			records[0].value = data;
		}

		public void SetKeySchema(string schema)
		{
			key_schema = schema;
		}

		public void SetValueSchema(string schema)
		{
			value_schema = schema;
		}
	}

	[System.Serializable]
	private class DataSubmissionSchema_PDQ : DataSubmissionSchema<DataSubmissionSchema_RecordPDQ, RadarSchemas.PDQ_Data>
	{
		public DataSubmissionSchema_PDQ(RadarSchemas.PDQ_Data data) : base(data)
		{
		}
	}

	[System.Serializable]
	private class DataSubmissionSchema_CodeBreaker : DataSubmissionSchema<DataSubmissionSchema_RecordCodeBreaker, RadarSchemas.CodeBreaker_Data>
	{
		public DataSubmissionSchema_CodeBreaker(RadarSchemas.CodeBreaker_Data data) : base(data)
		{
		}
	}

	[System.Serializable]
	private class DataSubmissionSchema_Spotter : DataSubmissionSchema<DataSubmissionSchema_RecordSpotter, RadarSchemas.Spotter_Data>
	{
		public DataSubmissionSchema_Spotter(RadarSchemas.Spotter_Data data) : base(data)
		{
		}
	}

	[System.Serializable]
	private class DataSubmissionSchema_Trails : DataSubmissionSchema<DataSubmissionSchema_RecordTrails, RadarSchemas.Trails_Data>
	{
		public DataSubmissionSchema_Trails(RadarSchemas.Trails_Data data) : base(data)
		{
		}
	}

	[System.Serializable]
	private class DataSubmissionSchema_SymbolCheck : DataSubmissionSchema<DataSubmissionSchema_RecordSymbolCheck, RadarSchemas.SymbolCheck_Data>
	{
		public DataSubmissionSchema_SymbolCheck(RadarSchemas.SymbolCheck_Data data) : base(data)
		{
		}
	}

	// Schemas
	private Dictionary<string, string> schemas = new Dictionary<string, string>();

	// Status
	Status sendStatus;

	// Play Client data
	RadarSchemas.PDQ_Data pdqData;
	/// <summary>
	/// Payloads are kept between runs so Retry can package them again; a field keeps its old value
	/// when SubmitData gets no payload for it, but the matching done flag then makes Submit_CR skip
	/// it.
	/// </summary>
	RadarSchemas.CodeBreaker_Data codeBreakerData;
	RadarSchemas.Spotter_Data spotterData;
	RadarSchemas.Trails_Data trailsData;
	RadarSchemas.SymbolCheck_Data symbolCheckData;

	/// <summary>
	/// Creates a new GameObject with a fresh handler on each call; Unity runs Awake during
	/// AddComponent, so the schemas are loaded before the caller receives the instance.
	/// </summary>
	public static RadarSubmissionHandler GetRadarSubmissionHandler()
	{
		return (new GameObject("RadarSubmissionHandler")).AddComponent<RadarSubmissionHandler>();
	}

	private void Awake()
	{
		// Load schemas
		LoadSchema(RadarConfig.PS_PDQ5);
		LoadSchema(RadarConfig.PS_CodeBreaker);
		LoadSchema(RadarConfig.PS_SymbolCheck);
		LoadSchema(RadarConfig.PS_Trails);
		LoadSchema(RadarConfig.PS_Spotter);
		// The key schema shared by every topic, stored under the fixed name that SubmitData_CR
		// looks up.
		schemas["observation_key"] = Resources.Load<TextAsset>(RadarConfig.schemasFilePath + "observation_key").text;
	}

	private void LoadSchema(RadarConfig.PostSettings settings)
	{
		// Stored under the topic name, which is the key SubmitData_CR uses; Resources.Load returns
		// null when no asset exists at the path, so a missing schema file makes the .text access
		// throw during Awake.
		schemas[settings.topicName] = Resources.Load<TextAsset>(RadarConfig.schemasFilePath + settings.topicName).text;
	}

	// Completion state
	public bool pdqDone { get { return sendStatus.pdqDone; } }
	public bool codeBreakerDone { get { return sendStatus.codeBreakerDone; } }
	public bool symbolCheckDone { get { return sendStatus.symbolCheckDone; } }
	public bool trailsDone { get { return sendStatus.trailsDone; } }
	public bool spotterDone { get { return sendStatus.spotterDone; } }

	/// <summary>
	/// A null argument marks that payload as done so it is never posted, and a supplied one is
	/// stored and marked pending; calling this again resets every flag this way and restarts
	/// through Retry.
	/// </summary>
	public void SubmitData(
		RadarSchemas.PDQ_Data? pdqData, 
		RadarSchemas.CodeBreaker_Data? codeBreakerData, 
		RadarSchemas.Spotter_Data? spotterData, 
		RadarSchemas.Trails_Data? trailsData, 
		RadarSchemas.SymbolCheck_Data? symbolCheckData)
	{
		// Prepare data
		if (!pdqData.HasValue)
		{
			sendStatus.pdqDone = true;
		}
		else
		{
			this.pdqData = pdqData.Value;
			sendStatus.pdqDone = false;
		}

		if (!codeBreakerData.HasValue)
		{
			sendStatus.codeBreakerDone = true;
		}
		else
		{
			this.codeBreakerData = codeBreakerData.Value;
			sendStatus.codeBreakerDone = false;
		}

		if (!spotterData.HasValue)
		{
			sendStatus.spotterDone = true;
		}
		else
		{
			this.spotterData = spotterData.Value;
			sendStatus.spotterDone = false;
		}

		if (!trailsData.HasValue)
		{
			sendStatus.trailsDone = true;
		}
		else
		{
			this.trailsData = trailsData.Value;
			sendStatus.trailsDone = false;
		}

		if (!symbolCheckData.HasValue)
		{
			sendStatus.symbolCheckDone = true;
		}
		else
		{
			this.symbolCheckData = symbolCheckData.Value;
			sendStatus.symbolCheckDone = false;
		}

		Retry();
	}

	/// <summary>
	/// Clears the error and restarts Submit_CR from the start; StopAllCoroutines ends any earlier
	/// run on this component, including its nested coroutines, before the new one begins. Done
	/// flags are kept, so payloads already accepted are skipped, though the token is refreshed
	/// again.
	/// </summary>
	public void Retry()
	{
		sendStatus.error = Errors.NONE;
		StopAllCoroutines();
		StartCoroutine(Submit_CR());
	}

	/// <summary>
	/// DONE is checked first, so it wins even if error is set; after a refresh failure refreshDone
	/// stays false, so the recorded error is reported, and with no error it reports SUBMITTING.
	/// </summary>
	public State GetState()
	{
		if (sendStatus.refreshDone &&
			sendStatus.pdqDone &&
			sendStatus.codeBreakerDone &&
			sendStatus.spotterDone &&
			sendStatus.trailsDone &&
			sendStatus.symbolCheckDone)
		{
			return State.DONE;
		}
		else if (sendStatus.error != Errors.NONE)
		{
			if (sendStatus.error == Errors.USER_REGISTRATION)
			{
				return State.ERROR_REGISTRATION;
			}
			return State.ERROR_OTHER;
		}
		else
		{
			return State.SUBMITTING;
		}
	}

	// Coroutines
	private IEnumerator Submit_CR()
	{
		// Provide a fresh token every time a submission is made.
		sendStatus.refreshDone = false;
		// Warnings still count as a completed refresh; the error callback turns a REFRESH_TOKEN
		// failure into USER_REGISTRATION and any other failure into OTHER.
		yield return StartCoroutine(RadarRegistrationHandler.RefreshRefreshToken_CR(
			(RadarRegistrationHandler.Warnings warning) =>
			{
				sendStatus.refreshDone = true;
			},
			(RadarRegistrationHandler.Errors error) =>
			{
				sendStatus.error = error == RadarRegistrationHandler.Errors.REFRESH_TOKEN ? Errors.USER_REGISTRATION : Errors.OTHER;
			}
		));
		// Without a completed refresh the run ends and no payload is posted.
		if (!sendStatus.refreshDone)
		{
			yield break;
		}

		// Payloads go in a fixed order, PDQ, CodeBreaker, Spotter, Trails, then SymbolCheck; each
		// later step first checks error, so one failed POST leaves the rest pending for Retry.
		if (!sendStatus.pdqDone)
		{
			yield return StartCoroutine(SubmitData_CR(new DataSubmissionSchema_PDQ(pdqData), RadarConfig.PS_PDQ5,
				() =>
				{
					sendStatus.pdqDone = true;
				},
				(Errors error) =>
				{
					sendStatus.error = error;
				}
			));
		}

		if (sendStatus.error == Errors.NONE && !sendStatus.codeBreakerDone)
		{
			yield return StartCoroutine(SubmitData_CR(new DataSubmissionSchema_CodeBreaker(codeBreakerData), RadarConfig.PS_CodeBreaker,
				() =>
				{
					sendStatus.codeBreakerDone = true;
				},
				(Errors error) =>
				{
					sendStatus.error = error;
				}
			));
		}

		if (sendStatus.error == Errors.NONE && !sendStatus.spotterDone)
		{
			yield return StartCoroutine(SubmitData_CR(new DataSubmissionSchema_Spotter(spotterData), RadarConfig.PS_Spotter,
				() =>
				{
					sendStatus.spotterDone = true;
				},
				(Errors error) =>
				{
					sendStatus.error = error;
				}
			));
		}

		if (sendStatus.error == Errors.NONE && !sendStatus.trailsDone)
		{
			yield return StartCoroutine(SubmitData_CR(new DataSubmissionSchema_Trails(trailsData), RadarConfig.PS_Trails,
				() =>
				{
					sendStatus.trailsDone = true;
				},
				(Errors error) =>
				{
					sendStatus.error = error;
				}
			));
		}

		if (sendStatus.error == Errors.NONE && !sendStatus.symbolCheckDone)
		{
			yield return StartCoroutine(SubmitData_CR(new DataSubmissionSchema_SymbolCheck(symbolCheckData), RadarConfig.PS_SymbolCheck,
				() =>
				{
					sendStatus.symbolCheckDone = true;
				},
				(Errors error) =>
				{
					sendStatus.error = error;
				}
			));
		}
	}

	/// <summary>
	/// Match evaluator for the inputType rewrite: takes the first digit in the matched text and
	/// replaces it with the quoted name of the RadarSchemas.InputType member holding that value,
	/// turning "inputType": N into "inputType": "NAME".
	/// </summary>
	private string ReplaceWithEnumName_InputType(Match m)
	{
		string original = m.ToString();
		string numString = Regex.Match(original, @"\d").Value;
		int num = int.Parse(numString);
		return original.Replace(numString, "\"" + System.Enum.GetName(typeof(RadarSchemas.InputType), num) + "\"");
	}

	/// <summary>
	/// Same rewrite for the five question fields, naming RadarSchemas.PDQAnswer members; the field
	/// names contain no digits, so the first digit found is the value.
	/// </summary>
	private string ReplaceWithEnumName_PDQAnswer(Match m)
	{
		string original = m.ToString();
		string numString = Regex.Match(original, @"\d").Value;
		int num = int.Parse(numString);
		return original.Replace(numString, "\"" + System.Enum.GetName(typeof(RadarSchemas.PDQAnswer), num) + "\"");
	}

	/// <summary>
	/// Attaches the topic's value schema and the shared key schema, serialises the package and
	/// forwards it to the URL overload. Pretty printing puts a space after each colon, which the
	/// text rewrites in that overload match on. A non-empty RadarPrefs.BaseURL replaces the
	/// configured server URL.
	/// </summary>
	private IEnumerator SubmitData_CR(IDataSubmissionSchema packagedData, RadarConfig.PostSettings postSettings,
		System.Action submissionSuccessful,
		ErrorHandler submissionFailed)
	{
		packagedData.SetValueSchema(schemas[postSettings.topicName]);
		packagedData.SetKeySchema(schemas["observation_key"]);

		var jsonString = JsonUtility.ToJson(packagedData, true);
		var baseUrl = string.IsNullOrEmpty(RadarPrefs.BaseURL) ? RadarConfig.serverURL : RadarPrefs.BaseURL;
		yield return StartCoroutine(SubmitData_CR(baseUrl + RadarConfig.topicPath + postSettings.topicName, jsonString,
			submissionSuccessful, submissionFailed));
	}

	private IEnumerator SubmitData_CR(string topicURL, string jsonString,
		System.Action submissionSuccessful,
		ErrorHandler submissionFailed)
	{
		var encoding = new UTF8Encoding();
		Dictionary<string, string> postHeader = new Dictionary<string, string>();
		postHeader.Add("Content-Type", "application/vnd.kafka.avro.v1+json");
		// The bearer token is read as each request is built, which happens after the refresh step
		// in Submit_CR.
		postHeader.Add("Authorization", "Bearer " + RadarPrefs.AccessToken);

		// Since the serializer won't generate correct json for nullable fields we're stuck with this
		if (string.IsNullOrEmpty(RadarPrefs.ProjectId))
		{
			// An empty projectId becomes JSON null, and a set one is wrapped as {"string": id},
			// the Avro JSON form of a value in a nullable string union.
			jsonString = jsonString.Replace("\"projectId\": \"\"", "\"projectId\": null");
		}
		else
		{
			jsonString = jsonString.Replace("\"projectId\": \"" + RadarPrefs.ProjectId + "\"", "\"projectId\": { \"string\":\"" + RadarPrefs.ProjectId + "\"}");
		}
		// JsonUtility writes enum fields as numbers; these rewrites put the quoted member name in
		// place of the number, which is how Avro JSON encodes enum values, and each pattern
		// matches one digit after the field name.
		var enumFieldRegex = new Regex(@"""inputType"": \d");
		jsonString = enumFieldRegex.Replace(jsonString, new MatchEvaluator(ReplaceWithEnumName_InputType));

		enumFieldRegex = new Regex(@"""questionOne"": \d");
		jsonString = enumFieldRegex.Replace(jsonString, new MatchEvaluator(ReplaceWithEnumName_PDQAnswer));
		enumFieldRegex = new Regex(@"""questionTwo"": \d");
		jsonString = enumFieldRegex.Replace(jsonString, new MatchEvaluator(ReplaceWithEnumName_PDQAnswer));
		enumFieldRegex = new Regex(@"""questionThree"": \d");
		jsonString = enumFieldRegex.Replace(jsonString, new MatchEvaluator(ReplaceWithEnumName_PDQAnswer));
		enumFieldRegex = new Regex(@"""questionFour"": \d");
		jsonString = enumFieldRegex.Replace(jsonString, new MatchEvaluator(ReplaceWithEnumName_PDQAnswer));
		enumFieldRegex = new Regex(@"""questionFive"": \d");
		jsonString = enumFieldRegex.Replace(jsonString, new MatchEvaluator(ReplaceWithEnumName_PDQAnswer));

		// WWW sends a POST because a body is supplied, and yielding it resumes this coroutine once
		// a response or an error arrives.
		WWW request = new WWW(
			topicURL,
			encoding.GetBytes(jsonString), postHeader);

		yield return request;

		// Any transport or HTTP error is logged with the response body and reported as OTHER; on
		// success the callback marks the payload done.
		if (!string.IsNullOrEmpty(request.error))
		{
			Debug.Log(request.error);
			Debug.Log(request.text);
			if (submissionFailed != null)
			{
				submissionFailed(Errors.OTHER);
			}
			yield break;
		}

		Debug.Log(request.text);

		if (submissionSuccessful != null) { submissionSuccessful(); }
	}
}
