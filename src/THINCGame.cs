/*
 * Base game component that runs a four-state machine through the stateUpdater delegate, which
 * Update calls every frame. StartIntro or StartIntroStepped set INTRO and install Update_Intro,
 * which waits for every intro animator to reach its done state and then calls StartGame. StartGame
 * installs Update_Playing, which logs frame times and polls CheckInput. GameOver flags the end and
 * calls StartOutro, whose Update_Outro waits for the outro animations to finish, returns to IDLE,
 * clears the delegate and calls the derived GameExit. Sounds, the key mapping and performance
 * tracking are shared helpers for derived games.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// This is the base class (skeleton) for the THINC games. Please inherit this for the game implementation
/// </summary>
public abstract class THINCGame : MonoBehaviour {

    /// <summary>
    /// Animator layer index read by Update_Intro and Update_Outro; a derived game may change it
    /// before the intro starts.
    /// </summary>
    protected int LAYER_USHER = 1;

    protected enum GameStates {
        INTRO,
        PLAYING,
        OUTRO,
        IDLE
    }
    /// <summary>
    /// IDLE with a null stateUpdater means Update does nothing until a derived class starts the
    /// intro.
    /// </summary>
    protected GameStates gameState = GameStates.IDLE;

    public Camera refCamera;

    /// <summary>
    /// Seconds; the minimum gap between accepted inputs, and the base for the staggered delays in
    /// derived intros.
    /// </summary>
    protected const float INPUT_DELAY = 0.05f;
    protected enum InputType { MOUSE, TOUCH, KEY, NONE }

    #region Animators
    protected List<Animator> introOutroAnimators = new List<Animator>();
    #endregion // Animators

    protected AudioSource audioSource;
    protected AudioSource audioSourceStart;

    public AudioClip[] audioCorrect;
    public AudioClip audioIncorrect;
    public AudioClip audioIntro;
    public AudioClip audioOutro;
    public AudioClip audioStart;

    /// <summary>
    /// Position in audioCorrect of the next correct sound.
    /// </summary>
    protected int audioCorrectIndex;
    protected int audioIncorrectIndex;

    protected enum TrialStates {
        NONE,
        WAITING_TO_START_TIMER,
        WAITING_FOR_DISPLAY_TIMER,
        SHOWING
    }
    protected TrialStates trialState = TrialStates.NONE;

    /// <summary>
    /// Per-frame handler for the current state; replacing it is how the state machine changes
    /// state.
    /// </summary>
    protected System.Action stateUpdater;

    // internal state variables used by many derived classes
    protected bool isGameOver;
    protected bool isIntroTweenDone;

    // general behaviour tracking /////
    protected float timeStartedGame;
    protected float currentTrialStartedTimer;
    /// <summary>
    /// Time.time of the last accepted input, compared against INPUT_DELAY in CheckInput.
    /// </summary>
    protected float lastInputTime;
    ////////////////////////////////////

    protected static class InputKeys {
        /// <summary>
        /// Awake maps keys A, S, D, F, G and H to the strings "1" to "6" in keyIndex.
        /// </summary>
        public static KeyCode KEY1 = KeyCode.A;
        public static KeyCode KEY2 = KeyCode.S;
        public static KeyCode KEY3 = KeyCode.D;
        public static KeyCode KEY4 = KeyCode.F;
        public static KeyCode KEY5 = KeyCode.G;
        public static KeyCode KEY6 = KeyCode.H;
    }
    protected Dictionary<KeyCode, string> keyIndex = new Dictionary<KeyCode, string>();

    // performance monitoring
    protected Transform _transform;


    ////////////////////////////////////

    protected virtual void Awake() {
        // at this point everybody respond to the state machine which is driven by 
        // the Start functions so the initial state of the state machine is set in the individual Start functions.

        // make an audio device
        audioSource = gameObject.AddComponent<AudioSource>();
        // With playOnAwake off and spatialBlend at 0, both sources play only on request and as
        // flat 2D sound.
        audioSource.playOnAwake = false;
        audioSource.spatialBlend = 0f;

        // A separate source holds audioStart as its clip so PlaySound_Start can use PlayDelayed.
        audioSourceStart = transform.gameObject.AddComponent<AudioSource>();
        audioSourceStart.playOnAwake = false;
        audioSourceStart.spatialBlend = 0f;
        audioSourceStart.clip = audioStart;

        keyIndex[InputKeys.KEY1] = "1";
        keyIndex[InputKeys.KEY2] = "2";
        keyIndex[InputKeys.KEY3] = "3";
        keyIndex[InputKeys.KEY4] = "4";
        keyIndex[InputKeys.KEY5] = "5";
        keyIndex[InputKeys.KEY6] = "6";

        // The scene must contain an object tagged PerfTracker that carries a PerformanceTracker
        // component.
        fpsCounter = GameObject.FindGameObjectWithTag("PerfTracker").GetComponent<PerformanceTracker>();
    }

    protected virtual void Start() {
        // The 60 fps cap applies to the whole application.
        Application.targetFrameRate = 60;

        _transform = transform;
    }

    protected abstract void GameExit();

    protected virtual void StartIntro() {
        gameState = GameStates.INTRO;
        // The flag is set at once, so only the animators gate the move to StartGame.
        isIntroTweenDone = true;
        foreach (Animator animator in introOutroAnimators) {
            animator.SetTrigger(AnimatorHashes.USHER_INTRO);
        }
        stateUpdater = Update_Intro;
    }

    protected virtual void StartIntroStepped() {
        gameState = GameStates.INTRO;
        isIntroTweenDone = true;
        // A coroutine sends the triggers one per interval while Update_Intro is already polling.
        StartCoroutine(StartIntro_Enumerator(INPUT_DELAY));

        stateUpdater = Update_Intro;
    }

    protected virtual IEnumerator StartIntro_Enumerator(float interval) {
        foreach (Animator animator in introOutroAnimators) {
            animator.SetTrigger(AnimatorHashes.USHER_INTRO);
            yield return new WaitForSeconds(interval);
        }
    }

    protected virtual IEnumerator StartOutro_Enumerator(float interval) {
        yield return new WaitForSeconds(1f);    // we need to give the final tween time to draw after a flash evaporates

        PlaySound_Outro();

        foreach (Animator animator in introOutroAnimators) {
            animator.SetTrigger(AnimatorHashes.USHER_OUTRO);
            yield return new WaitForSeconds(interval);
        }
    }

    protected virtual void StartOutro() {
        gameState = GameStates.OUTRO;

        foreach (Animator animator in introOutroAnimators) {
            animator.SetTrigger(AnimatorHashes.USHER_OUTRO);
        }

        stateUpdater = Update_Outro;
    }

    protected virtual void StartGame() {
        gameState = GameStates.PLAYING;
        // Start time of play; fpsdata is replaced so frame stats begin here.
        timeStartedGame = Time.time;

        fpsdata = new PerformanceData();

        stateUpdater = Update_Playing;
    }

    protected virtual void Update() {
        // A null delegate, as after the outro, turns Update into a no-op.
        if (stateUpdater != null) {
            stateUpdater();
        }
    }

    protected virtual void Update_Intro() {
        // An empty animator list leaves this true, so the game starts on the first poll.
        bool areAllAnimatorsDone = true;

        foreach (Animator animator in introOutroAnimators) {
            // An animator that is not yet initialized, for example on an inactive object, keeps
            // the intro open.
            if (!animator.isInitialized) {
                areAllAnimatorsDone = false;
                break;
            }

            // Each animator must be in USHER.USHER_DONE on layer LAYER_USHER; the first one that
            // is not ends this frame's check.
            if (!animator.GetCurrentAnimatorStateInfo(LAYER_USHER).IsName("USHER.USHER_DONE")) {
                areAllAnimatorsDone = false;
                break;
            }
        }

        if (areAllAnimatorsDone && isIntroTweenDone) {
            StartGame();
        }
    }

    protected virtual void Update_Outro() {
        if (gameState != GameStates.OUTRO) {
            return;
        }

        bool areAllAnimatorsDone = true;

        // check whether every animator has finished playing its USHER_OUTRO state
        foreach (Animator animator in introOutroAnimators) {
            // Done means the animator is in USHER.USHER_OUTRO with normalizedTime at least 1, so
            // one still mid-clip or not yet switched keeps the outro running.
            if (!animator.GetCurrentAnimatorStateInfo(LAYER_USHER).IsName("USHER.USHER_OUTRO")) {
                areAllAnimatorsDone = false;
                break;
            }
            if (animator.GetCurrentAnimatorStateInfo(LAYER_USHER).normalizedTime < 1.0f) {
                areAllAnimatorsDone = false;
                break;
            }
        }

        // if all the animators are done with the outro
        if (areAllAnimatorsDone) {
            // then go back to the idle mode
            gameState = GameStates.IDLE;
            // we can also release the state updater, 
            stateUpdater = null;

            // Runs once, because stateUpdater is already null and this method will not be called
            // again.
            GameExit();
        }
    }

    protected virtual void Update_Playing() {
        // Stops frame logging and input once the game is over or the state has moved on.
        if (isGameOver || gameState != GameStates.PLAYING) {
            return;
        }

        // Every playing frame adds its time to fpsdata and hands the data to the tracker.
        fpsdata.AddFrameUpdate(Time.deltaTime);

        fpsCounter.LogUpdate(fpsdata);

        CheckInput();
    }

    protected virtual void PlaySound_Correct() {
        // Needs at least one clip. With 3 clips, successive correct answers play 0, 1, 2, 0, and
        // an incorrect answer resets the cycle to 0.
        audioSource.PlayOneShot(audioCorrect[audioCorrectIndex]);

        if (audioCorrectIndex < audioCorrect.Length - 1) {
            audioCorrectIndex++;
        } else {
            audioCorrectIndex = 0;
        }
    }

    protected virtual void PlaySound_Incorrect() {
        // Resetting here makes the next correct answer start again from the first clip.
        audioCorrectIndex = 0;
        audioSource.PlayOneShot(audioIncorrect);
    }

    protected virtual void PlaySound_Intro() {
        audioSource.PlayOneShot(audioIntro);
    }

    protected virtual void PlaySound_Outro() {
        audioSource.PlayOneShot(audioOutro);
    }

    protected virtual void PlaySound_Start(float delay = 0) {
        // The delay is in seconds from now.
        audioSourceStart.PlayDelayed(delay);
    }

    protected virtual void GameOver() {
        // Flagged first so Update_Playing stops before the outro begins.
        isGameOver = true;
        StartOutro();
    }

    protected virtual AppManager.InputTypes ConvertInputType(InputType inputType) {
        switch (inputType) {
            case InputType.KEY: return AppManager.InputTypes.Keyboard;
            case InputType.MOUSE: return AppManager.InputTypes.Mouse;
            case InputType.TOUCH: return AppManager.InputTypes.Touch;
            default: return AppManager.InputTypes.None;
        }
    }

    /// <summary>
    /// Classifies this frame's input and applies the anti-jitter window; it acts on nothing beyond
    /// updating lastInputTime, so games override it.
    /// </summary>
    protected virtual void CheckInput() {
        InputType inputType;

        // When several inputs arrive in one frame, the mouse button wins, then a new touch, then
        // any key.
        if (Input.GetButtonDown("Fire1")) {
            inputType = InputType.MOUSE;
        } else if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began) {
            inputType = InputType.TOUCH;
        } else if (Input.anyKeyDown) {
            inputType = InputType.KEY;
        } else {
            inputType = InputType.NONE;
        }

        // if there was no input at all, return
        if (inputType == InputType.NONE) {
            return;
        }

        // if the input is not responsive enough, disregard it (anti-jitter)
        if (Time.time < lastInputTime + INPUT_DELAY) {
            return;
        }

        // Only accepted input updates lastInputTime, so presses ignored inside the 0.05 s window
        // do not extend it.
        if (inputType != InputType.NONE) {
            lastInputTime = Time.time;
        }
    }

    protected PerformanceTracker fpsCounter;
    /// <summary>
    /// StartGame replaces this instance; it only covers frames before that.
    /// </summary>
    protected PerformanceData fpsdata = new PerformanceData();

    /// <summary>
    /// Spreads count points along x at the given spacing, centred on anchor.x, with y and z copied
    /// from anchor. Example: anchor.x 1, spacing 2, count 3 gives arcL 4 and x values -1, 1, 3;
    /// count 1 gives anchor.x; count 0 gives an empty array.
    /// </summary>
    protected static Vector3[] GetDistributedPositions(Vector3 anchor, float spacing, int count) {
        float arcL = (count - 1) * spacing;

        Vector3[] positions = new Vector3[count];

        // calculate the positions
        for (int i = 0; i < count; i++) {
            positions[i] = anchor;
            positions[i].x = -arcL / 2f + i * spacing;
            // this makes positioning relative to the anchor (if there is one)
            positions[i].x += anchor.x;
        }
        return positions;
    }

    ////////////////////////////////////
};
