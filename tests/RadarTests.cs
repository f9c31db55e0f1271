// Tests: the research-platform variant (RadarMenu): login by QR code or by server and token, begin test, a session and its submission, against the server replacement on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using static Tests.PlayerSession;

namespace Tests
{
    /// <summary>
    /// Each test starts its own player in the research variant; most also start a ServerReplacement
    /// for it to log in to and submit to.
    /// </summary>
    public class RadarTests
    {
        /// <summary>The English text of a Strings key, as the player prints it.</summary>
        static string S(string key) =>
            File.ReadLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Strings.txt"))
                .First(l => l.StartsWith("English_" + key + "\t")).Split('\t')[1];

        /// <summary>
        /// A Dictionary passed as prefs becomes a JSON object of its keys, so the player starts
        /// with those PlayerPrefs already set.
        /// </summary>
        static string NewFolder(object prefs = null)
        {
            string data = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            if (prefs != null)
                File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), JObject.FromObject(prefs).ToString());
            return data;
        }

        /// <summary>
        /// The folder is given with --data, so it survives this session and a later session can
        /// start on the same data; the caller deletes it.
        /// </summary>
        static PlayerSession Research(string data) => new PlayerSession("--variant", "research", "--data", data);

        /// <summary>
        /// Reads the player's PlayerPrefs.json as it is at the time of the call.
        /// </summary>
        static JObject Prefs(string data) => JObject.Parse(File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")));

        /// <summary>A new user's first start: English, then the terms accepted.</summary>
        static void FirstStart(PlayerSession player)
        {
            player.Ok("click LanguageSelectScreen/English");
            player.Ok("click FirstLaunchTandCScreen/Button");
        }

        /// <summary>
        /// The trailing space makes this a prefix of that button's line only, whatever its label.
        /// </summary>
        const string BeginTestButton = "button MenuCanvas/RadarBeginTestScreen/BeginTestButton ";

        /// <summary>Holds the code up to the camera, starts the scan and waits for the line the answer shows.</summary>
        static List<string> Scan(PlayerSession player, string code, string shown)
        {
            // The scan command sets the code; the click starts the scan, and WaitForLine then
            // polls in real time, as the answer may come from the server.
            player.Ok("scan " + code);
            player.Ok("click StartScanButton");
            return WaitForLine(player, shown);
        }

        [Fact]
        public void FirstStartShowsLanguageThenTheResearchTermsThenQRLogin()
        {
            using (var player = new PlayerSession("--variant", "research"))
            {
                // On the very first screen only the language choice is checked.
                Assert.Contains(player.Ok("screen"), l => l.StartsWith("button MenuCanvas/LanguageSelectScreen/English "));
                player.Ok("click LanguageSelectScreen/English");
                Assert.Contains("text MenuCanvas/FirstLaunchTandCScreen/Terms \"" + S("RADARTerms") + "\"", player.Ok("screen"));
                player.Ok("click FirstLaunchTandCScreen/Button");
                Assert.Contains("button MenuCanvas/RadarQRLoginScreen/StartScanButton \"" + S("RADARStartScan") + "\"", player.Ok("screen"));
                // Accepting the terms stores the flag and selects user 0.
                JObject prefs = Prefs(player.DataPath);
                Assert.Equal(1, (int)prefs["AcceptedT&Cs"]);
                Assert.Equal(0, (int)prefs["SelectedUser"]);
            }
        }

        [Fact]
        public void QRLoginRegistersTheScannedCode()
        {
            using (var server = new ServerReplacement())
            using (var player = new PlayerSession("--variant", "research"))
            {
                // subject[0] is the id expected in RADAR:SubID; subject[1] is the token passed to
                // MetaTokenUrl or typed into Token.
                string[] subject = server.Subject();
                FirstStart(player);
                // The text login screen is only visited here; BackButton returns to the QR screen
                // for the scans below.
                player.Ok("click TextLoginButton");
                Assert.Contains("button MenuCanvas/RadarTextLoginScreen/LoginButton \"" + S("RADARStartLogin") + "\"", player.Ok("screen"));
                player.Ok("click BackButton");

                // A code that is not a server link is refused with a status and no login.
                Scan(player, "not-a-code", "text MenuCanvas/RadarQRLoginScreen/Status \"" + S("RADARInvalidQRCode") + "\"");

                // The label holds a line break, printed as the two characters backslash and n.
                Assert.Contains(BeginTestButton + "\"Begin\\nTest\"", Scan(player, server.MetaTokenUrl(subject[1]), BeginTestButton));
                JObject prefs = Prefs(player.DataPath);
                Assert.Equal(1, (int)prefs["RadarLoggedIn"]);
                Assert.Equal(subject[0], (string)prefs["RADAR:SubID"]);
                // The test expects the project id "P" from the ServerReplacement.
                Assert.Equal("P", (string)prefs["RADAR:ProjectId"]);
                Assert.Equal(server.Url, (string)prefs["RADAR:BaseURL"]);
                Assert.NotEmpty((string)prefs["RADAR:SourceID"]);
            }
        }

        [Fact]
        public void TextLoginRegistersServerAndToken()
        {
            using (var server = new ServerReplacement())
            using (var player = new PlayerSession("--variant", "research"))
            {
                string[] subject = server.Subject();
                FirstStart(player);
                player.Ok("click TextLoginButton");
                player.Ok("type Token " + subject[1]);

                // No server there: the request is retried for 10 seconds, then the connection message.
                player.Ok("type Server http://127.0.0.1:1/");
                // WaitForLine polls for up to Timeout of real time, enough for the retry period
                // before the message.
                player.Ok("click LoginButton");
                WaitForLine(player, "text MenuCanvas/RadarTextLoginScreen/Status \"" + S("RADARCheckConnection") + "\"");

                // The token typed before is kept; only the server changes.
                player.Ok("type Server " + server.Url);
                player.Ok("click LoginButton");
                WaitForLine(player, BeginTestButton);
                Assert.Equal(subject[0], (string)Prefs(player.DataPath)["RADAR:SubID"]);
            }
        }

        [Fact]
        public void BeginTestRefreshesTheTokenAndStartsTheSession()
        {
            using (var server = new ServerReplacement())
            using (var player = new PlayerSession("--variant", "research"))
            {
                FirstStart(player);
                Scan(player, server.MetaTokenUrl(server.Subject()[1]), BeginTestButton);
                // The refresh token stored by the login, compared at the end.
                string token = (string)Prefs(player.DataPath)["RADAR:RefreshToken"];

                // With the server stopped, Begin Test fails and shows the cannot-connect message.
                server.Stop();
                player.Ok("click BeginTestButton");
                WaitForLine(player, "text MenuCanvas/RadarBeginTestScreen/ErrorMessageBox/Message \"" + S("RADARCannotConnectToServer") + "\"");
                player.Ok("click GenericErrorButton");
                // GenericErrorButton closes the box and leaves the player on the begin-test
                // screen.
                Assert.DoesNotContain(player.Ok("screen"), l => l.Contains("ErrorMessageBox"));

                server.Start();
                player.Ok("click BeginTestButton");
                WaitForLine(player, "scene InterGameScene");
                // A successful Begin Test stores a new refresh token in place of the one from the
                // login.
                Assert.NotEqual(token, (string)Prefs(player.DataPath)["RADAR:RefreshToken"]);
            }
        }

        [Fact]
        public void ASessionIsSubmittedAsFiveRecords()
        {
            using (var server = new ServerReplacement())
            using (var player = new PlayerSession("--variant", "research"))
            {
                string[] subject = server.Subject();
                FirstStart(player);
                Scan(player, server.MetaTokenUrl(subject[1]), BeginTestButton);
                // Plays one session through PartnerTests.PlaySession, then EndButton starts the
                // submission.
                PartnerTests.PlaySession(player);
                player.Ok("click EndButton");

                // The submitted status is the string followed by a space and a check mark.
                List<string> screen = WaitForLine(player, "text MenuCanvas/RadarSubmitDataScreen/Status \"" + S("RADARDataSubmitted") + " ✔\"");
                Assert.Contains("text MenuCanvas/RadarSubmitDataScreen/Questionnaire \"" + S("RADARCompleted") + "\"", screen);
                // The session file is kept under user 0 with the name " 0.thinc", leading space
                // included.
                Assert.True(File.Exists(Path.Combine(player.DataPath, "0", "Sessions", " 0.thinc")));
                JObject prefs = Prefs(player.DataPath);
                Assert.Equal(1, (int)prefs["RadarSentSessionsCount"]);

                // One record per topic, in the order the server received them.
                JArray records = server.Records();
                Assert.Equal(new[] { "thincit_pdq5", "thincit_code_breaker", "thincit_spotter", "thincit_trails", "thincit_symbol_check" },
                    records.Select(r => (string)r["topic"]));
                foreach (JToken record in records)
                {
                    Assert.Equal(subject[0], (string)record["key"]["userId"]);
                    Assert.Equal((string)prefs["RADAR:SourceID"], (string)record["key"]["sourceId"]);
                    // The project id is nested under a "string" field in the record's key.
                    Assert.Equal("P", (string)record["key"]["projectId"]["string"]);
                }
                // The first record (thincit_pdq5) holds the five questionnaire answers as
                // upper-case words.
                Assert.Equal(new[] { "RARELY", "OFTEN", "NEVER", "VERYOFTEN", "SOMETIMES" },
                    new[] { "One", "Two", "Three", "Four", "Five" }.Select(n => (string)records[0]["value"]["question" + n]));

                player.Ok("click FinishButton");
                Assert.Contains(player.Ok("screen"), l => l.StartsWith("text MenuCanvas/RadarBeginTestScreen/LastSubmission \"" + S("RADARLastResultsSubmittedAt") + " "));
            }
        }

        /// <summary>
        /// One subject on three devices: a JSON code with a refresh token goes to the configured
        /// server, and its source already registered (409) is reused; the first device's refresh
        /// token, rotated by that, is refused (401) and its OK wipes the data; the used meta-token
        /// answers 410.
        /// </summary>
        [Fact]
        public void RegistrationRules409And401And410()
        {
            using (var server = new ServerReplacement())
            {
                string[] subject = server.Subject();
                string first = NewFolder(), second = NewFolder(new Dictionary<string, string> { { "RadarServerURL", server.Url } });
                try
                {
                    // First device: a meta-token login; the prefs are read after the session has
                    // ended.
                    using (var player = Research(first))
                    {
                        FirstStart(player);
                        Scan(player, server.MetaTokenUrl(subject[1]), BeginTestButton);
                    }
                    JObject prefs = Prefs(first);

                    using (var player = Research(second))
                    {
                        FirstStart(player);
                        // Second device: the first device's refresh token as a JSON code; the
                        // server is the configured RadarServerURL, and the source already
                        // registered is reused.
                        Scan(player, "{\"refreshToken\":\"" + prefs["RADAR:RefreshToken"] + "\"}",
                            "text MenuCanvas/RadarBeginTestScreen/LastSubmission \"" + S("RADARReRegistered") + "\"");
                        Assert.Equal((string)prefs["RADAR:SourceID"], (string)Prefs(second)["RADAR:SourceID"]);
                        // The base URL stays empty here, where the login did not come from a
                        // server link.
                        Assert.Equal("", (string)Prefs(second)["RADAR:BaseURL"]);
                    }

                    // The first device again, on its own folder: only the language is chosen, as
                    // its terms were accepted before.
                    using (var player = Research(first))
                    {
                        player.Ok("click LanguageSelectScreen/English");
                        // Its refresh token was rotated by the second device's login, so the
                        // server refuses it.
                        player.Ok("click BeginTestButton");
                        WaitForLine(player, "text MenuCanvas/RadarBeginTestScreen/ErrorMessageBox/Message \"" + S("RADARResultsNotSubmittedQR") + "\"");
                        player.Ok("click RefreshErrorButton");
                        WaitForLine(player, "button MenuCanvas/RadarQRLoginScreen/StartScanButton ");
                        // After RefreshErrorButton every pref but SelectedUser is gone.
                        Assert.Equal(new[] { "SelectedUser" }, Prefs(first).Properties().Select(p => p.Name));

                        // The meta-token was already used by the first login, so the server
                        // answers with the 410 message.
                        Scan(player, server.MetaTokenUrl(subject[1]), "text MenuCanvas/RadarQRLoginScreen/Status \"" + S("RADARCode410") + "\"");
                    }
                }
                finally
                {
                    // Both folders were given with --data, so the sessions leave them and the test
                    // deletes them.
                    Directory.Delete(first, true);
                    Directory.Delete(second, true);
                }
            }
        }

        [Fact]
        public void RetryResendsOnlyTheFailedParts()
        {
            using (var server = new ServerReplacement())
            using (var player = new PlayerSession("--variant", "research"))
            {
                FirstStart(player);
                Scan(player, server.MetaTokenUrl(server.Subject()[1]), BeginTestButton);
                PartnerTests.PlaySession(player);

                // The topics go out one after another: the server stops once it has kept at least one
                // (those already on their way may be kept too).
                player.Ok("click EndButton");
                // Steps a frame at a time until the server holds at least one record, for at most
                // Timeout of real time.
                var clock = System.Diagnostics.Stopwatch.StartNew();
                while (server.Records().Count == 0 && clock.Elapsed < PlayerSession.Timeout)
                    player.Ok("wait 0.0166");
                // Stopping here makes the rest of the topics fail, so the screen shows the
                // connection failure.
                server.Stop();
                WaitForLine(player, "text MenuCanvas/RadarSubmitDataScreen/Status \"" + S("RADARResultsNotSubmittedConnection") + "\"");

                // The flags mark exactly the topics that the server holds, and some are not there.
                server.Start();
                string[] topics = { "thincit_pdq5", "thincit_code_breaker", "thincit_spotter", "thincit_trails", "thincit_symbol_check" };
                string[] kept = server.Records().Select(r => (string)r["topic"]).ToArray();
                // At least one topic arrived and at least one did not, so the retry has something
                // to send.
                Assert.InRange(kept.Length, 1, topics.Length - 1);
                JObject prefs = Prefs(player.DataPath);
                // The flags pair with the topics by position (qOK with thincit_pdq5, dsstOK with
                // thincit_code_breaker, and so on); e.g. if only the first two were kept, the
                // flags read 1, 1, 0, 0, 0.
                Assert.Equal(topics.Select(t => kept.Contains(t) ? 1 : 0), new[] { "qOK", "dsstOK", "crtOK", "tmtOK", "nbackOK" }.Select(k => (int)prefs[k]));

                // Retry sends the others, each once.
                player.Ok("click RetryButton");
                WaitForLine(player, "text MenuCanvas/RadarSubmitDataScreen/Status \"" + S("RADARDataSubmitted") + " ✔\"");
                // After the retry the server holds the kept topics in their order, then the
                // missing ones in topic order, and none twice.
                Assert.Equal(kept.Concat(topics.Except(kept)), server.Records().Select(r => (string)r["topic"]));
            }
        }
    }
}
