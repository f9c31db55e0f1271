/*
 * Runs the splash and tutorial menu for the current game: the last freeplay game in freeplay,
 * otherwise the active session's stage. Awake runs first. It destroys the canvas that does not
 * match the phone or standard visuals, then fills every label from localized strings. Start picks
 * the game name and removes the quit buttons outside freeplay. It then shows the "Splash" screen
 * for that game. If no data is saved for that game, it replaces the play buttons with the
 * instructions buttons. ShowScreen turns on the screen whose object name matches and strips
 * children meant for the other input type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class InstructionsManager : MonoBehaviour {

    /// <summary>
    /// Filled in Awake. The TBT3 and TMT4 touch and keyboard-mouse labels each share a single
    /// string.
    /// </summary>
    public Text CRT1;
    public Text CRT2Touch;
    public Text CRT2KBM;
    public Text CRT3ATouch;
    public Text CRT3AKBM;
    public Text CRT3BTouch;
    public Text CRT3BKBM;
    public Text TBT1;
    public Text TBT2;
    public Text TBT3Touch;
    public Text TBT3KBM;
    public Text TBT4A;
    public Text TBT4B;
    public Text TBT5A;
    public Text TBT5B;
    public Text DSS1;
    public Text DSS2Touch;
    public Text DSS2KBM;
    public Text DSS3A;
    public Text DSS3BKBM;
    public Text TMT1Touch;
    public Text TMT1KBM;
    public Text TMT2Touch;
    public Text TMT2KBM;
    public Text TMT3;
    public Text TMT4Touch;
    public Text TMT4KBM;
    public Text TMT5Touch;
    public Text TMT5KBM;

    /// <summary>
    /// Matched by GameObject name against "Splash" or "Tutorial" plus the game's enum name, so
    /// screen objects must be named exactly that way.
    /// </summary>
    public List<MenuScreenAnimController> screens = new List<MenuScreenAnimController>();

    public RectTransform quitCRT;
    public RectTransform quitNBack;
    public RectTransform quitDSST;
    public RectTransform quitTMT;

    public RectTransform playCRT;
    public RectTransform playNBack;
    public RectTransform playDSST;
    public RectTransform playTMT;

    public RectTransform instructionsCRT;
    public RectTransform instructionsNBack;
    public RectTransform instructionsDSST;
    public RectTransform instructionsTMT;

    private string gameName;

   

    /// <summary>
    /// Stays true unless saved data exists for the chosen game. It also stays true if gameName
    /// matches none of the four games.
    /// </summary>
    private bool firstTime = true;

    void Start() {

        if (AppManager.Instance.freePlay) {
            gameName = AppManager.Instance.lastFreeplayGame.ToString();
        } else {
            // Outside freeplay, all four quit buttons are destroyed, whichever game is current.
            gameName = MasterStorage.Instance.ActiveSession.stage.ToString();
            Destroy(quitCRT.gameObject);
            Destroy(quitNBack.gameObject);
            Destroy(quitDSST.gameObject);
            Destroy(quitTMT.gameObject);
        }

        // Counts records of that game's storage type. Any saved record means the player has played
        // it before.
        if (gameName == AppManager.Games.CRT.ToString()) {
            if (MasterStorage.Instance.GetGameDataCount<CRTStorage>(MasterStorage.RetrievalId.Both) > 0) {
                firstTime = false;
            }
        } else if (gameName == AppManager.Games.NBack.ToString()) {
            if (MasterStorage.Instance.GetGameDataCount<NBackStorage>(MasterStorage.RetrievalId.Both) > 0) {
                firstTime = false;
            }
        } else if (gameName == AppManager.Games.DSST.ToString()) {
            if (MasterStorage.Instance.GetGameDataCount<DSSTStorage>(MasterStorage.RetrievalId.Both) > 0) {
                firstTime = false;
            }
        } else if (gameName == AppManager.Games.TMT.ToString()) {
            if (MasterStorage.Instance.GetGameDataCount<TMTStorage>(MasterStorage.RetrievalId.Both) > 0) {
                firstTime = false;
            }
        }

        // The splash screen is shown before the first-time changes. Destroy only takes effect at
        // the end of the frame.
        ShowScreen("Splash" + gameName);

        if (firstTime) {
            FirstTimeChanges();
        }
    }

    /// <summary>
    /// Moves each instructions button into its play button's spot, then removes the play button.
    /// This applies to all four games at once, leaving a first-time player only the instructions
    /// path.
    /// </summary>
    void FirstTimeChanges() {
        instructionsCRT.anchoredPosition = playCRT.anchoredPosition;
        Destroy(playCRT.gameObject);
        instructionsNBack.anchoredPosition = playNBack.anchoredPosition;
        Destroy(playNBack.gameObject);
        instructionsDSST.anchoredPosition = playDSST.anchoredPosition;
        Destroy(playDSST.gameObject);
        instructionsTMT.anchoredPosition = playTMT.anchoredPosition;
        Destroy(playTMT.gameObject);
    }

    /// <summary>
    /// Opens the "Tutorial" screen for the same game that Start resolved.
    /// </summary>
    public void InstructionsClick() {
        if (AppManager.Instance.freePlay) {
            ShowScreen("Tutorial" + AppManager.Instance.lastFreeplayGame.ToString());
        } else {
            ShowScreen("Tutorial" + MasterStorage.Instance.ActiveSession.stage.ToString());
        }
    }

    /// <summary>
    /// The scene name must equal the game's enum name.
    /// </summary>
    public void PlayClick() {
        if (AppManager.Instance.freePlay) {
            SceneManager.LoadScene(AppManager.Instance.lastFreeplayGame.ToString());
        } else {
            SceneManager.LoadScene(MasterStorage.Instance.ActiveSession.stage.ToString());
        }
    }

    /// <summary>
    /// Unknown, Windows, OSX and WebGL are treated as keyboard and mouse, so any descendant whose
    /// name contains "Touch" is destroyed. Every other platform destroys names containing "KBM".
    /// The search includes inactive children. Because it matches substrings, a match removes that
    /// object's whole subtree.
    /// </summary>
    void DoPlatformSpecificCheck(GameObject screenObject) {
        if (AppManager.PlatformType == AppManager.PlatformTypes.Unknown
            || AppManager.PlatformType == AppManager.PlatformTypes.Windows
            || AppManager.PlatformType == AppManager.PlatformTypes.OSX
            || AppManager.PlatformType == AppManager.PlatformTypes.WebGL) {
            List<RectTransform> children = new List<RectTransform>(screenObject.GetComponentsInChildren<RectTransform>(true));
            for (int i = children.Count - 1; i >= 0; i--) {
                if (children[i].name.Contains("Touch")) {
                    Destroy(children[i].gameObject);
                }
            }
        } else {
            List<RectTransform> children = new List<RectTransform>(screenObject.GetComponentsInChildren<RectTransform>(true));
            for (int i = children.Count - 1; i >= 0; i--) {
                if (children[i].name.Contains("KBM")) {
                    Destroy(children[i].gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Null entries in the list are skipped. Every screen that does not match is turned off, and if
    /// several screens share a name, all of them turn on.
    /// </summary>
    public void ShowScreen(string screenToShow) {
        foreach (MenuScreenAnimController screen in screens) {
            if (screen != null) {
                if (screen.name == screenToShow) {
                    screen.On();
                    DoPlatformSpecificCheck(screen.gameObject);
                } else {
                    screen.Off();
                }
            }
        }
    }


    /// <summary>
    /// CanvasSTD and CanvasPhone both carry this component. Only the one matching UsePhoneVisuals
    /// survives. The early return keeps the destroyed canvas from filling its labels.
    /// </summary>
    void Awake() {

        if (AppManager.UsePhoneVisuals && this.name == "CanvasSTD") {
            Destroy(this.gameObject);
            return;
        } else if (!AppManager.UsePhoneVisuals && this.name == "CanvasPhone") {
            Destroy(this.gameObject);
            return;
        }

        CRT1.text = AppManager.GetString(Strings.S.CRT1);
        CRT2Touch.text = AppManager.GetString(Strings.S.CRT2Touch);
        CRT2KBM.text = AppManager.GetString(Strings.S.CRT2KBM);
        CRT3ATouch.text = AppManager.GetString(Strings.S.CRT3ATouch);
        CRT3AKBM.text = AppManager.GetString(Strings.S.CRT3AKBM);
        CRT3BTouch.text = AppManager.GetString(Strings.S.CRT3BTouch);
        CRT3BKBM.text = AppManager.GetString(Strings.S.CRT3BKBM);
        TBT1.text = AppManager.GetString(Strings.S.TBT1);
        TBT2.text = AppManager.GetString(Strings.S.TBT2);
        TBT3Touch.text = AppManager.GetString(Strings.S.TBT3);
        TBT3KBM.text = AppManager.GetString(Strings.S.TBT3);
        TBT4A.text = AppManager.GetString(Strings.S.TBT4A);
        TBT4B.text = AppManager.GetString(Strings.S.TBT4B);
        TBT5A.text = AppManager.GetString(Strings.S.TBT5A);
        TBT5B.text = AppManager.GetString(Strings.S.TBT5B);
        DSS1.text = AppManager.GetString(Strings.S.DSS1);
        DSS2Touch.text = AppManager.GetString(Strings.S.DSS2Touch);
        DSS2KBM.text = AppManager.GetString(Strings.S.DSS2KBM);
        DSS3A.text = AppManager.GetString(Strings.S.DSS3A);
        DSS3BKBM.text = AppManager.GetString(Strings.S.DSS3BKBM);
        TMT1Touch.text = AppManager.GetString(Strings.S.TMT1Touch);
        TMT1KBM.text = AppManager.GetString(Strings.S.TMT1KBM);
        TMT2Touch.text = AppManager.GetString(Strings.S.TMT2Touch);
        TMT2KBM.text = AppManager.GetString(Strings.S.TMT2KBM);
        TMT3.text = AppManager.GetString(Strings.S.TMT3);
        TMT4Touch.text = AppManager.GetString(Strings.S.TMT4);
        TMT4KBM.text = AppManager.GetString(Strings.S.TMT4);
        TMT5Touch.text = AppManager.GetString(Strings.S.TMT5Touch);
        TMT5KBM.text = AppManager.GetString(Strings.S.TMT5KBM);
    }

}
