// Part of the player (the engine's part of starting the game): the research platform's menu scene, RadarMenu.
using UnityEngine;
using UnityEngine.UI;

namespace Player.Scenes
{
    /// <summary>
    /// What MenuManager.Start looks up: MenuCanvas with its seven screens, each with its controller,
    /// the texts and buttons the controller reads or sets, and the buttons' bindings (screen changes
    /// through BtnActions.ShowScreen). Waiting indicators are left to the engine.
    /// </summary>
    public static class RadarMenu
    {
        /// <summary>
        /// Unlike MenuScene, there is a single canvas with no STD or Phone pair, and only seven
        /// screens, each made here by name.
        /// </summary>
        public static void Build()
        {
            Transform canvas = Ui.Canvas("MenuCanvas");
            // This single BtnActions on the canvas serves every screen-change lambda below.
            BtnActions actions = canvas.gameObject.AddComponent<BtnActions>();

            // The local Terms builder is used here, with other object names than MenuScene.Terms:
            // the text is Terms and the button is Button, whichever flag is passed.
            Terms(Ui.Screen(canvas, "TandCScreen"), false);
            Terms(Ui.Screen(canvas, "FirstLaunchTandCScreen"), true);
            // The language screen is shared with the clinic menu, so it gets the same fifteen
            // language buttons.
            MenuScene.LanguageSelect(Ui.Screen(canvas, "LanguageSelectScreen"));

            // The screen variable is reused for each of the four login and test screens, so each
            // controller's fields must be filled before it is reassigned.
            Transform screen = Ui.Screen(canvas, "RadarQRLoginScreen");
            RadarQRLoginController qr = screen.gameObject.AddComponent<RadarQRLoginController>();
            qr.statusText = Ui.Text(screen, "Status", "");
            // The controller keeps the scan button's GameObject as well as its label, which is
            // read back from that object.
            qr.startScanBtn = Ui.Button(screen, "StartScanButton", "", qr.StartScan).gameObject;
            qr.startScanBtnText = Label(qr.startScanBtn);
            qr.showTextLoginBtnText = Label(Ui.Button(screen, "TextLoginButton", "", () => actions.ShowScreen("RadarTextLoginScreen")).gameObject);

            screen = Ui.Screen(canvas, "RadarTextLoginScreen");
            RadarTextLoginController text = screen.gameObject.AddComponent<RadarTextLoginController>();
            text.loginBlurb = Ui.Text(screen, "Blurb", "");
            text.serverText = Ui.Text(screen, "ServerLabel", "");
            text.serverInputField = Ui.Input(screen, "Server");
            text.tokenText = Ui.Text(screen, "TokenLabel", "");
            text.tokenInputField = Ui.Input(screen, "Token");
            text.loginStatusText = Ui.Text(screen, "Status", "");
            text.startLoginBtnText = Label(Ui.Button(screen, "LoginButton", "", text.Login).gameObject);
            text.backToQRBtnText = Label(Ui.Button(screen, "BackButton", "", () => actions.ShowScreen("RadarQRLoginScreen")).gameObject);
            text.tAndCsBtnText = Label(Ui.Button(screen, "TandCButton", "", () => actions.ShowScreen("TandCScreen")).gameObject);

            screen = Ui.Screen(canvas, "RadarSubmitDataScreen");
            RadarSubmitDataController submit = screen.gameObject.AddComponent<RadarSubmitDataController>();
            submit.titleText = Ui.Text(screen, "Title", "");
            submit.qText = Ui.Text(screen, "Questionnaire", "");
            submit.cText = Ui.Text(screen, "CRT", "");
            submit.nText = Ui.Text(screen, "NBack", "");
            submit.dText = Ui.Text(screen, "DSST", "");
            submit.tText = Ui.Text(screen, "TMT", "");
            submit.statusText = Ui.Text(screen, "Status", "");
            // The retry and finish Buttons are kept as Button components, so their labels are read
            // through .gameObject.
            submit.retryBtn = Ui.Button(screen, "RetryButton", "", submit.Retry);
            submit.retryBtnText = Label(submit.retryBtn.gameObject);
            // Finishing a submission switches to RadarBeginTestScreen through the shared
            // BtnActions.
            submit.finishBtn = Ui.Button(screen, "FinishButton", "", () => actions.ShowScreen("RadarBeginTestScreen"));
            submit.finishBtnText = Label(submit.finishBtn.gameObject);

            screen = Ui.Screen(canvas, "RadarBeginTestScreen");
            RadarBeginTestController begin = screen.gameObject.AddComponent<RadarBeginTestController>();
            begin.lastSubmissionText = Ui.Text(screen, "LastSubmission", "");
            begin.beginTestBtn = Ui.Button(screen, "BeginTestButton", "", begin.BeginTest).gameObject;
            begin.beginTestBtnText = Label(begin.beginTestBtn);
            begin.tandCBtnText = Label(Ui.Button(screen, "TandCButton", "", () => actions.ShowScreen("TandCScreen")).gameObject);
            // The error message, refresh and generic error buttons are children of
            // ErrorMessageBox, so they sit under that one object.
            begin.errorMessageBox = Ui.Object(screen, "ErrorMessageBox");
            begin.errorMessageText = Ui.Text(begin.errorMessageBox.transform, "Message", "");
            begin.refreshErrorBtn = Ui.Button(begin.errorMessageBox.transform, "RefreshErrorButton", "", begin.OnRefreshErrorBtn).gameObject;
            begin.refreshErrorBtnText = Label(begin.refreshErrorBtn);
            begin.genericErrorBtn = Ui.Button(begin.errorMessageBox.transform, "GenericErrorButton", "", begin.OnGenericErrorBtn).gameObject;
            begin.genericErrorBtnText = Label(begin.genericErrorBtn);

            // MenuManager is added only after every screen and controller above exists.
            Ui.Object(null, "MenuManager").AddComponent<MenuManager>();
        }

        /// <summary>The terms text and the accept (first launch) or back button.</summary>
        static void Terms(Transform screen, bool firstLaunch)
        {
            TandCController c = screen.gameObject.AddComponent<TandCController>();
            c.firstLaunch = firstLaunch;
            c.termsText = Ui.Text(screen, "Terms", "");
            // Both terms screens get the same button name. Only firstLaunch tells the controller
            // which role it has.
            c.buttonText = Label(Ui.Button(screen, "Button", "", c.ButtonOnClick).gameObject);
        }

        /// <summary>
        /// This takes a GameObject, unlike MenuScene.Label, which takes a Component. It returns the
        /// first active Text on the object or its children, or null.
        /// </summary>
        static Text Label(GameObject button)
        {
            return button.GetComponentInChildren<Text>();
        }
    }
}
