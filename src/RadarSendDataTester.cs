/*
 * On start, logs the user and source IDs stored by an earlier registration, then submits the five
 * Inspector-set data objects through the submission handler.
 */
using UnityEngine;
using RadarSchemas;

public class RadarSendDataTester : MonoBehaviour
{
    public PDQ_Data pdq;
    public CodeBreaker_Data codeBreaker;
    public Trails_Data trails;
    public Spotter_Data spotter;
    public SymbolCheck_Data symbolCheck;

    [TextArea(10, 10)]
    public string json;

    void Start()
    {
        Debug.Log("\nRadarPrefs.UserID:" + RadarPrefs.UserID);
        Debug.Log("\nRadarPrefs.SourceId:" + RadarPrefs.SourceId);
        RadarSubmissionHandler.GetRadarSubmissionHandler().SubmitData(pdq, codeBreaker, spotter, trails, symbolCheck);
    }
}
