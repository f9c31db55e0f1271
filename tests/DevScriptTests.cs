// Tests: the developers' scripts dropped into a scene with the player's add.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;
using static Tests.PlayerSession;

namespace Tests
{
    public class DevScriptTests
    {
        /// <summary>A new user with details (user 1) on the main menu.</summary>
        static PlayerSession NewUser()
        {
            var player = new PlayerSession();
            NewUserOnMainMenu(player);
            return player;
        }

        /// <summary>
        /// Single fails the test both when no screen line starts with the prefix and when more than
        /// one does, so each call also checks that the object is unique.
        /// </summary>
        static string Line(PlayerSession player, string start) => player.Ok("screen").Single(l => l.StartsWith(start));

        /// <summary>Runs the command, then waits (game and wall clock) until a line starts with that text; returns it.</summary>
        static string Until(PlayerSession player, string command, string start)
        {
            // Only output after this command is searched, so a matching line from an earlier
            // command can't end the wait early.
            int from = player.Output.Count;
            player.Ok(command);
            // At most 100 rounds: each sleeps 50 ms of wall clock and advances the game 0.1 s,
            // about 5 s real and 10 s game time in all, so work that runs outside the game clock
            // can finish too.
            for (int i = 0; i < 100 && !player.Output.Skip(from).Any(l => l.StartsWith(start)); i++)
            {
                Thread.Sleep(50);
                player.Ok("wait 0.1");
            }
            // First throws when the line never came, so a missing line fails here and nothing
            // returns null.
            return player.Output.Skip(from).First(l => l.StartsWith(start));
        }

        [Fact]
        public void TestAutoCompleteGameEndsAFreePlayCrtGame()
        {
            using (PlayerSession player = NewUser())
            {
                player.Ok("click GameButtons/CRT");
                player.Ok("wait 0.05");
                player.Ok("click InstructionsButton");
                for (int i = 0; i < 3; i++)
                    player.Ok("click TutorialCRT/NextButton");
                player.Ok("wait 0.05");
                Assert.Contains("scene CRT", player.Ok("screen"));
                // The three Next clicks have already taken the tutorial into the CRT scene, so the
                // script is added to a game in progress.
                player.Ok("add TestAutoCompleteGame");
                player.Ok("wait 0.9");
                // Still CRT after 0.9 s but Results by 1.1 s: the script ends the game within that
                // window.
                Assert.Contains("scene CRT", player.Ok("screen"));
                player.Ok("wait 0.2");
                Assert.Contains("scene Results", player.Ok("screen"));

                var stored = AbstractStorage.Load<CRTStorage>(Path.Combine(player.DataPath, "1", "CRT", "_adhoc_0.thinc"));
                // The script's ten trials are numbered 0 to 9, each answered in 10 ms, so the
                // shown statistic below must read 10.
                Assert.Equal(Enumerable.Range(0, 10), stored.Trials.Select(t => t.TrialNumber));
                Assert.All(stored.Trials, t => Assert.Equal(10, t.LatencyInMilisecs));
                player.Ok("wait 15");
                Assert.Contains("text CanvasSTD/Statistic1/Value \"10\"", player.Ok("screen"));

                // SpriteSwapper on the game's icon: one sprite a second, from the second one, wrapping.
                player.Ok("add SpriteSwapper GameIcon sprites=A,B,C");
                // One second after adding, the icon shows B, the second sprite.
                player.Ok("wait 1");
                Assert.EndsWith("sprite=B", Line(player, "image CanvasSTD/GameIcon "));
                // At 3 s the third step wraps C back to A.
                player.Ok("wait 2");
                Assert.EndsWith("sprite=A", Line(player, "image CanvasSTD/GameIcon "));
            }
        }

        [Fact]
        public void DataStorageScriptFillsTheHistory()
        {
            using (PlayerSession player = NewUser())
            {
                // The add command's output carries the script's log lines, checked against the
                // files it wrote.
                var log = player.Ok("add DataStorageScript");
                string user = Path.Combine(player.DataPath, "1");
                Assert.Equal(500, Directory.GetFiles(Path.Combine(user, "Sessions")).Length);
                Assert.Contains("log: totalSessions: 500", log);
                Assert.Contains("log: CRTGAMESCOUNT_both: " + Directory.GetFiles(Path.Combine(user, "CRT"), "_adhoc_*").Length, log);
                // 500 sessions times five games give 2500 ad hoc files; only the total is checked,
                // not each game's share.
                Assert.Equal(5 * 500, new[] { "CRT", "TMT", "DSST", "NBACK", "QUESTIONAIRE" }.Sum(g => Directory.GetFiles(Path.Combine(user, g), "_adhoc_*").Length));

                player.Ok("click UserBtn");
                player.Ok("wait 1");
                var history = player.Ok("screen");
                // With the history written, no tab of the user screen says there is no data.
                Assert.DoesNotContain(history, l => l.Contains("NoData"));
                Assert.Contains(history, l => l.StartsWith("image MenuCanvasSTD/HistoryScreen/SingleSessionTab/BallGraph/CRT "));

                // FixPopupButtonAlpha keeps the faded Next pager of the latest seven sessions visible.
                player.Ok("click SevenSessionTabBtn");
                player.Ok("wait 1");
                // The newest seven sessions are on show, so before the script runs no Next pager
                // is listed.
                Assert.DoesNotContain(player.Ok("screen"), l => l.Contains("PlusBtn"));
                player.Ok("add FixPopupButtonAlpha SevenSessionTab");
                player.Ok("wait 1");
                Assert.Contains(player.Ok("screen"), l => l.StartsWith("button MenuCanvasSTD/HistoryScreen/SevenSessionTab/Plus/PlusBtn "));
            }
        }

        /// <summary>The scripts that move or change their objects, in the DSST scene played on its own.</summary>
        [Fact]
        public void ObjectScriptsChangeTheirObjects()
        {
            // The DSST scene starts on its own, with no menu or user, so its objects serve as
            // targets for the scripts.
            using (var player = new PlayerSession("--scene", "DSST"))
            {
                player.Ok("add Basics cubeA=Digit1 cubeB=Digit2");
                player.Ok("wait 1");
                // StartsWith, because the line goes on past the position.
                Assert.StartsWith("object refCaptionBg/Digit1 pos=(-5.2, 6.2)", Line(player, "object refCaptionBg/Digit1 "));
                Assert.StartsWith("object refCaptionBg/Digit2 pos=(-3.92, 6.2)", Line(player, "object refCaptionBg/Digit2 "));

                player.Ok("add Sequences PerfTracker target=PerfTracker");
                player.Ok("wait 2");
                // Two seconds into the sequence the target is moved, turned and squashed; by eight
                // seconds it is back at the origin with unit scale.
                Assert.Equal("object PerfTracker pos=(4, 2) rot=(0, 135, 0) scale=(1, 0.2, 1)", Line(player, "object PerfTracker "));
                player.Ok("wait 6");
                Assert.Equal("object PerfTracker pos=(0, 0) rot=(0, 0, 0) scale=(1, 1, 1)", Line(player, "object PerfTracker "));

                player.Ok("add RotateMe magnitude=0,0,90");
                player.Ok("add FitQuadToCamera");
                player.Ok("add FitQuadToCameraLargest");
                player.Ok("add Distribute prefab=Digit6 refCamera=\"Main Camera\" debugText=PerfTracker elements=VWXYZ");
                player.Ok("add UiEvent");
                player.Ok("add DrawLine");
                player.Ok("wait 1");
                var screen = player.Ok("screen");
                Assert.Contains("object RotateMe pos=(0, 0) rot=(0, 0, 99) scale=(1, 1, 1)", screen);
                // 17.78 is 10 times 1280 / 720, the screen's aspect; the largest fit uses that
                // width for both sides.
                Assert.Contains("object FitQuadToCamera pos=(0, 0) rot=(0, 0, 0) scale=(17.78, 10, 0)", screen);
                Assert.Contains("object FitQuadToCameraLargest pos=(0, 0) rot=(0, 0, 0) scale=(17.78, 17.78, 0)", screen);
                // Five elements: five nodes, made once and spread over the width.
                Assert.Equal(new[] { "V pos=(-2.58, 0) text=\"V\"", "W pos=(-1.29, 0) text=\"W\"", "X pos=(0, 0) text=\"X\"",
                        "Y pos=(1.29, 0) text=\"Y\"", "Z pos=(2.58, 0) text=\"Z\"" },
                    screen.Where(l => l.StartsWith("object Distribute/")).Select(l => l.Substring("object Distribute/".Length)));
                // Every line the session printed is searched, so a script that threw in any frame
                // fails the test.
                Assert.DoesNotContain(player.Output, l => l.Contains("Exception"));
            }
        }

        /// <summary>DrawLine on the NBack scene's root canvas: a drag draws its line into the texture.</summary>
        [Fact]
        public void DrawLineDrawsTheDrag()
        {
            using (var player = new PlayerSession("--scene", "NBack"))
            {
                player.Ok("add DrawLine refDisplayTimer");
                // Before any drag the texture has nothing drawn.
                Assert.EndsWith(" drawn=0", Line(player, "object refDisplayTimer "));
                player.Ok("drag InputArea Buttons/3");
                // From (640, 468) straight down to (640, 144) on the 1280x720 screen.
                Assert.EndsWith(" drawn=325", Line(player, "object refDisplayTimer "));
            }
        }

        /// <summary>The Radar testers against the server replacement, in the research variant's menu.</summary>
        [Fact]
        public void RadarTestersRegisterAndSubmit()
        {
            using (var server = new ServerReplacement())
            {
                // A fresh folder named by a new Guid, so the player starts with no stored user and
                // no earlier registration.
                string data = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(data);
                // The prefs point the player at the server replacement's URL.
                File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), new JObject { ["RadarServerURL"] = server.Url }.ToString());
                using (var player = new PlayerSession("--variant", "research", "--data", data))
                {
                    // Each subject's element 0 is compared with the user id and element 1 is
                    // passed as the token.
                    string[] first = server.Subject(), second = server.Subject();
                    // The first tester registers by a QR code holding the token's URL, the second
                    // by the server URL and token.
                    Assert.Equal("log: Success, warnings:NONE", Until(player, "add RadarRegistrationTester qrCode=" + server.MetaTokenUrl(first[1]), "log: Success"));
                    Assert.Equal("log: Success, warnings:NONE", Until(player, "add RadarRegistrationTester2 serverURL=" + server.Url + " token=" + second[1], "log: Success"));

                    // The send tester's data is logged as JSON, so the wait ends on a line
                    // starting with a brace.
                    Until(player, "add RadarSendDataTester pdq.score=12 pdq.questionTwo=OFTEN", "log: {");
                    // The send uses the user of the last registration, the second subject.
                    Assert.Contains("log: \\nRadarPrefs.UserID:" + second[0], player.Output);
                    // Up to 10 s of game time for all five records to reach the server.
                    for (int i = 0; i < 100 && server.Records().Count < 5; i++)
                        player.Ok("wait 0.1");
                    JArray records = server.Records();
                    // The questionnaire record comes first and carries the two values the tester
                    // was given.
                    Assert.Equal(new[] { "thincit_pdq5", "thincit_code_breaker", "thincit_spotter", "thincit_trails", "thincit_symbol_check" },
                        records.Select(r => (string)r["topic"]));
                    Assert.All(records, r => Assert.Equal(second[0], (string)r["key"]["userId"]));
                    Assert.Equal(12, (int)records[0]["value"]["score"]);
                    Assert.Equal("OFTEN", (string)records[0]["value"]["questionTwo"]);

                    // A used token: the second tester logs the error.
                    Assert.Equal("log: ErrorCODE410", Until(player, "add RadarRegistrationTester2 serverURL=" + server.Url + " token=" + second[1], "log: Error"));
                }
                // The folder is removed only once the player has been disposed.
                Directory.Delete(data, true);
            }
        }
    }
}
