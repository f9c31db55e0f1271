/*
 * Shows five scores as balls. Start fills the labels with localized names, and Show stores the
 * scores and returns every ball to white at zero height. Two seconds later each ball fades to a
 * colour and slides to a height, both derived by AppManager from its score and both taking three
 * seconds. Colour runs through CrossFadeColor and height through DOTween, so the reset has to
 * clear both.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BallGraph : MonoBehaviour
{
    public RectTransform q;
    public RectTransform c;
    public RectTransform n;
    public RectTransform d;
    public RectTransform t;

    public Image qImg;
    public Image cImg;
    public Image nImg;
    public Image dImg;
    public Image tImg;

    public Text qText;
    public Text crtText;
    public Text nbackText;
    public Text dssText;
    public Text tmtText;

    int qScore;
    int cScore;
    int nScore;
    int dScore;
    int tScore;

    private const float animWait = 2f;
    private const float animDuration = 3f;

    void Start()
    {
        qText.text = AppManager.GetString(Strings.S.Questionnaire);
        crtText.text = AppManager.GetString(Strings.S.Spotter);
        nbackText.text = AppManager.GetString(Strings.S.SymbolCheck_MultiLine);
        dssText.text = AppManager.GetString(Strings.S.CodeBreaker_MultiLine);
        tmtText.text = AppManager.GetString(Strings.S.Trails);
    }

    public void Show(int questionnaireScore, int crtScore, int nbackScore, int dssScore, int tmtScore)
    {
        qScore = questionnaireScore;
        cScore = crtScore;
        nScore = nbackScore;
        dScore = dssScore;
        tScore = tmtScore;
        ResetBalls();
        // Invoke finds the method by its string name, so renaming DoColourFade stops the animation
        // with no compile error.
        Invoke("DoColourFade", animWait);
    }

    private void DoColourFade()
    {
        // CrossFadeColor tints the image's CanvasRenderer, not Image.color. With useAlpha false
        // only the RGB channels fade, and with ignoreTimeScale false the fade follows
        // Time.timeScale.
        qImg.CrossFadeColor(AppManager.ColourFromScore(qScore), animDuration, false, false);
        cImg.CrossFadeColor(AppManager.ColourFromScore(cScore), animDuration, false, false);
        nImg.CrossFadeColor(AppManager.ColourFromScore(nScore), animDuration, false, false);
        dImg.CrossFadeColor(AppManager.ColourFromScore(dScore), animDuration, false, false);
        tImg.CrossFadeColor(AppManager.ColourFromScore(tScore), animDuration, false, false);

        // Tweens only local Y, so x and z stay where the layout put them.
        q.DOLocalMoveY(AppManager.BallGraphYFromScore(qScore), animDuration);
        c.DOLocalMoveY(AppManager.BallGraphYFromScore(cScore), animDuration);
        n.DOLocalMoveY(AppManager.BallGraphYFromScore(nScore), animDuration);
        d.DOLocalMoveY(AppManager.BallGraphYFromScore(dScore), animDuration);
        t.DOLocalMoveY(AppManager.BallGraphYFromScore(tScore), animDuration);
    }

    private void ResetBalls()
    {
        // Reset is immediate so a repeated Show restarts every ball from the same white,
        // zero-height state: running moves stop, and the tint of an earlier fade goes.
        qImg.color = cImg.color = nImg.color = dImg.color = tImg.color = Color.white;
        // Setting Image.color alone does not undo a CrossFadeColor tint, so a zero-duration fade
        // puts the renderer tint back to white at once.
        foreach (Image img in new[] { qImg, cImg, nImg, dImg, tImg }) img.CrossFadeColor(Color.white, 0f, true, false);
        // Without killing the tweens, a move still running from the last Show would keep
        // overwriting the Y that is zeroed below.
        foreach (RectTransform ball in new[] { q, c, n, d, t }) ball.DOKill();
        q.localPosition = new Vector3(q.localPosition.x, 0, q.localPosition.z);
        c.localPosition = new Vector3(c.localPosition.x, 0, c.localPosition.z);
        n.localPosition = new Vector3(n.localPosition.x, 0, n.localPosition.z);
        d.localPosition = new Vector3(d.localPosition.x, 0, d.localPosition.z);
        t.localPosition = new Vector3(t.localPosition.x, 0, t.localPosition.z);
    }
}
