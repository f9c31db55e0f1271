/*
 * Runs a connect-the-nodes game on top of THINCGame, using a NodeSequence for targets and hit
 * tests and DrawLine2 for the drawn path. Start collects the node animators, hides every node and
 * fades every label except the first; the overridden stepped intro then reveals the nodes and
 * calls StartGame. Timing starts only on the player's first press on the first node, when
 * StartGamePart2 restores the labels. CheckInput then steps through segments: reaching the target
 * closes one segment and opens the next, while a wrong node or a lift-off steps the target back
 * and undoes the line. Passing the last node ends the game, and GameExit hands the metrics to
 * AppManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TMTGame : THINCGame {

    [SerializeField]
    private TMTLevels levels;
    /// <summary>
    /// Written to each node animator's GAME parameter.
    /// </summary>
    public static readonly int myGameID = 4;

    public GameObject pathSegmentPrefab;
    public GameObject tracker;
    public DrawLine2 lineDrawing;
    public GameObject refStart;
    private Animation refStartAnimation;
    /// <summary>
    /// Becomes true on the first press on the first node; StartGamePart2 runs only before that.
    /// </summary>
    protected bool isGameStarted;

    public GameObject nodeSequenceGameObject;
    private NodeSequence nodeSequencer;

    /// <summary>
    /// Per-segment flags; Drawing_Start reads them to decide whether a retry resumes the current
    /// trial or opens a new one.
    /// </summary>
    private class SegmentInfo {
        public bool withError;
        public bool withTouchBreak;
    }

    /// <summary>
    /// True while a press that began on a target node is held and being drawn.
    /// </summary>
    private bool isDrawing;

    private GameObject segmentInProgressGObj;
    private PathSegment segmentInProgress;

    // log
    private TMTStorage metrics = new TMTStorage();
    /// <summary>
    /// Trial record for the open segment; errors and lost contacts are counted here until
    /// Segment_New replaces it.
    /// </summary>
    private TMTStorage.TMTTrialStorage currentTrial;
    private List<SegmentInfo> segmentInfo = new List<SegmentInfo>();
    private SegmentInfo currentSegmentInfo;

    // lagecy items
    private int numberOfTargets;
    private int gameVersion;

    //////////////////// TEXT FADING ////////////////
    protected List<TextMesh> textMeshes = new List<TextMesh>();
    protected List<Animator> suspendedAnimators = new List<Animator>();
    /////////////////////////////////////////////////

    protected override void Start() {
        base.Start();
        refStartAnimation = refStart.GetComponent<Animation>();
        // Overrides the base layer index before the intro polls it.
        LAYER_USHER = 4;
        tracker.SetActive(false);

        nodeSequencer = nodeSequenceGameObject.GetComponent<NodeSequence>();
        // NodeSequence picks its level in Awake, which runs before any Start, so the version is
        // already set.
        metrics.GameVersion = nodeSequencer.GetGameVersion();

        // These children are the nodes NodeSequence created; any child without an Animator is
        // skipped.
        foreach (Transform child in nodeSequencer.transform) {
            Animator childAnimator = child.GetComponent<Animator>();
            if (childAnimator == null) {
                continue;
            }
            introOutroAnimators.Add(childAnimator);
            // Every node except the first gets a transparent label and joins suspendedAnimators,
            // to be restored in StartGamePart2.
            if (child.gameObject.name != nodeSequencer.GetFirstLetter()) {
                TextMesh tm = child.gameObject.GetComponentInChildren<TextMesh>();
                textMeshes.Add(tm);
                tm.color = new Color(tm.color.r, tm.color.g, tm.color.b, 0);
                suspendedAnimators.Add(childAnimator);
            }
            // All nodes start hidden; StartIntro_Enumerator reactivates them.
            child.gameObject.SetActive(false);
        }

        PlaySound_Intro();
        StartIntroStepped();
    }

    protected override void StartGame() {
        base.StartGame();
    }

    /// <summary>
    /// Runs on the first press on the first node: it makes the labels opaque and resets the faded
    /// animator parameters. It then starts the clock, orientation recording and fresh frame stats,
    /// so the metrics exclude the intro.
    /// </summary>
    protected void StartGamePart2() {

        // reenable all the nodes
        foreach (TextMesh tm in textMeshes) {
            tm.color = new Color(tm.color.r, tm.color.g, tm.color.b, 1);
        }
        foreach (Animator animator in suspendedAnimators) {
            animator.SetInteger(AnimatorHashes.PLACEHOLDER, 0);
            animator.SetBool(AnimatorHashes.HIGHLIGHT_FADED, false);
            animator.SetTrigger(AnimatorHashes.HIGHLIGHT_RESET);
        }

        metrics.TimeStarted = DateTime.Now;
        OrientationRecorder.StartRecording(AppManager.Games.TMT);

        // we can start the timer
        fpsdata = new PerformanceData();
        isGameStarted = true;
    }

    protected override IEnumerator StartIntro_Enumerator(float interval) {
        int usherCounter = introOutroAnimators.Count;
        Animator firstAnimator = introOutroAnimators[0];
        foreach (Animator animator in introOutroAnimators) {
            if (animator.gameObject.name != nodeSequencer.GetFirstLetter()) {
                // The wait grows as usherCounter falls: a counter of 18 waits 0.05 / 19 * 5 ≈
                // 0.013 s, and a counter of 2 waits 0.05 / 3 * 5 ≈ 0.083 s.
                yield return new WaitForSeconds(INPUT_DELAY / (usherCounter + 1) * 5f);
                animator.gameObject.SetActive(true);
                animator.SetTrigger(AnimatorHashes.USHER_INTRO);
                // Non-first nodes appear faded with PLACEHOLDER 5; StartGamePart2 clears both.
                animator.SetBool(AnimatorHashes.HIGHLIGHT_FADED, true);
                animator.SetInteger(AnimatorHashes.PLACEHOLDER, 5);
                animator.SetBool(AnimatorHashes.TEXT, true);
                animator.SetInteger(AnimatorHashes.GAME, myGameID);
                usherCounter--;
            } else {
                firstAnimator = animator;
            }
        }
        // delay a bit to let the ring start forming
        if (firstAnimator != null) {
            yield return new WaitForSeconds(0.2f);
            // The first node is revealed last, 0.2 s after the others; the start marker's
            // animation is moved onto it and the start sound follows 0.35 s later.
            firstAnimator.gameObject.SetActive(true);
            firstAnimator.SetTrigger(AnimatorHashes.USHER_INTRO);
            firstAnimator.SetBool(AnimatorHashes.TEXT, true);
            firstAnimator.SetInteger(AnimatorHashes.GAME, myGameID);
            refStart.transform.position = firstAnimator.transform.position;
            refStartAnimation.Play();
            PlaySound_Start(0.35f);
            yield return new WaitForSeconds(0.5f);
            // Called directly from here after a further 0.5 s.
            StartGame();
        }
    }

    protected override void StartOutro() {
        gameState = GameStates.OUTRO;
        // A staggered coroutine replaces the base's all-at-once triggers; Update_Outro still
        // decides when the outro has finished.
        StartCoroutine(StartOutro_Enumerator());
        stateUpdater = Update_Outro;
    }

    private IEnumerator StartOutro_Enumerator() {
        yield return new WaitForSeconds(1f);    // we need to give the final tween time to draw after a flash evaporates

        PlaySound_Outro();

        int usherCounter = introOutroAnimators.Count;
        foreach (Animator animator in introOutroAnimators) {
            animator.SetTrigger(AnimatorHashes.USHER_OUTRO);
            // Uses the same shrinking-denominator stagger as the intro; with 18 animators the
            // first gap is 0.05 / 19 * 5 ≈ 0.013 s.
            yield return new WaitForSeconds(INPUT_DELAY / (usherCounter + 1) * 5f);
            usherCounter--;
        }
        // at this point, we need to make sure the tween that were created during the game are abandoned.
        lineDrawing.Clear();
    }

    protected override void CheckInput() {
        // Any finger down means touch, otherwise a held Fire1 means mouse; this reads held state
        // every frame, so a release shows up as NONE.
        InputType inputType = (Input.touchCount > 0) ? InputType.TOUCH : Input.GetButton("Fire1") ? InputType.MOUSE : InputType.NONE;

        // The position comes from Input.mousePosition for both touch and mouse input.
        if (inputType != InputType.NONE) {
            // the key released or pressed
            Vector3 pos = refCamera.ScreenToWorldPoint(Input.mousePosition);

            if (isDrawing) {
                Segment_Update(pos);
                if (nodeSequencer.IsOnTargetNode(pos)) {
                    fpsdata.AddCriticalMoment(Time.deltaTime);
                    PlaySound_Correct();
                    Segment_Update(pos);
                    // GetNextTargetPosition still returns the node just reached here, so the line
                    // ends at its centre before Segment_Finish advances the target.
                    Segment_Update(nodeSequencer.GetNextTargetPosition());
                    Segment_Finish();
                    // check if the touch started is a last node touch
                    if (nodeSequencer.reachedLastTarget) {
                        Drawing_Stop(pos);
                    } else {        // set up the next trial if not all the nodes are touched
                        Segment_New(pos, inputType);
                    }
                }
                // Checked in the same frame after the target test; the node just reached is the
                // previous target by then and is excluded.
                if (nodeSequencer.IsOnErrorNode(pos)) {
                    fpsdata.AddCriticalMoment(Time.deltaTime);
                    PlaySound_Incorrect();
                    Segment_TouchError();
                }
            } else {
                // first time Touched!
                if (!isGameStarted && nodeSequencer.IsOnFirstNode(pos)) {
                    StartGamePart2();
                }
                // just drawn a line, now starting a new one
                if (nodeSequencer.IsOnTargetNode(pos) && !nodeSequencer.reachedLastTarget) {
                    // A new press must land on the current target; after an error or a break that
                    // is the node last reached, so the player resumes from there.
                    PlaySound_Correct();
                    Drawing_Start(pos, inputType);
                }
            }
        } else {
            // Lifting off mid-segment counts as a lost contact.
            if (isDrawing) {
                PlaySound_Incorrect();
                Segment_TouchBreak();
            }
        }
    }

    /// <summary>
    /// Highlights the pressed node and moves the target to the next node. After an error or break
    /// it resumes the line in the same trial, so that trial's counters accumulate; otherwise it
    /// opens a new segment and trial. Example: with the target at index 1 after an error, pressing
    /// that node moves the target to index 2.
    /// </summary>
    void Drawing_Start(Vector3 pos, InputType inputType) {
        nodeSequencer.HighlightTarget();
        isDrawing = true;
        tracker.SetActive(true);
        UpdateTracker(pos);
        nodeSequencer.MoveToNextTarget();
        if (currentSegmentInfo != null) {
            if (currentSegmentInfo.withError || currentSegmentInfo.withTouchBreak) {
                lineDrawing.StartDrawing(pos);
            } else {
                Segment_New(pos, inputType);
            }
        } else {
            Segment_New(pos, inputType);
        }
    }

    void Drawing_Stop(Vector3 pos) {
        isDrawing = false;
        tracker.SetActive(false);
        GameOver();
    }

    protected override void GameOver() {
        // Scaled by 1000 and truncated to int: 0.0167 gives 16.
        metrics.TimeCompleted = DateTime.Now;
        metrics.environmentalPerformanceRatingAverage = (int)(fpsdata.avgFrameUpdate * 1000);
        // Spikes are counted against the 0.05 INPUT_DELAY threshold.
        metrics.environmentalPerformanceRatingCritical = fpsdata.GetCriticalSpikes(INPUT_DELAY);
        OrientationRecorder.StopRecording();

        base.GameOver();
    }

    protected override void GameExit() {
        // Called from Update_Outro once the outro animations have finished.
        AppManager.GamePerformanceData(fpsdata);
        AppManager.GameOver(metrics);
    }
    
    /// <summary>
    /// Time.time when the current segment opened; Segment_Finish turns the gap into
    /// TransitionTimeInMilisecs.
    /// </summary>
    float transitionStarted;
    /// <summary>
    /// Opens a trial record tagged with the level version, starts a new line at pos and adds a
    /// fresh SegmentInfo.
    /// </summary>
    private void Segment_New(Vector3 pos, InputType inputType) {
        transitionStarted = Time.time;
        currentTrial = new TMTStorage.TMTTrialStorage();
        currentTrial.GameVersion = metrics.GameVersion;
        metrics.Trials.Add(currentTrial);
        // An undo point is saved for every segment except one that starts on the first node.
        if (nodeSequencer.PosHitsFirstNode(pos) == false) {
            lineDrawing.SaveUndo();
        }
        lineDrawing.StartDrawing(pos);
        currentTrial.inputType = ConvertInputType(inputType);

        currentSegmentInfo = new SegmentInfo();
        segmentInfo.Add(currentSegmentInfo);
    }
    private void Segment_Finish() {
        nodeSequencer.HighlightTarget();
        nodeSequencer.MoveToNextTarget();
        // Example: a segment opened at 3.20 s and closed at 4.05 s records 850 ms.
        currentTrial.TransitionTimeInMilisecs = Mathf.RoundToInt(1000 * (Time.time - transitionStarted));
    }
    /// <summary>
    /// Stops drawing, steps the target back to the node last reached, undoes the partial line and
    /// counts a lost contact on the current trial. The flag makes the next Drawing_Start resume
    /// this trial.
    /// </summary>
    private void Segment_TouchBreak() {
        isDrawing = false;
        nodeSequencer.MoveToPreviousTarget();
        nodeSequencer.HighlightLastTarget();
        tracker.SetActive(false);
        lineDrawing.Undo();
        currentSegmentInfo.withTouchBreak = true;
        currentTrial.LostContacts++;
    }
    /// <summary>
    /// Same steps as Segment_TouchBreak, but counts a wrong node instead.
    /// </summary>
    private void Segment_TouchError() {
        isDrawing = false;
        nodeSequencer.MoveToPreviousTarget();
        nodeSequencer.HighlightLastTarget();
        tracker.SetActive(false);
        lineDrawing.Undo();
        currentSegmentInfo.withError = true;
        currentTrial.WrongNodes++;
    }
    private void Segment_Update(Vector3 pos) {
        lineDrawing.UpdateDrawing(pos);
        UpdateTracker(pos);
    }

    private void UpdateTracker (Vector3 pos) {
        // z is fixed at -2 whatever the input depth.
        pos.z = -2;
        tracker.transform.position = pos;
    }
}
