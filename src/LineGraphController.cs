/*
 * Builds a line graph of up to seven recent results per test. There is one GraphLine per test,
 * plus a date label and a vertical guide for each point. GraphFromSessions reads whole sessions
 * and AdvancedDataGraph reads one test's records. Both pick a window, gather per-test score lists
 * and dates, and hand them to GenerateGraph. GenerateGraph scales the scores, then creates, reuses
 * or hides each line and fills the labels and guides. Lines stay tracked between calls and are
 * reused while their point count is unchanged. CleanUpGraphContainer clears untracked lines,
 * guides and label text before each rebuild.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LineGraphController : MonoBehaviour
{
    public GameObject graphContainer;

    public Toggle questionnaireToggle;
    public Toggle crtToggle;
    public Toggle tbtToggle;
    public Toggle tmtToggle;
    public Toggle dssToggle;

    /// <summary>
    /// World position given to each new line before it is parented under the container's Canvas.
    /// </summary>
    public Vector3 GraphPos = new Vector3(0f, -1000f, 0f);
    /// <summary>
    /// Lines kept between calls, keyed by test name. An entry whose object has been destroyed is
    /// dropped by CleanUpGraphContainer.
    /// </summary>
    private Dictionary<string, GraphLine> lines = new Dictionary<string, GraphLine>();

    public List<Text> timeTexts = new List<Text>();

    private bool useDateLines = true;
    /// <summary>
    /// This list is static, so every controller shares it and any controller's cleanup destroys all
    /// the guides.
    /// </summary>
    private static List<GameObject> dateLines = new List<GameObject>();

    /// <summary>
    /// Scores are divided by this value, so 4000 reaches the top of a line and 2000 its middle.
    /// </summary>
    private int highest = 4000;

    private int prevCountQuestionnaire;
    private int prevCountCrt;
    private int prevCountTbt;
    private int prevCountTmt;
    private int prevCountDss;

    public Animator noDataDisplay;

    /// <summary>
    /// The flags after negativeIndex choose which tests are read. A disabled test gets an empty
    /// list and therefore no visible line.
    /// </summary>
    public void GraphFromSessions(bool animate = true, int negativeIndex = 0, bool questionaire = true, bool crt = true, bool tbt = true, bool tmt = true, bool dss = true)
    {
        int totalSessions = MasterStorage.Instance.GetTotalSessionsCount();
        // With no sessions, every line is destroyed and only the no-data display shows.
        if (totalSessions < 1)
        {
            noDataDisplay.gameObject.SetActive(true);
            ClearGraph();
            return;
        }
        else
        {
            noDataDisplay.gameObject.SetActive(false);
        }

        int wantedLength = 7;
        if (totalSessions < 7)
            wantedLength = totalSessions;
        // Takes the latest wantedLength sessions, shifted back by negativeIndex. With 10 sessions,
        // index 0 reads sessions 3 to 9 and index 2 reads sessions 1 to 7; with 4 sessions the
        // window is all 4.
        List<SessionStorage> sessions = MasterStorage.Instance.GetSessions(totalSessions - negativeIndex - wantedLength, wantedLength);

        List<float> questionnaireScores = new List<float>();
        List<float> crtScores = new List<float>();
        List<float> tbtScores = new List<float>();
        List<float> tmtScores = new List<float>();
        List<float> dssScores = new List<float>();
        List<System.DateTime> times = new List<System.DateTime>();

        // Each enabled test gets one score per session and each session gives one date, so the
        // enabled lists and times share the same length and order.
        for (int i = 0; i < sessions.Count; i++)
        {
            if (questionaire)
                questionnaireScores.Add(sessions[i].Questionaire.Score);
            if (crt)
                crtScores.Add((float)sessions[i].CRT.CalculatedScore);
            if (tbt)
                tbtScores.Add((float)sessions[i].NBack.CalculatedScore);
            if (tmt)
                tmtScores.Add((float)sessions[i].TMT.CalculatedScore);
            if (dss)
                dssScores.Add((float)sessions[i].DSST.CalculatedScore);
            times.Add(sessions[i].TimeCompleted);
        }
        GenerateGraph(times, questionnaireScores, crtScores, tbtScores, tmtScores, dssScores, animate);
    }

    private List<float> test
    {
        get
        {
            List<float> l = new List<float>();
            l.Add(0f);
            l.Add(1000f);
            l.Add(2000f);
            l.Add(3000f);
            l.Add(4000f);
            l.Add(3000f);
            l.Add(2000f);
            return l;
        }
    }

    public void AdvancedDataGraph<T>(int negativeIndex, MasterStorage.RetrievalId retrievalID)
        where T : AbstractStorage
    {
        CleanUpGraphContainer();

        // Counts the T records for retrievalID; the window is then chosen the same way as in
        // GraphFromSessions.
        int totalData = MasterStorage.Instance.GetGameDataCount<T>(retrievalID);
        // With no data the tracked lines of the previous test go too.
        if (totalData < 1)
        {
            noDataDisplay.gameObject.SetActive(true);
            ClearGraph();
            return;
        }
        else
        {
            noDataDisplay.gameObject.SetActive(false);
        }

        int wantedLength = 7;
        if (totalData < 7)
            wantedLength = totalData;

        List<float> questionnaireScores = new List<float>();
        List<float> crtScores = new List<float>();
        List<float> tbtScores = new List<float>();
        List<float> tmtScores = new List<float>();
        List<float> dssScores = new List<float>();
        List<System.DateTime> times = new List<System.DateTime>();

        if (typeof(T) == typeof(CRTStorage))
        {
            // Only the list for T is filled, and the other four stay empty, so GenerateGraph hides
            // their lines. A T that matches none of the five types leaves every list and the dates
            // empty.
            List<CRTStorage> data = MasterStorage.Instance.GetGameData<CRTStorage>(totalData - negativeIndex - wantedLength, wantedLength, retrievalID);
            for (int i = 0; i < data.Count; i++)
            {
                crtScores.Add((float)data[i].CalculatedScore);
                times.Add(data[i].TimeCompleted);
            }

        }
        else if (typeof(T) == typeof(TMTStorage))
        {
            List<TMTStorage> data = MasterStorage.Instance.GetGameData<TMTStorage>(totalData - negativeIndex - wantedLength, wantedLength, retrievalID);
            for (int i = 0; i < data.Count; i++)
            {
                tmtScores.Add((float)data[i].CalculatedScore);
                times.Add(data[i].TimeCompleted);
            }
        }
        else if (typeof(T) == typeof(DSSTStorage))
        {
            List<DSSTStorage> data = MasterStorage.Instance.GetGameData<DSSTStorage>(totalData - negativeIndex - wantedLength, wantedLength, retrievalID);
            for (int i = 0; i < data.Count; i++)
            {
                dssScores.Add((float)data[i].CalculatedScore);
                times.Add(data[i].TimeCompleted);
            }
        }
        else if (typeof(T) == typeof(NBackStorage))
        {
            List<NBackStorage> data = MasterStorage.Instance.GetGameData<NBackStorage>(totalData - negativeIndex - wantedLength, wantedLength, retrievalID);
            for (int i = 0; i < data.Count; i++)
            {
                tbtScores.Add((float)data[i].CalculatedScore);
                times.Add(data[i].TimeCompleted);
            }
        }
        else if (typeof(T) == typeof(QuestionaireStorage))
        {
            List<QuestionaireStorage> data = MasterStorage.Instance.GetGameData<QuestionaireStorage>(totalData - negativeIndex - wantedLength, wantedLength, retrievalID);
            for (int i = 0; i < data.Count; i++)
            {
                questionnaireScores.Add(data[i].Score);
                times.Add(data[i].TimeCompleted);
            }
        }

        // Always animated, so the toggles decide visibility. The questionnaire line needs its
        // toggle on, and the others need their toggle on or phone visuals in use.
        GenerateGraph(times, questionnaireScores, crtScores, tbtScores, tmtScores, dssScores, true);
    }

    public void GenerateGraph(List<System.DateTime> times, List<float> questionnaire, List<float> crt, List<float> tbt, List<float> tmt, List<float> dss, bool animate, bool averageLines = true)
    {
        // Clears guides and labels and drops lines that are no longer tracked before anything is
        // rebuilt, so guides from the last call never pile up.
        CleanUpGraphContainer();

        // QUESTIONNAIRE
        if (questionnaireToggle && questionnaire.Count > 0 && (questionnaireToggle.isOn || !animate))
        {
            // Reached only when the questionnaire toggle exists and the list is non-empty, and
            // then only if the toggle is on or animate is false; phone visuals play no part here.
            // The scaling is done in place on the caller's list, and SetInputs keeps that same
            // list object, so the line reads these scaled values.
            for (int i = 0; i < questionnaire.Count; i++)
            {
                questionnaire[i] = questionnaire[i] / highest;
            }
            // A line whose point count changed since the last call is replaced by a fresh prefab
            // instance. Destroy takes effect at frame end, so the key is removed right away.
            if (lines.ContainsKey("questionnaire") && prevCountQuestionnaire != questionnaire.Count)
            {
                Destroy(lines["questionnaire"].gameObject);
                lines.Remove("questionnaire");
            }
            if (!lines.ContainsKey("questionnaire"))
            {
                // The prefab is loaded from Resources by path and placed at GraphPos in world
                // space before parenting. SetParent keeps that world position.
                lines.Add("questionnaire", ((GameObject)Instantiate(Resources.Load("Graph/GraphLineQUESTIONNAIRE"))).GetComponent<GraphLine>());
                lines["questionnaire"].transform.position = GraphPos;
                lines["questionnaire"].transform.SetParent(graphContainer.transform.Find("Canvas"));
            }
            lines["questionnaire"].SetInputs(questionnaire, animate);
            lines["questionnaire"].SetVisible(true);
        }
        else if (lines.ContainsKey("questionnaire"))
        {
            // An empty or switched-off series keeps its line, only made transparent, so its
            // circles keep their place for the next time it shows.
            lines["questionnaire"].SetVisible(false);
        }

        // CRT
        if (crt.Count > 0 && (AppManager.UsePhoneVisuals || crtToggle.isOn || !animate))
        {
            // These four series show when non-empty and their toggle is on, phone visuals are in
            // use, or animate is false.
            for (int i = 0; i < crt.Count; i++)
            {
                crt[i] = crt[i] / highest;
            }
            if (lines.ContainsKey("crt") && prevCountCrt != crt.Count)
            {
                Destroy(lines["crt"].gameObject);
                lines.Remove("crt");
            }
            if (!lines.ContainsKey("crt"))
            {
                lines.Add("crt", ((GameObject)Instantiate(Resources.Load("Graph/GraphLineCRT"))).GetComponent<GraphLine>());
                lines["crt"].transform.position = GraphPos;
                lines["crt"].transform.SetParent(graphContainer.transform.Find("Canvas"));
            }
            lines["crt"].SetInputs(crt, animate);
            lines["crt"].SetVisible(true);
        }
        else if (lines.ContainsKey("crt"))
        {
            lines["crt"].SetVisible(false);
        }

        // TBT
        if (tbt.Count > 0 && (AppManager.UsePhoneVisuals || tbtToggle.isOn || !animate))
        {
            for (int i = 0; i < tbt.Count; i++)
            {
                tbt[i] = tbt[i] / highest;
            }
            if (lines.ContainsKey("tbt") && prevCountTbt != tbt.Count)
            {
                Destroy(lines["tbt"].gameObject);
                lines.Remove("tbt");
            }
            if (!lines.ContainsKey("tbt"))
            {
                lines.Add("tbt", ((GameObject)Instantiate(Resources.Load("Graph/GraphLineNBACK"))).GetComponent<GraphLine>());
                lines["tbt"].transform.position = GraphPos;
                lines["tbt"].transform.SetParent(graphContainer.transform.Find("Canvas"));
            }
            lines["tbt"].SetInputs(tbt, animate);
            lines["tbt"].SetVisible(true);
        }
        else if (lines.ContainsKey("tbt"))
        {
            lines["tbt"].SetVisible(false);
        }

        // TMT
        if (tmt.Count > 0 && (AppManager.UsePhoneVisuals || tmtToggle.isOn || !animate))
        {
            for (int i = 0; i < tmt.Count; i++)
            {
                tmt[i] = tmt[i] / highest;
            }
            if (lines.ContainsKey("tmt") && prevCountTmt != tmt.Count)
            {
                Destroy(lines["tmt"].gameObject);
                lines.Remove("tmt");
            }
            if (!lines.ContainsKey("tmt"))
            {
                lines.Add("tmt", ((GameObject)Instantiate(Resources.Load("Graph/GraphLineTMT"))).GetComponent<GraphLine>());
                lines["tmt"].transform.position = GraphPos;
                lines["tmt"].transform.SetParent(graphContainer.transform.Find("Canvas"));
            }
            lines["tmt"].SetInputs(tmt, animate);
            lines["tmt"].SetVisible(true);
        }
        else if (lines.ContainsKey("tmt"))
        {
            lines["tmt"].SetVisible(false);
        }

        // DSS
        if (dss.Count > 0 && (AppManager.UsePhoneVisuals || dssToggle.isOn || !animate))
        {
            for (int i = 0; i < dss.Count; i++)
            {
                dss[i] = dss[i] / highest;
            }
            if (lines.ContainsKey("dss") && prevCountDss != dss.Count)
            {
                Destroy(lines["dss"].gameObject);
                lines.Remove("dss");
            }
            if (!lines.ContainsKey("dss"))
            {
                lines.Add("dss", ((GameObject)Instantiate(Resources.Load("Graph/GraphLineDSST"))).GetComponent<GraphLine>());
                lines["dss"].transform.position = GraphPos;
                lines["dss"].transform.SetParent(graphContainer.transform.Find("Canvas"));
            }
            lines["dss"].SetInputs(dss, animate);
            lines["dss"].SetVisible(true);
        }
        else if (lines.ContainsKey("dss"))
        {
            lines["dss"].SetVisible(false);
        }

        // time texts
        for (int i = 0; i < timeTexts.Count; i++)
        {
            timeTexts[i].text = string.Empty;
        }

        // Labels are written only for one to seven dates, one per slot in order.
        if (times.Count > 0 && times.Count <= 7)
        {
            System.Globalization.CultureInfo currentCulture = System.Globalization.CultureInfo.CurrentCulture;

            string monthDayPattern = currentCulture.DateTimeFormat.MonthDayPattern;
            // Puts the month before the day when the culture's month-day pattern does. A pattern
            // with 'M' before 'd' gives labels like Mar 5; otherwise the label reads 5 Mar.
            string dateFormat = monthDayPattern.IndexOf('M') < monthDayPattern.IndexOf('d') ? "MMM d" : "d MMM";

            for (int i = 0; i < times.Count; i++)
            {
                // A failure, such as having fewer text fields than dates, is swallowed and leaves
                // that label empty.
                try
                {
                    timeTexts[i].text = times[i].ToString(dateFormat);
                    
                }catch { }
            }
        }

        // date guidelines
        if (useDateLines)
        {
            for (int i = 0; i < times.Count; i++)
            {
                dateLines.Add((GameObject)Instantiate(Resources.Load("Graph/DateLine")));
                // The guide is parented before it is placed, so the world position set below lands
                // within the Canvas.
                dateLines[dateLines.Count - 1].transform.SetParent(graphContainer.transform.Find("Canvas"));
                // Guides sit at world x of -75 plus 25 per point, so seven points span -75 to 75,
                // at the Canvas's height. Sibling index 0 draws each guide behind the lines.
                dateLines[dateLines.Count - 1].transform.position = new Vector3(-75 + (i * 25), dateLines[dateLines.Count - 1].transform.parent.position.y, 0);
                dateLines[dateLines.Count - 1].transform.SetSiblingIndex(0);
                dateLines[dateLines.Count - 1].GetComponent<RectTransform>().sizeDelta = new Vector2(2f, 80f);
            }
        }

        // store previously used counts so we know if we need to clean up
        prevCountQuestionnaire = questionnaire.Count;
        prevCountCrt = crt.Count;
        prevCountTbt = tbt.Count;
        prevCountTmt = tmt.Count;
        prevCountDss = dss.Count;
    }

    private void CleanUpGraphContainer()
    {
        List<GraphLine> l = new List<GraphLine>();
        l.AddRange(graphContainer.transform.GetComponentsInChildren<GraphLine>());
        for (int i = l.Count - 1; i >= 0; --i)
        {
            // Untracked lines are destroyed here. GetComponentsInChildren without includeInactive
            // finds only active ones.
            if (!lines.ContainsValue(l[i]))
                Destroy(l[i].gameObject);
        }

        // A destroyed Unity object compares equal to null, so these checks drop entries whose line
        // was destroyed elsewhere.
        if (lines.ContainsKey("questionnaire") && lines["questionnaire"] == null)
            lines.Remove("questionnaire");
        if (lines.ContainsKey("crt") && lines["crt"] == null)
            lines.Remove("crt");
        if (lines.ContainsKey("tbt") && lines["tbt"] == null)
            lines.Remove("tbt");
        if (lines.ContainsKey("tmt") && lines["tmt"] == null)
            lines.Remove("tmt");
        if (lines.ContainsKey("dss") && lines["dss"] == null)
            lines.Remove("dss");

        for (int i = dateLines.Count - 1; i >= 0; i--)
        {
            Destroy(dateLines[i]);
        }
        dateLines.Clear();
        for (int i = 0; i < timeTexts.Count; i++)
        {
            timeTexts[i].text = string.Empty;
        }
    }

    public void ClearGraph()
    {
        // Emptying the dictionary first makes every line untracked, so the cleanup that follows
        // destroys all of them.
        lines.Clear();
        CleanUpGraphContainer();
    }
}
