// Tests: a full test session in the clinic variant, and the storage rules it rests on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.PlayerSession;

namespace Tests
{
    public class SessionTests
    {
        /// <summary>
        /// A user with details begins a test: the questionnaire, then each game opens on its splash without a quit button,
        /// goes through its tutorial, is played (CRT by the arrow keys as the arrows show, NBack by
        /// A alone, DSST by the keys A to H in turn, TMT dragged node to node) and shows its results;
        /// OK after TMT saves the session and brings back the main menu.
        /// </summary>
        [Fact]
        public void AClinicSessionPlaysTheFourGamesAndIsSaved()
        {
            using (var player = new PlayerSession())
            {
                NewUserOnMainMenu(player);
                player.Ok("click BeginTestBtn");
                Assert.Equal("scene Questionnaire", Scene(player));
                // The stored answer ids, asserted further down as 2, 4, 1, 5, 3, are these button
                // numbers plus one: Answer1 gives 2, Answer3 gives 4, and so on.
                foreach (string button in new[] { "IntroButton", "Answer1", "Answer3", "Answer0", "Answer4", "Answer2", "OutroButton" })
                    player.Ok("click CanvasSTD/" + button);

                // Each pair gives the name used in the game's scene and splash paths, and the
                // title that both its splash and its results screen must show.
                foreach (var (game, title) in new[] { ("CRT", "Spotter"), ("NBack", "Symbol Check"), ("DSST", "Code Breaker"), ("TMT", "Trails") })
                {
                    List<string> splash = player.Ok("screen");
                    Assert.Contains("text CanvasSTD/Splash" + game + "/GameName \"" + title + "\"", splash);
                    Assert.DoesNotContain(splash, l => l.Contains("QuitButton"));
                    player.Ok("click Splash" + game + "/InstructionsButton");
                    // The tutorial is paged by its next button until the scene leaves
                    // InstructionsScene; for DSST the button sits under Page1 and is named
                    // NextStepButton.
                    while (Scene(player) == "scene InstructionsScene")
                        player.Ok("click Tutorial" + game + (game == "DSST" ? "/Page1/NextStepButton" : "/NextButton"));
                    Assert.Equal("scene " + game, Scene(player));

                    List<string> screen;
                    if (game == "TMT")
                    {
                        // After a 2 s wait, one drag runs through every NodeSequence object in the
                        // screen's order, taking the second word of each screen line as its path.
                        // Because the drag is unbroken, the saved TMT has no lost contacts or
                        // wrong nodes.
                        player.Ok("wait 2");
                        player.Ok("drag " + string.Join(" ", player.Ok("screen").Where(l => l.StartsWith("object NodeSequence/")).Select(l => l.Split(' ')[1])));
                    }
                    else
                        for (int i = 0; (screen = player.Ok("screen"))[0] == "scene " + game; i++)
                        {
                            // Rounds go on while the first screen line still names the game's
                            // scene. NBack presses A every round. DSST cycles through "ASDFGH" by
                            // round, so round 7 presses S, which gives both correct and wrong
                            // entries to assert on. CRT presses only while a Pointing object is
                            // shown.
                            if (game != "CRT")
                                player.Ok("key " + (game == "NBack" ? "A" : "ASDFGH"[i % 6].ToString()));
                            else if (screen.Any(l => l.StartsWith("object CRTGame/Pointing")))
                            {
                                player.Ok("wait 0.2");    // within 0.1 s of the arrow a press is an anticipation
                                // The trailing space in the prefix matches the PointingLeft object
                                // alone and not a longer name that starts with it; otherwise the
                                // right arrow is pressed.
                                player.Ok(screen.Any(l => l.StartsWith("object CRTGame/PointingLeft ")) ? "key LeftArrow" : "key RightArrow");
                            }
                            // Every round, with or without a press, lets 0.5 s pass so the loop
                            // moves through the game.
                            player.Ok("wait 0.5");
                        }
                    WaitFor(player, "Results");
                    Assert.Contains("text CanvasSTD/GameTitle \"" + title + "\"", player.Ok("screen"));
                    player.Ok("click OKButton");
                }
                // OK on the TMT results leads back to the main menu, not to another game.
                Assert.Equal("scene MenuScene", Scene(player));

                string user = Path.Combine(player.DataPath, "1");
                // No currentSession.thinc is left once the session is complete, and Single
                // requires exactly one file in Sessions.
                Assert.False(File.Exists(Path.Combine(user, "currentSession.thinc")));
                SessionStorage session = AbstractStorage.Load<SessionStorage>(Directory.GetFiles(Path.Combine(user, "Sessions")).Single());
                // The first completed session gets id 0, which names each game's _session_0.thinc
                // file read below.
                Assert.Equal("0", session.SessionFileId);
                Assert.True(session.TimeCompleted >= session.TimeStarted);

                var questionnaire = AbstractStorage.Load<QuestionaireStorage>(Path.Combine(user, "QUESTIONAIRE", "_session_0.thinc"));
                Assert.Equal(new[] { 2, 4, 1, 5, 3 }, questionnaire.Trials.Select(t => (int)t.Id));
                var crt = AbstractStorage.Load<CRTStorage>(Path.Combine(user, "CRT", "_session_0.thinc"));
                // All 40 CRT trials are correct and keyboard input, because each arrow is answered
                // 0.2 s after it shows.
                Assert.Equal(40, crt.Trials.Count);
                Assert.All(crt.Trials, t => Assert.Equal(new object[] { CRTStorage.ErrorId.None, AppManager.InputTypes.Keyboard }, new object[] { t.ErrorType, t.inputType }));
                var nback = AbstractStorage.Load<NBackStorage>(Path.Combine(user, "NBACK", "_session_0.thinc"));
                Assert.Equal(40, nback.Trials.Count);
                // Pressing A on each of the 40 NBack trials is stored as the response "1".
                Assert.All(nback.Trials, t => Assert.Equal("1", t.Response));
                var dsst = AbstractStorage.Load<DSSTStorage>(Path.Combine(user, "DSST", "_session_0.thinc"));
                Assert.True(dsst.StoredorrectResponses > 0 && dsst.StoredErrorCount > 0);
                // Only the first StoredorrectResponses trials are checked for keyboard input.
                Assert.All(dsst.Trials.Take(dsst.StoredorrectResponses), t => Assert.Equal(AppManager.InputTypes.Keyboard, t.inputType));
                var tmt = AbstractStorage.Load<TMTStorage>(Path.Combine(user, "TMT", "_session_0.thinc"));
                // The single drag gives 17 TMT trials, none with a lost contact or a wrong node.
                Assert.Equal(17, tmt.Trials.Count);
                Assert.All(tmt.Trials, t => Assert.Equal(0, t.LostContacts + t.WrongNodes));
            }
        }

        /// <summary>Runs the test on MasterStorage in this process, user 1 in a new temporary data folder.</summary>
        static void WithStorage(Action<MasterStorage, string> test)
        {
            // Each call gets its own data folder, and the finally block deletes it even when the
            // test throws.
            string data = Path.Combine(Path.GetTempPath(), "storage-" + Guid.NewGuid().ToString("N"));
            // The engine stand-in is static: the tests that use it in this process take turns.
            lock (typeof(Engine))
            {
                try
                {
                    // Order matters here: the reset and selected user 1 come before
                    // MasterStorage.NewInstance. The test is then handed data/1, the folder of
                    // that user.
                    Engine.Reset(data);
                    PlayerPrefs.SetInt("SelectedUser", 1);
                    MasterStorage.NewInstance();
                    test(MasterStorage.Instance, Path.Combine(data, "1"));
                }
                finally
                {
                    Directory.Delete(data, true);
                }
            }
        }

        static CRTStorage Crt(int year)
        {
            // Only the year of TimeStarted is set, and it tags each game so the order checks can
            // read it back through Years.
            CRTStorage crt = DataStorageScript.CreateRandomCRT();
            crt.TimeStarted = new DateTime(year, 1, 1);
            return crt;
        }

        static int[] Years(IEnumerable<CRTStorage> games) => games.Select(g => g.TimeStarted.Year).ToArray();

        /// <summary>
        /// MasterStorage in this process: ad hoc games are numbered by the files in their folder
        /// (session files too), also while a session is pending; a running session is kept as
        /// currentSession.thinc and Temp copies; a completed one takes the count of session files as
        /// its id, its games and its questionnaire that id; all read back oldest first.
        /// </summary>
        [Fact]
        public void SessionsAndAdHocGamesAreFiledByIdAndReadBackInOrder()
        {
            WithStorage((storage, user) =>
            {
                // Ad hoc numbering counts every file in the CRT folder. 2001 and 2002 become
                // _adhoc_0 and _adhoc_1, and 2005, saved while session 0 is pending, becomes
                // _adhoc_2. After _session_0 and _session_1 the folder holds 5 files, so 2003
                // becomes _adhoc_5.
                storage.SaveAdHocGame(Crt(2001));
                storage.SaveAdHocGame(Crt(2002));
                for (int i = 0; i < 2; i++)
                {
                    storage.CreateNewSession();
                    Assert.True(storage.HasPendingSession());
                    if (i == 0)
                        storage.SaveAdHocGame(Crt(2005));
                    storage.ActiveSession.CRT = Crt(2010 + i);
                    storage.ActiveSession.Questionaire = DataStorageScript.CreateRandomQuestionaire();
                    storage.ActiveSession.NBack = DataStorageScript.CreateRandomNBACK();
                    // The temporary save of the open session writes the games set so far into
                    // Temp, here CRT and NBack.
                    storage.SaveTemporarySession();
                    Assert.True(File.Exists(Path.Combine(user, "Temp", "CRT")) && File.Exists(Path.Combine(user, "Temp", "NBack")));
                    storage.ActiveSession.DSST = DataStorageScript.CreateRandomDSST();
                    storage.ActiveSession.TMT = DataStorageScript.CreateRandomTMT();
                    // Completing the session clears ActiveSession and the pending state, so the
                    // second pass starts a new session, which gets id 1.
                    storage.SaveCompletedSession();
                    Assert.Null(storage.ActiveSession);
                    Assert.False(storage.HasPendingSession());
                }
                storage.SaveAdHocGame(Crt(2003));

                Func<string, string[]> files = folder => Directory.GetFiles(Path.Combine(user, folder)).Select(Path.GetFileName).OrderBy(n => n).ToArray();
                // Session files are named by their id with a leading space.
                Assert.Equal(new[] { " 0.thinc", " 1.thinc" }, files("Sessions"));
                Assert.Equal(new[] { "_adhoc_0.thinc", "_adhoc_1.thinc", "_adhoc_2.thinc", "_adhoc_5.thinc", "_session_0.thinc", "_session_1.thinc" }, files("CRT"));
                Assert.Equal(new[] { "_session_0.thinc", "_session_1.thinc" }, files("TMT"));
                Assert.Equal(new[] { "_session_0.thinc", "_session_1.thinc" }, files("QUESTIONAIRE"));

                Assert.Equal(2, storage.GetTotalSessionsCount());
                List<SessionStorage> sessions = storage.GetSessions(0, 2);
                Assert.Equal(new[] { "0", "1" }, sessions.Select(s => s.SessionFileId));
                Assert.Equal(new[] { 2010, 2011 }, Years(sessions.Select(s => s.CRT)));
                Assert.All(sessions, s => Assert.True(s.Questionaire != null && s.NBack != null && s.DSST != null && s.TMT != null));
                // Games of both kinds come back in the order they were saved, not by file name and
                // not by year: 2003 was saved last and comes last.
                Assert.Equal(new[] { 2001, 2002, 2005, 2010, 2011, 2003 }, Years(storage.GetGameData<CRTStorage>(0, 6, MasterStorage.RetrievalId.Both)));
                // The first argument is a start index and the second a count, so starting at index
                // 1, three ad hoc games give 2002, 2005, 2003.
                Assert.Equal(new[] { 2002, 2005, 2003 }, Years(storage.GetGameData<CRTStorage>(1, 3, MasterStorage.RetrievalId.Adhoc)));
                Assert.Equal(new[] { 2010, 2011 }, Years(storage.GetGameData<CRTStorage>(0, 2, MasterStorage.RetrievalId.Session)));
                Assert.Equal(new[] { 6, 4, 2 }, new[] { MasterStorage.RetrievalId.Both, MasterStorage.RetrievalId.Adhoc, MasterStorage.RetrievalId.Session }
                    .Select(id => storage.GetGameDataCount<CRTStorage>(id)));
            });
        }

        /// <summary>
        /// The best, least and quickest figures over the stored games, which the results screen
        /// compares a game with, count every stored game: one stored game gives its own figures; the
        /// best DSST streak of two games is the higher one.
        /// </summary>
        [Fact]
        public void FiguresOverTheStoredGamesCountEveryGame()
        {
            WithStorage((storage, user) =>
            {
                var crt = new CRTStorage();
                // Three correct trials at 300, 400 and 350 give a quickest time of 300 and 3
                // correct answers. The wrong press after two correct ones makes the best streak 2.
                // One anticipation and one wrong press give 1 each, and 2 errors in all.
                foreach (var (error, latency) in new[] { (CRTStorage.ErrorId.None, 300), (CRTStorage.ErrorId.None, 400),
                    (CRTStorage.ErrorId.WrongButtonPress, 0), (CRTStorage.ErrorId.Anticipation, 0), (CRTStorage.ErrorId.None, 350) })
                    crt.Trials.Add(new CRTStorage.CRTTrialStorage { ErrorType = error, LatencyInMilisecs = latency });
                // The static figures read the stored games, so each one is asserted only after its
                // game is saved.
                storage.SaveAdHocGame(crt);
                Assert.Equal(new[] { 300, 3, 2, 1, 1, 2 }, new[] { CRTStorage.QuickestCorrectResponseTime(), CRTStorage.HighestNumberOfCorrectAnswers(),
                    CRTStorage.BestStreak(), CRTStorage.LeastAmountOfPrematurePresses(), CRTStorage.LeastAmountOfWrongAnswers(), CRTStorage.LeastNumberOfErrors() });

                var nback = new NBackStorage();
                // A trial is correct when Response equals Stimulus: the two "A" answers at 500 and
                // 450 give a quickest time of 450, 2 correct answers and a streak of 2.
                foreach (var (response, latency) in new[] { ("A", 500), ("A", 450), ("B", 300) })
                    nback.Trials.Add(new NBackStorage.NBackTrialStorage { Stimulus = "A", Response = response, LatencyInMilisecs = latency });
                storage.SaveAdHocGame(nback);
                Assert.Equal(new[] { 450, 2, 2 }, new[] { NBackStorage.QuickestCorrectResponseTime(), NBackStorage.MostCorrectAnswers(), NBackStorage.BestStreak() });

                var dsst = new DSSTStorage();
                // Three error-free trials at 900, 800 and 700 give a quickest time of 700, 3
                // correct answers and a streak of 3. With only one game stored, the last trial's 2
                // errors are both the least and the most wrong answers.
                foreach (var (time, errors) in new[] { (900, 0), (800, 0), (700, 0), (0, 2) })
                    dsst.Trials.Add(new DSSTStorage.DSSTTrialStorage { CompletionTimeInMilisecs = time, Errors = errors });
                storage.SaveAdHocGame(dsst);
                Assert.Equal(new[] { 700, 3, 2, 2, 3 }, new[] { DSSTStorage.QuickestCorrectResponseTime(), DSSTStorage.MostCorrectAnswers(),
                    DSSTStorage.LowestNumberOfWrongAnswers(), DSSTStorage.MostWrongAnswers(), (int)DSSTStorage.BestStreak() });
                // The same object, cut down to its first trial, is stored a second time with a
                // streak of 1; the best over both games stays 3.
                dsst.Trials.RemoveRange(1, 3);
                storage.SaveAdHocGame(dsst);
                Assert.Equal(3f, DSSTStorage.BestStreak());

                // The 25 s between start and completion give 25000 ms. Wrong nodes of 0, 0, 1, 0
                // give a streak of 2 and 1 error.
                var tmt = new TMTStorage { TimeStarted = new DateTime(2026, 1, 1), TimeCompleted = new DateTime(2026, 1, 1, 0, 0, 25) };
                foreach (int wrong in new[] { 0, 0, 1, 0 })
                    tmt.Trials.Add(new TMTStorage.TMTTrialStorage { WrongNodes = wrong });
                storage.SaveAdHocGame(tmt);
                Assert.Equal(new[] { 2, 25000, 1 }, new[] { TMTStorage.BestStreakForAllGames(), TMTStorage.ShortestTimeToCompleteForAllGamesInMillisecs(),
                    TMTStorage.LeastAmountOfErrorsForAllGames() });
            });
        }

        /// <summary>
        /// A game's own figures: mean times over its correct answers only, 0 where it has none (CRT
        /// left and right, NBack, DSST), and a CRT score of 0 without a correct answer.
        /// </summary>
        [Fact]
        public void AGamesMeanTimesCountItsCorrectAnswers()
        {
            var crt = new CRTStorage();
            crt.Trials.Add(new CRTStorage.CRTTrialStorage { ErrorType = CRTStorage.ErrorId.None, ImperativeSignal = CRTStorage.CRTTestArrowDirection.Left, LatencyInMilisecs = 400 });
            crt.Trials.Add(new CRTStorage.CRTTrialStorage { ErrorType = CRTStorage.ErrorId.Timeout, ImperativeSignal = CRTStorage.CRTTestArrowDirection.Right, LatencyInMilisecs = 2000 });
            // Only the correct trial's 400 ms counts and the timeout's 2000 ms is left out; with
            // no correct right-arrow trial, that mean is 0.
            Assert.Equal(400f, crt.CalculatedAverageCorrectResponseTimeInMillisecs);
            Assert.Equal(0, crt.CalculatedAverageLatencyForCorrecResponsesRightInMillisecs);
            // With only the timeout left there is no correct answer at all, so the left mean, the
            // score and the overall mean are all 0.
            crt.Trials.RemoveAt(0);
            Assert.Equal(new[] { 0, 0, 0 }, new[] { crt.CalculatedAverageLatencyForCorrecResponsesLeftInMillisecs, crt.CalculatedScore,
                (int)crt.CalculatedAverageCorrectResponseTimeInMillisecs });

            var nback = new NBackStorage();
            // Response B differs from Stimulus A, so the single trial is not correct and the mean
            // is 0.
            nback.Trials.Add(new NBackStorage.NBackTrialStorage { Stimulus = "A", Response = "B", LatencyInMilisecs = 700 });
            Assert.Equal(0, nback.CalculatedAverageLatencyForCorrectResponsesInMilisecs);

            var dsst = new DSSTStorage();
            dsst.Trials.Add(new DSSTStorage.DSSTTrialStorage { Errors = 1 });
            Assert.Equal(0f, dsst.CalculatedAverageCorrectResponseTimeInMillisecs);
        }

        /// <summary>A record with fields of every kind the format writes reads back the same.</summary>
        [Fact]
        public void RecordsReadBackEveryKindOfField()
        {
            string file = Path.GetTempFileName();
            try
            {
                // The values go past the plain cases: 200 is above the sbyte range, the sbytes are
                // negative, and Ж and € lie outside ASCII. nested is declared as the child type,
                // whose field sits two levels below AbstractStorage.
                var record = new EveryField
                {
                    bytes = new List<byte> { 200, 7 }, sbytes = new List<sbyte> { -5, 6 }, chars = new List<char> { 'Ж', 'x' }, signed = -9,
                    letter = '€', numbers = new[] { 3, -4 }, ratios = new[] { 0.5f }, nested = new EveryFieldChild { text = "inner" },
                };
                record.Save(file);
                EveryField back = AbstractStorage.Load<EveryField>(file);
                Assert.Equal(new byte[] { 200, 7 }, back.bytes);
                Assert.Equal(new sbyte[] { -5, 6 }, back.sbytes);
                Assert.Equal("Жx", new string(back.chars.ToArray()));
                Assert.Equal(((sbyte)-9, '€'), (back.signed, back.letter));
                Assert.Equal(new[] { 3, -4 }, back.numbers);
                Assert.Equal(new[] { 0.5f }, back.ratios);
                Assert.Equal("inner", back.nested.text);
            }
            finally
            {
                // The temporary file is removed whether or not the asserts pass.
                File.Delete(file);
            }
        }

        public class EveryField : AbstractStorage
        {
            public List<byte> bytes;
            public List<sbyte> sbytes;
            public List<char> chars;
            public sbyte signed;
            public char letter;
            public int[] numbers;
            public float[] ratios;
            public EveryFieldChild nested;
        }

        public class EveryFieldParent : AbstractStorage { }

        public class EveryFieldChild : EveryFieldParent
        {
            public string text;
        }
    }
}
