// Part of the player (the engine's part of starting the game): the clinic menu scene, MenuScene.
using UnityEngine;
using UnityEngine.UI;

namespace Player.Scenes
{
    /// <summary>
    /// What MenuManager.Start looks up: both layouts (STD and Phone; it destroys the unused one),
    /// the report generators, the graph cameras, the objects tagged Graphs and the ten screens, with
    /// what each screen's controller reads and the buttons' bindings. Buttons that no script labels
    /// are icons (empty labels).
    /// </summary>
    public static partial class MenuScene
    {
        /// <summary>
        /// Each layout's canvas gets one screen per name here, and Build then finds screens by
        /// these exact strings, so a name changed here but not in its canvas.Find call gives null,
        /// and the builder throws when it reads screen.gameObject.
        /// </summary>
        public static readonly string[] ScreenNames =
        {
            "MainMenuScreen", "HistoryScreen", "AdvancedDataScreen", "AboutThincScreen", "AboutThisToolScreen",
            "SettingsScreen", "TandCScreen", "FirstLaunchTandCScreen", "LanguageSelectScreen", "UserSelectScreen",
        };

        /// <summary>
        /// Objects the two layouts share are made once before the loop, and each layout's copies
        /// are made inside it. MenuManager comes last, so every object it looks up already exists
        /// when its component is added.
        /// </summary>
        public static void Build()
        {
            Ui.Camera("Main Camera", "MainCamera");
            Ui.Object(null, "RingSTD");
            // Made before the loop, so there is one Graphs object for both layouts rather than one
            // per layout.
            Ui.Object(null, "Graphs", "Graphs");

            // Built once and handed to both UserSelect calls, so the STD and Phone user lists
            // share this one entry prefab.
            GameObject userEntry = UserEntryPrefab();

            // Each pass suffixes every name with the layout: for "Phone" the objects are
            // LineGraphCameraPhone, SnapshotGraphCameraPhone, ReportGeneratorPhone and
            // MenuCanvasPhone, each screen sitting under its own canvas.
            foreach (string layout in new[] { "STD", "Phone" })
            {
                Ui.Camera("LineGraphCamera" + layout);
                Ui.Camera("SnapshotGraphCamera" + layout);

                GameObject reports = Ui.Object(null, "ReportGenerator" + layout);
                reports.AddComponent<ReportGenerator>();
                reports.AddComponent<EmailReport>();

                Transform canvas = Ui.Canvas("MenuCanvas" + layout);
                // ScreenFade caches the object's Animator and CanvasGroup in Awake, which
                // AddComponent runs at once on an active object, so each screen must already carry
                // both when this line runs or LateUpdate later throws.
                foreach (string name in ScreenNames)
                    Ui.Screen(canvas, name).gameObject.AddComponent<ScreenFade>();

                // These run only after all ten screens exist, since each finds its screen by name
                // on this layout's canvas. The same Terms builder makes both terms screens, and
                // the flag alone decides their button.
                LanguageSelect(canvas.Find("LanguageSelectScreen"));
                Terms(canvas.Find("FirstLaunchTandCScreen"), true);
                Terms(canvas.Find("TandCScreen"), false);
                UserSelect(canvas.Find("UserSelectScreen"), userEntry);
                Settings(canvas.Find("SettingsScreen"));
                MainMenu(canvas.Find("MainMenuScreen"));
                AboutThinc(canvas.Find("AboutThincScreen"));
                AboutThisTool(canvas.Find("AboutThisToolScreen"));
                BuildHistoryScreens(canvas);
            }

            Ui.Object(null, "MenuManager").AddComponent<MenuManager>();
        }

        /// <summary>HistoryScreen and AdvancedDataScreen (already made as empty screens of the canvas), built in their own file.</summary>
        static partial void BuildHistoryScreens(Transform canvas);

        /// <summary>One button per language, labelled in that language, calling SelectLanguage with the name the code uses.</summary>
        public static void LanguageSelect(Transform screen)
        {
            // RadarMenu reuses this builder. Each of the fifteen controller fields holds one
            // button object, filled in the order listed.
            LanguageSelectController c = screen.gameObject.AddComponent<LanguageSelectController>();
            c.english = Language(c, screen, "English", "English", "English");
            c.german = Language(c, screen, "German", "German", "Deutsch");
            c.french = Language(c, screen, "French", "French", "Français");
            c.italian = Language(c, screen, "Italian", "Italian", "Italiano");
            // The three strings differ. The object is named SpanishSpain, SelectLanguage receives
            // "Spanish(Spain)" and the button shows "Español (España)".
            c.spanishSpain = Language(c, screen, "SpanishSpain", "Spanish(Spain)", "Español (España)");
            c.spanishMexico = Language(c, screen, "SpanishMexico", "Spanish(Mexico)", "Español (México)");
            c.portugueseBrazil = Language(c, screen, "PortugueseBrazil", "Portuguese(Brazil)", "Português (Brasil)");
            c.korean = Language(c, screen, "Korean", "Korean", "한국어");
            c.chinese = Language(c, screen, "Chinese", "Chinese", "中文");
            c.dutch = Language(c, screen, "Dutch", "Dutch", "Nederlands");
            c.danish = Language(c, screen, "Danish", "Danish", "Dansk");
            c.polish = Language(c, screen, "Polish", "Polish", "Polski");
            c.japanese = Language(c, screen, "Japanese", "Japanese", "日本語");
            c.arabic = Language(c, screen, "Arabic", "Arabic", "العربية");
            c.hungarian = Language(c, screen, "Hungarian", "Hungarian", "Magyar");
        }

        static GameObject Language(LanguageSelectController c, Transform screen, string name, string language, string label)
        {
            // Each call's lambda captures its own language argument, so every button passes its
            // own string rather than the last one built.
            return Ui.Button(screen, name, label, () => c.SelectLanguage(language)).gameObject;
        }

        /// <summary>The terms and one button: Accept on the first launch, Back otherwise.</summary>
        public static void Terms(Transform screen, bool firstLaunch)
        {
            TandCController c = screen.gameObject.AddComponent<TandCController>();
            c.firstLaunch = firstLaunch;
            c.termsText = Ui.Text(screen, "TermsText", "");
            // The flag picks the button's object name, AcceptBtn or BackBtn, and the controller
            // keeps the button's Text rather than the button.
            c.buttonText = Label(Ui.Button(screen, firstLaunch ? "AcceptBtn" : "BackBtn", "", c.ButtonOnClick));
        }

        /// <summary>The list the entries go into, the add button (+) and the delete confirmation.</summary>
        public static void UserSelect(Transform screen, GameObject userEntry)
        {
            UserSelectController c = screen.gameObject.AddComponent<UserSelectController>();
            // The entries' parent is a plain child object of the screen. Its Transform is what the
            // controller keeps.
            c.userList = Ui.Object(screen, "Users").transform;
            c.userEntryPrefab = userEntry;
            Ui.Button(screen, "AddUserBtn", "+", c.AddUserOnClick);

            // Popup texts and buttons are children of the popup object, not of the screen, so they
            // sit under whatever the controller does with deleteUserPopup.
            c.deleteUserPopup = Ui.Object(screen, "DeleteUserPopup");
            Transform popup = c.deleteUserPopup.transform;
            c.deleteUserPopupText = Ui.Text(popup, "Text", "");
            c.deleteUserPopupConfirmText = Label(Ui.Button(popup, "DeleteBtn", "", c.ConfirmDeleteUserOnClick));
            c.deleteUserPopupCancelText = Label(Ui.Button(popup, "CancelBtn", "", c.CancelDeleteUserOnClick));
        }

        /// <summary>A user entry (prefab): SelectBtn and DeleteBtn, bound by UserSelectController.</summary>
        static GameObject UserEntryPrefab()
        {
            GameObject entry = Engine.CreatePrefab("UserEntry");
            // No action is given here, so the names SelectBtn and DeleteBtn are the only link
            // between this prefab and the controller's binding and must stay as written.
            Ui.Button(entry.transform, "SelectBtn", "", null);
            Ui.Button(entry.transform, "DeleteBtn", "", null);
            return entry;
        }

        /// <summary>Title, three tab buttons and tabs, save, and the clear-all-data confirmation.</summary>
        public static void Settings(Transform screen)
        {
            SettingsController c = screen.gameObject.AddComponent<SettingsController>();
            c.titleText = Ui.Text(screen, "Title", "");
            // The tab indices 0, 1 and 2 match the order the tabs are added to c.tabs below: user
            // details first, then report, then data. Reordering either side switches which tab a
            // button shows.
            c.userDetailsTabText = Label(Ui.Button(screen, "UserDetailsTabBtn", "", () => c.ShowTab(0)));
            c.reportTabText = Label(Ui.Button(screen, "ReportTabBtn", "", () => c.ShowTab(1)));
            c.dataTabText = Label(Ui.Button(screen, "DataTabBtn", "", () => c.ShowTab(2)));

            Transform details = Ui.Object(screen, "UserDetailsTab").transform;
            c.ageText = Ui.Text(details, "AgeLabel", "");
            c.ageInputField = Ui.Input(details, "Age");
            // Each toggle's label is read back from its children with Label, just as for buttons.
            c.femaleToggle = Ui.Toggle(details, "Female", "", false);
            c.femaleText = Label(c.femaleToggle);
            c.maleToggle = Ui.Toggle(details, "Male", "", false);
            c.maleText = Label(c.maleToggle);
            c.leftHandedToggle = Ui.Toggle(details, "LeftHanded", "", false);
            c.leftHandedText = Label(c.leftHandedToggle);
            c.rightHandedToggle = Ui.Toggle(details, "RightHanded", "", false);
            c.rightHandedText = Label(c.rightHandedToggle);
            c.educationText = Ui.Text(details, "EducationLabel", "");
            c.educationInputField = Ui.Input(details, "Education");
            c.locationText = Ui.Text(details, "LocationLabel", "");
            c.locationInputField = Ui.Input(details, "Location");
            c.notesText = Ui.Text(details, "NotesLabel", "");
            c.notesInputField = Ui.Input(details, "Notes");

            Transform report = Ui.Object(screen, "ReportTab").transform;
            c.patientCodeText = Ui.Text(report, "PatientCodeLabel", "");
            c.patientCodeInputField = Ui.Input(report, "PatientCode");
            c.reportEmailText = Ui.Text(report, "ReportEmailLabel", "");
            c.reportEmailInputField = Ui.Input(report, "ReportEmail");

            Transform data = Ui.Object(screen, "DataTab").transform;
            c.dataBlurb = Ui.Text(data, "DataBlurb", "");
            c.dataPermissionToggle = Ui.Toggle(data, "DataPermission", "", false);
            c.dataPermissionText = Label(c.dataPermissionToggle);
            c.clearAllDataBtnText = Label(Ui.Button(data, "ClearAllDataBtn", "", c.ClearAllDataOnClick));

            // This order fixes the indices that ShowTab receives from the three tab buttons above.
            c.tabs.Add(details.gameObject);
            c.tabs.Add(report.gameObject);
            c.tabs.Add(data.gameObject);

            // Save and its confirmation text are children of the screen, not of any tab.
            c.saveBtnText = Label(Ui.Button(screen, "SaveBtn", "", c.SaveOnClick));
            c.savedText = Ui.Text(screen, "SavedText", "");

            c.clearAllDataPopup = Ui.Object(screen, "ClearAllDataPopup");
            Transform popup = c.clearAllDataPopup.transform;
            c.clearAllDataPopupText = Ui.Text(popup, "Text", "");
            c.clearAllDataPopupConfirmText = Label(Ui.Button(popup, "ClearBtn", "", c.ConfirmClearAllDataOnClick));
            c.clearAllDataPopupCancelText = Label(Ui.Button(popup, "CancelBtn", "", c.CancelClearAllDataOnClick));
        }

        /// <summary>
        /// The user button (patient code), begin test, the four game buttons in the sliding
        /// container, the about and terms buttons, and icons for user select, language and settings;
        /// all bound to BtnActions.
        /// </summary>
        public static void MainMenu(Transform screen)
        {
            MainMenuController c = screen.gameObject.AddComponent<MainMenuController>();
            BtnActions actions = screen.gameObject.AddComponent<BtnActions>();

            c.user = Label(Ui.Button(screen, "UserBtn", "", actions.UserButtonOnClick));
            c.beginTest = Label(Ui.Button(screen, "BeginTestBtn", "", actions.StartTestOnClick));

            // AddComponent<RectTransform> turns the plain object's Transform into a RectTransform.
            // The controller keeps that as the container, and the game buttons are parented to it.
            c.buttonsContainer = Ui.Object(screen, "GameButtons").AddComponent<RectTransform>();
            foreach (string game in new[] { "CRT", "NBack", "DSST", "TMT" })
                c.gameButtons.Add(Ui.Button(c.buttonsContainer, game, "", () => actions.FreeplayGameOnClick(game)).GetComponent<RectTransform>());

            c.popupAboutThisTool = Label(Ui.Button(screen, "AboutThisToolBtn", "", () => actions.ShowScreen("AboutThisToolScreen")));
            c.popupAboutThinc = Label(Ui.Button(screen, "AboutThincBtn", "", () => actions.ShowScreen("AboutThincScreen")));
            c.popupTandC = Label(Ui.Button(screen, "TandCBtn", "", () => actions.ShowScreen("TandCScreen")));

            // Fields of different kinds are kept here: the select-user Button, the language
            // button's GameObject, and for settings nothing.
            c.selectUserBtn = Ui.Button(screen, "SelectUserBtn", "", () => actions.ShowScreen("UserSelectScreen"));
            c.languageBtn = Ui.Button(screen, "LanguageBtn", "", () => actions.ShowScreen("LanguageSelectScreen")).gameObject;
            Ui.Button(screen, "SettingsBtn", "", () => actions.ShowScreen("SettingsScreen"));
        }

        /// <summary>The three links (logos) and a back icon.</summary>
        public static void AboutThinc(Transform screen)
        {
            AboutThincController c = screen.gameObject.AddComponent<AboutThincController>();
            // Each link calls its own controller method, and BackIcon adds a separate BtnActions
            // for the back button.
            Ui.Button(screen, "SponsorLink", "", c.WeltatiaOnClick);
            Ui.Button(screen, "ProgrammeLink", "", c.ThincOnClick);
            Ui.Button(screen, "DeveloperLink", "", c.LandeZo);
            BackIcon(screen);
        }

        public static void AboutThisTool(Transform screen)
        {
            BackIcon(screen);
        }

        static void BackIcon(Transform screen)
        {
            // Each call adds a new BtnActions to the screen it is given; MainMenu adds its own on
            // its screen.
            BtnActions actions = screen.gameObject.AddComponent<BtnActions>();
            Ui.Button(screen, "BackBtn", "", () => actions.ShowScreen("MainMenuScreen"));
        }

        /// <summary>
        /// GetComponentInChildren searches the component's own object and then its children,
        /// returning the first active Text found, or null when there is none.
        /// </summary>
        static Text Label(Component c) => c.GetComponentInChildren<Text>();
    }

    /// <summary>
    /// The screens' In and Out clips: the screen's CanvasGroup fades in over In and out over Out,
    /// and stays at 0 while hidden (MainMenuController starts its slide-in from that).
    /// </summary>
    public class ScreenFade : MonoBehaviour
    {
        Animator animator;
        CanvasGroup group;

        void Awake()
        {
            animator = GetComponent<Animator>();
            group = GetComponent<CanvasGroup>();
        }

        void LateUpdate()
        {
            // Only layer 0 is read. LateUpdate runs after the Animator has been updated this
            // frame, so the state read here is the current one.
            AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
            // normalizedTime goes past 1 once a clip has finished, so it is clamped. For example,
            // 1.3 becomes 1, which leaves In at alpha 1 and Out at 0.
            float t = Mathf.Clamp01(state.normalizedTime);
            // With t at 0.25, alpha is 0.25 in In and 0.75 in Out. In any state with another name,
            // alpha is 0.
            group.alpha = state.IsName("In") ? t : state.IsName("Out") ? 1 - t : 0;
        }
    }
}
