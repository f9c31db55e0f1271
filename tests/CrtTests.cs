// Tests: free play of the CRT (Spotter) game: instructions, tutorial, the game, the results, the saved result.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using static Tests.PlayerSession;

namespace Tests
{
    public class CrtTests
    {
        /// <summary>A new user with details (user 1) picks the CRT game on the main menu.</summary>
        static PlayerSession StartCrt()
        {
            var player = new PlayerSession();
            NewUserOnMainMenu(player);
            player.Ok("click GameButtons/CRT");
            player.Ok("wait 0.05");
            return player;
        }

        /// <summary>The arrow on screen ("Left" or "Right"), waited for in steps of 0.05 s; null if none comes.</summary>
        internal static string WaitArrow(PlayerSession player)
        {
            for (int i = 0; i < 120; i++)
            {
                string line = player.Ok("screen").FirstOrDefault(l => l.StartsWith("object CRTGame/Pointing"));
                if (line != null)
                    return line.Contains("PointingLeft ") ? "Left" : "Right";
                player.Ok("wait 0.05");
            }
            return null;
        }

        /// <summary>Through the tutorial's three pages to the game; returns the second page's screen.</summary>
        static List<string> Tutorial(PlayerSession player)
        {
            player.Ok("click InstructionsButton");
            player.Ok("click TutorialCRT/NextButton");
            List<string> rule = player.Ok("screen");
            for (int i = 0; i < 2; i++)
                player.Ok("click TutorialCRT/NextButton");
            player.Ok("wait 0.05");    // the game scene starts
            return rule;
        }

        [Fact]
        public void FreePlayFromTheMenuToTheResults()
        {
            using (PlayerSession player = StartCrt())
            {
                // A first play: only the instructions lead on, through the tutorial's pages.
                var splash = player.Ok("screen");
                Assert.Contains("scene InstructionsScene", splash);
                Assert.Contains("text CanvasSTD/SplashCRT/GameName \"Spotter\"", splash);
                Assert.Contains("button CanvasSTD/SplashCRT/InstructionsButton \"Tutorial\"", splash);
                Assert.DoesNotContain(splash, l => l.Contains("PlayButton"));
                // The rule the game scores: the way the arrow points, on either side.
                Assert.Contains("text CanvasSTD/TutorialCRT/Page2/CRT2KBM \"Press the arrow key for the way the arrow points, whichever side it appears on.\"", Tutorial(player));
                Assert.Contains("scene CRT", player.Ok("screen"));

                // 40 right answers, the fifth by a tap on the button: the game ends after the 40th.
                for (int trial = 1; trial <= 40; trial++)
                {
                    string arrow = WaitArrow(player);
                    Assert.NotNull(arrow);
                    player.Ok("wait 0.25");
                    player.Ok(trial == 5 ? "tap Button" + arrow : "key " + arrow + "Arrow");
                }
                player.Ok("wait 8");
                var results = player.Ok("screen");
                Assert.Contains("scene Results", results);

                var stored = AbstractStorage.Load<CRTStorage>(Path.Combine(player.DataPath, "1", "CRT", "_adhoc_0.thinc"));
                Assert.Equal(Enumerable.Range(1, 40), stored.Trials.Select(t => t.TrialNumber));
                Assert.All(stored.Trials, t => Assert.Equal(CRTStorage.ErrorId.None, t.ErrorType));
                // Answered by the way the arrow points, also where it showed on the other side.
                Assert.Contains(stored.Trials, t => t.ImperativeSignal != t.ImperativeSignalPosition);
                Assert.Equal(AppManager.InputTypes.Mouse, stored.Trials[4].inputType);
                Assert.Equal(AppManager.InputTypes.Keyboard, stored.Trials[5].inputType);
                Assert.Contains(results, l => l == "text CanvasSTD/TotalScore \"Index " + stored.CalculatedScore + "\"");
                Assert.Contains("text CanvasSTD/Statistic0/Value \"" + stored.CalculatedQuickestResponseInMillisecs + "\"", results);

                // Replay: the splash now offers Play; Quit leaves for the menu.
                player.Ok("click ReplayButton");
                player.Ok("wait 0.05");
                splash = player.Ok("screen");
                Assert.Contains("button CanvasSTD/SplashCRT/PlayButton \"Ready to Play\"", splash);
                player.Ok("click SplashCRT/QuitButton");
                Assert.Contains("scene MenuScene", player.Ok("screen"));
                Assert.Equal(0, player.Quit());
            }
        }

        [Fact]
        public void AnticipationWrongButtonTimeoutAndTheTwoMinuteEnd()
        {
            using (PlayerSession player = StartCrt())
            {
                Tutorial(player);
                player.Ok("key " + WaitArrow(player) + "Arrow");        // 1: too fast to be a response
                player.Ok("wait 0.1");
                player.Ok("key LeftArrow");                             // 2: before the arrow
                string arrow = WaitArrow(player);
                player.Ok("wait 0.3");
                player.Ok(arrow == "Left" ? "key RightArrow" : "key LeftArrow");   // 3: the other arrow
                WaitArrow(player);
                player.Ok("wait 2.1");                                  // 4: no answer
                arrow = WaitArrow(player);
                player.Ok("wait 0.3");
                player.Ok("tap Button" + arrow);                        // 5: right, by the mouse
                player.Ok("wait 125");                                  // the rest time out
                var results = player.Ok("screen");
                Assert.Contains("scene Results", results);

                var stored = AbstractStorage.Load<CRTStorage>(Path.Combine(player.DataPath, "1", "CRT", "_adhoc_0.thinc"));
                var t = stored.Trials;
                Assert.Equal(CRTStorage.ErrorId.Anticipation, t[0].ErrorType);
                Assert.Equal(CRTStorage.ErrorId.Anticipation, t[1].ErrorType);
                Assert.Equal(CRTStorage.CRTTestArrowDirection.Left, t[1].Response);
                Assert.Equal(CRTStorage.ErrorId.WrongButtonPress, t[2].ErrorType);
                Assert.NotEqual(t[2].ImperativeSignal, t[2].Response);
                Assert.Equal(CRTStorage.ErrorId.Timeout, t[3].ErrorType);
                Assert.Equal(AppManager.InputTypes.None, t[3].inputType);
                Assert.Equal(CRTStorage.ErrorId.None, t[4].ErrorType);
                Assert.Equal(AppManager.InputTypes.Mouse, t[4].inputType);
                Assert.All(t.Skip(5), x => Assert.Equal(CRTStorage.ErrorId.Timeout, x.ErrorType));

                // Two minutes of play: fewer than 40 trials, whose waits and answer times add up to 120 s.
                Assert.InRange(t.Count, 20, 39);
                double seconds = t.Sum(x => x.InterStimulusIntervalFromPreviousToThisInMilisecs + x.LatencyInMilisecs + 100) / 1000.0;
                Assert.InRange(seconds, 119, 121);

                // Ten errors or more: no index.
                Assert.Equal(-1, stored.CalculatedScore);
                Assert.Contains("text CanvasSTD/TotalScore \"Index -1\"", results);
                player.Ok("click OKButton");
                Assert.Contains("scene MenuScene", player.Ok("screen"));
                Assert.Equal(0, player.Quit());
            }
        }
    }
}
