/*
 * Runs a timed symbol-response round. Start builds 70 symbol nodes in a row off the right edge of
 * the screen, plus five answer buttons, one per glyph, then starts the stepped intro. Each
 * MoveToNext advances the probed index and tweens this container so the probed node slides onto
 * the input area over two seconds. A tap, click or mapped key naming the right glyph, a wrong
 * glyph, or a timeout each end the trial and call MoveToNext again. Indices 0 to 5 are practice;
 * from index 6 on, the probed node's symbol is hidden behind a question placeholder, and stimulus,
 * response, input type and latency are stored per trial. The round ends 120 seconds after index 6
 * began or when the index passes 45, and GameExit hands frame timings and metrics to AppManager.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using System;


public class TBTGame : THINCGame
{
    /// <summary>
    /// Starts at -1 so the first MoveToNext, called from StartGame, probes index 0.
    /// </summary>
    private int currentProbedIndex = -1;
    private Dictionary<int, GameObject> sequencePool = new Dictionary<int, GameObject>();
    public GameObject refInputArea, refButtons;

    /// <summary>
    /// Maps each glyph string to its button; key input looks buttons up here.
    /// </summary>
    private Dictionary<string, GameObject> buttonIndex = new Dictionary<string, GameObject>();

    public Canvas refDisplayTimer;
    private Image refTimerImage;

    public GameObject prefab, mirrorPrefab;
    public float height;
    private string currentProbedValue;
    private GameObject currentProbed;
    private Vector3 targetPosition;

    /// <summary>
    /// Distance between neighbouring sequence nodes. It is also how close the first node must get
    /// to its target before its trial clock runs.
    /// </summary>
    private const float X_SPACING = 2.22f;

    private const int TOTAL_SPAWNED_NODES = 70;
    private const float X_SPACING_BUTTONS = 1.8125f;
    private const float Z_INDEX = -2f;

    public static int myGameID = 2;
    private Vector3[] buttonPositions;
    /// <summary>
    /// Number of whole node spacings across the screen, used to pick which nodes play the outro.
    /// </summary>
    private int avgNodesOnScreen;

    private float width;
    private float xRight;

    /// <summary>
    /// Last practice index; only trials with a higher index are scored and recorded.
    /// </summary>
    private const int DEMO_LAST = 5;
    private const float SECS_PER_TRIAL = 2f;
    private float timeStartedTrial;

    private TBTSequence sequence;

    private NBackStorage metrics = new NBackStorage();
    private NBackStorage.NBackTrialStorage currentTrialStorage;

    protected override void Start()
    {
        base.Start();

        Debug.Log("Application.targetFrameRate: " + Application.targetFrameRate);

        // The timer starts empty; Update_Playing refills it once a trial is running.
        this.refTimerImage = this.refDisplayTimer.GetComponentInChildren<Image>();
        this.refTimerImage.fillAmount = 0.0f;

        if (GameLayoutSelect.UsePhoneLayout)
        {
            this.buttonPositions = THINCGame.GetDistributedPositions(this.refButtons.transform.position, 3.29875f, 5);
            this.refButtons.transform.localScale = new Vector3(2f, 2f, 2f);
        }
        else
        {
            this.buttonPositions = THINCGame.GetDistributedPositions(this.refButtons.transform.position, X_SPACING_BUTTONS, 5);
        }

        // Sets the inherited usher layer index to 4, the same layer DiscNodeController reads.
        LAYER_USHER = 4;
        this.sequence = new TBTSequence();

        // Right screen edge in world units. For example, 8.89 gives a width of 17.78, and
        // floor(17.78 / 2.22) gives 8 nodes on screen.
        this.xRight = this.refCamera.ScreenToWorldPoint(new Vector3(Screen.width, 0f, 0f)).x;
        this.width = this.xRight  * 2f;

        this.avgNodesOnScreen = Mathf.FloorToInt(this.width / X_SPACING);

        // Must come after xRight and the sequence are set, because node positions and ids come
        // from them.
        this.CreateSequenceNodes();

        // Button i gets glyph i. SetupAsButton renames the button to its glyph, and CheckInput
        // compares that name with the stimulus.
        string glyphs = this.sequence.GetPossibleSequenceGlyphs();
        for (int index = 0; index < this.buttonPositions.Length; index++)
        {
            GameObject button = GameObject.Instantiate(this.prefab, Vector3.zero, Quaternion.identity);

            button.transform.parent = this.refButtons.transform;
            button.transform.position = this.buttonPositions[index];

            button.GetComponent<DiscNodeController>().SetupAsButton(glyphs[index].ToString());

            if (GameLayoutSelect.UsePhoneLayout)
            {
                button.GetComponent<Animator>().SetInteger(AnimatorHashes.SIZE, 0);
            }
            else
            {
                button.GetComponent<Animator>().SetInteger(AnimatorHashes.SIZE, 3);
            }

            this.buttonIndex.Add(glyphs[index].ToString(), button);

            this.introOutroAnimators.Add(button.GetComponent<Animator>());
        }

        // Sequence nodes skip their usher intro; only the buttons were added to the intro
        // animators.
        foreach(var node in this.sequencePool.Values)
        {
            if(node.GetComponent<Animator>() != null)
            {
                node.GetComponent<Animator>().SetTrigger(AnimatorHashes.USHER_DONE);
            }
        }

        // Setup key index
        this.keyIndex[InputKeys.KEY1] = "1";
        this.keyIndex[InputKeys.KEY2] = "2";
        this.keyIndex[InputKeys.KEY3] = "3";
        // There is no glyph "4", so KEY4 and KEY5 map to "5" and "6". KEY6 is removed below
        // because only five glyphs have buttons.
        this.keyIndex[InputKeys.KEY4] = "5";
        this.keyIndex[InputKeys.KEY5] = "6";
        this.keyIndex.Remove(InputKeys.KEY6);

        this.StartIntroStepped();
    }

    protected override void StartOutro()
    {
        this.gameState = GameStates.OUTRO;

        // Covers nodes from avgNodesOnScreen before the current index up to, but not including,
        // avgNodesOnScreen after it. For example, index 20 with 8 on screen covers 12 to 27.
        // Indices with no node are skipped by TryGetValue.
        for (int index = this.currentProbedIndex - this.avgNodesOnScreen, count = this.currentProbedIndex + this.avgNodesOnScreen; index < count; index++)
        {
            GameObject node;

            if (this.sequencePool.TryGetValue(index, out node))
            {
                this.introOutroAnimators.Add(node.GetComponent<Animator>());
            }
        }

        this.StartCoroutine(this.StartOutro_Enumerator(0.1f));
        this.stateUpdater = Update_Outro;

    }

    protected override void StartIntroStepped()
    {
        DOTween.Init();

        this.PlaySound_Intro();

        base.StartIntroStepped();
    }

    protected override void StartGame()
    {
        base.StartGame();

        this.MoveToNext();
    }

    protected override void Update_Playing()
    {
        if (this.isGameOver || this.gameState != GameStates.PLAYING)
        {
            return;
        }

        // While the first node is still more than one spacing from its target, the trial start
        // keeps being pushed forward. Its two seconds therefore count only from near arrival.
        if (this.currentProbedIndex == 0 && Vector3.Distance(this._transform.position, this.targetPosition) > X_SPACING)
        {
            this.timeStartedTrial = Time.time;
            return;
        }

        this.fpsdata.AddFrameUpdate(Time.deltaTime);
        this.fpsCounter.LogUpdate(this.fpsdata);


        // Fill drops from 1 to 0 over the two-second trial.
        this.refTimerImage.fillAmount = (1 - (Time.time - this.timeStartedTrial)/SECS_PER_TRIAL);

        // Up game time passed
        if (Time.time >= this.timeStartedGame + 120f)
        {
            // timeStartedGame is set when index 6 begins, so practice trials do not use up the 120
            // seconds.
            this.GameOver();
            return;
        }
        else if (Time.time >= this.timeStartedTrial + SECS_PER_TRIAL)
        {
            // A timeout counts as a critical moment, recording the frame time of the frame that
            // noticed it.
            this.fpsdata.AddCriticalMoment(Time.deltaTime);

            // Wrong choice due to time over
            this.ChoiceTimedOut();
        }
        else
        {
            this.CheckInput();
        }
    }

    /// <summary>
    /// Runs after Update and the tween step, so the timer canvas sits on the probed node's current
    /// position.
    /// </summary>
    void LateUpdate()
    {
        if (this.gameState == GameStates.PLAYING && this.currentProbed != null)
        {
            refDisplayTimer.transform.position = this.currentProbed.transform.position;
        }
    }

    protected override void CheckInput()
    {
        // Check input
        THINCGame.InputType inputType = THINCGame.InputType.NONE;

        // if touch available...
        if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
        {
            // The checks run in the order touch, Fire1, any key, so only the first matching kind
            // counts in a frame.
            inputType = THINCGame.InputType.TOUCH;
        }
        else if (Input.GetButtonDown("Fire1"))
        {
            inputType = THINCGame.InputType.MOUSE;
        }
        else if (Input.anyKeyDown)
        {
            inputType = THINCGame.InputType.KEY;
        }

        // Inputs within INPUT_DELAY of the last accepted one are dropped. lastInputTime is updated
        // before any button is matched, so a click that hits no button still starts the delay.
        if (inputType == THINCGame.InputType.NONE || Time.time < this.lastInputTime + INPUT_DELAY)
        {
            return;
        }
        this.lastInputTime = Time.time;

        // Each accepted input records the current frame time as a critical moment.
        this.fpsdata.AddCriticalMoment(Time.deltaTime);

        // The expected glyph for the probed index. It equals the probed node's name, since nodes
        // are named from the same sequence.
        string stimulusValue = this.sequence.GetIndex(this.currentProbedIndex);

        // Click or Touch
        if (inputType == THINCGame.InputType.MOUSE || inputType == THINCGame.InputType.TOUCH)
        {
            // Get world position click
            var mouseInWorld = this.refCamera.ScreenToWorldPoint(Input.mousePosition);

            foreach (Transform button in this.refButtons.transform)
            {
                RaycastHit raycastHit;
                // Casts a ray from the click point along +z, up to 100 units, against each
                // button's own collider; the first hit decides the answer and returns.
                if (button.GetComponent<Collider>().Raycast(new Ray(mouseInWorld, Vector3.forward), out raycastHit, 100f))
                {   
                    // Only scored trials write to currentTrialStorage, which MoveToNext creates
                    // only for those indices.
                    if (this.currentProbedIndex > DEMO_LAST)
                    {
                        this.currentTrialStorage.Response = button.name;
                        this.currentTrialStorage.inputType = this.ConvertInputType(inputType);
                    }

                    if (button.name == stimulusValue)
                    {
                        // display correctness
                        this.ChoiceWasRight(button.gameObject);
                    }
                    else
                    {
                        this.ChoiceWasWrong(button.gameObject);
                    }

                    return;
                }
            }

        }
        else
            // Key press
        {
            foreach (var key in this.keyIndex.Keys)
            {
                if (Input.GetKeyDown(key))
                {
                    // The key mapping yields a glyph, and buttonIndex returns that glyph's button.
                    var button = this.buttonIndex[this.keyIndex[key]];
                    
                    if (this.currentProbedIndex > DEMO_LAST)
                    {
                        this.currentTrialStorage.Response = button.name;
                        this.currentTrialStorage.inputType = this.ConvertInputType(inputType);
                    }

                    if (button.name == stimulusValue)
                    {
                        this.ChoiceWasRight(button);
                    }
                    else
                    {
                        this.ChoiceWasWrong(button);
                    }

                    return;
                }
            }
        }
    }

    protected override void GameOver()
    {
        refTimerImage.fillAmount = 0.0f;

        // DateTime.Now gives local time.
        this.metrics.TimeCompleted = System.DateTime.Now;

        // Average frame time in whole milliseconds; for example, 0.0167 becomes 16.
        this.metrics.environmentalPerformanceRatingAverage = (int)(this.fpsdata.avgFrameUpdate * 1000.0f);
        // Counts critical-moment frame times above INPUT_DELAY, which serves here as the spike
        // threshold.
        this.metrics.environmentalPerformanceRatingCritical = this.fpsdata.GetCriticalSpikes(INPUT_DELAY);

        OrientationRecorder.StopRecording();

        base.GameOver();
    }

    protected override void GameExit()
    {
        AppManager.GamePerformanceData(this.fpsdata);
        AppManager.GameOver(this.metrics);
    }

    private void ChoiceWasWrong(GameObject button)
    {
        this.PlaySound_Incorrect();

        // Every other button resets its highlight, so only the chosen one shows the error.
        foreach (Transform child in this.refButtons.transform)
        {
            if (child.gameObject.Equals(button) == false)
            {
                child.GetComponent<Animator>().SetTrigger(AnimatorHashes.HIGHLIGHT_RESET);
            }
        }

        button.GetComponent<Animator>().SetTrigger(AnimatorHashes.HIGHLIGHT_ERROR);
        this.currentProbed.GetComponent<Animator>().SetTrigger(AnimatorHashes.HIGHLIGHT_ERROR);

        if (this.currentProbedIndex > DEMO_LAST)
        {
            // Latency is in whole milliseconds from the trial start; for example, 0.8437 elapsed
            // gives 844.
            currentTrialStorage.LatencyInMilisecs = Mathf.RoundToInt(1000.0f * (Time.time - this.timeStartedTrial));
        }

        this.MoveToNext();
    }

    private void ChoiceTimedOut()
    {
        this.PlaySound_Incorrect();

        this.currentProbed.GetComponent<Animator>().SetTrigger(AnimatorHashes.HIGHLIGHT_ERROR);

        if (this.currentProbedIndex > DEMO_LAST)
        {
            // A timeout records no input type, and its latency is at least two seconds.
            currentTrialStorage.inputType = AppManager.InputTypes.None;
            currentTrialStorage.LatencyInMilisecs = Mathf.RoundToInt(1000.0f * (Time.time - this.timeStartedTrial));
        }

        this.MoveToNext();
    }

    private void ChoiceWasRight(GameObject button)
    {
        this.PlaySound_Correct();

        foreach (Transform child in this.refButtons.transform)
        {
            if (child.gameObject.Equals(button) == false)
            {
                child.GetComponent<Animator>().SetTrigger(AnimatorHashes.HIGHLIGHT_RESET);
            }
        }

        button.GetComponent<Animator>().SetTrigger(AnimatorHashes.HIGHLIGHT_TRIGGER);

        if (this.currentProbedIndex > DEMO_LAST)
        {
            currentTrialStorage.LatencyInMilisecs = Mathf.RoundToInt(1000.0f * (Time.time - this.timeStartedTrial));
        }

        this.MoveToNext();
    }

    private void MoveToNext()
    {
        this.currentProbedIndex++;

        // Passing index 45 calls GameOver; the steps below still run.
        if(this.currentProbedIndex > 45)
        {
            this.GameOver();
        }

        // Index 6 is the first scored trial, so the 120-second clock, the start time and
        // orientation recording begin here.
        if (this.currentProbedIndex == DEMO_LAST + 1)
        {
            this.timeStartedGame = Time.time;

            this.metrics.TimeStarted = System.DateTime.Now;
            OrientationRecorder.StartRecording(AppManager.Games.NBack);

            this.PlaySound_Start();
        }

        // At this point currentProbed still refers to the trial just ended, so its placeholder is
        // turned off and its real symbol shown again.
        if (this.currentProbedIndex > DEMO_LAST)
        {
            var discNode = this.currentProbed.GetComponent<DiscNodeController>();
            discNode.refAnimator.SetInteger(AnimatorHashes.SIZE, 1);
            discNode.refAnimator.SetInteger(AnimatorHashes.PLACEHOLDER, (int)DiscNodeController.PlaceHolderStates.OFF);

            discNode.refSymbol.SetActive(true);
            discNode.refAnimator.SetInteger(AnimatorHashes.SYMBOL, System.Convert.ToInt32(this.currentProbedValue));
        }

        if (this.isGameOver)
        {
            return;
        }

        GameObject nextProbed;

        // Advances currentProbed to the node at the new index and restarts the trial clock.
        if (this.sequencePool.TryGetValue(this.currentProbedIndex, out nextProbed))
        {
            this.currentProbed = nextProbed;

            this.timeStartedTrial = Time.time;

            this.currentProbedValue = nextProbed.name;
        }

        if(this.currentProbedIndex > DEMO_LAST)
        {
            this.currentTrialStorage = new NBackStorage.NBackTrialStorage();
            this.metrics.Trials.Add(this.currentTrialStorage);
            this.currentTrialStorage.Stimulus = this.currentProbedValue;

            // The new node is enlarged and shows the question placeholder. Setting SYMBOL to 0
            // clears its glyph so the answer is not visible.
            nextProbed.GetComponent<Animator>().SetInteger(AnimatorHashes.SIZE, 2);
            nextProbed.GetComponent<Animator>().SetInteger(AnimatorHashes.PLACEHOLDER, (int)DiscNodeController.PlaceHolderStates.TBTQUESTION);
            nextProbed.GetComponent<Animator>().SetInteger(AnimatorHashes.SYMBOL, 0);
        }

        // Moving this container by the node's local offset puts the node on the input area when
        // the container has no rotation or scale. z is fixed so the row stays at depth -2.
        this.targetPosition = this.refInputArea.transform.position - this.currentProbed.transform.localPosition;
        this.targetPosition.z = Z_INDEX;

        // Tweens this transform to the absolute target over the two-second trial with an OutSine
        // ease, so the slide and the timer run together.
        DOTween.To(() => this._transform.position, p => this._transform.position = p, this.targetPosition, SECS_PER_TRIAL).SetRelative(false).SetEase(Ease.OutSine);
    }

    private void CreateSequenceNodes()
    {
        for (int index = 0; index < TOTAL_SPAWNED_NODES; index++)
        {
            var obj = GameObject.Instantiate(this.prefab, Vector3.zero, Quaternion.identity);
            obj.transform.parent = this._transform;
            // Node i sits at xRight + 1.11 + 2.22 × i. Node 0 is therefore half a spacing past the
            // right screen edge, and the row extends rightward.
            obj.transform.localPosition = new Vector3(this.xRight + X_SPACING / 2 + X_SPACING * index, 0f, 0f);
            this.sequencePool.Add(index, obj);
            this.SetupNode(obj, this.sequence.GetIndex(index));
        }
    }

    /// <summary>
    /// Gives each sequence node size 1, this game's id, its symbol, the overlay and a disabled
    /// collider. The name repeats the glyph that SetId already assigned.
    /// </summary>
    private void SetupNode(GameObject node, string name)
    {
        var animator = node.GetComponent<Animator>();
        var dnc = node.GetComponent<DiscNodeController>();
        animator.SetInteger(AnimatorHashes.SIZE, 1);
        animator.SetInteger(AnimatorHashes.GAME, myGameID);

        dnc.SetupAsSymbol(name);
        dnc.OverlayEnabled();

        node.name = name;
        node.GetComponent<Collider>().enabled = false;
    }
}
