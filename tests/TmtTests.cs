// Tests: the TMT (Trails) game, played by dragging from node to node.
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
    public class TmtTests
    {
        class Node
        {
            public string Path, Label;
            public float X, Y;
        }

        /// <summary>The game's nodes as the screen shows them, in the order of the trail.</summary>
        static List<Node> Nodes(List<string> screen)
        {
            var nodes = new List<Node>();
            foreach (string line in screen)
            {
                // Only lines of the form object NodeSequence/path pos=(x, y) text="label" become
                // nodes, kept in screen order. Coordinates are parsed with the invariant culture
                // so the dot is read as the decimal separator under any locale.
                Match m = Regex.Match(line, "^object (NodeSequence/\\S+) pos=\\(([-\\d.]+), ([-\\d.]+)\\) text=\"(.*)\"$");
                if (m.Success)
                    nodes.Add(new Node
                    {
                        Path = m.Groups[1].Value, Label = m.Groups[4].Value,
                        X = float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture),
                        Y = float.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture),
                    });
            }
            return nodes;
        }

        static string Drag(IEnumerable<Node> nodes) => "drag " + string.Join(" ", nodes.Select(n => n.Path));

        /// <summary>Distance from p to the segment a–b.</summary>
        static double Clearance(Node p, Node a, Node b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y;
            // The projection of p onto a–b is clamped to 0..1, so past either end the nearest
            // endpoint counts. For a=(0,0), b=(2,0) and p=(1,1), t is 0.5 and the distance is 1;
            // for p=(3,0), t is 1 and the distance is 1.
            double t = Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / (dx * dx + dy * dy)));
            return Math.Sqrt(Math.Pow(a.X + t * dx - p.X, 2) + Math.Pow(a.Y + t * dy - p.Y, 2));
        }

        /// <summary>
        /// Plays the whole trail: lifts at the third node, slides from the fifth node onto a wrong
        /// one, and each time starts again from the node last reached.
        /// </summary>
        static void Play(PlayerSession player, List<Node> nodes, Action beforeTheEnd = null)
        {
            Node from = nodes[4];
            // The wrong node can be any node except those at indices 3, 4 and 5, provided its
            // straight segment from node 4 passes more than 1 unit from every other node, so the
            // slide touches nothing on the way. The nearest such node is chosen, and First throws
            // if none qualifies.
            Node wrong = nodes.Where((n, i) => i != 3 && i != 4 && i != 5)
                .Where(w => nodes.All(n => n == w || n == from || Clearance(n, from, w) > 1))
                .OrderBy(w => Math.Pow(w.X - from.X, 2) + Math.Pow(w.Y - from.Y, 2)).First();

            // The first drag lifts at node 2. The second starts again there, passes nodes 3 and 4,
            // and slides onto the wrong node. The last starts from node 4. This gives a lost
            // contact at index 2 and a wrong node at index 4 in the saved trials.
            player.Ok(Drag(nodes.Take(3)));
            player.Ok(Drag(nodes.Skip(2).Take(3).Concat(new[] { wrong })));
            // The hook runs while the last node is still unreached.
            beforeTheEnd?.Invoke();
            player.Ok(Drag(nodes.Skip(4)));
        }

        [Fact]
        public void FreePlayInKoreanFromTheMenuToTheResults()
        {
            using (var player = new PlayerSession())
            {
                // A new user: Korean, the terms, a new profile, then the TMT game button.
                NewUserOnMainMenu(player, "Korean");
                player.Ok("click GameButtons/TMT");
                // The splash for this new user offers no play button, only the instructions.
                Assert.DoesNotContain(player.Ok("screen"), l => l.Contains("SplashTMT/PlayButton"));
                player.Ok("click SplashTMT/InstructionsButton");
                Assert.Contains("text CanvasSTD/TutorialTMT/Page1/Trail/B \"나\"", player.Ok("screen"));
                for (int i = 0; i < 5; i++)
                    player.Ok("click TutorialTMT/NextButton");

                player.Ok("wait 2");
                List<Node> nodes = Nodes(player.Ok("screen"));
                // 18 labels, Korean letters alternating with digits, give the 17 links saved as
                // trials.
                Assert.Equal("가1나2다3라4마5바6사7아8자9", string.Concat(nodes.Select(n => n.Label)));
                Play(player, nodes);
                player.Ok("wait 10");    // the outro, then the results count up for 6 s
                List<string> results = player.Ok("screen");
                Assert.Contains("scene Results", results);
                // The 2 shown here matches the two errors, one lift and one wrong node, summed
                // below.
                Assert.Contains("text CanvasSTD/Statistic1/Value \"2\"", results);

                // The saved game is the only file named _adhoc_0 anywhere under the data folder.
                TMTStorage tmt = AbstractStorage.Load<TMTStorage>(Directory.GetFiles(player.DataPath, "_adhoc_0.*", SearchOption.AllDirectories).Single());
                Assert.Equal(17, tmt.Trials.Count);
                Assert.Equal(new[] { 0, 0, 1, 0, 0 }, tmt.Trials.Take(5).Select(t => t.LostContacts));
                Assert.Equal(new[] { 0, 0, 0, 0, 1 }, tmt.Trials.Take(5).Select(t => t.WrongNodes));
                Assert.Equal(2, tmt.Trials.Sum(t => t.LostContacts + t.WrongNodes));
                Assert.All(tmt.Trials, t => Assert.Equal(AppManager.InputTypes.Mouse, t.inputType));
                Assert.Equal("Korean", tmt.language);
                Assert.Contains("text CanvasSTD/TotalScore \"Index " + tmt.CalculatedScore + "\"", results);
            }
        }

        [Fact]
        public void ByTouchAWrongNodeAndALiftCountAndTheLastNodeEndsTheGame()
        {
            // The test uses a data folder of its own whose PlayerPrefs.json selects user 1, so the
            // game is saved under data/1/TMT.
            string data = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{\"SelectedUser\": 1}");
            string folder = Path.Combine(data, "1", "TMT");
            try
            {
                using (var player = new PlayerSession("--data", data, "--scene", "TMT", "--platform", "Android"))
                {
                    player.Ok("wait 2");
                    List<Node> nodes = Nodes(player.Ok("screen"));
                    Assert.Equal("A1B2C3D4E5F6G7H8I9", string.Concat(nodes.Select(n => n.Label)));
                    // Every node must lie within |x| < 8.4 and |y| < 4.5; the failure message
                    // names the node outside.
                    Assert.All(nodes, n => Assert.True(Math.Abs(n.X) < 8.4 && Math.Abs(n.Y) < 4.5, n.Label + " off the screen"));

                    // This drag across nodes 1 and 2 comes before node 0 is touched. The trial
                    // counts asserted below equal those of the mouse test, so it adds none.
                    player.Ok(Drag(nodes.Skip(1).Take(2)));
                    // Before the first node is touched nothing counts; until the last, nothing is saved.
                    Play(player, nodes, () => Assert.False(Directory.Exists(folder) && Directory.EnumerateFiles(folder).Any()));
                    player.Ok("wait 4");
                    Assert.Contains("scene Results", player.Ok("screen"));
                }
                // The file is read after the session is disposed, and exactly one file must be in
                // the TMT folder.
                TMTStorage tmt = AbstractStorage.Load<TMTStorage>(Directory.GetFiles(folder).Single());
                Assert.Equal(17, tmt.Trials.Count);
                Assert.Equal(new[] { 0, 0, 1, 0, 0 }, tmt.Trials.Take(5).Select(t => t.LostContacts));
                Assert.Equal(new[] { 0, 0, 0, 0, 1 }, tmt.Trials.Take(5).Select(t => t.WrongNodes));
                Assert.All(tmt.Trials, t => Assert.Equal(AppManager.InputTypes.Touch, t.inputType));
                Assert.InRange(tmt.GameVersion, 1, 40);
            }
            finally
            {
                Directory.Delete(data, true);
            }
        }
    }
}
