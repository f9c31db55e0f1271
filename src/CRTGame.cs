/*
 * Runs a two-minute choice reaction test: each trial waits a per-trial delay, shows a left- or
 * right-pointing arrow on one side, and scores the player's left/right button press, click or
 * arrow key. Each frame, Update_Playing first advances a trial state machine in Update_Timer
 * (start, display, 2-second timeout) and then judges input in CheckInput. Every outcome goes
 * through RecordTrialEnd and MoveToNext, which fetches the next trial from CRTSequence or calls
 * GameOver. trialState, currentTrial and currentTrialStartedTimer are shared across these methods,
 * and results build up in a CRTStorage that GameExit passes to AppManager. Time.fixedDeltaTime is
 * switched to the sequence's step for the run and restored in GameOver.
 */
using UnityEngine;

public class CRTGame : THINCGame {

    public GameObject buttonLeft;
    public GameObject buttonRight;
    public GameObject buttonLeftAlt;
    public GameObject buttonRightAlt;
    public GameObject pointingLeft;
    public GameObject pointingRight;
    public GameObject dividerLine;

    public float trialDistanceFromCenter;
    public float buttonDistanceFromMargin;
    public float buttonDistanceFromMarginAlt;

    private CRTTrial currentTrial;
    /// <summary>
    /// Starts one before the first trial, so the first MoveToNext call from StartGame lands on
    /// index 0.
    /// </summary>
    private int currentTrialIndex = -1;
    private float xButtonLeft, xButtonRight;
    private Vector3 posTrialLeft, posTrialRight;
    /// <summary>
    /// Seconds a stimulus stays up before the trial is recorded as a timeout.
    /// </summary>
    private const float TRIAL_DISPLAY_TIME = 2f;
    /// <summary>
    /// Presses within this many seconds after the stimulus appears count as anticipations, and
    /// recorded latencies are measured from the end of this window.
    /// </summary>
    private const float TRIAL_ANTICIPATION_TIME = 0.1f;
    private const int LAYER_USHER_BUTTONS = 1;
    private CRTSequence sequence;
    private CRTStorage metrics = new CRTStorage();
    private float prevFixedTimeStep;
    /// <summary>
    /// Record of the trial in progress, created in RecordTrialStart and completed by
    /// RecordTrialEnd; it is added to metrics.Trials before its fields are set.
    /// </summary>
    private CRTStorage.CRTTrialStorage currentTrialStorage;
    protected override void Start()
    {
        base.Start();

        // On the phone layout the alternate buttons replace buttonLeft and buttonRight, so every
        // later use (alignment, animators, hit tests) refers to the pair that stays visible.
        if (GameLayoutSelect.UsePhoneLayout)
        {
            buttonLeft.SetActive(false);
            buttonRight.SetActive(false);

            buttonLeft = buttonLeftAlt;
            buttonRight = buttonRightAlt;
        }
        else
        {
            buttonLeftAlt.SetActive(false);
            buttonRightAlt.SetActive(false);
        }
        
        sequence = new CRTSequence();

        _transform = transform;

        // GetScreenData computes the positions that AlignChildren applies, so it has to run first.
        GetScreenData();
        AlignChildren();
        HideStimulus();
        // The previous fixed step is kept so GameOver can restore it; trial delays are whole
        // multiples of CRTSequence.FIXED_TIMESTEP.
        prevFixedTimeStep = Time.fixedDeltaTime;
        Time.fixedDeltaTime = CRTSequence.FIXED_TIMESTEP;


        // Added after the layout swap, so the intro and outro animate the buttons actually in use.
        introOutroAnimators.Add(buttonLeft.GetComponent<Animator>());
        introOutroAnimators.Add(buttonRight.GetComponent<Animator>());
        introOutroAnimators.Add(dividerLine.GetComponent<Animator>());

        PlaySound_Intro();
        StartIntro();
    }

    protected override void StartIntro()
    {
        base.StartIntro();

        gameState = GameStates.INTRO;

        foreach (Animator a in introOutroAnimators)
        {
            a.SetTrigger(AnimatorHashes.USHER_INTRO);
        }

        stateUpdater = Update_Intro;
    }

    protected override void StartGame()
    {
        gameState = GameStates.PLAYING;
        timeStartedGame = Time.time;
        fpsdata = new PerformanceData();
        stateUpdater = Update_Playing;
        PlaySound_Start(0);

        metrics.TimeStarted = System.DateTime.Now;

        OrientationRecorder.StartRecording(AppManager.Games.CRT);

        // Moves currentTrialIndex from -1 to 0 and sets the state to WAITING_TO_START_TIMER, which
        // the next Update_Timer call picks up.
        MoveToNext();
    }

    protected override void Update_Playing()
    {
        if (isGameOver || gameState != GameStates.PLAYING) return;

        // The timer runs before input, so a trial that times out this frame has already moved on
        // to the next one when CheckInput reads trialState.
        Update_Timer();       
        fpsdata.AddFrameUpdate(Time.deltaTime);
        fpsCounter.LogUpdate(fpsdata);
        CheckInput();
    }

    private void Update_Timer()
    {
        // Measured from timeStartedGame, so play lasts 120 seconds however many trials have run.
        if(Time.time >= timeStartedGame + 2 * 60) //Game over after 2 minutes
        {
            GameTimeOver();
        }
        else if (trialState == TrialStates.WAITING_TO_START_TIMER)
        {
            // The trial's clock starts on the first frame it is in play, not when the previous
            // trial ended.
            RecordTrialStart();
            currentTrialStartedTimer = Time.time;
            trialState = TrialStates.WAITING_FOR_DISPLAY_TIMER;
        }
        else if (trialState == TrialStates.WAITING_FOR_DISPLAY_TIMER)
        {
            // Checked once per frame, so the arrow appears on the first frame at or past the
            // deadline: with a start at 10.0 s and a delay of 1.5 s it shows from 11.5 s and times
            // out from 13.5 s.
            if (Time.time >= currentTrialStartedTimer + currentTrial.delayBeforeDisplay)
            {
                fpsdata.AddCriticalMoment(Time.deltaTime);
                ShowStimulus_Display();
                trialState = TrialStates.SHOWING;
            }
        }
        else if (trialState == TrialStates.SHOWING)
        {
            if (Time.time >= currentTrialStartedTimer + currentTrial.delayBeforeDisplay + TRIAL_DISPLAY_TIME)
            {
                ChoiceTimeOver();
            }
        }
    }

    private void HideStimulus()
    {
        pointingLeft.SetActive(false);
        pointingRight.SetActive(false);
    }

    private void ShowStimulus_Display()
    {
        // Arrow direction and screen side are chosen independently, so either arrow can appear at
        // either position.
        GameObject stimulus = (currentTrial.type == CRTTrialTypes.POINTING_LEFT ? pointingLeft : pointingRight);
        stimulus.transform.localPosition = (currentTrial.side == CRTTrialSides.LEFT ? posTrialLeft : posTrialRight);
        stimulus.SetActive(true);
    }

    private void GetScreenData()
    {
        // Right screen edge in world units; the left edge is taken as its negative, which holds
        // when the view is centered on x = 0. With xMax = 5 and a margin of 1 the buttons sit at x
        // = -4 and x = 4.
        float xMax = refCamera.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0)).x;
        float xMin = -xMax;
        xButtonLeft = xMin + (GameLayoutSelect.UsePhoneLayout ? buttonDistanceFromMarginAlt : buttonDistanceFromMargin);
        xButtonRight = xMax - (GameLayoutSelect.UsePhoneLayout ? buttonDistanceFromMarginAlt : buttonDistanceFromMargin);
        posTrialLeft = new Vector3(-trialDistanceFromCenter, 0, 0);
        posTrialRight = new Vector3(trialDistanceFromCenter, 0, 0);
        
        posTrialLeft.z = 0;
        posTrialRight.z = 0;
    }

    protected override void CheckInput()
    {
        // A new touch takes priority over a mouse click, which takes priority over any key press;
        // otherwise the result is NONE.
        InputType inputType = (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began ? InputType.TOUCH :
                              (Input.GetButtonDown("Fire1") ? InputType.MOUSE :
                              (Input.anyKeyDown ? InputType.KEY :  InputType.NONE)));

        if (inputType == InputType.NONE) return;
        // Presses sooner than INPUT_DELAY after the previous accepted one are ignored.
        if (Time.time < lastInputTime + INPUT_DELAY) return;

        // Set before the buttons are tested, so a press that hits neither button, or a key other
        // than the arrows, still restarts the delay and counts as a critical moment.
        lastInputTime = Time.time;
        fpsdata.AddCriticalMoment(Time.deltaTime);   

        // The click point is projected into world space and a ray is cast along +z for 100 units
        // against each button's collider; the left button is tested first.
        Vector3 inputCoords = refCamera.ScreenToWorldPoint(Input.mousePosition);
        RaycastHit hit;
                
        CRTTrialTypes selectedDirection;

        if ((inputType == InputType.KEY && Input.GetKeyDown(KeyCode.LeftArrow)) || 
            ((inputType == InputType.MOUSE || inputType == InputType.TOUCH) && buttonLeft.GetComponent<Collider>().Raycast(new Ray(inputCoords, Vector3.forward), out hit, 100.0f)))
        {
            buttonLeft.GetComponent<Animator>().SetTrigger(AnimatorHashes.HIGHLIGHT);
            selectedDirection = CRTTrialTypes.POINTING_LEFT;
        }
        else if ((inputType == InputType.KEY && Input.GetKeyDown(KeyCode.RightArrow)) ||
                 ((inputType == InputType.MOUSE || inputType == InputType.TOUCH) && buttonRight.GetComponent<Collider>().Raycast(new Ray(inputCoords, Vector3.forward), out hit, 100.0f)))
        {
            buttonRight.GetComponent<Animator>().SetTrigger(AnimatorHashes.HIGHLIGHT);
            selectedDirection = CRTTrialTypes.POINTING_RIGHT;
        }
        else return;
        

        // Reached when a trial has not started its timer yet, as after a timeout earlier in this
        // same frame; no record exists, so one is created here before the press is scored as an
        // anticipation.
        if (trialState == TrialStates.WAITING_TO_START_TIMER)
        {
            RecordTrialStart();
            currentTrialStartedTimer = Time.time;
            trialState = TrialStates.NONE;
            ChoiceWasPremature(selectedDirection, inputType);
        } 
        else if (trialState == TrialStates.WAITING_FOR_DISPLAY_TIMER)
        {
            ChoiceWasPremature(selectedDirection, inputType);
        } 
        else if (trialState == TrialStates.SHOWING && Time.time <= currentTrialStartedTimer + currentTrial.delayBeforeDisplay + TRIAL_ANTICIPATION_TIME)
        {
            ChoiceWasPremature(selectedDirection, inputType);
        }
        else if (trialState == TrialStates.SHOWING && currentTrial.type == selectedDirection)
        {
            ChoiceWasRight(selectedDirection, inputType);
        }
        else
        {
            ChoiceWasWrong(selectedDirection, inputType);
        }
    }

    private void GameTimeOver()
    {
        isGameOver = true;
        // Records the trial in progress as a timeout; isGameOver is already set, so MoveToNext
        // then ends the game. Between trials none is in progress, and the game just ends.
        if (trialState == TrialStates.WAITING_TO_START_TIMER)
            MoveToNext();
        else
            ChoiceTimeOver(); // Yes, same :)
    }

    protected override void GameOver()
    {
        HideStimulus();
        metrics.TimeCompleted = System.DateTime.Now;
        // Average frame time in milliseconds, truncated: an average of 0.0167 s becomes 16.
        metrics.environmentalPerformanceRatingAverage = (int) (fpsdata.avgFrameUpdate * 1000f);
        metrics.environmentalPerformanceRatingCritical = fpsdata.GetCriticalSpikes(INPUT_DELAY);

        OrientationRecorder.StopRecording();

        isGameOver = true;
        // Restores the fixed step saved in Start.
        Time.fixedDeltaTime = prevFixedTimeStep;
        StartOutro();
        PlaySound_Outro();
    }

    protected override void GameExit()
    {
        AppManager.GamePerformanceData(fpsdata);
        AppManager.GameOver(metrics);
    }

    private void ChoiceTimeOver()
    {
        PlaySound_Incorrect();
        // No response was given, so direction and input type are recorded as None.
        RecordTrialEnd(CRTStorage.ErrorId.Timeout, CRTStorage.CRTTestArrowDirection.None, AppManager.InputTypes.None);
        MoveToNext();
    }

    private void ChoiceWasWrong(CRTTrialTypes selectedDirection, InputType inputType)
    {
        PlaySound_Incorrect();
        RecordTrialEnd(CRTStorage.ErrorId.WrongButtonPress, ConvertStimulusType(selectedDirection), ConvertInputType(inputType));
        MoveToNext();
    }

    private void ChoiceWasPremature(CRTTrialTypes selectedDirection, InputType inputType)
    {
        PlaySound_Incorrect();
        RecordTrialEnd(CRTStorage.ErrorId.Anticipation, ConvertStimulusType(selectedDirection), ConvertInputType(inputType));
        MoveToNext();
    }

    private void ChoiceWasRight(CRTTrialTypes selectedDirection, InputType inputType)
    {
        PlaySound_Correct();
        RecordTrialEnd(CRTStorage.ErrorId.None, ConvertStimulusType(selectedDirection), ConvertInputType(inputType));
        MoveToNext();
    }

    private void MoveToNext()
    {
        HideStimulus();

        currentTrialIndex++;
        // Ends on reaching MAX_TRIALS or once isGameOver is set, as GameTimeOver does; otherwise
        // the next trial is fetched and waits for Update_Timer to start it.
        if (currentTrialIndex == CRTSequence.MAX_TRIALS || isGameOver)
        {
            GameOver();
        }
        else
        {
            currentTrial = sequence.GetIndex(currentTrialIndex);
            trialState = TrialStates.WAITING_TO_START_TIMER;
        }
    }

    private void AlignChildren()
    {
        pointingLeft.transform.localPosition = posTrialLeft;
        pointingRight.transform.localPosition = posTrialRight;
        buttonLeft.transform.localPosition = new Vector3(xButtonLeft, buttonLeft.transform.localPosition.y, _transform.position.z);
        buttonRight.transform.localPosition = new Vector3(xButtonRight, buttonLeft.transform.localPosition.y, _transform.position.z);
    }

    private void SetNodeName(GameObject node, string name)
    {
        node.GetComponentInChildren<TextMesh>().text = name;
        node.name = name;
    }

    private void RecordTrialStart()
    {
        currentTrialStorage = new CRTStorage.CRTTrialStorage();

        metrics.Trials.Add(currentTrialStorage);
        // Trial numbers are 1-based.
        currentTrialStorage.TrialNumber = currentTrialIndex + 1;
        currentTrialStorage.ImperativeSignal = ConvertStimulusType(currentTrial.type);
        currentTrialStorage.ImperativeSignalPosition = ConvertImperativeSignalPositionType(currentTrial.side);
    }

    private void RecordTrialEnd(CRTStorage.ErrorId errorType, CRTStorage.CRTTestArrowDirection selectedDirection, AppManager.InputTypes inputType)
    {
        // Subtract the anticipation time from the movement time in the records
        float movementTime = Time.time - (currentTrialStartedTimer + currentTrial.delayBeforeDisplay + TRIAL_ANTICIPATION_TIME);
        
        currentTrialStorage.Response = selectedDirection;
        // The stored interval is this trial's own pre-display delay, in milliseconds.
        currentTrialStorage.InterStimulusIntervalFromPreviousToThisInMilisecs = Mathf.RoundToInt(1000 * currentTrial.delayBeforeDisplay);
        // Start 10.0 s, delay 1.5 s, press at 11.9 s: 11.9 - 11.6 = 0.3, stored as 300 ms.
        // Anticipations can come out negative, and a trial that runs out its display time records
        // at least 1900 ms.
        currentTrialStorage.LatencyInMilisecs = Mathf.RoundToInt(1000 * movementTime);
        currentTrialStorage.inputType = inputType;
        currentTrialStorage.ErrorType = errorType;
    }
    /// <summary>
    /// Any value other than the two directions maps to None.
    /// </summary>
    private CRTStorage.CRTTestArrowDirection ConvertStimulusType(CRTTrialTypes selectedDirection)
    {
        switch (selectedDirection)
        {
            case CRTTrialTypes.POINTING_RIGHT: return CRTStorage.CRTTestArrowDirection.Right;
            case CRTTrialTypes.POINTING_LEFT: return CRTStorage.CRTTestArrowDirection.Left;
            default : return CRTStorage.CRTTestArrowDirection.None;
        }
    }

    private CRTStorage.CRTTestArrowDirection ConvertImperativeSignalPositionType(CRTTrialSides selectedSide)
    {
        switch (selectedSide)
        {
            case CRTTrialSides.RIGHT: return CRTStorage.CRTTestArrowDirection.Right;
            case CRTTrialSides.LEFT: return CRTStorage.CRTTestArrowDirection.Left;
            default: return CRTStorage.CRTTestArrowDirection.None;
        }
    }
};

/// <summary>
/// One trial's settings: arrow direction, screen side and the wait before the arrow is shown.
/// </summary>
public struct CRTTrial
{
    public CRTTrialTypes type;
    public CRTTrialSides side;
    public float delayBeforeDisplay;

    /// <summary>
    /// The delay is rounded toward zero to a multiple of CRTSequence.FIXED_TIMESTEP, so with a step
    /// of 0.02 a delay of 1.234 becomes about 1.22.
    /// </summary>
    public CRTTrial(CRTTrialTypes type, CRTTrialSides side, double delayBeforeDisplay)
    {
        this.type = type;
        this.side = side;
        
        // Truncate delay to steps of FIXED_TIMESTEP
        this.delayBeforeDisplay = (float)delayBeforeDisplay - ((float)delayBeforeDisplay % CRTSequence.FIXED_TIMESTEP);
    }
}
