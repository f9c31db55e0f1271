/*
 * Pages through a list of instruction panels with Next and Prev, showing one panel at a time.
 * Stepping past the last panel loads the game scene. UpdateStage is also set as the screen
 * animation controller's onAction, so the current panel is laid out when that action fires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class IntructionsScreen : MonoBehaviour {

    private int stage = 0;
    [SerializeField]
    public List<GameObject> stageElements = new List<GameObject>();
    public Text prev, next;

    private GameObject prevButton;

    void Start() {
        GetComponent<MenuScreenAnimController>().onAction = UpdateStage;
        // The panel must have a direct child named "PrevButton".
        prevButton = transform.Find("PrevButton").gameObject;


        prev.text = AppManager.GetString(Strings.S.Back_Navigation);
    }

    public void NextButtonPress() {
        stage++;
        UpdateStage();
    }
    public void PrevButtonPress() {
        if (stage > 0) {
            stage--;
            UpdateStage();
        }
    }

    private void InstructionsFinished() {
        if (AppManager.Instance.freePlay) {
            SceneManager.LoadScene(AppManager.Instance.lastFreeplayGame.ToString());
        } else {
            SceneManager.LoadScene(MasterStorage.Instance.ActiveSession.stage.ToString());
        }

    }
    /// <summary>
    /// Example with 3 panels: at stage 2 the next label becomes Start, and the next press makes
    /// stage 3, which loads the scene instead of updating panels. Prev is hidden only at stage 0.
    /// </summary>
    void UpdateStage() {
        if (stage >= stageElements.Count) {
            InstructionsFinished();

            return;
        }

        if (stage == stageElements.Count - 1) {
            next.text = AppManager.GetString(Strings.S.Start);
        } else {
            next.text = AppManager.GetString(Strings.S.Next);
        }

        for (int i = 0; i < stageElements.Count; i++) {
            if (stage == i) {
                stageElements[i].SetActive(true);
            } else {
                stageElements[i].SetActive(false);
            }
        }
        if (stage == 0) {
            prevButton.SetActive(false);
        } else {
            prevButton.SetActive(true);
        }
    }

}
