using UnityEngine;

/// <summary>
/// The history screen's tab that shows one stored session: the snapshot graph and the score balls.
/// The snapshot graph's slider holds the session's index, oldest first, and its Next and Previous
/// buttons page through the sessions. Showing a session also points the report and the CSV export
/// at it.
/// </summary>
public class SingleSessionTab : MonoBehaviour
{
    public SnapshotGraphController snapshotGraphController;
    public BallGraph ballGraph;
    public GameObject noDataDisplay;

    void Awake()
    {
        // The tab panel turns the tab on, which shows the slider's session each time.
        GetComponent<MenuScreenAnimController>().onAction = ShowSession;
    }

    /// <summary>
    /// Called each time the history screen is shown: the slider spans the stored sessions and
    /// starts on the newest.
    /// </summary>
    public void Setup()
    {
        snapshotGraphController.slider.minValue = 0;
        snapshotGraphController.slider.maxValue = Mathf.Max(0, MasterStorage.Instance.GetTotalSessionsCount() - 1);
        snapshotGraphController.slider.value = snapshotGraphController.slider.maxValue;
    }

    public void ShowSession()
    {
        int totalSessions = MasterStorage.Instance.GetTotalSessionsCount();
        noDataDisplay.SetActive(totalSessions < 1);
        if (totalSessions < 1)
        {
            return;
        }

        int index = (int)snapshotGraphController.slider.value;
        SessionStorage session = MasterStorage.Instance.GetSessions(index, 1)[0];

        snapshotGraphController.ScoreGraphFromSession(session);
        ballGraph.Show(session.Questionaire.Score, session.CRT.CalculatedScore, session.NBack.CalculatedScore, session.DSST.CalculatedScore, session.TMT.CalculatedScore);

        // The report counts back from the newest session, so the newest is 0.
        ReportGenerator.context = "SingleSession";
        ReportGenerator.negativeIndex = totalSessions - 1 - index;
    }
}
