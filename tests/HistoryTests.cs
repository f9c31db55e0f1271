// Tests: the history and advanced data screens (graphs of the stored sessions and games), and the score rules they draw with.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.PlayerSession;

namespace Tests
{
    public class HistoryTests
    {
        const string History = "MenuCanvasSTD/HistoryScreen/";
        const string Advanced = "MenuCanvasSTD/AdvancedDataScreen/";
        const string Graph = "LineGraphCameraSTD/LineGraph/";
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>
        /// Eight sessions: the single-session tab shows the newest session's balls at the heights and
        /// colours of its scores; the seven-session tab the last seven sessions' points and dates,
        /// Previous the first seven; a test's toggle turned off takes its line away.
        /// </summary>
        [Fact]
        public void HistoryShowsTheStoredSessions()
        {
            using (var data = new StoredData(8))
            using (var player = new PlayerSession("--data", data.Path))
            {
                data.OpenHistory(player);
                player.Ok("wait 6");
                List<string> screen = player.Ok("screen");
                int[] scores = Scores(data.Sessions[7]);
                string[] balls = { "Questionnaire", "CRT", "TBT", "DSS", "TMT" };
                for (int i = 0; i < 5; i++)
                    Assert.Contains("image " + History + "SingleSessionTab/BallGraph/" + balls[i] + " local=(" + (i * 100 - 200) + ", "
                        + Num(Mathf.Clamp(scores[i], 0, 4000) * 300f / 4000) + ") colour=" + Hex(AppManager.ColourFromScore(scores[i])) + " sprite=Ball", screen);

                player.Ok("click SevenSessionTabBtn");
                player.Ok("wait 3");
                AssertPoints(player.Ok("screen"), data.Sessions.Skip(1).ToList());
                player.Ok("click SevenSessionTab/Minus/MinusBtn");
                player.Ok("wait 3");
                screen = player.Ok("screen");
                AssertPoints(screen, data.Sessions.Take(7).ToList());

                Assert.Contains(screen, l => l.Contains("GraphLineCRT(Clone)/Circle0 "));
                player.Ok("toggle SevenSessionTab/CRTToggle");
                screen = player.Ok("screen");
                Assert.DoesNotContain(screen, l => l.Contains("GraphLineCRT(Clone)"));
                Assert.Contains(screen, l => l.Contains("GraphLineTMT(Clone)/Circle0 "));
            }
        }

        /// <summary>Each line's circle i at -37.5 + score / 4000 * 75, the dates under them.</summary>
        static void AssertPoints(List<string> screen, List<SessionStorage> sessions)
        {
            string monthDay = CultureInfo.CurrentCulture.DateTimeFormat.MonthDayPattern;
            string format = monthDay.IndexOf('M') < monthDay.IndexOf('d') ? "MMM d" : "d MMM";
            string[] lines = { "QUESTIONNAIRE", "CRT", "NBACK", "DSST", "TMT" };
            for (int i = 0; i < 7; i++)
            {
                int[] scores = Scores(sessions[i]);
                for (int l = 0; l < 5; l++)
                    Assert.Contains(screen, s => s.StartsWith("image " + Graph + "Canvas/GraphLine" + lines[l] + "(Clone)/Circle" + i
                        + " local=(" + (i * 25 - 75) + ", " + Num(-37.5f + scores[l] / 4000f * 75f) + ")"));
                Assert.Contains("text " + Graph + "Dates/Date" + i + " \"" + sessions[i].TimeCompleted.ToString(format) + "\"", screen);
            }
        }

        /// <summary>
        /// Paging: with no sessions both tabs say there is not enough data and show no paging, and so
        /// does an advanced data tab with no results, without the line of the tab before; with nine, Previous stops at the oldest seven (not seven back) and Next at the newest, on the
        /// seven-session tab, the single-session tab (one session a step) and an advanced data tab.
        /// </summary>
        [Fact]
        public void PagingStopsAtTheOldestAndNewestAndNoDataIsSaid()
        {
            using (var data = new StoredData(0, 3))
            using (var player = new PlayerSession("--data", data.Path))
            {
                data.OpenHistory(player);
                Assert.Contains("text " + History + "SingleSessionTab/NoData/Text \"Not enough data yet.\"", player.Ok("screen"));
                player.Ok("click SevenSessionTabBtn");
                player.Ok("wait 1");
                List<string> screen = player.Ok("screen");
                Assert.Contains("text " + Graph + "NoData/Text \"Not enough data yet.\"", screen);
                Assert.DoesNotContain(screen, l => l.Contains("Btn \"Previous\"") || l.Contains("Btn \"Next\"") || l.Contains("GraphLine"));

                player.Ok("click " + History + "AdvancedDataBtn");
                player.Ok("wait 3");
                Assert.Contains(player.Ok("screen"), l => l.StartsWith("image " + Graph + "Canvas/GraphLineCRT(Clone)/Circle2 "));
                player.Ok("click TBTTabBtn");
                player.Ok("wait 1");
                screen = player.Ok("screen");
                Assert.Contains("text " + Graph + "NoData/Text \"Not enough data yet.\"", screen);
                Assert.DoesNotContain(screen, l => l.Contains("GraphLine"));
            }

            using (var data = new StoredData(9))
            using (var player = new PlayerSession("--data", data.Path))
            {
                data.OpenHistory(player);
                player.Ok("click SingleSessionTab/NextBtn");
                player.Ok("click SingleSessionTab/PrevBtn");
                player.Ok("wait 6");
                Assert.Contains(player.Ok("screen"), l => l.StartsWith("image " + History + "SingleSessionTab/BallGraph/TMT local=(200, "
                    + Num(Mathf.Clamp(data.Sessions[7].TMT.CalculatedScore, 0, 4000) * 300f / 4000) + ")"));

                player.Ok("click SevenSessionTabBtn");
                player.Ok("wait 1");
                List<string> screen = player.Ok("screen");
                Assert.Contains("button " + History + "SevenSessionTab/Minus/MinusBtn \"Previous\"", screen);
                Assert.DoesNotContain(screen, l => l.Contains("PlusBtn"));
                player.Ok("click SevenSessionTab/Minus/MinusBtn");
                player.Ok("wait 3");
                screen = player.Ok("screen");
                AssertPoints(screen, data.Sessions.Take(7).ToList());
                Assert.Contains("button " + History + "SevenSessionTab/Plus/PlusBtn \"Next\"", screen);
                Assert.DoesNotContain(screen, l => l.Contains("MinusBtn"));
                player.Ok("click SevenSessionTab/Plus/PlusBtn");
                player.Ok("wait 3");
                AssertPoints(player.Ok("screen"), data.Sessions.Skip(2).ToList());

                player.Ok("click " + History + "AdvancedDataBtn");
                player.Ok("wait 0.5");
                player.Ok("click TMTTabBtn");
                player.Ok("click AdvancedDataScreen/TMT/Minus/MinusBtn");
                player.Ok("wait 3");
                screen = player.Ok("screen");
                for (int i = 0; i < 7; i++)
                    Assert.Contains(screen, l => l.StartsWith("image " + Graph + "Canvas/GraphLineTMT(Clone)/Circle" + i
                        + " local=(" + (i * 25 - 75) + ", " + Num(-37.5f + data.Sessions[i].TMT.CalculatedScore / 4000f * 75f) + ")"));
                Assert.DoesNotContain(screen, l => l.Contains("MinusBtn"));
            }
        }

        /// <summary>
        /// Each advanced data tab draws only its game's line, from every stored result of that game
        /// (sessions and free play), the newest seven; more than seven offer Previous.
        /// </summary>
        [Fact]
        public void AdvancedDataShowsEachGamesResults()
        {
            using (var data = new StoredData(8, 3))
            using (var player = new PlayerSession("--data", data.Path))
            {
                data.OpenHistory(player);
                player.Ok("click " + History + "AdvancedDataBtn");
                player.Ok("wait 0.5");
                var tabs = new[] { ("CRT", "CRT", "Spotter"), ("TBT", "NBACK", "Symbol Check"), ("DSS", "DSST", "Code Breaker"),
                    ("TMT", "TMT", "Trails"), ("Questionnaire", "QUESTIONNAIRE", "Questionnaire") };
                foreach (var (tab, line, title) in tabs)
                {
                    if (tab != "CRT")    // the tab shown first
                        player.Ok("click " + tab + "TabBtn");
                    player.Ok("wait 3");
                    List<string> screen = player.Ok("screen");
                    Assert.Equal(7, screen.Count(l => l.StartsWith("image " + Graph + "Canvas/GraphLine" + line + "(Clone)/Circle")));
                    Assert.Equal(7, screen.Count(l => l.StartsWith("image " + Graph + "Canvas/GraphLine")));
                    Assert.Contains("text " + Advanced + tab + "/Title \"" + title + "\"", screen);
                    Assert.Contains("button " + Advanced + tab + "/Minus/MinusBtn \"Previous\"", screen);
                    if (tab == "TMT")
                        for (int i = 0; i < 7; i++)
                            Assert.Contains(screen, l => l.StartsWith("image " + Graph + "Canvas/GraphLineTMT(Clone)/Circle" + i
                                + " local=(" + (i * 25 - 75) + ", " + Num(-37.5f + data.Sessions[i + 1].TMT.CalculatedScore / 4000f * 75f) + ")"));
                }
            }
        }

        /// <summary>
        /// A report asked for without a patient code: the missing-details popup names it, no file is
        /// written, and its button opens the settings on the report tab.
        /// </summary>
        [Fact]
        public void MissingDetailsPopupOpensTheReportSettings()
        {
            using (var player = new PlayerSession())
            {
                NewUserOnMainMenu(player);
                player.Ok("click UserBtn");
                player.Ok("click " + History + "ExportReportBtn");
                player.Ok("wait 1");
                Assert.Contains("text " + History + "UserDataPopup/Text \"Some details are missing. Please enter them in Settings:\\nPatient code\\n\"", player.Ok("screen"));
                Assert.Empty(Directory.GetFiles(player.DataPath, "*.rtf"));

                player.Ok("click " + History + "UserDataPopup/OKBtn");
                List<string> screen = player.Ok("screen");
                Assert.Contains("input MenuCanvasSTD/SettingsScreen/ReportTab/PatientCode \"\"", screen);
                Assert.DoesNotContain(screen, l => l.Contains("/UserDetailsTab/"));
            }
        }

        /// <summary>
        /// A ball's height is its index score's share of 0..4000 times 300, its colour runs from red
        /// at 0 to green at 4000; -1 (a CRT with too many errors) counts as 0, scores above 4000 as 4000.
        /// </summary>
        [Theory]
        [InlineData(-1, 0f, 1f, 0.3f, 0.3f)]
        [InlineData(0, 0f, 1f, 0.3f, 0.3f)]
        [InlineData(1000, 75f, 0.825f, 0.4375f, 0.325f)]
        [InlineData(4000, 300f, 0.3f, 0.85f, 0.4f)]
        [InlineData(9600, 300f, 0.3f, 0.85f, 0.4f)]
        public void ScoreGivesTheBallsHeightAndColour(int score, float y, float r, float g, float b)
        {
            Assert.Equal(y, AppManager.BallGraphYFromScore(score), 3);
            Color c = AppManager.ColourFromScore(score);
            Assert.Equal(new[] { r, g, b }, new[] { c.r, c.g, c.b }, new FloatClose());
        }

        class FloatClose : IEqualityComparer<float>
        {
            public bool Equals(float a, float b) => Math.Abs(a - b) < 0.001f;
            public int GetHashCode(float f) => 0;
        }

        /// <summary>Questionnaire, CRT, NBack, DSST, TMT: the order of the balls and the graph's lines.</summary>
        static int[] Scores(SessionStorage s) =>
            new[] { s.Questionaire.Score, s.CRT.CalculatedScore, s.NBack.CalculatedScore, s.DSST.CalculatedScore, s.TMT.CalculatedScore };

        static string Num(float f) => f.ToString("0.##", Inv);

        static string Hex(Color c) => "#" + string.Concat(new[] { c.r, c.g, c.b }.Select(f => ((int)Math.Round(f * 255)).ToString("X2")));
    }

    /// <summary>
    /// A user (patient code and report e-mail) with stored sessions and free-play CRT games, written
    /// in this process before a player starts on the folder, the way DataStorageScript writes them
    /// (its random results, through MasterStorage). Sessions: oldest first.
    /// </summary>
    sealed class StoredData : IDisposable
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "stored-" + Guid.NewGuid().ToString("N"));
        public List<SessionStorage> Sessions { get; }

        public StoredData(int sessions, int adHocCrt = 0, string patientCode = "P-042", string email = "doc@example.org")
        {
            // The engine's state in this process is shared by the tests that use it.
            lock (typeof(Engine))
            {
                Engine.Reset(Path);
                PlayerPrefs.SetInt("AcceptedT&Cs", 1);
                PlayerPrefs.SetInt("SelectedUser", 1);
                MasterStorage.NewInstance();
                MasterStorage.Instance.userData.patientCode = patientCode;
                MasterStorage.Instance.userData.physicianEmail = email;
                MasterStorage.Instance.SaveUserData();
                for (int i = 0; i < sessions; i++)
                    DataStorageScript.CreateNewSessionTestData();
                for (int i = 0; i < adHocCrt; i++)
                    MasterStorage.Instance.SaveAdHocGame(DataStorageScript.CreateRandomCRT());
                Sessions = MasterStorage.Instance.GetSessions(0, sessions);
            }
        }

        /// <summary>English, the user, the main menu's user button: the history on its single-session tab.</summary>
        public void OpenHistory(PlayerSession player)
        {
            player.Ok("click English");
            player.Ok("click User1/SelectBtn");
            MenuReady(player);
            player.Ok("click UserBtn");
            player.Ok("wait 0.5");
        }

        public void Dispose()
        {
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }
}
