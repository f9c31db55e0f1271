/*
 * Steps through tutorial overlays one at a time; each press hides the previous overlay and shows
 * the next. The press after the last overlay loads the DSST scene. CurrentStep counts the overlays
 * shown so far, and the button label switches to "Finish" once all are shown.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DSSTutorialScript : MonoBehaviour {

    public GameObject[] StepOverlays;
    private int CurrentStep;
    public GameObject NextButtonLabel;

    /// <summary>
    /// Hides every overlay so that none is visible before the first press.
    /// </summary>
    void Awake() {
        for (int i = 0; i < StepOverlays.Length; i++) {
            StepOverlays[i].SetActive(false);
        }

    }

    /// <summary>
    /// Example with 3 overlays: presses 1 to 3 show overlays 0 to 2, and the label reads Finish
    /// after press 3. Press 4 loads the scene.
    /// </summary>
    public void NextStep() {
        if (CurrentStep == StepOverlays.Length) {
            SceneManager.LoadScene(AppManager.Games.DSST.ToString());
        } else {
            if (CurrentStep > 0) StepOverlays[CurrentStep - 1].SetActive(false);
            NextButtonLabel.transform.GetChild(0).GetComponent<Text>().text = "Next Step";

            StepOverlays[CurrentStep].SetActive(true);

            CurrentStep++;
        }
        if (CurrentStep == StepOverlays.Length) {
            NextButtonLabel.transform.GetChild(0).GetComponent<Text>().text = "Finish";
        }
    }
}
