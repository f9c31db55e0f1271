// Tests: the NBack (Symbol Check) game, its tutorial and its result.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Tests.PlayerSession;

namespace Tests
{
    public class NBackTests
    {
        static readonly string[] Keys = { "A", "S", "D", "F", "G" };
        const string Glyphs = "12356";

        /// <summary>The glyph of the probed node: the node where the timer is.</summary>
        static string Probed(PlayerSession player)
        {
            var screen = player.Ok("screen");
            string timer = screen.First(l => l.StartsWith("object refDisplayTimer ")).Split(new[] { " pos=" }, StringSplitOptions.None)[1];
            return screen.Select(l => Regex.Match(l, @"^object TBTGame/(\d) pos=(.*)$"))
                .First(m => m.Success && m.Groups[2].Value == timer).Groups[1].Value;
        }

        static string Key(string glyph) => Keys[Glyphs.IndexOf(glyph)];

        static string Other(string glyph) => Glyphs.First(g => g.ToString() != glyph).ToString();

        /// <summary>A new user (1) in that language picks NBack on the main menu and opens the tutorial.</summary>
        static PlayerSession StartTutorial(string language)
        {
            var player = new PlayerSession();
            NewUserOnMainMenu(player, language);
            player.Ok("click GameButtons/NBack");
            player.Ok("click SplashNBack/InstructionsButton");
            return player;
        }

        [Fact]
        public void FreePlayFromTheMenuToTheResults()
        {
            using (PlayerSession player = StartTutorial("English"))
            {
                for (int page = 1; page <= 5; page++)
                {
                    var screen = player.Ok("screen");
                    Assert.Contains(screen, l => l.StartsWith("text CanvasSTD/TutorialNBack/Page" + page + "/TBT" + page));
                    Assert.DoesNotContain(screen, l => l.Contains("HungarianExtra"));
                    player.Ok("click TutorialNBack/NextButton");
                }
                player.Ok("wait 3");
                Assert.Contains("scene NBack", player.Ok("screen"));

                // Practice right, then three recorded trials wrong and the rest right, one by a tap.
                for (int i = 0; i < 46; i++)
                {
                    string glyph = Probed(player);
                    player.Ok(i >= 6 && i < 9 ? "key " + Key(Other(glyph)) : i == 20 ? "tap Buttons/" + glyph : "key " + Key(glyph));
                    player.Ok("wait 0.3");
                }
                player.Ok("wait 12");
                var results = player.Ok("screen");
                var stored = AbstractStorage.Load<NBackStorage>(Path.Combine(player.DataPath, "1", "NBACK", "_adhoc_0.thinc"));
                Assert.Equal(37, stored.StoredCorrectResponses);
                Assert.Contains("text CanvasSTD/TotalScore \"Index " + ((37 - 28) * 167 + 2000) + "\"", results);

                // Replay: the splash now offers Play, which starts the game again.
                player.Ok("click ReplayButton");
                player.Ok("click SplashNBack/PlayButton");
                Assert.Contains("scene NBack", player.Ok("screen"));
            }
        }

        /// <summary>The tutorial keeps its extra rect in Hungarian only (and drops it in English, above).</summary>
        [Fact]
        public void HungarianTutorialKeepsItsExtraRect()
        {
            using (PlayerSession player = StartTutorial("Hungarian"))
            {
                for (int page = 1; page < 5; page++)
                    player.Ok("click TutorialNBack/NextButton");
                Assert.Contains("text CanvasSTD/TutorialNBack/Page5/HungarianExtra \"\"", player.Ok("screen"));
            }
        }

        /// <summary>
        /// Six practice trials answered wrong, then forty recorded ones: right by key, wrong, right by
        /// tap, a timeout, the rest right. Only the recorded ones are stored, each as answered, and the
        /// game ends after the last of them.
        /// </summary>
        [Fact]
        public void OnlyRecordedTrialsAreStoredAsAnswered()
        {
            // A returning user: SelectedUser is already set, which MasterStorage needs.
            string data = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{ \"SelectedUser\": 2 }");
            try
            {
                string sequence;
                using (var player = new PlayerSession("--data", data, "--scene", "NBack"))
                {
                    player.Ok("wait 3");
                    sequence = player.Output.Select(l => Regex.Match(l, @"Sequence: (\d+)")).First(m => m.Success).Groups[1].Value;
                    for (int i = 0; i < 46; i++)
                    {
                        string glyph = Probed(player);
                        Assert.Equal(sequence[i].ToString(), glyph);
                        if (i < 6 || i == 7)
                            player.Ok("key " + Key(Other(glyph)));
                        else if (i == 8)
                            player.Ok("tap Buttons/" + glyph);
                        else if (i == 9)
                            player.Ok("wait 2.1");
                        else
                            player.Ok("key " + Key(glyph));
                        player.Ok("wait 0.3");
                    }
                    player.Ok("wait 6");
                    Assert.Contains("scene Results", player.Ok("screen"));
                }

                var stored = AbstractStorage.Load<NBackStorage>(Path.Combine(data, "2", "NBACK", "_adhoc_0.thinc"));
                Assert.Equal(sequence.Substring(6, 40), string.Concat(stored.Trials.Select(t => t.Stimulus)));
                var t0 = stored.Trials[0];
                Assert.Equal(new object[] { t0.Stimulus, AppManager.InputTypes.Keyboard }, new object[] { t0.Response, t0.inputType });
                var t1 = stored.Trials[1];
                Assert.Equal(new object[] { Other(t1.Stimulus), AppManager.InputTypes.Keyboard }, new object[] { t1.Response, t1.inputType });
                var t2 = stored.Trials[2];
                Assert.Equal(new object[] { t2.Stimulus, AppManager.InputTypes.Mouse }, new object[] { t2.Response, t2.inputType });
                var t3 = stored.Trials[3];
                Assert.Equal(new object[] { null, AppManager.InputTypes.None }, new object[] { t3.Response, t3.inputType });
                Assert.InRange(t3.LatencyInMilisecs, 2000, 2050);
                Assert.All(stored.Trials.Where(t => t != t3), t => Assert.InRange(t.LatencyInMilisecs, 1, 1999));
                Assert.Equal(new[] { 38, 2, 1, 36 }, new[] { stored.StoredCorrectResponses, stored.StoredIncorrectResponses, stored.StoredTimeouts, stored.StoredBestStreak });
                Assert.Equal((38 - 28) * 167 + 2000, stored.CalculatedScore);
                Assert.True(stored.TimeCompleted > stored.TimeStarted);
            }
            finally
            {
                Directory.Delete(data, true);
            }
        }
    }
}
