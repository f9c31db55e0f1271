/*
 * Runs the results screen shown after one of four games (CRT, NBack, DSST, TMT), either in
 * freeplay or as one stage of a session. Start first calls DetermineMetricsToShow, which takes the
 * record to report and compares its three measures with the stored best and average, producing
 * three metric keys. SetupScreen then passes those keys to the Show method for that game. The Show
 * method labels each slot and instantiates a gauge prefab for it. SetupScreen also starts DOTween
 * tweens that count the values and gauge fills up from zero. Update reads the tweened fields every
 * frame to refresh texts, fills, fades and the animation for each tier, and the buttons either
 * replay the freeplay game or move the session on to the next game's instructions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

/// <summary>
/// Several lists run in parallel, one entry per slot, indexed 0 to 2 from left to right:
/// guageObjects, clocks, clockIsRadial, animTypes, animSprites, defaultAnimValues, statisticMax,
/// clockMax and showFloats. Every step that fills them must add one entry per slot in slot order,
/// or Update and SetupScreen will read another slot's data.
/// </summary>
public class Gamification : MonoBehaviour
{
	/// <summary>
	/// SetupScreen plays one of these three clips for each gauge: average for Neutral tiers, better
	/// for Better tiers and best for Best tiers.
	/// </summary>
	public AudioClip average;
	public AudioClip better;
	public AudioClip best;
	/// <summary>
	/// Update plays this clip whenever a statistic text changes, so a value counting up from 0 to
	/// 12 ticks at most 12 times; values skipped within one frame give no tick.
	/// </summary>
	public AudioClip tick;

	public Text gameTitle;
	public Text totalScoreText;
	public Text okBtnText;
	/// <summary>
	/// Shown only in freeplay; SetupScreen activates it there and hides it during a session.
	/// </summary>
	public GameObject replayButton;
	public Image gameIcon;
	/// <summary>
	/// One icon per game; the Show method for the game being reported assigns it to gameIcon.
	/// </summary>
	public Sprite crtIcon, tbtIcon, dssIcon, tmtIcon;
	public Text replayBtnText;

	/// <summary>
	/// SetupScreen tweens these from 0 and Update reads them every frame; statisticCurrent1 to 3
	/// feed statistic[0] to [2]. clockCurrent1 to 3 below work the same way for the gauge clocks.
	/// They serve as fill amount for radial clocks and as alpha for LowerBetter clocks.
	/// </summary>
	[HideInInspector]
	public float
		statisticCurrent1,
		statisticCurrent2,
		statisticCurrent3;

	//clock current values
	[HideInInspector]
	public float
	clockCurrent1,
	clockCurrent2,
	clockCurrent3;

	//anim types variables
	private enum AnimType
	{
		/// <summary>
		/// Higher types are used for measures where more is better (correct answers, completed
		/// nodes, streaks). Lower types are used where less is better (response time, completion
		/// time, errors). Best, Better and Neutral follow the NewBest, BeatAverage and Current
		/// prefixes of the metric keys, and Update picks each slot's animation from the type.
		/// </summary>
		HigherBest,
		HigherBetter,
		HigherNeutral,
		LowerBest,
		LowerBetter,
		LowerNeutral
	}

	/// <summary>
	/// Animation type for each slot. The Show methods and Lower helpers append one entry per slot
	/// in slot order, and Update and SetupScreen index it by slot.
	/// </summary>
	List<AnimType> animTypes = new List<AnimType>();
	/// <summary>
	/// The CanvasGroup on each gauge root, collected in SetupScreen, which sets it to alpha 0;
	/// Update then raises it to 1.
	/// </summary>
	List<CanvasGroup> clockGroups = new List<CanvasGroup>();
	/// <summary>
	/// Time.time at which each gauge starts fading in: the time SetupScreen ran plus 0, 1 and 2
	/// seconds for slots 0, 1 and 2.
	/// </summary>
	List<float> timesToShowClocks = new List<float>();
	/// <summary>
	/// Header text for each slot. It shows the personal-best text for NewBest keys, the well-done
	/// text for BeatAverage keys and nothing for Current keys.
	/// </summary>
	public List<Text> bestOrAverage = new List<Text>();
	/// <summary>
	/// Value text for each slot. Update rewrites it from the matching statisticCurrent field, so it
	/// must hold at least three entries.
	/// </summary>
	public List<Text> statistic = new List<Text>();
	/// <summary>
	/// Label text for each slot. Its Count sets how many slots the Show methods fill, and it must
	/// not exceed the three metric keys.
	/// </summary>
	public List<Text> metric = new List<Text>();
	/// <summary>
	/// The Image found under each gauge prefab's child named Clock.
	/// </summary>
	List<Image> clocks = new List<Image>();
	/// <summary>
	/// True for Higher gauges, whose clock is driven through fillAmount. False for Lower gauges,
	/// whose clock is driven through colour alpha.
	/// </summary>
	List<bool> clockIsRadial = new List<bool>();
	/// <summary>
	/// Root of each instantiated gauge prefab. It is parented to this canvas and placed at the
	/// left, centre or right slot.
	/// </summary>
	List<RectTransform> guageObjects = new List<RectTransform>();

	//sprites for animation
	List<List<Image>> animSprites = new List<List<Image>>();

	//lower best anim vars
	float lowerBestAnimSpeed = 8.0f,
		sinTemp;

	//lower better anim vars
	float lowerBetterAnimSpeed = 3.0f, lowerBetterAnimScale = 5.0f;

	//lower neutral anim vars
	float lowerNeutralAnimSpeed = 15.0f, lowerNeutralAnimScale = 5.0f;

	//higher best anim vars
	float higherBestAnimSpeed = 10.0f;

	//higher better anim vars
	float higherBetterAnimSpeed = 20.0f, higherBetterAnimScale = 2.5f;

	//higher neutral anim vars (none)

	//default anim values
	List<List<float>> defaultAnimValues = new List<List<float>>();

	//statistic maximum values
	[HideInInspector]
	public List<float> statisticMax = new List<float>();

	//clock maximum values
	[HideInInspector]
	public List<float> clockMax = new List<float>();

	//tween setting
	float
		tweenDuration = 2.0f,
		tweenDelay = 1.0f;

	//total score
	[HideInInspector]
	public int
		totalScoreCurrent,
		totalScoreMax;

	/// <summary>
	/// Per slot, true shows the value with two decimals through DoFormat, and false shows it
	/// truncated to an int. Only the TMT completion-time keys set it to true.
	/// </summary>
	List<bool> showFloats = new List<bool>();

	/// <summary>
	/// An instance on the canvas named CanvasSTD destroys itself when phone visuals are on, and one
	/// on CanvasPhone when they are off, so the two layouts never both run. An object with any
	/// other name is kept.
	/// </summary>
	void Awake()
	{
		if (AppManager.UsePhoneVisuals && name == "CanvasSTD")
		{
			Destroy(gameObject);
		}
		else if (!AppManager.UsePhoneVisuals && name == "CanvasPhone")
		{
			Destroy(gameObject);
		}
	}

	// Use this for initialization
	void Start()
	{
		replayBtnText.text = AppManager.GetString(Strings.S.Replay);
		okBtnText.text = AppManager.GetString(Strings.S.OK);
		//setup anim lists
		for (int i = 0; i < 3; i++)
		{
			//how many lists for animation image objects (currently 0, 1 & 2)
			animSprites.Add(new List<Image>());
			defaultAnimValues.Add(new List<float>());
			// statisticMax and clockMax start at 0 for every slot. The Show methods overwrite the
			// entries they need, and any entry left alone makes its tween run from 0 to 0.
			statisticMax.Add(0);
			clockMax.Add(0);
			showFloats.Add(false);
		}

		// DetermineMetricsToShow must run first. SetupScreen reads the three metric keys it adds
		// and the current, best and average fields it fills.
		DetermineMetricsToShow();
		SetupScreen();
	}

	/// <summary>
	/// SetupScreen's Invoke calls the three parameterless wrappers below by their string names.
	/// Renaming them without updating those strings stops their sounds.
	/// </summary>
	private void PlaySound(AudioClip clip)
	{
		PersistentAudio.Play(clip);
	}

	private void PlayAverage()
	{
		PlaySound(average);
	}

	private void PlayBetter()
	{
		PlaySound(better);
	}

	private void PlayBest()
	{
		PlaySound(best);
	}

	//note only works from positive numbers
	public static string DoFormat(float myNumber)
	{
		// Two-decimal text, with whole numbers shown without decimals, for example 3.00 shows as
		// "3" and 3.25 as "3.25"; 2.999 rounds to "3" as its text does.
		var s = string.Format("{0:0.00}", myNumber);

		// The test is on the formatted text, not the number, so 4.999 formats as "5.00" and takes
		// this branch.
		if (s.EndsWith("00"))
		{
			// This branch is reached only when the value is within half a hundredth of a whole
			// number, so rounding gives the same whole number the two-decimal text showed.
			return Mathf.RoundToInt(myNumber).ToString();
		}
		else
		{
			return s;
		}
	}

	// Update is called once per frame
	void Update()
	{
		//setup alpha for clocks and values
		for (int i = 0; i < timesToShowClocks.Count; i++)
		{
			// Once its start time passes, a gauge fades in at 10 alpha per second and reaches full
			// alpha in about a tenth of a second.
			if (Time.time > timesToShowClocks[i] && clockGroups[i].alpha < 1)
			{
				clockGroups[i].alpha += 10.0f * Time.deltaTime;
			}
		}

		//update statistic texts
		if (showFloats[0])
		{
			// The text is rewritten, and a tick played, only when the shown string changes, not on
			// every frame of the tween; slots 1 and 2 below follow the same pattern.
			if (statistic[0].text != DoFormat(statisticCurrent1))
			{
				statistic[0].text = DoFormat(statisticCurrent1);
				PlaySound(tick);
			}
		}
		else
		{
			// The int cast truncates, so a value of 11.8 on its way to 12 still shows 11 until the
			// tween passes 12.
			if (statistic[0].text != ((int)statisticCurrent1).ToString())
			{
				statistic[0].text = ((int)statisticCurrent1).ToString();
				PlaySound(tick);
			}
		}
		
		if (showFloats[1])
		{
			if (statistic[1].text != DoFormat(statisticCurrent2))
			{
				statistic[1].text = DoFormat(statisticCurrent2);
				PlaySound(tick);
			}
		}
		else
		{
			if (statistic[1].text != ((int)statisticCurrent2).ToString())
			{
				statistic[1].text = ((int)statisticCurrent2).ToString();
				PlaySound(tick);
			}
		}

		if (showFloats[2])
		{
			if (statistic[2].text != DoFormat(statisticCurrent3))
			{
				statistic[2].text = DoFormat(statisticCurrent3);
				PlaySound(tick);
			}
		}
		else
		{
			if (statistic[2].text != ((int)statisticCurrent3).ToString())
			{
				statistic[2].text = ((int)statisticCurrent3).ToString();
				PlaySound(tick);
			}
		}

		//update clock images
		if (clocks[0] && clockIsRadial[0])
		{
			// Higher gauges show progress as the radial fill, which SetupScreen tweens from 0 to
			// clockMax for the slot.
			clocks[0].fillAmount = clockCurrent1;
		}
		else if (animTypes[0] != AnimType.LowerBetter)
		{
			// Lower gauges other than LowerBetter keep their clock at half alpha.
			clocks[0].color = new Color(1, 1, 1, 0.5f);
		}
		else
		{
			// A LowerBetter clock takes its alpha from the tweened clock value, which runs from 0
			// toward clockMax for that slot.
			clocks[0].color = new Color(1, 1, 1, clockCurrent1);
		}
		
		if (clocks[1] && clockIsRadial[1])
		{
			clocks[1].fillAmount = clockCurrent2;
		}
		else if (animTypes[1] != AnimType.LowerBetter)
		{
			clocks[1].color = new Color(1, 1, 1, 0.5f);
		}
		else
		{
			clocks[1].color = new Color(1, 1, 1, clockCurrent2);
		}

		if (clocks[2] && clockIsRadial[2])
		{
			clocks[2].fillAmount = clockCurrent3;
		}
		else if (animTypes[2] != AnimType.LowerBetter)
		{
			clocks[2].color = new Color(1, 1, 1, 0.5f);
		}
		else
		{
			clocks[2].color = new Color(1, 1, 1, clockCurrent3);
		}

		//update guage animation
		for (int i = 0; i < clocks.Count; i++)
		{
			// Loops over clocks.Count, the number of gauges built. Each slot is animated according
			// to its type, and HigherNeutral gauges have no branch and stay still.
			if (animTypes[i] == AnimType.LowerBest)
			{
				//alpha of the 4 sprites is a sin
				sinTemp = (1 + Mathf.Sin(lowerBestAnimSpeed * Time.time)) * 2 / 4;
				// (1 + sin) * 2 / 4 equals (1 + sin) / 2, so the four highlights' alpha swings
				// between 0 and 1. sinTemp is a shared scratch field reused on the next line.
				animSprites[i][0].color = new Color(255, 255, 255, sinTemp);
				animSprites[i][1].color = new Color(255, 255, 255, sinTemp);
				animSprites[i][2].color = new Color(255, 255, 255, sinTemp);
				animSprites[i][3].color = new Color(255, 255, 255, sinTemp);

				//clock scale is also linked to sin
				sinTemp = 1 - (sinTemp / 8);
				// 1 - alpha / 8 keeps the clock scale between 0.875 and 1. For example, at
				// highlight alpha 1 the clock is smallest at 0.875, and at alpha 0 it is full
				// size.
				clocks[i].rectTransform.localScale = new Vector3(sinTemp, sinTemp, 1);
			}
			else if (animTypes[i] == AnimType.LowerNeutral)
			{
				//for head on movement the sprites move either side of the clock equally
				//forward and back
				animSprites[i][0].rectTransform.anchoredPosition =
					new Vector2(animSprites[i][0].rectTransform.anchoredPosition.x,
								defaultAnimValues[i][0] + Mathf.Sin(lowerBetterAnimSpeed * Time.time) * lowerBetterAnimScale);

				// Each pair moves on one axis about the default that AddLowerNeutral recorded: y
				// for sprites 0 and 1, x for sprites 2 and 3. Speed 3 and amplitude 5 come from
				// the lowerBetter fields. The second sprite of each pair adds 180 radians to the
				// sine argument, so the two run at different phases.
				animSprites[i][1].rectTransform.anchoredPosition =
					new Vector2(animSprites[i][1].rectTransform.anchoredPosition.x,
								defaultAnimValues[i][1] + Mathf.Sin(180 + lowerBetterAnimSpeed * Time.time) * lowerBetterAnimScale);

				animSprites[i][2].rectTransform.anchoredPosition =
					new Vector2(defaultAnimValues[i][2] + Mathf.Sin(lowerBetterAnimSpeed * Time.time) * lowerBetterAnimScale,
								animSprites[i][2].rectTransform.anchoredPosition.y);

				animSprites[i][3].rectTransform.anchoredPosition =
					new Vector2(defaultAnimValues[i][3] + Mathf.Sin(180 + lowerBetterAnimSpeed * Time.time) * lowerBetterAnimScale,
								animSprites[i][3].rectTransform.anchoredPosition.y);
			}
			else if (animTypes[i] == AnimType.LowerBetter)
			{
				//for sponge movement sprites move along axis
				//left right
				animSprites[i][0].rectTransform.anchoredPosition =
					new Vector2(defaultAnimValues[i][0] +
						Mathf.Sin(lowerNeutralAnimSpeed * Time.time) * lowerNeutralAnimScale,
						animSprites[i][0].rectTransform.anchoredPosition.y);

				// LowerBetter uses the lowerNeutral fields, speed 15 and amplitude 5, and swaps
				// the axes compared with the branch above. Sprites 0 and 1 move on x and sprites 2
				// and 3 on y, matching the defaults AddLowerBetter records.
				animSprites[i][1].rectTransform.anchoredPosition =
					new Vector2(defaultAnimValues[i][1] +
								Mathf.Sin(180 + lowerNeutralAnimSpeed * Time.time) * lowerNeutralAnimScale,
								animSprites[i][1].rectTransform.anchoredPosition.y);

				animSprites[i][2].rectTransform.anchoredPosition =
					new Vector2(animSprites[i][2].rectTransform.anchoredPosition.x,
								defaultAnimValues[i][2] + Mathf.Sin(lowerNeutralAnimSpeed * Time.time) * lowerNeutralAnimScale);

				animSprites[i][3].rectTransform.anchoredPosition =
					new Vector2(animSprites[i][3].rectTransform.anchoredPosition.x,
								defaultAnimValues[i][3] + Mathf.Sin(180 + lowerNeutralAnimSpeed * Time.time) * lowerNeutralAnimScale);
			}
			else if (animTypes[i] == AnimType.HigherBest)
			{
				//goes clockwise & spins in place
				animSprites[i][0].rectTransform.Rotate(new Vector3(0, 0, -(higherBestAnimSpeed * Time.deltaTime)));
				// Rotate adds to the existing rotation every frame, so each spinner keeps turning
				// at 10 degrees per second for as long as the screen is shown.
				animSprites[i][1].rectTransform.Rotate(new Vector3(0, 0, -(higherBestAnimSpeed * Time.deltaTime)));
			}
			else if (animTypes[i] == AnimType.HigherBetter)
			{
				//move diagonally
				animSprites[i][0].rectTransform.anchoredPosition =
					new Vector2(animSprites[i][0].rectTransform.anchoredPosition.x,
					            defaultAnimValues[i][0] + Mathf.Sin(higherBetterAnimSpeed * Time.time) * higherBetterAnimScale);

				// Both arrows bob on y about the heights recorded when the gauge was built, with
				// speed 20 and amplitude 2.5. The second arrow is offset by 180 radians in phase.
				animSprites[i][1].rectTransform.anchoredPosition =
					new Vector2(animSprites[i][1].rectTransform.anchoredPosition.x,
					            defaultAnimValues[i][1] + Mathf.Sin(180 + higherBetterAnimSpeed * Time.time) * higherBetterAnimScale);
			}
		}

		//update total score text
		totalScoreText.text = AppManager.GetString(Strings.S.Index) + " " + totalScoreCurrent.ToString();

	}

	/// <summary>
	/// Button handler that moves on from the results in the same way as GamificationFinished.
	/// </summary>
	public void NextButtonPressed()
	{
		GamificationFinished();
	}

	public void ReplayButtonPressed()
	{
		// Reloads the game last played in freeplay, passing its enum name as a string.
		AppManager.Instance.FreeplayGameSelected(AppManager.Instance.lastFreeplayGame.ToString());
	}

	public void GamificationFinished()
	{
		// The session runs CRT, then NBack, then DSST, then TMT. stage holds the game that was
		// just shown, so each branch moves on to the next game, and after TMT the
		// session is saved.
		if (AppManager.Instance.freePlay)
		{
			// Freeplay never advances a session; it always returns to the menu scene.
			SceneManager.LoadScene("MenuScene");
		}
		else if (MasterStorage.Instance.ActiveSession.stage == AppManager.Games.CRT)
		{
			MasterStorage.Instance.ActiveSession.stage = AppManager.Games.NBack;
			SceneManager.LoadScene("InstructionsScene");
		}
		else if (MasterStorage.Instance.ActiveSession.stage == AppManager.Games.NBack)
		{
			MasterStorage.Instance.ActiveSession.stage = AppManager.Games.DSST;
			SceneManager.LoadScene("InstructionsScene");
		}
		else if (MasterStorage.Instance.ActiveSession.stage == AppManager.Games.DSST)
		{
			MasterStorage.Instance.ActiveSession.stage = AppManager.Games.TMT;
			SceneManager.LoadScene("InstructionsScene");
		}
		else if (MasterStorage.Instance.ActiveSession.stage == AppManager.Games.TMT)
		{
			// The completed session is saved only after the TMT results. A stage outside these
			// four leaves this screen where it is.
			MasterStorage.Instance.SaveCompletedSession();
			SceneManager.LoadScene("MenuScene");
		}
	}

	/// <summary>
	/// Zeroes the tweened fields, builds the three gauges through the Show method for the reported
	/// game, then schedules the tweens, sounds and fades. Everything after the colour step runs
	/// only when metricsToShow holds more than two keys. Each Determine method adds exactly three
	/// keys, so that holds whenever one of them has run.
	/// </summary>
	void SetupScreen()
	{
		//setup clock values
		clockCurrent1 = 0.0f;
		clockCurrent2 = 0.0f;
		clockCurrent3 = 0.0f;

		//setup statistic values
		statisticCurrent1 = 0.0f;
		statisticCurrent2 = 0.0f;
		statisticCurrent3 = 0.0f;

		if (totalScoreMax == -1)
		{
			// A total score of -1 turns the total score text and the centre statistic red (255,
			// 77, 77 out of 255).
			totalScoreText.color = new Color(255f / 255, 77f / 255, 77f / 255);
			statistic[1].color = new Color(255f / 255, 77f / 255, 77f / 255);
		}

		//create gauges
		if (metricsToShow.Count > 2)
		{
			// Freeplay reports the last freeplay game and offers the replay button. A session
			// reports its current stage and hides the button.
			if (AppManager.Instance.freePlay)
			{
				replayButton.SetActive(true);

				if (AppManager.Instance.lastFreeplayGame == AppManager.Games.CRT)
				{
					ShowCRTMetrics();
				}
				else if (AppManager.Instance.lastFreeplayGame == AppManager.Games.NBack)
				{
					ShowTBTMetrics();
				}
				else if (AppManager.Instance.lastFreeplayGame == AppManager.Games.DSST)
				{
					ShowDSSMetrics();
				}
				else if (AppManager.Instance.lastFreeplayGame == AppManager.Games.TMT)
				{
					ShowTMTMetrics();
				}
			}
			else
			{
				replayButton.SetActive(false);

				// These are separate ifs rather than an else-if chain, but stage holds one value,
				// so at most one Show method runs.
				if (MasterStorage.Instance.ActiveSession.stage == AppManager.Games.CRT)
				{
					ShowCRTMetrics();
				}
				
				if (MasterStorage.Instance.ActiveSession.stage == AppManager.Games.NBack)
				{
					ShowTBTMetrics();
				}

				if (MasterStorage.Instance.ActiveSession.stage == AppManager.Games.DSST)
				{
					ShowDSSMetrics();
				}
				
				if (MasterStorage.Instance.ActiveSession.stage == AppManager.Games.TMT)
				{
					ShowTMTMetrics();
				}
			}

			// Slot k's clock tween starts after k seconds (1, 2 and 3) and runs 2 seconds with
			// sine easing. SetUpdate(true) runs it on unscaled time, independent of
			// Time.timeScale. The end value clockMax[0] is read at this call, so the Show method
			// must set it first.
			DOTween.To(() => clockCurrent1, x => clockCurrent1 = x, clockMax[0], tweenDuration)
				.SetEase(Ease.InOutSine).SetUpdate(true).SetDelay(tweenDelay);

			DOTween.To(() => clockCurrent2, x => clockCurrent2 = x, clockMax[1], tweenDuration)
				.SetEase(Ease.InOutSine).SetUpdate(true).SetDelay(tweenDelay * 2);

			DOTween.To(() => clockCurrent3, x => clockCurrent3 = x, clockMax[2], tweenDuration)
				.SetEase(Ease.InOutSine).SetUpdate(true).SetDelay(tweenDelay * 3);

			// The statistics tween to statisticMax with the same delays as their clocks, so each
			// slot's number and gauge fill rise together.
			DOTween.To(() => statisticCurrent1, x => statisticCurrent1 = x, statisticMax[0], tweenDuration)
				.SetEase(Ease.InOutSine).SetUpdate(true).SetDelay(tweenDelay);

			DOTween.To(() => statisticCurrent2, x => statisticCurrent2 = x, statisticMax[1], tweenDuration)
				.SetEase(Ease.InOutSine).SetUpdate(true).SetDelay(tweenDelay * 2);

			DOTween.To(() => statisticCurrent3, x => statisticCurrent3 = x, statisticMax[2], tweenDuration)
				.SetEase(Ease.InOutSine).SetUpdate(true).SetDelay(tweenDelay * 3);
		
			//set when to play sounds, setup clock groups so we can fade clocks in
			for (int i = 0; i < 3; i++)
			{
				// The sound for slot i is scheduled at tweenDelay * i, that is 0, 1 and 2 seconds.
				// That is one second before the matching tweens start at 1, 2 and 3 seconds.
				if (animTypes[i] == AnimType.HigherBest || animTypes[i] == AnimType.LowerBest)
				{
					Invoke("PlayBest", tweenDelay * i);
				}
				else if (animTypes[i] == AnimType.HigherBetter || animTypes[i] == AnimType.LowerBetter)
				{
					Invoke("PlayBetter", tweenDelay * i);
				}
				else
				{
					Invoke("PlayAverage", tweenDelay * i);
				}

				// Each gauge prefab needs a CanvasGroup on its root. The gauge is hidden here, and
				// Update fades it in from the time added just below, also at 0, 1 and 2 seconds.
				clockGroups.Add(guageObjects[i].GetComponent<CanvasGroup>());
				clockGroups[i].alpha = 0.0f;
				timesToShowClocks.Add(Time.time + tweenDelay * i);

				if (!showFloats[i])
				{
					statisticMax[i] = (int)statisticMax[i];
				}
			}

			// The total score counts up as an int over 6 seconds, three tween durations, with no
			// delay. Update redraws its text every frame.
			DOTween.To(() => totalScoreCurrent, x => totalScoreCurrent = x, totalScoreMax, tweenDuration * 3)
				.SetEase(Ease.InOutSine).SetUpdate(true);
		}
	}

	/// <summary>
	/// Three keys in slot order, one per measure: response time, correct answers and streak, or for
	/// TMT completion time, errors and streak. Each key starts with NewBest, BeatAverage or
	/// Current. The Show methods compare against the exact strings, so a key that matches no branch
	/// breaks the slot alignment.
	/// </summary>
	List<string> metricsToShow = new List<string>();

	/// <summary>
	/// Finds the record to report and runs the matching Determine method on it. In freeplay it asks
	/// GetGameData for one Adhoc record of the last freeplay game at index count - 1 and uses
	/// element 0. In a session it uses the active session's record for the current stage, after
	/// calling SetGamificationScores on it.
	/// </summary>
	void DetermineMetricsToShow()
	{
		if (AppManager.Instance.freePlay)
		{
			if (AppManager.Instance.lastFreeplayGame == AppManager.Games.CRT)
			{
				var crList = MasterStorage.Instance.GetGameData<CRTStorage>(
							MasterStorage.Instance.GetGameDataCount<CRTStorage>(MasterStorage.RetrievalId.Adhoc) - 1, 1, MasterStorage.RetrievalId.Adhoc);
				DetermineCRTMetrics(crList[0]);
			}

			if (AppManager.Instance.lastFreeplayGame == AppManager.Games.NBack)
			{
				var tbtList = MasterStorage.Instance.GetGameData<NBackStorage>(
							MasterStorage.Instance.GetGameDataCount<NBackStorage>(MasterStorage.RetrievalId.Adhoc) - 1, 1, MasterStorage.RetrievalId.Adhoc);
				DetermineTBTMetrics(tbtList[0]);
			}

			if (AppManager.Instance.lastFreeplayGame == AppManager.Games.DSST)
			{
				var dssList = MasterStorage.Instance.GetGameData<DSSTStorage>(
							MasterStorage.Instance.GetGameDataCount<DSSTStorage>(MasterStorage.RetrievalId.Adhoc) - 1, 1, MasterStorage.RetrievalId.Adhoc);
				DetermineDSSMetrics(dssList[0]);
			}

			if (AppManager.Instance.lastFreeplayGame == AppManager.Games.TMT)
			{
				var tmtList = MasterStorage.Instance.GetGameData<TMTStorage>(
							MasterStorage.Instance.GetGameDataCount<TMTStorage>(MasterStorage.RetrievalId.Adhoc) - 1, 1, MasterStorage.RetrievalId.Adhoc);
				DetermineTMTMetrics(tmtList[0]);
			}
		}
		else //determined by last stage played
		{
			if (MasterStorage.Instance.ActiveSession.stage == AppManager.Games.CRT)
			{
				//use CRT data in the store
				MasterStorage.Instance.ActiveSession.CRT.SetGamificationScores();
				DetermineCRTMetrics(MasterStorage.Instance.ActiveSession.CRT);
			}
			else if (MasterStorage.Instance.ActiveSession.stage == AppManager.Games.NBack)
			{
				//use TBT data in the store
				MasterStorage.Instance.ActiveSession.NBack.SetGamificationScores();
				DetermineTBTMetrics(MasterStorage.Instance.ActiveSession.NBack);
			}
			else if (MasterStorage.Instance.ActiveSession.stage == AppManager.Games.DSST)
			{
				//use DSS data in the store
				MasterStorage.Instance.ActiveSession.DSST.SetGamificationScores();
				DetermineDSSMetrics(MasterStorage.Instance.ActiveSession.DSST);
			}
			else if (MasterStorage.Instance.ActiveSession.stage == AppManager.Games.TMT)
			{
				//use TMT data in the store
				MasterStorage.Instance.ActiveSession.TMT.SetGamificationScores();
				DetermineTMTMetrics(MasterStorage.Instance.ActiveSession.TMT);
			}
		}
	}

	/// <summary>
	/// Stores the run's score, quickest correct response, correct answers and best streak, along
	/// with the stored best and average for each, then picks one key per measure. In freeplay the
	/// averages use the parameterless overloads. In a session the current run's value is passed to
	/// the average call, and every average is truncated to int.
	/// </summary>
	void DetermineCRTMetrics(CRTStorage crt)
	{
		totalScoreMax = crt.CalculatedScore;

		CRTpreviousBestSingleCorrectResponseTime = CRTStorage.QuickestCorrectResponseTime();

		CRTpreviousBestCorrectAnswers = CRTStorage.HighestNumberOfCorrectAnswers();
		CRTpreviousBestStreak = CRTStorage.BestStreak();

		CRTaverageCorrectAnswers = AppManager.Instance.freePlay
									? (int)CRTStorage.AverageCorrectAnswers()
									: (int)CRTStorage.AverageCorrectAnswers(crt.StoredCorrectResponses);

		CRTaverageCorrectResponseTime = AppManager.Instance.freePlay
									? (int)CRTStorage.AverageQuickestCorrectResponseTimeInMillisecs()
									: (int)CRTStorage.AverageQuickestCorrectResponseTimeInMillisecs(crt.StoredQuickestResponseInMillisecs);

		CRTaverageStreak = AppManager.Instance.freePlay
									? (int)CRTStorage.AverageBestStreak()
									: (int)CRTStorage.AverageBestStreak(crt.StoredBestStreak);

		CRTcurrentBestSingleCorrectResponseTime = crt.StoredQuickestResponseInMillisecs;
		CRTcurrentCorrectAnswers = crt.StoredCorrectResponses;
		CRTcurrentStreak = crt.StoredBestStreak;

		// Tiers are chosen only when more than two Adhoc CRT records exist, and this check uses
		// Adhoc data even in a session. With fewer records all three keys are Current.
		if (MasterStorage.Instance.GetGameDataCount<CRTStorage>(MasterStorage.RetrievalId.Adhoc) > 2)
		{
			// Response time is lower-is-better. A positive time at or below the previous best is a
			// new best; otherwise one at or below the average beats it. A time of 0 always falls
			// to Current. For example, 420 ms against best 400 and average 450 gives
			// BeatAverageResponseTime.
			if (CRTcurrentBestSingleCorrectResponseTime > 0 && CRTcurrentBestSingleCorrectResponseTime <= CRTpreviousBestSingleCorrectResponseTime)
			{
				metricsToShow.Add("NewBestSingleResponseTime");
			}
			else if (CRTcurrentBestSingleCorrectResponseTime > 0 && CRTcurrentBestSingleCorrectResponseTime <= CRTaverageCorrectResponseTime)
			{
				metricsToShow.Add("BeatAverageResponseTime");
			}
			else
			{
				metricsToShow.Add("CurrentResponseTime");
			}

			// Counts are higher-is-better, and a tie with the best counts as a new best. For
			// example, 15 correct with best 15 gives NewBestCorrectAnswers, and 12 with best 15
			// and average 10 gives BeatAverageCorrectAnswers. A count of 0 is always Current.
			if (CRTcurrentCorrectAnswers > 0 && CRTcurrentCorrectAnswers >= CRTpreviousBestCorrectAnswers)
			{
				metricsToShow.Add("NewBestCorrectAnswers");
			}
			else if (CRTcurrentCorrectAnswers > 0 && CRTcurrentCorrectAnswers >= CRTaverageCorrectAnswers)
			{
				metricsToShow.Add("BeatAverageCorrectAnswers");
			}
			else
			{
				metricsToShow.Add("CurrentCorrectAnswers");
			}

			// Streaks follow the same rule as correct answers, so a streak of 0 is always
			// CurrentStreak.
			if (CRTcurrentStreak > 0 && CRTcurrentStreak >= CRTpreviousBestStreak)
			{
				metricsToShow.Add("NewBestStreak");
			}
			else if (CRTcurrentStreak > 0 && CRTcurrentStreak >= CRTaverageStreak)
			{
				metricsToShow.Add("BeatAverageStreak");
			}
			else
			{
				metricsToShow.Add("CurrentStreak");
			}
		}
		else
		{
			metricsToShow.Add("CurrentResponseTime");
			metricsToShow.Add("CurrentCorrectAnswers");
			metricsToShow.Add("CurrentStreak");
		}
	}

	/// <summary>
	/// Same scheme as DetermineCRTMetrics, for the NBack record. The current response time is the
	/// record's quickest correct answer. The session average for response time is passed the
	/// record's average correct latency instead.
	/// </summary>
	void DetermineTBTMetrics(NBackStorage tbt)
	{
		totalScoreMax = tbt.CalculatedScore;

		TBTaverageCorrectAnswers = AppManager.Instance.freePlay
									? (int)NBackStorage.AverageCorrectAnswers()
									: (int)NBackStorage.AverageCorrectAnswers(tbt.StoredCorrectResponses);

		TBTaverageCorrectResponseTime = AppManager.Instance.freePlay
									? (int)NBackStorage.AverageCorrectResponseTime()
									: (int)NBackStorage.AverageCorrectResponseTime(tbt.StoredAverageLatencyForCorrectResponsesInMilisecs);

		TBTaverageStreak = AppManager.Instance.freePlay
									? (int)NBackStorage.AverageBestStreak()
									: (int)NBackStorage.AverageBestStreak(tbt.StoredBestStreak);

		TBTcurrentBestSingleCorrectResponseTime = tbt.StoredQuickestCorrectAnswerInMillisecs;
		TBTcurrentCorrectAnswers = tbt.StoredCorrectResponses;
		TBTcurrentStreak = tbt.StoredBestStreak;

		TBTpreviousBestCorrectAnswers = NBackStorage.MostCorrectAnswers();
		TBTpreviousBestSingleCorrectResponseTime = NBackStorage.QuickestCorrectResponseTime();
		TBTpreviousBestStreak = NBackStorage.BestStreak();

		//if multiple playthroughs
		if (MasterStorage.Instance.GetGameDataCount<NBackStorage>(MasterStorage.RetrievalId.Adhoc) > 2)
		{
			// A new best needs a positive quickest correct answer at or below the stored quickest;
			// a 0 time never reaches either tier.
			if (TBTcurrentBestSingleCorrectResponseTime > 0 && TBTcurrentBestSingleCorrectResponseTime <= TBTpreviousBestSingleCorrectResponseTime)
			{
				metricsToShow.Add("NewBestSingleResponseTime");
			}
			else if (TBTcurrentBestSingleCorrectResponseTime > 0 && TBTcurrentBestSingleCorrectResponseTime <= TBTaverageCorrectResponseTime)
			{
				metricsToShow.Add("BeatAverageResponseTime");
			}
			else
			{
				metricsToShow.Add("CurrentResponseTime");
			}
			
			if (TBTcurrentCorrectAnswers > 0 && TBTcurrentCorrectAnswers >= TBTpreviousBestCorrectAnswers)
			{
				metricsToShow.Add("NewBestCorrectAnswers");
			}
			else if (TBTcurrentCorrectAnswers > 0 && TBTcurrentCorrectAnswers >= TBTaverageCorrectAnswers)
			{
				metricsToShow.Add("BeatAverageCorrectAnswers");
			}
			else
			{
				metricsToShow.Add("CurrentCorrectAnswers");
			}

			if (TBTcurrentStreak > 0 && TBTcurrentStreak >= TBTpreviousBestStreak)
			{
				metricsToShow.Add("NewBestStreak");
			}
			else if (TBTcurrentStreak > 0 && TBTcurrentStreak >= TBTaverageStreak)
			{
				metricsToShow.Add("BeatAverageStreak");
			}
			else
			{
				metricsToShow.Add("CurrentStreak");
			}
		}
		else
		{
			metricsToShow.Add("CurrentResponseTime");
			metricsToShow.Add("CurrentCorrectAnswers");
			metricsToShow.Add("CurrentStreak");
		}
	}

	/// <summary>
	/// Same scheme as DetermineCRTMetrics, for the DSST record. The session average for response
	/// time is passed the record's average time cast to int, and the stored best streak is cast to
	/// int.
	/// </summary>
	void DetermineDSSMetrics(DSSTStorage dss)
	{
		totalScoreMax = dss.CalculatedScore;

		DSSaverageCorrectAnswers = AppManager.Instance.freePlay
									? (int)DSSTStorage.AverageCorrectAnswers()
									: (int)DSSTStorage.AverageCorrectAnswers(dss.StoredorrectResponses);

		DSSaverageCorrectResponseTime = AppManager.Instance.freePlay
									? (int)DSSTStorage.AverageCorrectResponseTime()
									: (int)DSSTStorage.AverageCorrectResponseTime((int)dss.StoredAverageCorrectResponseTimeInMillisecs);

		DSSaverageStreak = AppManager.Instance.freePlay
									? (int)DSSTStorage.AverageBestStreak()
									: (int)DSSTStorage.AverageBestStreak(dss.StoredBestStreak);

		// A quickest time of int.MaxValue is shown as 0. The > 0 checks below then send it to
		// CurrentResponseTime.
		DSScurrentBestSingleCorrectResponseTime = dss.StoredQuickestCorrectResponseTimeInMillisecs == int.MaxValue ? 0 : dss.StoredQuickestCorrectResponseTimeInMillisecs;
		DSScurrentCorrectAnswers = dss.StoredorrectResponses;
		DSScurrentStreak = dss.StoredBestStreak;

		DSSpreviousBestCorrectAnswers = DSSTStorage.MostCorrectAnswers();
		DSSpreviousBestSingleCorrectResponseTime = DSSTStorage.QuickestCorrectResponseTime();
		DSSpreviousBestStreak = (int)DSSTStorage.BestStreak();

		//if multiple playthroughs
		if (MasterStorage.Instance.GetGameDataCount<DSSTStorage>(MasterStorage.RetrievalId.Adhoc) > 2)
		{
			if (DSScurrentBestSingleCorrectResponseTime > 0 && DSScurrentBestSingleCorrectResponseTime <= DSSpreviousBestSingleCorrectResponseTime)
			{
				metricsToShow.Add("NewBestSingleResponseTime");
			}
			else if (DSScurrentBestSingleCorrectResponseTime > 0 && DSScurrentBestSingleCorrectResponseTime <= DSSaverageCorrectResponseTime)
			{
				metricsToShow.Add("BeatAverageResponseTime");
			}
			else
			{
				metricsToShow.Add("CurrentResponseTime");
			}
			
			if (DSScurrentCorrectAnswers > 0 && DSScurrentCorrectAnswers >= DSSpreviousBestCorrectAnswers)
			{
				metricsToShow.Add("NewBestCorrectAnswers");
			}
			else if (DSScurrentCorrectAnswers > 0 && DSScurrentCorrectAnswers >= DSSaverageCorrectAnswers)
			{
				metricsToShow.Add("BeatAverageCorrectAnswers");
			}
			else
			{
				metricsToShow.Add("CurrentCorrectAnswers");
			}

			if (DSScurrentStreak > 0 && DSScurrentStreak >= DSSpreviousBestStreak)
			{
				metricsToShow.Add("NewBestStreak");
			}
			else if (DSScurrentStreak > 0 && DSScurrentStreak >= DSSaverageStreak)
			{
				metricsToShow.Add("BeatAverageStreak");
			}
			else
			{
				metricsToShow.Add("CurrentStreak");
			}
		}
		else
		{
			metricsToShow.Add("CurrentResponseTime");
			metricsToShow.Add("CurrentCorrectAnswers");
			metricsToShow.Add("CurrentStreak");
		}
	}

	/// <summary>
	/// Same scheme for TMT, with completion time, error count and best streak as the three
	/// measures. Completion time and errors are lower-is-better, and streak is higher-is-better.
	/// The session averages are passed the current record's values, as in the other Determine
	/// methods.
	/// </summary>
	void DetermineTMTMetrics(TMTStorage tmt)
	{
		totalScoreMax = tmt.CalculatedScore;
		
		TMTaverageErrors = AppManager.Instance.freePlay
									? (int)TMTStorage.AverageErrorCountPerGameForAllGames()
									: (int)TMTStorage.AverageErrorCountPerGameForAllGames(tmt.StoredErrorCount);

		TMTaverageTimeToComplete = AppManager.Instance.freePlay
									? TMTStorage.AverageCompletionTimeForAllGamesInMillisecs()
									: TMTStorage.AverageCompletionTimeForAllGamesInMillisecs(tmt.StoredTrailsCompletionTimeInMillisecs);
		
		TMTcurrentErrors = tmt.StoredErrorCount;
		TMTcurrentStreak = tmt.StoredBestTreak;
		TMTcurrentTimeToComplete = tmt.StoredTrailsCompletionTimeInMillisecs;

		TMTpreviousBestStreak = TMTStorage.BestStreakForAllGames();
		TMTpreviousBestErrors = TMTStorage.LeastAmountOfErrorsForAllGames();
		TMTpreviousBestTimeToComplete = TMTStorage.ShortestTimeToCompleteForAllGamesInMillisecs();

		TMTaverageStreak = AppManager.Instance.freePlay
									? (int)TMTStorage.AverageBestStreakForAllGames()
									: (int)TMTStorage.AverageBestStreakForAllGames(tmt.StoredBestTreak);

		//if multiple playthroughs
		if (MasterStorage.Instance.GetGameDataCount<TMTStorage>(MasterStorage.RetrievalId.Adhoc) > 2)
		{
			//use rounded to two decimal points
			if (TMTcurrentTimeToComplete > 0 &&
			    Mathf.Round((TMTcurrentTimeToComplete)*100.0f)/100.0f <= Mathf.Round((TMTpreviousBestTimeToComplete)*100.0f)/100.0f)
			{
				metricsToShow.Add("NewBestTimeToComplete");
			}
			else if (TMTcurrentTimeToComplete > 0 &&
			         Mathf.Round((TMTcurrentTimeToComplete)*100.0f)/100.0f <= Mathf.Round((TMTaverageTimeToComplete)*100.0f)/100.0f)
			{
				metricsToShow.Add("BeatAverageTimeToComplete");
			}
			else
			{
				metricsToShow.Add("CurrentTimeToComplete");
			}

			// Unlike the other measures, errors have no > 0 guard. A run with 0 errors is
			// therefore a new best against any stored least of 0 or more. For example, 2 errors
			// with least 1 and average 3 gives BeatAverageErrors.
			if (TMTcurrentErrors <= TMTpreviousBestErrors)
			{
				metricsToShow.Add("NewBestErrors");
			}
			else if (TMTcurrentErrors <= TMTaverageErrors)
			{
				metricsToShow.Add("BeatAverageErrors");
			}
			else
			{
				metricsToShow.Add("CurrentErrors");
			}

			if (TMTcurrentStreak > 0 && TMTcurrentStreak >= TMTpreviousBestStreak)
			{
				metricsToShow.Add("NewBestStreak");
			}
			else if (TMTcurrentStreak > 0 && TMTcurrentStreak >= TMTaverageStreak)
			{
				metricsToShow.Add("BeatAverageStreak");
			}
			else
			{
				metricsToShow.Add("CurrentStreak");
			}
		}
		else
		{
			metricsToShow.Add("CurrentTimeToComplete");
			metricsToShow.Add("CurrentErrors");
			metricsToShow.Add("CurrentStreak");
		}
	}

	/// <summary>
	/// Divisors that turn a count into a gauge fill through fill = value / max. For example, 20 CRT
	/// correct answers give 20 / 40 = 0.5, and 40 fills the clock. The same divisor serves both
	/// correct answers and streak for each game.
	/// </summary>
	public static float
		CRTMaxStreak = 40,
		DSSMaxStreak = 90,
		TBTMaxStreak = 40,
		TMTMaxStreak = 17;

	/// <summary>
	/// Comparison values for CRT, filled by DetermineCRTMetrics and read by ShowCRTMetrics. The
	/// previous best and the averages come from stored data, and the current values come from the
	/// reported record.
	/// </summary>
	int
		CRTpreviousBestSingleCorrectResponseTime,
		CRTaverageCorrectResponseTime,
		CRTcurrentBestSingleCorrectResponseTime,
		CRTpreviousBestCorrectAnswers,
		CRTaverageCorrectAnswers,
		CRTcurrentCorrectAnswers,
		CRTpreviousBestStreak,
		CRTaverageStreak,
			CRTcurrentStreak;

	/// <summary>
	/// Comparison values for NBack, filled by DetermineTBTMetrics and read by ShowTBTMetrics.
	/// </summary>
	int
		TBTpreviousBestSingleCorrectResponseTime,
		TBTaverageCorrectResponseTime,
		TBTcurrentBestSingleCorrectResponseTime,
		TBTpreviousBestCorrectAnswers,
		TBTaverageCorrectAnswers,
		TBTcurrentCorrectAnswers,
		TBTpreviousBestStreak,
		TBTaverageStreak,
			TBTcurrentStreak;

	/// <summary>
	/// Comparison values for DSST, filled by DetermineDSSMetrics and read by ShowDSSMetrics.
	/// </summary>
	int
		DSSpreviousBestSingleCorrectResponseTime,
		DSSaverageCorrectResponseTime,
		DSScurrentBestSingleCorrectResponseTime,
		DSSpreviousBestCorrectAnswers,
		DSSaverageCorrectAnswers,
		DSScurrentCorrectAnswers,
		DSSpreviousBestStreak,
		DSSaverageStreak,
			DSScurrentStreak;

	/// <summary>
	/// Comparison values for TMT. Completion time and errors take the place of response time and
	/// correct answers; the time is later divided by 1000 for display.
	/// </summary>
	int
		TMTpreviousBestTimeToComplete,
		TMTaverageTimeToComplete,
		TMTcurrentTimeToComplete,
		TMTpreviousBestErrors,
		TMTaverageErrors,
		TMTcurrentErrors,
		TMTpreviousBestStreak,
		TMTaverageStreak,
			TMTcurrentStreak;

	/// <summary>
	/// Fills each slot for CRT from its key: header, statisticMax, label and gauge. Time keys go
	/// through the Lower helpers with the prefix CRT. Count and streak keys instantiate the
	/// CRT_Higher_ prefab for their tier, use a radial clock filled to value / CRTMaxStreak, and
	/// record the animated children. Every branch adds exactly one entry to guageObjects, clocks,
	/// clockIsRadial and animTypes, which keeps guageObjects[i] on slot i.
	/// </summary>
	void ShowCRTMetrics()
	{
		gameTitle.text = AppManager.GetString(Strings.S.Spotter);
		gameIcon.sprite = crtIcon;

		for (int i = 0; i < metric.Count; i++)
		{
			// The header depends only on the key's prefix. NewBest keys get the personal-best
			// text, BeatAverage keys the well-done text, and Current keys an empty header.
			if (metricsToShow[i].Contains("NewBest"))
			{
				bestOrAverage[i].text = AppManager.GetString(Strings.S.PersonalBest);
			}
			else if (metricsToShow[i].Contains("BeatAverage"))
			{
				bestOrAverage[i].text = AppManager.GetString(Strings.S.WellDone);
			}
			else
			{
				bestOrAverage[i].text = "";
			}
			
			if (metricsToShow[i] == "NewBestSingleResponseTime")
			{
				//add max
				statisticMax[i] = CRTcurrentBestSingleCorrectResponseTime;
				metric[i].text = AppManager.GetString(Strings.S.BestReactionTimeMilliseconds);

				AddLowerBest("CRT", i);
			}
			else if (metricsToShow[i] == "BeatAverageResponseTime")
			{
				//add max
				statisticMax[i] = CRTcurrentBestSingleCorrectResponseTime;
				metric[i].text = AppManager.GetString(Strings.S.BestReactionTimeMilliseconds);

				AddLowerBetter("CRT", i);
			}
			else if (metricsToShow[i] == "CurrentResponseTime")
			{
				//add max
				statisticMax[i] = CRTcurrentBestSingleCorrectResponseTime;
				metric[i].text = AppManager.GetString(Strings.S.BestReactionTimeMilliseconds);

				AddLowerNeutral("CRT", i);
			}
			else if (metricsToShow[i] == "NewBestCorrectAnswers")
			{
				//add max
				statisticMax[i] = CRTcurrentCorrectAnswers;
				metric[i].text = AppManager.GetString(Strings.S.CorrectResponses);

				guageObjects.Add(((GameObject)Instantiate(Resources.Load("Gamification/CRT_Higher_Best"))).GetComponent<RectTransform>());

				clocks.Add(guageObjects[i].Find("Clock").GetComponent<Image>());
				clockIsRadial.Add(true);
				// CRTMaxStreak is a float, so 12 correct answers give 12 / 40 = 0.3 rather than
				// integer 0.
				clockMax[i] = CRTcurrentCorrectAnswers / CRTMaxStreak;

				animTypes.Add(AnimType.HigherBest);
				// HigherBest animates its two spinners only by rotation, so no default positions
				// are stored for this slot.
				animSprites[i].Add(guageObjects[i].Find("Spinner0").GetComponent<Image>());
				animSprites[i].Add(guageObjects[i].Find("Spinner1").GetComponent<Image>());
			}
			else if (metricsToShow[i] == "BeatAverageCorrectAnswers")
			{
				//add max
				statisticMax[i] = CRTcurrentCorrectAnswers;
				metric[i].text = AppManager.GetString(Strings.S.CorrectResponses);

				guageObjects.Add(((GameObject)Instantiate(Resources.Load("Gamification/CRT_Higher_Better"))).GetComponent<RectTransform>());

				clocks.Add(guageObjects[i].Find("Clock").GetComponent<Image>());
				clockIsRadial.Add(true);
				clockMax[i] = CRTcurrentCorrectAnswers / CRTMaxStreak;

				animTypes.Add(AnimType.HigherBetter);
				animSprites[i].Add(guageObjects[i].Find("Arrow0").GetComponent<Image>());
				animSprites[i].Add(guageObjects[i].Find("Arrow1").GetComponent<Image>());
				// The arrows' starting y is stored so Update can bob them about that height
				// instead of drifting from their current one.
				defaultAnimValues[i].Add(animSprites[i][0].rectTransform.anchoredPosition.y);
				defaultAnimValues[i].Add(animSprites[i][1].rectTransform.anchoredPosition.y);
			}
			else if (metricsToShow[i] == "CurrentCorrectAnswers")
			{
				//add max
				statisticMax[i] = CRTcurrentCorrectAnswers;
				metric[i].text = AppManager.GetString(Strings.S.CorrectResponses);

				guageObjects.Add(((GameObject)Instantiate(Resources.Load("Gamification/CRT_Higher_Neutral"))).GetComponent<RectTransform>());
				
				clocks.Add(guageObjects[i].Find("Clock").GetComponent<Image>());
				clockIsRadial.Add(true);
				clockMax[i] = CRTcurrentCorrectAnswers / CRTMaxStreak;

				animTypes.Add(AnimType.HigherNeutral);
			}
			else if (metricsToShow[i] == "NewBestStreak")
			{
				//add max
				statisticMax[i] = CRTcurrentStreak;
				metric[i].text = AppManager.GetString(Strings.S.LongestStreak);

				guageObjects.Add(((GameObject)Instantiate(Resources.Load("Gamification/CRT_Higher_Best"))).GetComponent<RectTransform>());
				
				clocks.Add(guageObjects[i].Find("Clock").GetComponent<Image>());
				clockIsRadial.Add(true);
				clockMax[i] = CRTcurrentStreak / CRTMaxStreak;

				animTypes.Add(AnimType.HigherBest);
				animSprites[i].Add(guageObjects[i].Find("Spinner0").GetComponent<Image>());
				animSprites[i].Add(guageObjects[i].Find("Spinner1").GetComponent<Image>());
			}
			else if (metricsToShow[i] == "BeatAverageStreak")
			{
				//add max
				statisticMax[i] = CRTcurrentStreak;
				metric[i].text = AppManager.GetString(Strings.S.LongestStreak);
				 
				guageObjects.Add(
					((GameObject)Instantiate(Resources.Load("Gamification/CRT_Higher_Better"))).GetComponent<RectTransform>());
				
				clocks.Add(guageObjects[i].Find("Clock").GetComponent<Image>());
				clockIsRadial.Add(true);
				clockMax[i] = CRTcurrentStreak / CRTMaxStreak;

				animTypes.Add(AnimType.HigherBetter);
				animSprites[i].Add(guageObjects[i].Find("Arrow0").GetComponent<Image>());
				animSprites[i].Add(guageObjects[i].Find("Arrow1").GetComponent<Image>());
				defaultAnimValues[i].Add(animSprites[i][0].rectTransform.anchoredPosition.y);
				defaultAnimValues[i].Add(animSprites[i][1].rectTransform.anchoredPosition.y);
			}
			else if (metricsToShow[i] == "CurrentStreak")
			{
				//add max
				statisticMax[i] = CRTcurrentStreak;
				metric[i].text = AppManager.GetString(Strings.S.LongestStreak);

				guageObjects.Add(((GameObject)Instantiate(Resources.Load("Gamification/CRT_Higher_Neutral"))).GetComponent<RectTransform>());
				
				clocks.Add(guageObjects[i].Find("Clock").GetComponent<Image>());
				clockIsRadial.Add(true);
				clockMax[i] = CRTcurrentStreak / CRTMaxStreak;

				animTypes.Add(AnimType.HigherNeutral);
			}

			// Setting parent keeps the world transform, so the scale is reset to one afterwards.
			// The slot index then places the gauge at the left, centre or right position.
			guageObjects[i].parent = transform;
			guageObjects[i].localScale = Vector3.one;

			if (i == 0)
			{
				guageObjects[i].anchoredPosition = GetGagueLeftPos();
			}
			else if (i == 1)
			{
				guageObjects[i].anchoredPosition = GetGuageCentrePos();
			}
			else if (i == 2)
			{
				guageObjects[i].anchoredPosition = GetGuageRightPos();
			}
		}
	}

	/// <summary>
	/// Same layout as ShowCRTMetrics for NBack, using the TBT_ prefabs, TBTMaxStreak, the
	/// fastest-reaction label and the correct-answers label.
	/// </summary>
	void ShowTBTMetrics()
	{
		gameTitle.text = AppManager.GetString(Strings.S.SymbolCheck);
		gameIcon.sprite = tbtIcon;
		
		for (int i = 0; i < metric.Count; i++)
		{
			if (metricsToShow[i].Contains("NewBest"))
			{
				bestOrAverage[i].text = AppManager.GetString(Strings.S.PersonalBest);
			}
			else if (metricsToShow[i].Contains("BeatAverage"))
			{
				bestOrAverage[i].text = AppManager.GetString(Strings.S.WellDone);
			}
			else
			{
				bestOrAverage[i].text = "";
			}
			
			if (metricsToShow[i] == "NewBestSingleResponseTime")
			{
				//add max
				statisticMax[i] = TBTcurrentBestSingleCorrectResponseTime;
				metric[i].text = AppManager.GetString(Strings.S.FastestReactionTimeMilliseconds);

				AddLowerBest("TBT", i);
			}
			else if (metricsToShow[i] == "BeatAverageResponseTime")
			{
				//add max
				statisticMax[i] = TBTcurrentBestSingleCorrectResponseTime;
				metric[i].text = AppManager.GetString(Strings.S.FastestReactionTimeMilliseconds);

				AddLowerBetter("TBT", i);
			}
			else if (metricsToShow[i] == "CurrentResponseTime")
			{
				//add max
				statisticMax[i] = TBTcurrentBestSingleCorrectResponseTime;
				metric[i].text = AppManager.GetString(Strings.S.FastestReactionTimeMilliseconds);

				AddLowerNeutral("TBT", i);
			}
			else if (metricsToShow[i] == "NewBestCorrectAnswers")
			{
				//add max
				statisticMax[i] = TBTcurrentCorrectAnswers;
				metric[i].text = AppManager.GetString(Strings.S.CorrectAnswers);

				guageObjects.Add(((GameObject)Instantiate(Resources.Load("Gamification/TBT_Higher_Best"))).GetComponent<RectTransform>());

				clocks.Add(guageObjects[i].Find("Clock").GetComponent<Image>());
				clockIsRadial.Add(true);
				// For example, 30 correct answers give 30 / 40 = 0.75 of the clock.
				clockMax[i] = TBTcurrentCorrectAnswers / TBTMaxStreak;

				animTypes.Add(AnimType.HigherBest);
				animSprites[i].Add(guageObjects[i].Find("Spinner0").GetComponent<Image>());
				animSprites[i].Add(guageObjects[i].Find("Spinner1").GetComponent<Image>());
			}
			else if (metricsToShow[i] == "BeatAverageCorrectAnswers")
			{
				//add max
				statisticMax[i] = TBTcurrentCorrectAnswers;
				metric[i].text = AppManager.GetString(Strings.S.CorrectAnswers);

				guageObjects.Add(((GameObject)Instantiate(Resources.Load("Gamification/TBT_Higher_Better"))).GetComponent<RectTransform>());

				clocks.Add(guageObjects[i].Find("Clock").GetComponent<Image>());
				clockIsRadial.Add(true);
				clockMax[i] = TBTcurrentCorrectAnswers / TBTMaxStreak;

				animTypes.Add(AnimType.HigherBetter);
				animSprites[i].Add(guageObjects[i].Find("Arrow0").GetComponent<Image>());
				animSprites[i].Add(guageObjects[i].Find("Arrow1").GetComponent<Image>());
				defaultAnimValues[i].Add(animSprites[i][0].rectTransform.anchoredPosition.y);
				defaultAnimValues[i].Add(animSprites[i][1].rectTransform.anchoredPosition.y);
			}
			else if (metricsToShow[i] == "CurrentCorrectAnswers")
			{
				//add max
				statisticMax[i] = TBTcurrentCorrectAnswers;
				metric[i].text = AppManager.GetString(Strings.S.CorrectAnswers);

				guageObjects.Add(((GameObject)Instantiate(Resources.Load("Gamification/TBT_Higher_Neutral"))).GetComponent<RectTransform>());
				
				clocks.Add(guageObjects[i].Find("Clock").GetComponent<Image>());
				clockIsRadial.Add(true);
				clockMax[i] = TBTcurrentCorrectAnswers / TBTMaxStreak;

				animTypes.Add(AnimType.HigherNeutral);
			}
			else if (metricsToShow[i] == "NewBestStreak")
			{
				//add max
				statisticMax[i] = TBTcurrentStreak;
				metric[i].text = AppManager.GetString(Strings.S.LongestStreak);

				guageObjects.Add(((GameObject)Instantiate(Resources.Load("Gamification/TBT_Higher_Best"))).GetComponent<RectTransform>());
				
				clocks.Add(guageObjects[i].Find("Clock").GetComponent<Image>());
				clockIsRadial.Add(true);
				clockMax[i] = TBTcurrentStreak / TBTMaxStreak;

				animTypes.Add(AnimType.HigherBest);
				animSprites[i].Add(guageObjects[i].Find("Spinner0").GetComponent<Image>());
				animSprites[i].Add(guageObjects[i].Find("Spinner1").GetComponent<Image>());
			}
			else if (metricsToShow[i] == "BeatAverageStreak")
			{
				//add max
				statisticMax[i] = TBTcurrentStreak;
				metric[i].text = AppManager.GetString(Strings.S.LongestStreak);
				
				guageObjects.Add(((GameObject)Instantiate(Resources.Load("Gamification/TBT_Higher_Better"))).GetComponent<RectTransform>());
				
				clocks.Add(guageObjects[i].Find("Clock").GetComponent<Image>());
				clockIsRadial.Add(true);
				clockMax[i] = TBTcurrentStreak / TBTMaxStreak;

				animTypes.Add(AnimType.HigherBetter);
				animSprites[i].Add(guageObjects[i].Find("Arrow0").GetComponent<Image>());
				animSprites[i].Add(guageObjects[i].Find("Arrow1").GetComponent<Image>());
				defaultAnimValues[i].Add(animSprites[i][0].rectTransform.anchoredPosition.y);
				defaultAnimValues[i].Add(animSprites[i][1].rectTransform.anchoredPosition.y);
			}
			else if (metricsToShow[i] == "CurrentStreak")
			{
				//add max
				statisticMax[i] = TBTcurrentStreak;
				metric[i].text = AppManager.GetString(Strings.S.LongestStreak);

				guageObjects.Add(((GameObject)Instantiate(Resources.Load("Gamification/TBT_Higher_Neutral"))).GetComponent<RectTransform>());
				
				clocks.Add(guageObjects[i].Find("Clock").GetComponent<Image>());
				clockIsRadial.Add(true);
				clockMax[i] = TBTcurrentStreak / TBTMaxStreak;
				
				animTypes.Add(AnimType.HigherNeutral);
			}

			guageObjects[i].parent = transform;
			guageObjects[i].localScale = Vector3.one;

			if (i == 0)
			{
				guageObjects[i].anchoredPosition = GetGagueLeftPos();
			}
			else if (i == 1)
			{
				guageObjects[i].anchoredPosition = GetGuageCentrePos();
			}
			else if (i == 2)
			{
				guageObjects[i].anchoredPosition = GetGuageRightPos();
			}
		}
	}

	/// <summary>
	/// Same layout as ShowCRTMetrics for DSST, using the DSS_ prefabs and DSSMaxStreak. The
	/// correct-answers measure is labelled with the completed-nodes text.
	/// </summary>
	void ShowDSSMetrics()
	{
		gameTitle.text = AppManager.GetString(Strings.S.CodeBreaker);
		gameIcon.sprite = dssIcon;
		
		for (int i = 0; i < metric.Count; i++)
		{
			if (metricsToShow[i].Contains("NewBest"))
			{
				bestOrAverage[i].text = AppManager.GetString(Strings.S.PersonalBest);
			}
			else if (metricsToShow[i].Contains("BeatAverage"))
			{
				bestOrAverage[i].text = AppManager.GetString(Strings.S.WellDone);
			}
			else
			{
				bestOrAverage[i].text = "";
			}
			
			if (metricsToShow[i] == "NewBestSingleResponseTime")
			{
				//add max
				statisticMax[i] = DSScurrentBestSingleCorrectResponseTime;
				metric[i].text = AppManager.GetString(Strings.S.FastestReactionTimeMilliseconds);

				AddLowerBest("DSS", i);
			}
			else if (metricsToShow[i] == "BeatAverageResponseTime")
			{
				//add max
				statisticMax[i] = DSScurrentBestSingleCorrectResponseTime;
				metric[i].text = AppManager.GetString(Strings.S.FastestReactionTimeMilliseconds);

				AddLowerBetter("DSS", i);
			}
			else if (metricsToShow[i] == "CurrentResponseTime")
			{
				//add max
				statisticMax[i] = DSScurrentBestSingleCorrectResponseTime;
				metric[i].text = AppManager.GetString(Strings.S.FastestReactionTimeMilliseconds);

				AddLowerNeutral("DSS", i);
			}
			else if (metricsToShow[i] == "NewBestCorrectAnswers")
			{
				//add max
				statisticMax[i] = DSScurrentCorrectAnswers;
				metric[i].text = AppManager.GetString(Strings.S.CompletedNodes);

				guageObjects.Add(((GameObject)Instantiate(Resources.Load("Gamification/DSS_Higher_Best"))).GetComponent<RectTransform>());

				clocks.Add(guageObjects[i].Find("Clock").GetComponent<Image>());
				clockIsRadial.Add(true);
				// DSS uses a divisor of 90, so 45 completed nodes fill half the clock.
				clockMax[i] = DSScurrentCorrectAnswers / DSSMaxStreak;

				animTypes.Add(AnimType.HigherBest);
				animSprites[i].Add(guageObjects[i].Find("Spinner0").GetComponent<Image>());
				animSprites[i].Add(guageObjects[i].Find("Spinner1").GetComponent<Image>());
			}
			else if (metricsToShow[i] == "BeatAverageCorrectAnswers")
			{
				//add max
				statisticMax[i] = DSScurrentCorrectAnswers;
				metric[i].text = AppManager.GetString(Strings.S.CompletedNodes);

				guageObjects.Add(((GameObject)Instantiate(Resources.Load("Gamification/DSS_Higher_Better"))).GetComponent<RectTransform>());

				clocks.Add(guageObjects[i].Find("Clock").GetComponent<Image>());
				clockIsRadial.Add(true);
				clockMax[i] = DSScurrentCorrectAnswers / DSSMaxStreak;

				animTypes.Add(AnimType.HigherBetter);
				animSprites[i].Add(guageObjects[i].Find("Arrow0").GetComponent<Image>());
				animSprites[i].Add(guageObjects[i].Find("Arrow1").GetComponent<Image>());
				defaultAnimValues[i].Add(animSprites[i][0].rectTransform.anchoredPosition.y);
				defaultAnimValues[i].Add(animSprites[i][1].rectTransform.anchoredPosition.y);
			}
			else if (metricsToShow[i] == "CurrentCorrectAnswers")
			{
				//add max
				statisticMax[i] = DSScurrentCorrectAnswers;
				metric[i].text = AppManager.GetString(Strings.S.CompletedNodes);

				guageObjects.Add(((GameObject)Instantiate(Resources.Load("Gamification/DSS_Higher_Neutral"))).GetComponent<RectTransform>());
				
				clocks.Add(guageObjects[i].Find("Clock").GetComponent<Image>());
				clockIsRadial.Add(true);
				clockMax[i] = DSScurrentCorrectAnswers / DSSMaxStreak;

				animTypes.Add(AnimType.HigherNeutral);
			}
			else if (metricsToShow[i] == "NewBestStreak")
			{
				//add max
				statisticMax[i] = DSScurrentStreak;
				metric[i].text = AppManager.GetString(Strings.S.LongestStreak);

				guageObjects.Add(((GameObject)Instantiate(Resources.Load("Gamification/DSS_Higher_Best"))).GetComponent<RectTransform>());
				
				clocks.Add(guageObjects[i].Find("Clock").GetComponent<Image>());
				clockIsRadial.Add(true);
				clockMax[i] = DSScurrentStreak / DSSMaxStreak;

				animTypes.Add(AnimType.HigherBest);
				animSprites[i].Add(guageObjects[i].Find("Spinner0").GetComponent<Image>());
				animSprites[i].Add(guageObjects[i].Find("Spinner1").GetComponent<Image>());
			}
			else if (metricsToShow[i] == "BeatAverageStreak")
			{
				//add max
				statisticMax[i] = DSScurrentStreak;
				metric[i].text = AppManager.GetString(Strings.S.LongestStreak);

				guageObjects.Add(((GameObject)Instantiate(Resources.Load("Gamification/DSS_Higher_Better"))).GetComponent<RectTransform>());
				
				clocks.Add(guageObjects[i].Find("Clock").GetComponent<Image>());
				clockIsRadial.Add(true);
				clockMax[i] = DSScurrentStreak / DSSMaxStreak;

				animTypes.Add(AnimType.HigherBetter);
				animSprites[i].Add(guageObjects[i].Find("Arrow0").GetComponent<Image>());
				animSprites[i].Add(guageObjects[i].Find("Arrow1").GetComponent<Image>());
				defaultAnimValues[i].Add(animSprites[i][0].rectTransform.anchoredPosition.y);
				defaultAnimValues[i].Add(animSprites[i][1].rectTransform.anchoredPosition.y);
			}
			else if (metricsToShow[i] == "CurrentStreak")
			{
				//add max
				statisticMax[i] = DSScurrentStreak;
				metric[i].text = AppManager.GetString(Strings.S.LongestStreak);

				guageObjects.Add(((GameObject)Instantiate(Resources.Load("Gamification/DSS_Higher_Neutral"))).GetComponent<RectTransform>());
				
				clocks.Add(guageObjects[i].Find("Clock").GetComponent<Image>());
				clockIsRadial.Add(true);
				clockMax[i] = DSScurrentStreak / DSSMaxStreak;

				animTypes.Add(AnimType.HigherNeutral);
			}

			guageObjects[i].parent = transform;
			guageObjects[i].localScale = Vector3.one;

			if (i == 0)
			{
				guageObjects[i].anchoredPosition = GetGagueLeftPos();
			}
			else if (i == 1)
			{
				guageObjects[i].anchoredPosition = GetGuageCentrePos();
			}
			else if (i == 2)
			{
				guageObjects[i].anchoredPosition = GetGuageRightPos();
			}
		}
	}
	
	/// <summary>
	/// For TMT both completion time and errors are lower-is-better. Keys for those two go through
	/// the Lower helpers with the prefix TMT, and only streak keys build a Higher gauge here.
	/// </summary>
	void ShowTMTMetrics()
	{
		gameTitle.text = AppManager.GetString(Strings.S.Trails);
		gameIcon.sprite = tmtIcon;
		
		for (int i = 0; i < metric.Count; i++)
		{
			if (metricsToShow[i].Contains("NewBest"))
			{
				bestOrAverage[i].text = AppManager.GetString(Strings.S.PersonalBest);
			}
			else if (metricsToShow[i].Contains("BeatAverage"))
			{
				bestOrAverage[i].text = AppManager.GetString(Strings.S.WellDone);
			}
			else
			{
				bestOrAverage[i].text = "";
			}
			
			if (metricsToShow[i] == "NewBestTimeToComplete")
			{
				//add max
				statisticMax[i] = TMTcurrentTimeToComplete / 1000f;
				metric[i].text = AppManager.GetString(Strings.S.CompletionTimeSeconds);

				AddLowerBest("TMT", i);
				// Completion time is shown in seconds with two decimals. For example, 45230 ms
				// shows as 45.23, and 45000 ms shows as "45" through DoFormat.
				showFloats[i] = true;
			}
			else if (metricsToShow[i] == "BeatAverageTimeToComplete")
			{
				//add max
				statisticMax[i] = TMTcurrentTimeToComplete / 1000f;
				metric[i].text = AppManager.GetString(Strings.S.CompletionTimeSeconds);

				AddLowerBetter("TMT", i);
				showFloats[i] = true;
				}
			else if (metricsToShow[i] == "CurrentTimeToComplete")
			{
				//add max
				statisticMax[i] = TMTcurrentTimeToComplete / 1000f;
				metric[i].text = AppManager.GetString(Strings.S.CompletionTimeSeconds);

				AddLowerNeutral("TMT", i);
				showFloats[i] = true;
				}
			else if (metricsToShow[i] == "NewBestErrors")
			{
				//add max
				statisticMax[i] = TMTcurrentErrors;
				metric[i].text = AppManager.GetString(Strings.S.Errors);

				// Errors use the same Lower gauges as time but stay whole numbers, because
				// showFloats for the slot is left false.
				AddLowerBest("TMT", i);
			}
			else if (metricsToShow[i] == "BeatAverageErrors")
			{
				//add max
				statisticMax[i] = TMTcurrentErrors;
				metric[i].text = AppManager.GetString(Strings.S.Errors);

				AddLowerBetter("TMT", i);
			}
			else if (metricsToShow[i] == "CurrentErrors")
			{
				//add max
				statisticMax[i] = TMTcurrentErrors;
				metric[i].text = AppManager.GetString(Strings.S.Errors);

				AddLowerNeutral("TMT", i);
			}
			else if (metricsToShow[i] == "NewBestStreak")
			{
				//add max
				statisticMax[i] = TMTcurrentStreak;
				metric[i].text = AppManager.GetString(Strings.S.LongestStreak);

				guageObjects.Add(((GameObject)Instantiate(Resources.Load("Gamification/TMT_Higher_Best"))).GetComponent<RectTransform>());

				clocks.Add(guageObjects[i].Find("Clock").GetComponent<Image>());
				clockIsRadial.Add(true);
				// A streak of 17 fills the clock (17 / 17), and a streak of 8 fills it to about
				// 0.47.
				clockMax[i] = TMTcurrentStreak / TMTMaxStreak;

				animTypes.Add(AnimType.HigherBest);
				animSprites[i].Add(guageObjects[i].Find("Spinner0").GetComponent<Image>());
				animSprites[i].Add(guageObjects[i].Find("Spinner1").GetComponent<Image>());
			}
			else if (metricsToShow[i] == "BeatAverageStreak")
			{
				//add max
				statisticMax[i] = TMTcurrentStreak;
				metric[i].text = AppManager.GetString(Strings.S.LongestStreak);
				
				guageObjects.Add(((GameObject)Instantiate(Resources.Load("Gamification/TMT_Higher_Better"))).GetComponent<RectTransform>());
				
				clocks.Add(guageObjects[i].Find("Clock").GetComponent<Image>());
				clockIsRadial.Add(true);
				clockMax[i] = TMTcurrentStreak / TMTMaxStreak;

				animTypes.Add(AnimType.HigherBetter);
				animSprites[i].Add(guageObjects[i].Find("Arrow0").GetComponent<Image>());
				animSprites[i].Add(guageObjects[i].Find("Arrow1").GetComponent<Image>());
				defaultAnimValues[i].Add(animSprites[i][0].rectTransform.anchoredPosition.y);
				defaultAnimValues[i].Add(animSprites[i][1].rectTransform.anchoredPosition.y);
			}
			else if (metricsToShow[i] == "CurrentStreak")
			{
				//add max
				statisticMax[i] = TMTcurrentStreak;
				metric[i].text = AppManager.GetString(Strings.S.LongestStreak);

				guageObjects.Add(((GameObject)Instantiate(Resources.Load("Gamification/TMT_Higher_Neutral"))).GetComponent<RectTransform>());
				
				clocks.Add(guageObjects[i].Find("Clock").GetComponent<Image>());
				clockIsRadial.Add(true);
				clockMax[i] = TMTcurrentStreak / TMTMaxStreak;

				animTypes.Add(AnimType.HigherNeutral);
			}

			guageObjects[i].parent = transform;
			guageObjects[i].localScale = Vector3.one;

			if (i == 0)
			{
				guageObjects[i].anchoredPosition = GetGagueLeftPos();
			}
			else if (i == 1)
			{
				guageObjects[i].anchoredPosition = GetGuageCentrePos();
			}
			else if (i == 2)
			{
				guageObjects[i].anchoredPosition = GetGuageRightPos();
			}
		}
	}

	/// <summary>
	/// Builds a Lower gauge for the slot from the prefab named game + "_Lower_Neutral", for example
	/// Gamification/CRT_Lower_Neutral. Its clock is non-radial and it has four arrows, so the
	/// prefab needs children named Clock and Arrow0 to Arrow3. It records y for arrows 0 and 1 and
	/// x for arrows 2 and 3, the axes Update moves them on. Callers must call it once per slot in
	/// slot order, so that guageObjects[index] is the gauge just added.
	/// </summary>
	void AddLowerNeutral(string game, int index)
	{
		guageObjects.Add(((GameObject)Instantiate(Resources.Load("Gamification/" + game + "_Lower_Neutral"))).GetComponent<RectTransform>());

		clocks.Add(guageObjects[index].Find("Clock").GetComponent<Image>());
		clockIsRadial.Add(false);

		animTypes.Add(AnimType.LowerNeutral);
		animSprites[index].Add(guageObjects[index].Find("Arrow0").GetComponent<Image>());
		animSprites[index].Add(guageObjects[index].Find("Arrow1").GetComponent<Image>());
		animSprites[index].Add(guageObjects[index].Find("Arrow2").GetComponent<Image>());
		animSprites[index].Add(guageObjects[index].Find("Arrow3").GetComponent<Image>());
		defaultAnimValues[index].Add(animSprites[index][0].rectTransform.anchoredPosition.y);
		defaultAnimValues[index].Add(animSprites[index][1].rectTransform.anchoredPosition.y);
		defaultAnimValues[index].Add(animSprites[index][2].rectTransform.anchoredPosition.x);
		defaultAnimValues[index].Add(animSprites[index][3].rectTransform.anchoredPosition.x);
	}

	/// <summary>
	/// Like AddLowerNeutral, but it loads the _Lower_Better prefab. It records x for arrows 0 and 1
	/// and y for arrows 2 and 3, matching the LowerBetter branch in Update.
	/// </summary>
	void AddLowerBetter(string game, int index)
	{
		guageObjects.Add(((GameObject)Instantiate(Resources.Load("Gamification/" + game + "_Lower_Better"))).GetComponent<RectTransform>());

		clocks.Add(guageObjects[index].Find("Clock").GetComponent<Image>());
		clockIsRadial.Add(false);

		animTypes.Add(AnimType.LowerBetter);
		animSprites[index].Add(guageObjects[index].Find("Arrow0").GetComponent<Image>());
		animSprites[index].Add(guageObjects[index].Find("Arrow1").GetComponent<Image>());
		animSprites[index].Add(guageObjects[index].Find("Arrow2").GetComponent<Image>());
		animSprites[index].Add(guageObjects[index].Find("Arrow3").GetComponent<Image>());
		defaultAnimValues[index].Add(animSprites[index][0].rectTransform.anchoredPosition.x);
		defaultAnimValues[index].Add(animSprites[index][1].rectTransform.anchoredPosition.x);
		defaultAnimValues[index].Add(animSprites[index][2].rectTransform.anchoredPosition.y);
		defaultAnimValues[index].Add(animSprites[index][3].rectTransform.anchoredPosition.y);
	}

	/// <summary>
	/// Looks up four highlights under a child named Spinning. LowerBest animates only their alpha
	/// and the clock's scale, so no default positions are stored.
	/// </summary>
	void AddLowerBest(string game, int index)
	{
		guageObjects.Add(((GameObject)Instantiate(Resources.Load("Gamification/" + game + "_Lower_Best"))).GetComponent<RectTransform>());

		clocks.Add(guageObjects[index].Find("Clock").GetComponent<Image>());
		clockIsRadial.Add(false);

		animTypes.Add(AnimType.LowerBest);
		animSprites[index].Add(guageObjects[index].Find("Spinning").Find("Highlight0").GetComponent<Image>());
		animSprites[index].Add(guageObjects[index].Find("Spinning").Find("Highlight1").GetComponent<Image>());
		animSprites[index].Add(guageObjects[index].Find("Spinning").Find("Highlight2").GetComponent<Image>());
		animSprites[index].Add(guageObjects[index].Find("Spinning").Find("Highlight3").GetComponent<Image>());
	}

	/// <summary>
	/// The three slots sit 500 units left of the centre, at the centre and 500 units right of it.
	/// The phone layout raises all three by 40.
	/// </summary>
	Vector3 GetGagueLeftPos()
	{
		if (AppManager.UsePhoneVisuals)
		{
			return new Vector3(-500f, 40f, 0f);
		}
		else
		{
			return new Vector3(-500f, 0f, 0f);
		}
	}

	Vector3 GetGuageCentrePos()
	{
		if (AppManager.UsePhoneVisuals)
		{
			return new Vector3(0f, 40f, 0f);
		}
		else
		{
			return Vector2.zero;
		}
	}

	Vector3 GetGuageRightPos()
	{
		if (AppManager.UsePhoneVisuals)
		{
			return new Vector3(500f, 40f, 0f);
		}
		else
		{
			return new Vector3(500f, 0f, 0f);
		}
	}
}
