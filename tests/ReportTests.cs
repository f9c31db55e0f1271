// Tests: the RTF reports and the CSV exports, where they are saved, and the rules of their text.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using static Tests.PlayerSession;

namespace Tests
{
    public class ReportTests
    {
        const string History = "MenuCanvasSTD/HistoryScreen/";
        const string Advanced = "MenuCanvasSTD/AdvancedDataScreen/";

        /// <summary>
        /// On Android each report lands in the data folder as RTF with the graph camera's picture
        /// (a 1024x512 PNG) on top: the single session shown, the seven sessions shown, all sessions
        /// (the detailed report) and one game's last seven results.
        /// </summary>
        [Fact]
        public void ReportsOfEachContextAreSavedInTheDataFolderOnAndroid()
        {
            using (var data = new StoredData(8, 3))
            using (var player = new PlayerSession("--data", data.Path, "--platform", "Android"))
            {
                data.OpenHistory(player);
                string report = Export(player, data, History + "ExportReportBtn");
                SessionStorage newest = data.Sessions[7];
                Assert.StartsWith(@"{\rtf1\ansi\ansicpg1250\deff0{\fonttbl\f0\fswiss Helvetica;}\f0\pard {\pict\pngblip\picw1024\pich512", report);
                byte[] png = Picture(report);
                Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0, 0, 0, 0x0D, 0x49, 0x48, 0x44, 0x52, 0, 0, 4, 0, 0, 0, 2, 0 },
                    png.Take(4).Concat(png.Skip(8).Take(16)));
                Assert.Contains("This report contains data for the session completed on " + newest.TimeStarted + "\\par", report);
                Assert.Contains("Patient Code: P-042\\par", report);
                Assert.Contains("CRT: " + newest.CRT.CalculatedScore + "  NBack: " + newest.NBack.CalculatedScore + "  DSST: "
                    + newest.DSST.CalculatedScore + "  TMT: " + newest.TMT.CalculatedScore + "\\par", report);

                player.Ok("click SevenSessionTabBtn");
                report = Export(player, data, History + "ExportReportBtn");
                Assert.Contains("This report contains data from 7 sessions, from " + data.Sessions[1].TimeStarted + " to " + newest.TimeStarted, report);
                Assert.Equal(7, Count(report, "Session dated "));

                report = Export(player, data, History + "DetailedReportBtn");
                Assert.Contains("This report contains data from 8 sessions", report);
                Assert.Equal(8, Count(report, "Session dated "));
                Assert.Contains("PDQ-5D Summary\\par\r\n During the past 7 days, how often did you...\\par\r\n Have trouble getting things organised?\\par\r\n Never in the past 7 days: 8\\par", report);

                player.Ok("click " + History + "AdvancedDataBtn");
                player.Ok("wait 0.5");
                player.Ok("click TMTTabBtn");
                report = Export(player, data, Advanced + "ExportReportBtn");
                Assert.Contains("This report contains data from 7 tests, from " + data.Sessions[1].TMT.TimeStarted, report);
                Assert.Equal(data.Sessions.Skip(1).Select(s => "Score: " + s.TMT.CalculatedScore),
                    report.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("Score: ")).Select(l => l.Replace("\\par", "")));
            }
        }

        /// <summary>The report the click asks for, read from the one RTF file in the data folder, which is then removed.</summary>
        static string Export(PlayerSession player, StoredData data, string button)
        {
            player.Ok("wait 0.5");
            player.Ok("click " + button);
            player.Ok("wait 1");
            string[] files = Directory.GetFiles(data.Path, "*.rtf");
            Assert.Single(files);
            Assert.Matches(@"_P-042_\d{4}-\d\d-\d\d_\d\d-\d\d-\d\d\.rtf$", files[0]);
            string report = File.ReadAllText(files[0]);
            File.Delete(files[0]);
            return report;
        }

        static byte[] Picture(string report)
        {
            int start = report.IndexOf(@"\hex ") + 5;
            string hex = report.Substring(start, report.IndexOf('}', start) - start);
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        static int Count(string text, string part) => (text.Length - text.Replace(part, "").Length) / part.Length;

        /// <summary>
        /// On Windows the save dialog asks where (answered as a user does, typing the path and
        /// Return): the seven sessions' CSV and the full CSV are moved there from the data folder,
        /// and the report is written there.
        /// </summary>
        [Fact]
        public void CsvAndReportGoWhereTheSaveDialogSays()
        {
            using (var data = new StoredData(8, 3))
            using (var player = UnderXvfb("--data", data.Path))
            {
                var answered = new HashSet<string>();
                string saved = Path.Combine(data.Path, "saved");
                Directory.CreateDirectory(saved);
                data.OpenHistory(player);
                player.Ok("click SevenSessionTabBtn");
                player.Ok("wait 1");

                List<string> rows = Rows(SaveThroughDialog(player, answered, "Save csv file", "click " + History + "ExportCSVBtn", Path.Combine(saved, "seven.csv")));
                Assert.Equal(7, rows.Count(r => r == "Session,Time Started,Time Completed,"));
                Assert.Empty(Directory.GetFiles(data.Path, "*.csv"));

                rows = Rows(SaveThroughDialog(player, answered, "Save csv file", "click " + History + "ExportCSVFullBtn", Path.Combine(saved, "full.csv")));
                Assert.Equal(new[] { 11, 8, 8, 8, 8 }, new[] { "CRT,", "NBack,", "DSST,", "TMT,", "Questionnaire," }.Select(g => rows.Count(r => r == g)));
                Assert.Equal(8, rows.Count(r => r == "0,Never,"));

                player.Ok("click " + History + "ExportReportBtn");
                string report = SaveThroughDialog(player, answered, "Save Report", "wait 1", Path.Combine(saved, "seven.rtf"));
                Assert.Contains("This report contains data from 7 sessions", report);
                Assert.Empty(Directory.GetFiles(data.Path, "*.rtf"));
            }
        }

        /// <summary>
        /// Runs the command, which opens the dialog of that title, types the path into the dialog
        /// and presses Return. The dialogs answered before are passed over: a closed dialog stays
        /// mapped until the next one runs the message loop. A failure tells the player's reply and
        /// its stderr.
        /// </summary>
        static string SaveThroughDialog(PlayerSession player, HashSet<string> answered, string title, string command, string path)
        {
            Task<List<string>> reply = Task.Run(() => player.Send(command));
            string window = "";
            var clock = Stopwatch.StartNew();
            // The command ends only once its dialog is answered: an end before shows there was none.
            while (window == "" && !reply.IsCompleted && clock.Elapsed < PlayerSession.Timeout)
            {
                window = XDo(player, "search --onlyvisible --name \"^" + title + "$\"").Split('\n').Select(w => w.Trim())
                    .FirstOrDefault(w => w != "" && !answered.Contains(w)) ?? "";
                if (window == "")
                    Thread.Sleep(100);
            }
            if (window == "")
                throw new Exception("no dialog '" + title + "' after '" + command + "'" + Reply(player, reply));
            answered.Add(window);
            XDo(player, "windowfocus --sync " + window);
            XDo(player, "key ctrl+a");
            XDo(player, "type --delay 10 " + path);
            XDo(player, "key Return");
            if (!reply.Wait(PlayerSession.Timeout) || reply.Result.Last() != "ok" || !File.Exists(path))
                throw new Exception("'" + command + "' did not save " + path + Reply(player, reply));
            return File.ReadAllText(path);
        }

        static string Reply(PlayerSession player, Task<List<string>> reply) =>
            "; the player's reply: " + (!reply.IsCompleted ? "none yet" : reply.IsFaulted ? reply.Exception.InnerException.Message : string.Join("\n", reply.Result)) + player.Errors();

        static string XDo(PlayerSession player, string arguments)
        {
            var start = new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            start.EnvironmentVariables["DISPLAY"] = player.Display;
            start.EnvironmentVariables["XAUTHORITY"] = player.XAuthority;
            using (Process p = Process.Start(start))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// The checks before a report or CSV: on Android a missing report e-mail stops it with the
        /// missing-details popup; with no sessions the not-enough-data popups stop the history's and
        /// a game's report and the CSV. Nothing is written.
        /// </summary>
        [Fact]
        public void ChecksStopAnExportWithoutDetailsOrData()
        {
            using (var data = new StoredData(0, 0, "P-042", ""))
            using (var player = new PlayerSession("--data", data.Path, "--platform", "Android"))
            {
                data.OpenHistory(player);
                player.Ok("click " + History + "ExportReportBtn");
                player.Ok("wait 1");
                Assert.Contains("text " + History + "UserDataPopup/Text \"Some details are missing. Please enter them in Settings:\\nReport e-mail\"", player.Ok("screen"));
                player.Ok("click " + History + "UserDataPopup/OKBtn");
                player.Ok("type ReportEmail doc@example.org");
                player.Ok("click SaveBtn");
                player.Ok("key Escape");
                MenuReady(player);
                player.Ok("click UserBtn");
                player.Ok("wait 0.5");

                string noData = "text " + History + "SessionDataPopup/Text \"There is not enough data for a report yet.\"";
                Assert.DoesNotContain(noData, player.Ok("screen"));
                foreach (string button in new[] { "ExportReportBtn", "ExportCSVBtn" })
                {
                    player.Ok("click " + History + button);
                    player.Ok("wait 1");
                    List<string> screen = player.Ok("screen");
                    Assert.Contains(noData, screen);
                    Assert.DoesNotContain(screen, l => l.StartsWith("text " + History + "UserDataPopup/"));
                    player.Ok("click " + History + "SessionDataPopup/OKBtn");
                    player.Ok("wait 1");
                    Assert.DoesNotContain(noData, player.Ok("screen"));
                }

                player.Ok("click " + History + "AdvancedDataBtn");
                player.Ok("wait 0.5");
                player.Ok("click " + Advanced + "ExportReportBtn");
                player.Ok("wait 1");
                Assert.Contains("text " + Advanced + "SessionDataPopup/Text \"There is not enough data for a report yet.\"", player.Ok("screen"));
                Assert.Empty(Directory.GetFiles(data.Path, "*.rtf").Concat(Directory.GetFiles(data.Path, "*.csv")));
            }
        }

        /// <summary>
        /// The CSV of each context: the patient's row; one session's five game blocks; the seven
        /// sessions of the page, each header row followed by its number and times; one game's every
        /// result (sessions and free play); every game's every result (full). Each game's block
        /// starts on a row of its own.
        /// </summary>
        [Fact]
        public void CsvHasTheRowsOfItsContext()
        {
            using (var data = new StoredData(8, 3))
            {
                lock (typeof(Engine))
                {
                    Engine.Reset(data.Path);
                    MasterStorage.NewInstance();
                    string[] games = { "CRT,", "NBack,", "DSST,", "TMT,", "Questionnaire," };

                    ReportGenerator.context = "SingleSession";
                    ReportGenerator.negativeIndex = 1;
                    List<string> rows = Rows(ReportGenerator.CreateCSV(false));
                    Assert.Equal("P-042,0,False,False,,,,", rows[2]);
                    Assert.Contains("Single," + data.Sessions[6].TimeStarted + "," + data.Sessions[6].TimeCompleted + ",", rows);
                    Assert.All(games, g => Assert.Equal(1, rows.Count(r => r == g)));

                    ReportGenerator.context = "SevenSession";
                    ReportGenerator.negativeIndex = 0;
                    rows = Rows(ReportGenerator.CreateCSV(false));
                    Assert.Equal(7, rows.Count(r => r == "Session,Time Started,Time Completed,"));
                    Assert.Equal(Enumerable.Range(0, 7).Select(i => i + "," + data.Sessions[i + 1].TimeStarted + "," + data.Sessions[i + 1].TimeCompleted + ","),
                        After(rows, "Session,Time Started,Time Completed,"));
                    Assert.All(games, g => Assert.Equal(7, rows.Count(r => r == g)));

                    ReportGenerator.context = "IndividualGameReport";
                    ReportGenerator.specificGame = AppManager.Games.TMT;
                    rows = Rows(ReportGenerator.CreateCSV(false));
                    Assert.Equal(new[] { 0, 0, 0, 8, 0 }, games.Select(g => rows.Count(r => r == g)));
                    Assert.Equal(data.Sessions.Select(s => s.TMT.CalculatedScore + "," + s.TMT.TimeStarted + "," + s.TMT.TimeCompleted + ","),
                        After(rows, "Score,TimeStarted,TimeCompleted,Platform Type,App Version,Language,").Select(r => string.Join(",", r.Split(',').Take(3)) + ","));

                    rows = Rows(ReportGenerator.CreateCSV(true));
                    Assert.Equal("P-042,0,False,False,,,,", rows[2]);
                    Assert.Equal(new[] { 11, 8, 8, 8, 8 }, games.Select(g => rows.Count(r => r == g)));
                }
            }
        }

        /// <summary>The rows that follow each row equal to the header.</summary>
        static IEnumerable<string> After(List<string> rows, string header) => rows.Where((r, i) => i > 0 && rows[i - 1] == header);

        static List<string> Rows(string csv) => csv.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).ToList();
    }
}
