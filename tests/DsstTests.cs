// Tests: the DSST (Code Breaker) game and its tutorial.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Tests.PlayerSession;

namespace Tests
{
    public class DsstTests
    {
        /// <summary>
        /// Reads the item to code off the screen: the digit of the chain node at the marker, its symbol
        /// under that digit in the key, the button with that symbol, and the button's key (A to H from
        /// the left).
        /// </summary>
        static (string digit, string key, string button, string chain) Item(List<string> screen)
        {
            var objects = screen.Select(l => Regex.Match(l, @"^object (\S+) pos=\(([-\d.]+), ([-\d.]+)\)")).Where(m => m.Success)
                .Select(m => (path: m.Groups[1].Value, x: Float(m.Groups[2].Value), y: Float(m.Groups[3].Value))).ToList();
            var marker = objects.Single(o => o.path == "refUI/Marker");
            string digit = objects.Where(o => o.path.StartsWith("DSSGame/") && Math.Abs(o.y - marker.y) < 0.5)
                .OrderBy(o => Math.Abs(o.x - marker.x)).First().path.Substring(8);
            Func<string, List<string>> row = prefix => objects.Where(o => o.path.StartsWith(prefix)).OrderBy(o => o.x)
                .Select(o => o.path.Substring(prefix.Length)).ToList();
            string symbol = row("refCaption/")[int.Parse(digit) - 1];
            int button = row("refButtons/").IndexOf(symbol);
            return (digit, "ASDFGH"[button].ToString(), "refButtons/" + symbol, screen.Single(l => l.StartsWith("object DSSGame pos=")).Split(' ')[2]);
        }

        static float Float(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>
        /// A new user picks DSST on the main menu, goes through the tutorial's steps into the game,
        /// codes items by key and by a tap, presses two wrong buttons and waits for the end: the
        /// results show the index of the saved ad hoc record.
        /// </summary>
        [Fact]
        public void FreePlayFromTheMenuThroughTheTutorialToTheResults()
        {
            using (var player = new PlayerSession())
            {
                NewUserOnMainMenu(player);
                player.Ok("click GameButtons/DSST");
                player.Ok("click SplashDSST/InstructionsButton");
                for (int i = 0; i < 3; i++)
                    player.Ok("click TutorialDSST/Page1/NextStepButton");
                Assert.Contains("scene DSST", player.Ok("screen"));

                player.Ok("wait 4");
                for (int i = 0; i < 35; i++)
                {
                    var item = Item(player.Ok("screen"));
                    if (i == 1)
                        foreach (char wrong in "ASDFGH".Where(k => k.ToString() != item.key).Take(2))
                        {
                            player.Ok("key " + wrong);
                            player.Ok("wait 0.1");
                        }
                    player.Ok(i == 2 ? "tap " + item.button : "key " + item.key);
                    player.Ok("wait 1");
                }
                player.Ok("wait 120");
                var results = player.Ok("screen");

                var stored = AbstractStorage.Load<DSSTStorage>(Path.Combine(player.DataPath, "1", "DSST", "_adhoc_0.thinc"));
                Assert.Equal(35, stored.StoredorrectResponses);
                Assert.Equal(2, stored.Trials[1].Errors);
                Assert.Equal(AppManager.InputTypes.Mouse, stored.Trials[2].inputType);
                Assert.Contains("scene Results", results);
                Assert.Contains(results, l => l.StartsWith("text CanvasSTD/TotalScore ") && l.EndsWith(" " + (2000 - 33 * 50) + "\""));
                Assert.Contains("text CanvasSTD/Statistic1/Value \"35\"", results);
            }
        }

        /// <summary>
        /// In the game scene: a wrong button keeps the item open (the chain stays) and counts, a key
        /// outside A to H does nothing, the keys and a tap code items, and the game ends after 120 s
        /// into an ad hoc record holding every item, the open one too.
        /// </summary>
        [Fact]
        public void WrongAnswersKeyMapAndTheTwoMinuteEnd()
        {
            string data = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{ \"SelectedUser\": 1 }");
            try
            {
                using (var player = new PlayerSession("--data", data, "--scene", "DSST"))
                {
                    player.Ok("wait 4");    // the stepped intro
                    var item = Item(player.Ok("screen"));
                    string wrong = "ASDFGH".First(k => k.ToString() != item.key).ToString();
                    foreach (string key in new[] { wrong, "J", wrong })
                    {
                        player.Ok("key " + key);
                        player.Ok("wait 0.1");
                    }
                    player.Ok("wait 2");
                    Assert.Equal(item, Item(player.Ok("screen")));

                    for (int i = 0; i < 6; i++)
                    {
                        item = Item(player.Ok("screen"));
                        player.Ok(i == 3 ? "tap " + item.button : "key " + item.key);
                        player.Ok("wait 2.1");
                        Assert.NotEqual(item.chain, Item(player.Ok("screen")).chain);
                    }

                    player.Ok("wait 100");
                    Assert.Contains("scene DSST", player.Ok("screen"));
                    player.Ok("wait 6");
                    Assert.Contains("scene Results", player.Ok("screen"));
                }

                var stored = AbstractStorage.Load<DSSTStorage>(Path.Combine(data, "1", "DSST", "_adhoc_0.thinc"));
                Assert.Equal(7, stored.Trials.Count);
                Assert.Equal(new[] { 2, 0, 0, 0, 0, 0, 0 }, stored.Trials.Select(t => t.Errors));
                Assert.All(stored.Trials.Take(6), t => Assert.True(t.CompletionTimeInMilisecs > 0));
                Assert.Equal(0, stored.Trials[6].CompletionTimeInMilisecs);
                Assert.Equal(AppManager.InputTypes.Mouse, stored.Trials[3].inputType);
                Assert.Equal(AppManager.InputTypes.Keyboard, stored.Trials[4].inputType);
                Assert.Equal(6, stored.StoredorrectResponses);
                Assert.Equal(2, stored.StoredErrorCount);
            }
            finally
            {
                Directory.Delete(data, true);
            }
        }
    }
}
