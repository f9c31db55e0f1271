// Part of the player (the engine's part of starting the game): MenuScene's history and advanced data screens, their graphs and popups, the report generator's references and the graph prefabs.
using UnityEngine;
using UnityEngine.UI;

namespace Player.Scenes
{
    public static partial class MenuScene
    {
        /// <summary>
        /// The graphs sit in front of the layout's graph cameras, tagged Graphs (so MenuManager shows
        /// them on these two screens only); the cameras render into the textures that the reports
        /// embed. The line graph is shared by the history's seven-session tab and the advanced data
        /// tabs, each with its own LineGraphController. The report generator's popups are on the
        /// screens. Labels that no script sets are left empty.
        /// </summary>
        static partial void BuildHistoryScreens(Transform canvas)
        {
            // The layout is the canvas name after its first ten characters, the length of
            // "MenuCanvas": a canvas named "MenuCanvasA" gives "A", and that suffix picks this
            // layout's cameras and report generator below.
            string layout = canvas.name.Substring("MenuCanvas".Length);
            // Each layout's canvas comes through here, so the graph prefabs are registered behind
            // a static flag and only the first call does the work.
            RegisterGraphPrefabs();

            // GameObject.Find returns null when no object has the name, so a layout without both
            // graph cameras stops the build with an exception on GetComponent.
            UnityEngine.Camera lineCamera = GameObject.Find("LineGraphCamera" + layout).GetComponent<UnityEngine.Camera>();
            UnityEngine.Camera snapshotCamera = GameObject.Find("SnapshotGraphCamera" + layout).GetComponent<UnityEngine.Camera>();
            // Each camera gets its own new 1024 by 512 texture with no depth buffer; these same
            // texture objects are handed to the report generator and EmailReport just below, so
            // both read what the cameras draw.
            lineCamera.targetTexture = new RenderTexture(1024, 512, 0);
            snapshotCamera.targetTexture = new RenderTexture(1024, 512, 0);

            ReportGenerator reports = GameObject.Find("ReportGenerator" + layout).GetComponent<ReportGenerator>();
            EmailReport email = reports.GetComponent<EmailReport>();
            // The chained assignments give ReportGenerator and the EmailReport on the same object
            // identical camera and texture references.
            reports.lineCamera = email.lineCamera = lineCamera;
            reports.snapshotCamera = email.snapshotCamera = snapshotCamera;
            reports.lineRenderTexture = email.lineRenderTexture = lineCamera.targetTexture;
            reports.snapshotRenderTexture = email.snapshotRenderTexture = snapshotCamera.targetTexture;

            // The line graph, at LineGraphController's GraphPos: the lines go into its Canvas.
            Transform lineGraph = Ui.Object(lineCamera.transform, "LineGraph", "Graphs").transform;
            lineGraph.position = new Vector3(0, -1000, 0);
            Ui.Object(lineGraph, "Canvas");
            Transform dates = Ui.Object(lineGraph, "Dates").transform;
            // The NoData object starts inactive; its Animator is the noDataDisplay of both line
            // graph controllers, and its text is the report generator's not-enough-data text.
            GameObject lineNoData = Ui.Object(lineGraph, "NoData");
            lineNoData.AddComponent<Animator>();
            lineNoData.SetActive(false);
            reports.notEnoughDataText = Ui.Text(lineNoData.transform, "Text", "");

            // The snapshot graph is a child of the snapshot camera, tagged Graphs like the line
            // graph, with five labels, a date label and a slider.
            SnapshotGraphController snapshot = Ui.Object(snapshotCamera.transform, "SnapshotGraph", "Graphs").AddComponent<SnapshotGraphController>();
            snapshot.graphMaterial = new Material();
            snapshot.text1 = Ui.Text(snapshot.transform, "Label1", "");
            snapshot.text2 = Ui.Text(snapshot.transform, "Label2", "");
            snapshot.text3 = Ui.Text(snapshot.transform, "Label3", "");
            snapshot.text4 = Ui.Text(snapshot.transform, "Label4", "");
            snapshot.text5 = Ui.Text(snapshot.transform, "Label5", "");
            snapshot.dateText = Ui.Text(snapshot.transform, "Date", "");
            snapshot.slider = Ui.Add<Slider>(snapshot.transform, "Slider");

            // ---- HistoryScreen ----
            Transform history = canvas.Find("HistoryScreen");
            HistoryController hc = history.gameObject.AddComponent<HistoryController>();
            // BtnActions on this screen carries the navigation: each nav button calls ShowScreen
            // with the target screen's name.
            BtnActions actions = history.gameObject.AddComponent<BtnActions>();
            hc.snapshotCamera = snapshotCamera;
            hc.dash = Label(Ui.Button(history, "MainMenuBtn", "", () => actions.ShowScreen("MainMenuScreen")));
            hc.advancedData = Label(Ui.Button(history, "AdvancedDataBtn", "", () => actions.ShowScreen("AdvancedDataScreen")));
            hc.settings = Label(Ui.Button(history, "SettingsBtn", "", () => actions.ShowScreen("SettingsScreen")));
            // The plain report and CSV buttons pass false and the Detailed and Full ones pass
            // true; the detailed report button keeps no reference on the controller.
            hc.exportButton = Ui.Button(history, "ExportReportBtn", "", () => reports.CreateAndSendReport(false));
            hc.exportReport = Label(hc.exportButton);
            Ui.Button(history, "DetailedReportBtn", "", () => reports.CreateAndSendReport(true));
            hc.exportCSVButton = Ui.Button(history, "ExportCSVBtn", "", () => reports.CreateAndSendCSV(false));
            hc.exportCSVReport = Label(hc.exportCSVButton);
            hc.exportCSVFullReport = Label(Ui.Button(history, "ExportCSVFullBtn", "", () => reports.CreateAndSendCSV(true)));

            // A tab button and its panel must be added in the same order, tabButtons and tabs
            // lining up by index: 0 is the single-session tab, 1 the seven-session tab.
            TabbedPanelController tabs = Ui.Object(history, "Tabs").AddComponent<TabbedPanelController>();
            hc.tabPanelController = tabs;
            // Both tab buttons start with no handler; only the seven-session one gets a listener,
            // once its SessionTab exists.
            Button singleTabBtn = Ui.Button(tabs.transform, "SingleSessionTabBtn", "", null);
            Button sevenTabBtn = Ui.Button(tabs.transform, "SevenSessionTabBtn", "", null);
            hc.singleTestIndex1 = Label(singleTabBtn);
            hc.sevenTestIndex1 = Label(sevenTabBtn);
            tabs.tabButtons.Add(singleTabBtn);
            tabs.tabButtons.Add(sevenTabBtn);

            // Tab 0: one session, the newest when the screen opens.
            Transform single = Ui.Screen(history, "SingleSessionTab");
            SingleSessionTab singleTab = single.gameObject.AddComponent<SingleSessionTab>();
            tabs.tabs.Add(single.GetComponent<MenuScreenAnimController>());
            hc.singleSessionTab = singleTab;
            hc.singleTestIndex2 = Ui.Text(single, "Title", "");
            singleTab.snapshotGraphController = snapshot;
            singleTab.noDataDisplay = Ui.Object(single, "NoData");
            hc.notEnoughDataText = Ui.Text(singleTab.noDataDisplay.transform, "Text", "");
            // The snapshot controller moves to the other session first, so ShowSession then shows
            // the session it has just moved to.
            Ui.Button(single, "PrevBtn", "", () => { snapshot.PrevButtonPressed(); singleTab.ShowSession(); });
            Ui.Button(single, "NextBtn", "", () => { snapshot.NextButtonPressed(); singleTab.ShowSession(); });
            singleTab.ballGraph = Balls(single);

            // Tab 1: seven sessions; its tab button also draws the graph from the newest page.
            Transform seven = Ui.Screen(history, "SevenSessionTab");
            SessionTab sessionTab = seven.gameObject.AddComponent<SessionTab>();
            tabs.tabs.Add(seven.GetComponent<MenuScreenAnimController>());
            // The tab button passes true, while the game toggles in GraphToggle pass false and
            // redraw the page already shown.
            sevenTabBtn.onClick.AddListener(() => sessionTab.ShowSessionsGraph(true));
            hc.sevenTestIndex2 = Ui.Text(seven, "Title", "");
            // This controller and the advanced screen's share one graph container, dates row and
            // NoData object through LineGraph; only one of the two screens is shown at a time.
            LineGraphController historyGraph = seven.gameObject.AddComponent<LineGraphController>();
            LineGraph(historyGraph, lineGraph, dates, lineNoData);
            sessionTab.lineGraphController = historyGraph;
            // The all toggle starts on; its handler sees the five game toggles because GraphToggle
            // adds each to hc.toggles.
            hc.toggleAll = Ui.Toggle(seven, "AllToggle", "", true);
            hc.toggleAll.onValueChanged.AddListener(isOn => hc.AllToggleChanged());
            historyGraph.questionnaireToggle = GraphToggle(hc, sessionTab, seven, "QuestionnaireToggle", out sessionTab.moodText);
            historyGraph.crtToggle = GraphToggle(hc, sessionTab, seven, "CRTToggle", out sessionTab.crtText);
            historyGraph.tbtToggle = GraphToggle(hc, sessionTab, seven, "TBTToggle", out sessionTab.tbtText);
            historyGraph.dssToggle = GraphToggle(hc, sessionTab, seven, "DSSToggle", out sessionTab.dssText);
            historyGraph.tmtToggle = GraphToggle(hc, sessionTab, seven, "TMTToggle", out sessionTab.tmtText);
            sessionTab.plusButtonParentGroup = Pager(seven, "Plus", sessionTab.PlusButtonPress, out sessionTab.plusText);
            sessionTab.minusButtonParentGroup = Pager(seven, "Minus", sessionTab.MinusButtonPress, out sessionTab.minusText);

            // OK on the user-data popup hides it and then runs the history controller's settings
            // handler; the session-data popup's OK only hides it.
            reports.userDataPopup = Popup(history, "UserDataPopup", out reports.userDataPopupText, out reports.userDataPopupOK, hc.PopupSettingsButtonOnClick);
            reports.sessionDataPopup = Popup(history, "SessionDataPopup", out hc.reportNoDataPopupBody, out hc.reportNoDataPopupBtn, null);

            // ---- AdvancedDataScreen ----
            Transform advanced = canvas.Find("AdvancedDataScreen");
            // The advanced screen mirrors the history screen's buttons, with its own BtnActions
            // and the same report generator.
            AdvancedDataController ac = advanced.gameObject.AddComponent<AdvancedDataController>();
            BtnActions advancedActions = advanced.gameObject.AddComponent<BtnActions>();
            ac.testData = Ui.Text(advanced, "Title", "");
            ac.mainMenu = Label(Ui.Button(advanced, "MainMenuBtn", "", () => advancedActions.ShowScreen("MainMenuScreen")));
            Ui.Button(advanced, "HistoryBtn", "", () => advancedActions.ShowScreen("HistoryScreen"));
            ac.settings = Label(Ui.Button(advanced, "SettingsBtn", "", () => advancedActions.ShowScreen("SettingsScreen")));
            ac.exportButton = Ui.Button(advanced, "ExportReportBtn", "", () => reports.CreateAndSendReport(false));
            ac.exportReport = Label(ac.exportButton);
            Ui.Button(advanced, "DetailedReportBtn", "", () => reports.CreateAndSendReport(true));
            ac.exportCSVButton = Ui.Button(advanced, "ExportCSVBtn", "", () => reports.CreateAndSendCSV(false));
            ac.exportCSVReport = Label(ac.exportCSVButton);
            ac.exportCSVFullReport = Label(Ui.Button(advanced, "ExportCSVFullBtn", "", () => reports.CreateAndSendCSV(true)));

            // Every game's line is wanted here: the toggles are on and not shown.
            LineGraphController advancedGraph = Ui.Object(advanced, "Graph").AddComponent<LineGraphController>();
            LineGraph(advancedGraph, lineGraph, dates, lineNoData);
            GameObject toggles = Ui.Object(advancedGraph.transform, "Toggles");
            advancedGraph.questionnaireToggle = Ui.Toggle(toggles.transform, "Questionnaire", "", true);
            advancedGraph.crtToggle = Ui.Toggle(toggles.transform, "CRT", "", true);
            advancedGraph.tbtToggle = Ui.Toggle(toggles.transform, "TBT", "", true);
            advancedGraph.dssToggle = Ui.Toggle(toggles.transform, "DSS", "", true);
            advancedGraph.tmtToggle = Ui.Toggle(toggles.transform, "TMT", "", true);
            toggles.SetActive(false);

            TabbedPanelController gameTabs = Ui.Object(advanced, "Tabs").AddComponent<TabbedPanelController>();
            ac.tabPanelController = gameTabs;
            // Two labels per game, in the order of games: the even index is the tab button's label
            // and the odd one the tab's title, so DSS at i = 2 fills labels[4] and labels[5],
            // which become dssLabel1 and dssLabel2 below.
            Text[] labels = new Text[10];
            string[] games = { "CRT", "TBT", "DSS", "TMT", "Questionnaire" };
            for (int i = 0; i < games.Length; i++)
            {
                Button tabBtn = Ui.Button(gameTabs.transform, games[i] + "TabBtn", "", null);
                gameTabs.tabButtons.Add(tabBtn);
                labels[2 * i] = Label(tabBtn);

                // The object's name chooses the game.
                Transform tab = Ui.Screen(advanced, games[i]);
                // All five game tabs hand the same LineGraphController to their AdvancedDataTab,
                // and each gets its own Next and Previous pager.
                AdvancedDataTab t = tab.gameObject.AddComponent<AdvancedDataTab>();
                gameTabs.tabs.Add(tab.GetComponent<MenuScreenAnimController>());
                ac.advancedDataTabs.Add(t);
                t.lineGraphController = advancedGraph;
                labels[2 * i + 1] = Ui.Text(tab, "Title", "");
                t.plusButtonParentGroup = Pager(tab, "Plus", t.PlusButtonPress, out t.plusText);
                t.minusButtonParentGroup = Pager(tab, "Minus", t.MinusButtonPress, out t.minusText);
            }
            // These assignments depend on the order of the games array; reordering it without them
            // pairs labels with the wrong game.
            ac.crtLabel1 = labels[0]; ac.crtLabel2 = labels[1];
            ac.tbtLabel1 = labels[2]; ac.tbtLabel2 = labels[3];
            ac.dssLabel1 = labels[4]; ac.dssLabel2 = labels[5];
            ac.tmtLabel1 = labels[6]; ac.tmtLabel2 = labels[7];
            ac.questionLabel1 = labels[8]; ac.questionLabel2 = labels[9];

            reports.userDataPopupAdvanced = Popup(advanced, "UserDataPopup", out reports.userDataPopupAdvancedText, out reports.userDataPopupAdvancedOK, ac.PopupSettingsButtonOnClick);
            reports.sessionDataPopupAdvanced = Popup(advanced, "SessionDataPopup", out ac.reportNoDataPopupBody, out ac.reportNoDataPopupBtn, null);
        }

        /// <summary>
        /// The graph container and noData are shared, so calling this for a second controller only
        /// re-points the same objects.
        /// </summary>
        static void LineGraph(LineGraphController c, Transform lineGraph, Transform dates, GameObject noData)
        {
            c.graphContainer = lineGraph.gameObject;
            c.noDataDisplay = noData.GetComponent<Animator>();
            // Only the first call creates the seven date texts; a later call finds them already
            // there and reuses them, so both controllers' timeTexts hold the same seven Text
            // objects.
            if (dates.childCount == 0)
                for (int i = 0; i < 7; i++)
                    Ui.Text(dates, "Date" + i, "");
            // Dates must hold at least seven children with a Text each, which the creation above
            // ensures on an empty Dates.
            for (int i = 0; i < 7; i++)
                c.timeTexts.Add(dates.GetChild(i).GetComponent<Text>());
        }

        /// <summary>A test's toggle on the seven-session tab: one of the all toggle's, redrawing the page it is on.</summary>
        static Toggle GraphToggle(HistoryController hc, SessionTab tab, Transform parent, string name, out Text label)
        {
            // Each game toggle starts on, matching the all toggle.
            Toggle toggle = Ui.Toggle(parent, name, "", true);
            toggle.onValueChanged.AddListener(isOn => tab.ShowSessionsGraph(false));
            hc.toggles.Add(toggle);
            label = Label(toggle);
            return toggle;
        }

        /// <summary>A Next (Plus) or Previous (Minus) button in the CanvasGroup that fades it.</summary>
        static CanvasGroup Pager(Transform parent, string name, UnityEngine.Events.UnityAction onClick, out Text label)
        {
            // The CanvasGroup goes on the parent object that holds the button, so fading the group
            // fades the button with it.
            GameObject group = Ui.Object(parent, name);
            label = Label(Ui.Button(group.transform, name + "Btn", "", () => onClick()));
            return group.AddComponent<CanvasGroup>();
        }

        /// <summary>
        /// A popup shown by its animator's In trigger (faded like a screen); OK sets Out, then does
        /// what the popup's button does.
        /// </summary>
        static Animator Popup(Transform screen, string name, out Text text, out Text ok, System.Action onOk)
        {
            // The popup carries a CanvasGroup and ScreenFade beside its Animator, which starts in
            // the Hidden state.
            Transform popup = Ui.Object(screen, name).transform;
            Animator animator = popup.gameObject.AddComponent<Animator>();
            animator.SetDefaultState("Hidden");
            animator.AddTransition("In", "In", 0.25f);
            animator.AddTransition("Out", "Out", 0.25f);
            popup.gameObject.AddComponent<CanvasGroup>();
            popup.gameObject.AddComponent<ScreenFade>();
            text = Ui.Text(popup, "Text", "");
            ok = Label(Ui.Button(popup, "OKBtn", "", () =>
            {
                // Out is set before the callback, so the popup starts hiding even when the
                // callback shows another screen; with a null callback OK only hides it.
                animator.SetTrigger("Out");
                if (onOk != null)
                    onOk();
            }));
            return animator;
        }

        /// <summary>The five balls on their baseline (local y 0), in BallGraph.Show's order, each with its label.</summary>
        static BallGraph Balls(Transform parent)
        {
            // The balls sit 100 apart from x -200 to 200; their labels are siblings of the balls
            // under the BallGraph, not children of them.
            BallGraph b = Ui.Object(parent, "BallGraph").AddComponent<BallGraph>();
            b.qImg = Ball(b.transform, "Questionnaire", -200, out b.qText);
            b.cImg = Ball(b.transform, "CRT", -100, out b.crtText);
            b.nImg = Ball(b.transform, "TBT", 0, out b.nbackText);
            b.dImg = Ball(b.transform, "DSS", 100, out b.dssText);
            b.tImg = Ball(b.transform, "TMT", 200, out b.tmtText);
            // The RectTransform fields are the same balls' transforms, kept beside the Image
            // fields.
            b.q = b.qImg.rectTransform;
            b.c = b.cImg.rectTransform;
            b.n = b.nImg.rectTransform;
            b.d = b.dImg.rectTransform;
            b.t = b.tImg.rectTransform;
            return b;
        }

        /// <summary>
        /// One sprite object is shared by every ball of every layout.
        /// </summary>
        static readonly Sprite BallSprite = new Sprite { name = "Ball" };

        static Image Ball(Transform parent, string name, float x, out Text label)
        {
            Image ball = Ui.Add<Image>(parent, name);
            ball.sprite = BallSprite;
            ball.rectTransform.localPosition = new Vector3(x, 0, 0);
            label = Ui.Text(parent, name + "Label", "");
            return ball;
        }

        /// <summary>
        /// Static, so it stays set across the calls made for each layout's canvas.
        /// </summary>
        static bool graphPrefabsRegistered;

        /// <summary>
        /// Graph/GraphLine&lt;test&gt;: a GraphLine with a CanvasGroup (SetVisible), seven circles 25
        /// apart from x -75 (over the date lines) and six segments; Graph/DateLine: a guide line.
        /// </summary>
        static void RegisterGraphPrefabs()
        {
            if (graphPrefabsRegistered)
                return;
            graphPrefabsRegistered = true;

            var circle = new Sprite { name = "GraphCircle" };
            // Names and colours pair by index, one graph line prefab per entry: five in all.
            string[] names = { "QUESTIONNAIRE", "CRT", "NBACK", "DSST", "TMT" };
            Color[] colours = { new Color(0.6f, 0.4f, 0.8f), new Color(0.2f, 0.6f, 1f), new Color(1f, 0.6f, 0.2f), new Color(0.3f, 0.8f, 0.5f), new Color(0.9f, 0.3f, 0.5f) };
            for (int l = 0; l < names.Length; l++)
            {
                GameObject prefab = Engine.CreatePrefab("GraphLine" + names[l]);
                prefab.AddComponent<RectTransform>();
                prefab.AddComponent<CanvasGroup>();
                GraphLine line = prefab.AddComponent<GraphLine>();
                for (int i = 0; i < 7; i++)
                {
                    Image c = Ui.Add<Image>(prefab.transform, "Circle" + i);
                    c.sprite = circle;
                    c.color = colours[l];
                    // x = -75 + i * 25 places the seven circles from -75 at i = 0 through 0 at i =
                    // 3 to 75 at i = 6.
                    c.rectTransform.localPosition = new Vector3(-75 + i * 25, 0, 0);
                    line.circles.Add(c.rectTransform);
                }
                // Six segments for the gaps between seven circles; they are not placed here.
                for (int i = 0; i < 6; i++)
                    line.segments.Add(Ui.Add<Image>(prefab.transform, "Segment" + i).rectTransform);
                // The key joins the folder and the upper-case name, for example
                // "Graph/GraphLineDSST".
                Engine.RegisterPrefab("Graph/GraphLine" + names[l], prefab);
            }

            // The date line prefab is a bare RectTransform and Image, registered under
            // "Graph/DateLine".
            GameObject dateLine = Engine.CreatePrefab("DateLine");
            dateLine.AddComponent<RectTransform>();
            dateLine.AddComponent<Image>();
            Engine.RegisterPrefab("Graph/DateLine", dateLine);
        }
    }
}
