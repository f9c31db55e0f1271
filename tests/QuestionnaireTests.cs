// Tests: the questionnaire scene.
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class QuestionnaireTests
    {
        [Fact]
        public void AnsweringFilesAnAdHocQuestionnaire()
        {
            // A returning user: SelectedUser is already set, which MasterStorage needs.
            string data = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
            // The test makes this folder and passes it with --data, so the player uses it and it
            // outlives the session, whose Dispose removes only its own unused folder; the stored
            // file can then be read after the player ends.
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{ \"SelectedUser\": 3 }");
            try
            {
                using (var player = new PlayerSession("--data", data, "--scene", "Questionnaire"))
                {
                    player.Ok("click CanvasSTD/IntroButton");
                    // The indices 0, 2, 4, 1, 3 give the ids and the score checked below: each
                    // expected score is 800 minus 200 times the index, e.g. Answer4 gives 0 and
                    // Answer1 gives 600.
                    foreach (int answer in new[] { 0, 2, 4, 1, 3 })
                        player.Ok("click CanvasSTD/Answer" + answer);
                    // After the fifth question the answers are hidden: a click is refused.
                    Assert.StartsWith("error: ", player.Send("click CanvasSTD/Answer0").Last());
                    player.Ok("click CanvasSTD/OutroButton");
                    Assert.Contains("scene Questionnaire", player.Ok("screen"));
                    // The player must have exited, with code 0, before its stored file is read
                    // below.
                    Assert.Equal(0, player.Quit());
                }

                // The folder "3" is the SelectedUser written into PlayerPrefs.json before the
                // start.
                var stored = AbstractStorage.Load<QuestionaireStorage>(Path.Combine(data, "3", "QUESTIONAIRE", "_adhoc_0.thinc"));
                Assert.Equal(new[] { 1, 2, 3, 4, 5 }, stored.Trials.Select(t => t.TrialNumber));
                Assert.Equal("Never Sometimes VeryOften Rarely Often", string.Join(" ", stored.Trials.Select(t => t.Id)));
                Assert.Equal(800 + 400 + 0 + 600 + 200, stored.Score);
                Assert.True(stored.TimeCompleted >= stored.TimeStarted);
            }
            finally
            {
                Directory.Delete(data, true);
            }
        }
    }
}
