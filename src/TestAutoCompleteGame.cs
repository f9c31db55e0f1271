/*
 * One second after Start, builds a finished session of ten identical trials for whichever game
 * scene is active and passes it to AppManager.GameOver, so the game is never actually played. If
 * the scene name matches none of the four games, nothing happens.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TestAutoCompleteGame : MonoBehaviour {
	void Start() {
		// Invoke finds the method by its name string, so CompleteGame must keep this name.
		Invoke("CompleteGame", 1f);
	}

	void CompleteGame() {
		if (SceneManager.GetActiveScene().name == AppManager.Games.CRT.ToString()) {
			CRTStorage storedData = new CRTStorage();
			storedData.TimeStarted = System.DateTime.Now;
			for (int i = 0; i < 10; i++) {
				CRTStorage.CRTTrialStorage trial = new CRTStorage.CRTTrialStorage();
				trial.ImperativeSignal = CRTStorage.CRTTestArrowDirection.Left;
				trial.ImperativeSignalPosition = CRTStorage.CRTTestArrowDirection.Left;
				trial.InterStimulusIntervalFromPreviousToThisInMilisecs = 10;
				trial.LatencyInMilisecs = 10;
				trial.Response = CRTStorage.CRTTestArrowDirection.Left;
				trial.TrialNumber = i;
				storedData.Trials.Add(trial);
			}
			// Start and finish are read moments apart, so the recorded duration is close to zero.
			storedData.TimeCompleted = System.DateTime.Now;
			AppManager.GameOver(storedData);
		} else if (SceneManager.GetActiveScene().name == AppManager.Games.NBack.ToString()) {
			NBackStorage storedData = new NBackStorage();
			storedData.TimeStarted = System.DateTime.Now;
			for (int i = 0; i < 10; i++) {
				NBackStorage.NBackTrialStorage trial = new NBackStorage.NBackTrialStorage();
				trial.LatencyInMilisecs = 10;
				storedData.Trials.Add(trial);
			}
			storedData.TimeCompleted = System.DateTime.Now;
			AppManager.GameOver(storedData);
		} else if (SceneManager.GetActiveScene().name == AppManager.Games.TMT.ToString()) {
			TMTStorage tmtStorage = new TMTStorage();
            tmtStorage.TimeStarted = System.DateTime.Now;
			for (int i = 0; i < 10; i++) {
				TMTStorage.TMTTrialStorage trial = new TMTStorage.TMTTrialStorage();
				trial.WrongNodes = 1;
                trial.GameVersion = 1;
                trial.LostContacts = 1;
                trial.TransitionTimeInMilisecs = 1;
				tmtStorage.Trials.Add(trial);
			}
            // The finish is set 25 s after the start, so CalculatedScore is about (27000 - 25000)
            // * 0.09 + 2000 = 2180. Each trial has one wrong node and one lost contact, giving 20
            // errors, a best streak of 0 and an interquartile mean of 1 ms.
            tmtStorage.TimeCompleted = System.DateTime.Now.AddSeconds(25);
            AppManager.GameOver(tmtStorage);
		} else if (SceneManager.GetActiveScene().name == AppManager.Games.DSST.ToString()) {
			DSSTStorage dsStorage = new DSSTStorage();
            dsStorage.TimeStarted = System.DateTime.Now;
			for (int i = 0; i < 10; i++) {
				DSSTStorage.DSSTTrialStorage trial = new DSSTStorage.DSSTTrialStorage();
				trial.Errors = 1;
                trial.GameVersion = 1;
				trial.CompletionTimeInMilisecs = 1;
				dsStorage.Trials.Add(trial);
			}
            dsStorage.TimeCompleted = System.DateTime.Now;
            AppManager.GameOver(dsStorage);
		}
	}

}
