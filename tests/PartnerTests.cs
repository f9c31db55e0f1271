// Tests: the partner variant's session and the submission of its results to the server replacement.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using static Tests.PlayerSession;

namespace Tests
{
    public class PartnerTests
    {
        static readonly string[] Answers = { "Answer1", "Answer3", "Answer0", "Answer4", "Answer2" };

        static string[] Tests(string dir) =>
            File.ReadAllLines(Path.Combine(dir, "partner.jsonl")).Select(l => (string)JObject.Parse(l)["test"]).ToArray();

        /// <summary>
        /// From the begin test button (the partner's intro, the research platform's begin test
        /// screen): the questionnaire, then each game through its instructions; the games
        /// but TMT run out their time, TMT is dragged node to node. Ends on the stage 5 panel.
        /// The first wrongCrtAnswers CRT arrows are answered the wrong way.
        /// </summary>
        internal static void PlaySession(PlayerSession player, int wrongCrtAnswers = 0)
        {
            player.Ok("click BeginTestButton");
            WaitFor(player, "Questionnaire");
            player.Ok("click IntroButton");
            foreach (string answer in Answers)
                player.Ok("click " + answer);
            player.Ok("click OutroButton");
            foreach (string game in new[] { "CRT", "NBack", "DSST", "TMT" })
            {
                WaitFor(player, "InstructionsScene");
                player.Ok("click InstructionsButton");
                while (Scene(player) == "scene InstructionsScene")
                    player.Ok("click NextButton");
                Assert.Equal("scene " + game, Scene(player));
                for (int i = 0; game == "CRT" && i < wrongCrtAnswers; i++)
                {
                    string arrow = CrtTests.WaitArrow(player);
                    player.Ok("wait 0.25");
                    player.Ok(arrow == "Left" ? "key RightArrow" : "key LeftArrow");
                }
            }
            string[] nodes = null, previous;
            do
            {
                previous = nodes;
                player.Ok("wait 0.5");
                nodes = player.Ok("screen").Where(l => l.StartsWith("object NodeSequence/")).ToArray();
            }
            while (nodes.Length != 18 || previous == null || !nodes.SequenceEqual(previous));
            player.Ok("drag " + string.Join(" ", nodes.Select(l => l.Split(' ')[1])));
            WaitFor(player, "InterGameScene");
            player.Ok("wait 1");
        }

        [Fact]
        public void ASessionSubmitsItsFiveTestsAndEnds()
        {
            using (var server = new ServerReplacement())
            {
                string dir = server.Dir;
                using (var player = new PlayerSession("--variant", "partner", "--partner-url", server.Url.TrimEnd('/')))
                {
                    PlaySession(player, 3);
                    var screen = WaitForLine(player, "text Canvas/InterGameScreen/SubmissionEnd \"Test completed!\\nThank you for participating.\"");
                    Assert.Contains("text Canvas/InterGameScreen/GameInfoPanel/Questionnaire/Result \"Completed\"", screen);
                    // The summary panel animates no test icon.
                    Assert.DoesNotContain(player.Output, l => l.Contains("tween dropped"));
                    Assert.Contains("button Canvas/InterGameScreen/EndButton \"End Test\"", screen);

                    JObject[] records = File.ReadAllLines(Path.Combine(dir, "partner.jsonl")).Select(JObject.Parse).ToArray();
                    Assert.Equal(new[] { "pdq", "crt", "tbt", "dss", "tmt" }, records.Select(r => (string)r["test"]));
                    JToken pdq = records[0]["body"];
                    // Answers 1, 3, 0, 4, 2 are Rarely, Often, Never, VeryOften, Sometimes (ids 2, 4, 1, 5, 3).
                    Assert.Equal(new[] { 2, 4, 1, 5, 3 }, Enumerable.Range(2, 5).Select(i => (int)pdq["weltatia_pdq500" + i]));
                    Assert.Equal(600 + 200 + 800 + 0 + 400, (int)pdq["weltatia_pdq5001"]);
                    string csv = (string)records[1]["body"]["weltatia_sg004"];
                    Assert.StartsWith("CRT,", csv);
                    Assert.Contains(",Timeout,", csv);
                    // The three wrong presses: the session's count and the quarters' incorrect responses.
                    JToken crt = records[1]["body"];
                    Assert.Equal(3, (int)crt["weltatia_s005"]);
                    Assert.Equal(3, new[] { 10, 15, 20, 25 }.Sum(k => (int)crt["weltatia_s0" + k]));

                    player.Ok("click EndButton");
                    Assert.Equal("scene AndMeIntro", Scene(player));
                    Assert.True(File.Exists(Path.Combine(player.DataPath, "0", "Sessions", " 0.thinc")));
                    Assert.Equal(5, Tests(dir).Length);
                }
            }
        }

        [Fact]
        public void RetrySendsOnlyTheFailedTests()
        {
            using (var server = new ServerReplacement())
            {
                string dir = server.Dir;
                server.Stop();
                using (var player = new PlayerSession("--variant", "partner", "--partner-url", server.Url.TrimEnd('/')))
                {
                    // No server: all five fail and the panel offers Retry.
                    PlaySession(player);
                    var screen = WaitForLine(player, "text Canvas/InterGameScreen/SubmissionEnd \"Results submission failed.\\nPlease check your internet connection and retry.\"");
                    Assert.Contains("button Canvas/InterGameScreen/EndButton \"Retry Submission\"", screen);

                    // The retry starts, then the server stops: a test fails and the retry waits until
                    // its 20 seconds (real time) are over.
                    server.Start();
                    player.Ok("click EndButton");
                    Assert.Contains("text Canvas/InterGameScreen/ResendingIndicator \"Resending\"", player.Ok("screen"));
                    server.Stop();
                    WaitForLine(player, "button Canvas/InterGameScreen/EndButton \"Retry Submission\"");

                    server.Start();
                    player.Ok("click EndButton");
                    WaitForLine(player, "button Canvas/InterGameScreen/EndButton \"End Test\"");
                    Assert.Equal(new[] { "pdq", "crt", "tbt", "dss", "tmt" }, Tests(dir));

                    player.Ok("click EndButton");
                    Assert.Equal("scene AndMeIntro", Scene(player));
                }
            }
        }
    }
}
