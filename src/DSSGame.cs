/*
 * Runs a digit-to-symbol matching game. A caption row shows the symbol for each digit, six buttons
 * show symbols, and a scrolling top row of digits is paired with a mirrored row of placeholders
 * below it. Start lays out the rows, sets up both pools and the lines, builds the buttons and
 * caption, then starts the intro. StartGame reveals the digits and calls MoveToNext, which
 * advances the probed index, opens a trial record and tweens the board toward the start marker.
 * Each frame checks the 120-second limit and then input: a right pick records the time and moves
 * on, while a wrong one counts an error and keeps the trial open.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

public class DSSGame : THINCGame
{

	/// <summary>
	/// Written to each pool node's GAME animator parameter, so the shared prefab plays this game's
	/// states.
	/// </summary>
	public const int GAME_ID = 3;
	/*******	References		*******/

	public GameObject refStart;
	public GameObject refButtons ;
	public GameObject refCaption ;
	public GameObject refCaptionBg;
	public GameObject refUI ;

	public GameObject prefab;

	private GameObject currentProbed;
	private GameObject currentMirrorProbed;

	private const float X_SPACING = 2.22f ;
    private const float X_SPACING_CAPTION = 1.28f ;
    private const float X_SPACING_BUTTONS = 1.45f ;
    /// <summary>
    /// The mirror pool is set up at -HEIGHT, which puts the placeholder row under the digit row.
    /// </summary>
    private const float HEIGHT = 2.72f;

	private Vector3 refStartPosition ;

	/*******		Private 	*********/

	private int currentProbedIndex = -1 ;

	private Vector3 captionPosition;
	Vector3[] captionPositions;
	Vector3[] buttonPositions;

	/********	Sequencing	********/

	private Dictionary<String, GameObject> buttonIndex = new Dictionary<String, GameObject>();
	private DSSSequence sequence ;
	/// <summary>
	/// Both pools are set up with this many nodes, and StartGame and StartIntroStepped walk indices
	/// 0 to 19 of each.
	/// </summary>
	private const int POOL_INTERVAL = 20 ;
	private DSSSequencePool sequencePool ;
	private DSSSequenceMirrorPool mirrorSequencePool ;
    
    private RenderLines renderLines;

	/// <summary>
	/// Values written to the PLACEHOLDER parameter of mirror nodes: NEXT marks the current trial,
	/// WRONG follows an error, and OFF follows a right answer. EMPTY (1) is the value the mirror
	/// pool sets during setup.
	/// </summary>
	private enum PlaceholderStates {
		OFF = 0 ,
		EMPTY,
		NEXT,
		WRONG
	}

	DSSTStorage metrics = new DSSTStorage ();

    DSSTStorage.DSSTTrialStorage currentTrialStorage;
	float timeStartedTrial;

	/********************************/
	/*******		Setup		*********/
	/********************************/

	protected override void Start() {
        base.Start();

        DOTween.Init ();
        _transform.DOMove (_transform.position,2).SetEase (Ease.OutSine).SetAutoKill (false).Pause ();

		LAYER_USHER = 4 ;

		if(GameLayoutSelect.UsePhoneLayout)
        {
			// The phone layout spreads the caption and buttons with wider spacing and scales both
			// parents up. The other branch uses the spacing constants and detaches the caption
			// background from its parent without keeping its world position.
			captionPositions = THINCGame.GetDistributedPositions (refCaption.transform.position, 1.5999999f, 6 );
			buttonPositions = THINCGame.GetDistributedPositions (refButtons.transform.position, 2.6390002f, 6);

            refCaption.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
			refButtons.transform.localScale = new Vector3(1.6f, 1.70f, 1.7f);
        } else
        {
            buttonPositions = THINCGame.GetDistributedPositions(refButtons.transform.position, X_SPACING_BUTTONS, 6);
            captionPositions = THINCGame.GetDistributedPositions(refCaption.transform.position, X_SPACING_CAPTION, 6);
            refCaption.transform.localScale = new Vector3(0.8f, 0.8f, 1f);

			refCaptionBg.transform.SetParent(null,false);
        }


		// The sequence must exist before the pools and the button and caption loops, which all
		// read from it.
		sequence = new DSSSequence ();

		// Captured before refStart is hidden; the intro placement and every MoveToNext target are
		// computed from this point.
		refStartPosition = refStart.transform.position;

		refStart.SetActive ( false ) ;

		// sequencing
		sequencePool = gameObject.AddComponent<DSSSequencePool> ();
		mirrorSequencePool = gameObject.AddComponent<DSSSequenceMirrorPool> ();
    
		// Both pools read the same sequence, so top node i and mirror node i stand for the same
		// digit index.
		sequencePool.Setup ( sequence, prefab, POOL_INTERVAL, X_SPACING, 0);
        mirrorSequencePool.Setup(sequence, prefab, POOL_INTERVAL, X_SPACING, -HEIGHT);
        
        // RenderLines reads a LineRenderer from this GameObject, so one must already be attached.
        renderLines = gameObject.AddComponent<RenderLines>();
		renderLines.Setup (sequencePool, mirrorSequencePool, refCamera);
        
        
        GameObject _object;
		for (int i = 0; i < buttonPositions.Length; ++i) {

			_object = GameObject.Instantiate( prefab, buttonPositions [i],Quaternion.identity );

			_object.transform.parent = refButtons.transform;

			// Button i shows the symbol for digit buttons[i], a shuffle that is independent of the
			// caption order. It is keyed by its 1-based slot, which is the value CheckInput looks
			// up through keyIndex.
			_object.GetComponent<DiscNodeController>().SetupAsButton( sequence.GetSymbolCode( sequence.buttons[i]) );

            buttonIndex.Add( (i+1).ToString(), _object );

			introOutroAnimators.Add (_object.GetComponent<Animator> ());

		}

		for (int i = 0; i < captionPositions.Length; ++i) {

			_object = GameObject.Instantiate( prefab, captionPositions[i],Quaternion.identity );

			_object.transform.parent = refCaption.transform;

			// Caption node i shows caption[i], the symbol GetSymbolCode returns for digit i + 1,
			// so the row reads as the key. Its collider is turned off so a raycast cannot pick it.
			_object.GetComponent<DiscNodeController>().SetupAsSymbol( sequence.caption[i] );

			Collider collider = _object.GetComponent<Collider>();

			if(collider != null)
				collider.enabled = false;

			introOutroAnimators.Add (_object.GetComponent<Animator> ());

		}
		
		StartIntroStepped ();

	}

    protected override void StartGame()
    {
		// Replaces the "?" set during the intro with each top node's name, which is its digit, and
		// sets placeholder 0 on those nodes. Only the first POOL_INTERVAL indices are touched.
		for (int i = 0; i < POOL_INTERVAL; ++i) {
			sequencePool.GetIndex (i).GetComponentInChildren <TextMesh>().text = sequencePool.GetIndex (i).gameObject.name;
			sequencePool.GetIndex (i).GetComponent<Animator> ().SetInteger (AnimatorHashes.PLACEHOLDER, 0);
		}

        // The sequence seed reproduces the whole game, so it is stored as the version.
        metrics.GameVersion = sequence.seed ;
		metrics.TimeStarted = DateTime.Now;
		PlaySound_Start( 0);
		OrientationRecorder.StartRecording(AppManager.Games.DSST);
        base.StartGame();
		MoveToNext ();
	
	}

    #pragma warning disable 108
    protected override void Update_Playing()
    {
        if (isGameOver) return;

        fpsdata.AddFrameUpdate(Time.deltaTime);
		fpsCounter.LogUpdate (fpsdata);

        if (Time.time >= timeStartedGame + 120)
        {
			GameOver();
        }

        CheckInput();

        sequencePool.CheckBounds();
		mirrorSequencePool.CheckBounds ();

	}
    #pragma warning restore 108

    protected override void CheckInput () {

		THINCGame.InputType inputType;

		// Input is classified by priority: a touch that began, then Fire1, then any key.
		if (Input.touchCount > 0 && Input.GetTouch (0).phase == TouchPhase.Began) {
			inputType = THINCGame.InputType.TOUCH;
		} else if (Input.GetButtonDown ("Fire1")) {
			inputType = THINCGame.InputType.MOUSE;
		} else if (Input.anyKeyDown) {
			inputType = THINCGame.InputType.KEY;
		} else {
			inputType = THINCGame.InputType.NONE;
		}

		if( inputType == THINCGame.InputType.NONE ) return ;

		// Inputs arriving within INPUT_DELAY of the last accepted one are dropped without moving
		// lastInputTime.
		if (Time.time < this.lastInputTime + INPUT_DELAY)
			return ; // too soon

		this.lastInputTime = Time.time;

		// A frame time is logged for each accepted input, and GameOver later counts spikes among
		// these against INPUT_DELAY.
		fpsdata.AddCriticalMoment(Time.deltaTime);

		// The chosen object's name must equal the symbol code of the current digit. This needs
		// currentProbedIndex to be at least 0, which the MoveToNext call in StartGame provides.
		string correctGlyph = this.sequence.GetSymbolCode (this.sequence.GetIndex (this.currentProbedIndex));

		if (inputType == InputType.MOUSE || inputType == InputType.TOUCH) {

			RaycastHit hit ;
			// The ray starts at the pointer's world point and runs along +Z for 100 units. A click
			// that hits nothing is neither right nor wrong, but it has already reset the input
			// delay.
			Ray ray = new Ray (this.refCamera.ScreenToWorldPoint (Input.mousePosition), Vector3.forward);

			if (Physics.Raycast (ray, out hit, 100)) {

				if (hit.collider.gameObject.name == correctGlyph ) {
					currentTrialStorage.inputType = ConvertInputType (inputType);

					this.ChoiceWasRight ( hit.collider.gameObject.gameObject ) ;

				} else {
					currentTrialStorage.inputType = ConvertInputType (inputType);
					this.ChoiceWasWrong ( hit.collider.gameObject.gameObject);

				}

			}

		} else {

			// The first pressed key found in keyIndex selects a button through its 1-based slot. A
			// key that has no entry changes nothing except the input delay.
			foreach (KeyCode keyCode in keyIndex.Keys) {

				if (Input.GetKeyDown ( keyCode )) {

					GameObject button = this.buttonIndex[ keyIndex[keyCode]];

					if (button.name == correctGlyph) {
						currentTrialStorage.inputType = ConvertInputType (inputType);

						this.ChoiceWasRight (button);

					} else {
						currentTrialStorage.inputType = ConvertInputType (inputType);
						this.ChoiceWasWrong (button);

					}

					return ;

				}

			}

		}
	

	}


	protected override void StartIntroStepped ()
	{
		gameState = GameStates.INTRO ;

        isIntroTweenDone = true;

        renderLines.StartIntro();

		for (int i = 0; i < POOL_INTERVAL; ++i) {
			
			// Pool nodes join introOutroAnimators so that the outro trigger in StartOutro also
			// reaches them.
			this.introOutroAnimators.Add ( sequencePool.GetIndex (i).GetComponent<Animator> ());

			sequencePool.GetIndex (i).GetComponentInChildren <TextMesh>().text = "?";

			this.introOutroAnimators.Add ( mirrorSequencePool.GetIndex (i).GetComponent<Animator> ());
		}

		// Places the board so the first top node sits on the start marker while the intro plays.
		this._transform.position = refStartPosition - sequencePool.First.transform.localPosition;

		StartCoroutine( StartIntro_Enumerator ( INPUT_DELAY	));

		PlaySound_Intro ();

		this.stateUpdater = new Action(Update_Intro);
	}

	protected override void StartOutro () {
		gameState = GameStates.OUTRO ;

        renderLines.StartOutro();
        
		this.refUI.GetComponent<Animation> ().Play("DSS Intructions Fade Out");
		 
		foreach (Animator animator in this.introOutroAnimators)
		{
			animator.SetTrigger (AnimatorHashes.USHER_OUTRO);
		}

		PlaySound_Outro ();

		this.stateUpdater = new Action ( Update_Outro );
	}

	protected override void GameOver ()
	{
		this.metrics.TimeCompleted = DateTime.Now ;
		// The average frame time is in seconds and is stored as truncated milliseconds; for
		// example, 0.0167 becomes 16.
		this.metrics.environmentalPerformanceRatingAverage = (int) ( this.fpsdata.avgFrameUpdate * 1000 ) ;
		this.metrics.environmentalPerformanceRatingCritical = this.fpsdata.GetCriticalSpikes( INPUT_DELAY) ;

		OrientationRecorder.StopRecording();
		base.GameOver ();

	}

	protected override void GameExit ()
	{
		AppManager.GamePerformanceData ( this.fpsdata ) ;
		AppManager.GameOver (this.metrics) ;
	}

	private void ChoiceWasWrong ( GameObject button ) {

		this.PlaySound_Incorrect ();

		foreach (Transform child in refButtons.transform) {
			if (!child.gameObject.Equals (button)) {
				child.GetComponent<Animator> ().SetTrigger (AnimatorHashes.HIGHLIGHT_RESET);
			
			}
		}
        
		button.GetComponent<Animator> ().SetTrigger ( AnimatorHashes.HIGHLIGHT_ERROR );
		
		// The trial stays current, so repeated wrong picks add to the same record, and its
		// completion time runs until the right pick.
		currentTrialStorage.Errors++ ;

		currentMirrorProbed.GetComponent<Animator> ().SetInteger ( AnimatorHashes.PLACEHOLDER , (int)PlaceholderStates.WRONG );

	}

	private void ChoiceWasRight ( GameObject button ) {

		PlaySound_Correct();

		foreach(Transform child in refButtons.transform) {
			if(!child.gameObject.Equals(button)) {
				child.GetComponent<Animator>().SetTrigger(AnimatorHashes.HIGHLIGHT_RESET);

			}
		}

		button.GetComponent<Animator>().SetTrigger(AnimatorHashes.HIGHLIGHT_TRIGGER);

		// Milliseconds since MoveToNext opened the trial; for example, 0.75 seconds gives 750.
		this.currentTrialStorage.CompletionTimeInMilisecs = Mathf.RoundToInt ( 1000* (Time.time - this.timeStartedTrial));

		this.currentMirrorProbed.GetComponent<Animator> ().SetInteger ( AnimatorHashes.PLACEHOLDER , (int)PlaceholderStates.OFF );
		// The mirror node is filled with the correct symbol. This must happen before MoveToNext,
		// because it reads currentProbedIndex.
		this.currentMirrorProbed.GetComponent<DiscNodeController> ().Setup ( DiscNodeTypes.SYMBOL , this.sequence.GetSymbolCode ( this.sequence.GetIndex ( this.currentProbedIndex )), true);

		this.MoveToNext () ;
	}


	private void MoveToNext () {

		// The index starts at -1, so the call from StartGame probes index 0.
		this.currentProbedIndex++ ;

		this.currentProbed = this.sequencePool.GetIndex ( this.currentProbedIndex );

        // add new metric
        currentTrialStorage = new DSSTStorage.DSSTTrialStorage();
        // A record is added when each trial opens, so the trial still unanswered at game over is
        // also in Trials.
        metrics.Trials.Add( currentTrialStorage);

        timeStartedTrial = Time.time;
		currentMirrorProbed = mirrorSequencePool.GetIndex ( this.currentProbedIndex );
		currentMirrorProbed.GetComponent<Animator> ().SetInteger (AnimatorHashes.PLACEHOLDER, (int)PlaceholderStates.NEXT);
	
		// Uses the node's stored original local position rather than its current one.
		Vector3 currentNodeLocalPosition = this.currentProbed.GetComponent<DiscNodeController> ().GetOriginalLocalPosition ();

		Vector3 newPosition = refStartPosition - currentNodeLocalPosition;
		
		// Moves the board over two seconds so that the probed node's offset lands on
		// refStartPosition. With the marker at the origin, a node at local (4.44, 0, 0) moves the
		// board to (-4.44, 0, 0), assuming the board has no rotation or scale.
		transform.DOMove (newPosition, 2).SetRelative (false).SetEase (Ease.OutSine).SetAutoKill (false);

	}

}
