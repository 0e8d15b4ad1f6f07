/*
 * Drives the in-match HUD and popups: score, match clock, coin, star and energy counters, pause,
 * retry and level-end screens, and one-shot effects for ball and agent events. Awake subscribes
 * handlers to the hero and core event buses, and OnDestroy removes them. Start caches child
 * widgets, wires the pause, energy and coin buttons, and applies the team kit. Each UI mode
 * (intro, match, pause, retry, level end) switches widgets directly, then CheckFlow can hide any
 * that progression has not yet unlocked. DisableGameplay and EnableGameplay share a counter, so
 * nested popups block and restore swipe and camera input only once.
 */
using Telvano.Debugging;
using Telvano.SoccerCORE;
using Telvano.SS;
using Telvano.SS.AI;
using Telvano.SS.Ball;
using Telvano.SS.CameraSystem;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MatchUI : MonoBehaviour
{
	private Text m_scoreText;

	private GameObject m_retryPanel;

	private GameObject m_levelEndPanel;

	private GameObject m_challenge1;

	private GameObject m_challenge2;

	private GameObject m_challenge3;

	private GameObject m_skipText;

	/// <summary>
	/// Handle of the UpdateRemaingTime loop started by ShowRetryPanel, kept so RemoveReplayPopup
	/// can stop it.
	/// </summary>
	private Coroutine m_timeLabelUpdateCoroutine;

	private Image m_retryBar;

	private Level m_levelData;

	/// <summary>
	/// Set when the rewind popup opens and cleared in RemoveReplayPopup, so a repeated retry-start
	/// event cannot spawn a second popup.
	/// </summary>
	private bool m_retryStarted;

	/// <summary>
	/// Swipe trail state captured by the first DisableGameplay call and restored by the matching
	/// last EnableGameplay call.
	/// </summary>
	private bool m_shootEnabledState;

	/// <summary>
	/// Holds SSCamera.BlockInput as it was before the first DisableGameplay call, not a rotation
	/// flag, and is written back when the count returns to zero.
	/// </summary>
	private bool m_zoomEnabledState;

	private bool m_rotationEnabledState;

	private Transform m_UI;

	private Text m_starsAmount;

	private Text m_coinsText;

	private Text m_timeText;

	private GameObject m_coins;

	private GameObject m_stars;

	private GameObject m_introUI;

	private GameObject m_energy;

	private Button m_energyButton;

	private GameObject m_energyPlusIcon;

	private GameObject m_scoreMatch;

	private GameObject m_pauseButtonContainer;

	private Image m_shirtLeft;

	private Image m_shirtRight;

	/// <summary>
	/// Nesting depth of DisableGameplay. It must return to zero through matching EnableGameplay
	/// calls before input is restored.
	/// </summary>
	private int m_numberOfDisableCalls;

	/// <summary>
	/// Records the last step OnAgentControl reached, so a crash log shows where a null reference
	/// was thrown.
	/// </summary>
	private int debugNullFlag = -1;

	/// <summary>
	/// The six popup anchors are static and are found by child name in Start, so other code can
	/// parent popups to them. If more than one instance starts, the last Start wins.
	/// </summary>
	public static Transform Bubble01
	{
		get;
		private set;
	}

	public static Transform Popup01
	{
		get;
		private set;
	}

	public static Transform Bubble02
	{
		get;
		private set;
	}

	public static Transform ScreenComplete
	{
		get;
		private set;
	}

	public static Transform Popup02
	{
		get;
		private set;
	}

	public static Transform Bubble03
	{
		get;
		private set;
	}

	private void Awake()
	{
		SSHeroEvents.Subscribe(SSHeroEvents.SSHEventTypes.OnRetryStart, this);
		SSHeroEvents.Subscribe(SSHeroEvents.SSHEventTypes.OnLevelEnd, this);
		SSHeroEvents.Subscribe(SSHeroEvents.SSHEventTypes.OnGoalLocal, this);
		SSHeroEvents.Subscribe(SSHeroEvents.SSHEventTypes.OnGoalVisitor, this);
		SSHeroEvents.Subscribe(SSHeroEvents.SSHEventTypes.OnRetryLevel, this);
		SSHeroEvents.Subscribe(SSHeroEvents.SSHEventTypes.OnLevelIntro, this);
		SSHeroEvents.Subscribe(SSHeroEvents.SSHEventTypes.OnLevelOutro, this);
		SSHeroEvents.Subscribe(SSHeroEvents.SSHEventTypes.OnCelebrationStart, this);
		SSHeroEvents.Subscribe(SSHeroEvents.SSHEventTypes.OnCelebrationEnd, this);
		SCEvents.Subscribe(SCEvents.SCEventTypes.ReplayTimeOut, RemoveReplayPopup);
		SCEvents.Subscribe(SCEvents.SCEventTypes.ReplayTimeOut, SetupStartScore);
		SCEvents.Subscribe(SCEvents.SCEventTypes.BallGoal, OnBallGoal);
		SCEvents.Subscribe(SCEvents.SCEventTypes.SequenceLoaded, OnSequenceLoaded);
		SCEvents.Subscribe(SCEvents.SCEventTypes.GoalkeeperCatch, OnGoalkeeperCatch);
		SCEvents.Subscribe(SCEvents.SCEventTypes.BallOut, OnBallOut);
		SCEvents.Subscribe(SCEvents.SCEventTypes.Offside, OnOffside);
		SCEvents.Subscribe(SCEvents.SCEventTypes.AgentInterceptionKick, OnAgentInterceptionKick);
		SCEvents.Subscribe(SCEvents.SCEventTypes.AgentControl, OnAgentControl);
		SCEvents.Subscribe(SCEvents.SCEventTypes.BallReadyToLaunch, OnBallReady);
		SCEvents.Subscribe(SCEvents.SCEventTypes.BallLaunched, OnBallLaunched);
	}

	private void OnSequenceLoaded()
	{
		if (!LevelManager.Instance.IsCurrentLevelTraining())
		{
			SetupMatchUI();
			m_timeText.text = LevelManager.Instance.GetCurrentMinute() + "'";
		}
	}

	private void OnDestroy()
	{
		SCEvents.Unsubscribe(SCEvents.SCEventTypes.ReplayTimeOut, RemoveReplayPopup);
		SCEvents.Unsubscribe(SCEvents.SCEventTypes.ReplayTimeOut, SetupStartScore);
		SCEvents.Unsubscribe(SCEvents.SCEventTypes.BallGoal, OnBallGoal);
		SCEvents.Unsubscribe(SCEvents.SCEventTypes.SequenceLoaded, OnSequenceLoaded);
		SCEvents.Unsubscribe(SCEvents.SCEventTypes.GoalkeeperCatch, OnGoalkeeperCatch);
		SCEvents.Unsubscribe(SCEvents.SCEventTypes.BallOut, OnBallOut);
		SCEvents.Unsubscribe(SCEvents.SCEventTypes.Offside, OnOffside);
		SCEvents.Unsubscribe(SCEvents.SCEventTypes.AgentInterceptionKick, OnAgentInterceptionKick);
		SCEvents.Unsubscribe(SCEvents.SCEventTypes.AgentControl, OnAgentControl);
		SCEvents.ClearEvent(SCEvents.SCEventTypes.BallLaunched);
		SCEvents.ClearEvent(SCEvents.SCEventTypes.BallGoal);
		SCEvents.ClearEvent(SCEvents.SCEventTypes.BallReadyToLaunch);
		SCEvents.ClearEvent(SCEvents.SCEventTypes.BallLaunched);
	}

	private void Start()
	{
		m_levelData = LevelManager.Instance.LastLaunchedLevel;
		Bubble01 = base.transform.Find("Bubble01");
		Popup01 = base.transform.Find("PopUp01");
		Bubble02 = base.transform.Find("Bubble02");
		ScreenComplete = base.transform.Find("ScreenComplete");
		Popup02 = base.transform.Find("PopUp02");
		Bubble03 = base.transform.Find("Bubble03");
		m_UI = base.transform.Find("UI");
		m_coins = m_UI.Find("Coins").gameObject;
		m_energy = m_UI.Find("MatchUI/Energy_Bar").gameObject;
		// The menu is told where the coin and energy icons sit on screen, after the energy bar has
		// been found.
		SSHMenu.Instance.SetCoinIconPosition(m_coins.transform.position);
		SSHMenu.Instance.SetEnergyIconPosition(m_energy.transform.position);
		m_stars = m_UI.Find("TotalStars").gameObject;
		m_introUI = m_UI.Find("TeamScore").gameObject;
		m_energy = m_UI.Find("MatchUI/Energy_Bar").gameObject;
		m_energyPlusIcon = m_energy.transform.Find("EnergyMainIcon/Symbol+ (1)").gameObject;
		m_scoreMatch = m_UI.Find("MatchUI/ScoreMatch").gameObject;
		m_pauseButtonContainer = m_UI.Find("MatchUI/ButtonPauseContainer").gameObject;
		m_starsAmount = m_UI.Find("TotalStars/Text").GetComponent<Text>();
		m_coinsText = m_UI.Find("Coins/Button/Text").GetComponent<Text>();
		m_timeText = m_UI.Find("MatchUI/ScoreMatch/TimerContainer/LabelText").GetComponent<Text>();
		m_scoreText = m_UI.Find("MatchUI/ScoreMatch/BaseScore/LabelText").GetComponent<Text>();
		SSHMenu.Instance.SetCurrentCoinLabel(m_coinsText);
		m_shirtLeft = m_UI.Find("MatchUI/ScoreMatch/BaseScore/ShirtLeft").GetComponent<Image>();
		m_shirtRight = m_UI.Find("MatchUI/ScoreMatch/BaseScore/ShirtRight").GetComponent<Image>();
		// The score starts at "0-0" because OnGoalLocal and OnGoalVisitor parse this text as
		// "local-visitor".
		if (!LevelManager.Instance.IsCurrentLevelTraining())
		{
			m_scoreText.text = "0-0";
			TeamColoursUISetup();
		}
		Button pauseButton = m_UI.Find("MatchUI/ButtonPauseContainer/ButtonPause").GetComponent<Button>();
		pauseButton.onClick.AddListener(delegate
		{
			ShowPausePopup();
		});
		m_energyButton = m_energy.GetComponent<Button>();
		// RemoveAllListeners stops any listener already on the button from running alongside the
		// energy shop handler.
		m_energyButton.onClick.RemoveAllListeners();
		m_energyButton.onClick.AddListener(delegate
		{
			SSHSound.Button();
			DeltaDnaData.SetCurrentScreen(DeltaDnaTypes.Screens.EnergyShop_Match);
			// Gameplay input and the match camera are turned off while the shop is open, and both
			// come back in the close callback.
			DisableGameplay();
			SSCamera.Instance.Camera.enabled = false;
			PopupLauncher.ShopPopup(Popup02, ShopContent.ShopProduct.ProductType.ENERGY, delegate
			{
				EnableGameplay();
				DeltaDnaData.SetCurrentScreen(DeltaDnaTypes.Screens.Match);
				SSCamera.Instance.Camera.enabled = true;
			});
			// The retry countdown is paused only while it still has time left, so the shop cannot
			// run the rewind offer out.
			if (ReplayMNG.Instance.GetNormalizedRemainingTimeout() > 0f)
			{
				ReplayMNG.Instance.PauseRetryTimeout();
			}
		});
		Button coinsButton = m_coins.transform.Find("Button").GetComponent<Button>();
		coinsButton.onClick.RemoveAllListeners();
		coinsButton.onClick.AddListener(delegate
		{
			SSHSound.Button();
			DeltaDnaData.SetCurrentScreen(DeltaDnaTypes.Screens.CoinsShop_Match);
			DisableGameplay();
			if (ReplayMNG.Instance.GetNormalizedRemainingTimeout() > 0f)
			{
				ReplayMNG.Instance.PauseRetryTimeout();
			}
			SSCamera.Instance.Camera.enabled = false;
			PopupLauncher.ShopPopup(Popup02, ShopContent.ShopProduct.ProductType.COIN, delegate
			{
				SSCamera.Instance.Camera.enabled = true;
				EnableGameplay();
				// When the coin shop closes with the countdown still running, the countdown is
				// resumed and then reset. The player gets a full window to retry with the coins
				// just bought.
				if (ReplayMNG.Instance.GetNormalizedRemainingTimeout() > 0f)
				{
					ReplayMNG.Instance.ResumeRetryTimeOut();
					ReplayMNG.Instance.ResetRetryTimeOut();
				}
				DeltaDnaData.SetCurrentScreen(DeltaDnaTypes.Screens.Match);
			});
		});
		// The initial layout follows the training check and the unlock flags in CheckFlow.
		SetupMatchUI();
	}

	private void TeamColoursUISetup()
	{
		LevelManager.ClothesData teamClothesConfiguration = LevelManager.Instance.GetTeamClothesConfiguration();
		SCTypes.TipoEquipacion teamAClothesType;
		SCTypes.TipoEquipacion teamBClothesType;
		Color teamAShirtColor1;
		Color teamAShirtColor2;
		Color teamBShirtColor1;
		Color teamBShirtColor2;
		if (!m_levelData.Visitor)
		{
			teamAClothesType = teamClothesConfiguration.friendClothesType;
			teamAShirtColor1 = teamClothesConfiguration.friendShirtColor1;
			teamAShirtColor2 = teamClothesConfiguration.friendShirtColor2;
			teamBClothesType = teamClothesConfiguration.enemyClothesType;
			teamBShirtColor1 = teamClothesConfiguration.enemyShirtColor1;
			teamBShirtColor2 = teamClothesConfiguration.enemyShirtColor2;
		}
		else
		{
			teamAClothesType = teamClothesConfiguration.enemyClothesType;
			teamAShirtColor1 = teamClothesConfiguration.enemyShirtColor1;
			teamAShirtColor2 = teamClothesConfiguration.enemyShirtColor2;
			teamBClothesType = teamClothesConfiguration.friendClothesType;
			teamBShirtColor1 = teamClothesConfiguration.friendShirtColor1;
			teamBShirtColor2 = teamClothesConfiguration.friendShirtColor2;
		}
		SetupShirtSprites(teamAClothesType, teamBClothesType);
		SetupUIShirtColors(teamAShirtColor1, teamAShirtColor2, teamBShirtColor1, teamBShirtColor2);
		// The clock is shown only on non-training levels, the only place this method is called.
		m_UI.Find("MatchUI/ScoreMatch/TimerContainer").gameObject.SetActive(value: true);
	}

	private void OnRetryStart()
	{
		if (!m_retryStarted)
		{
			m_retryStarted = true;
			ShowRetryPanel();
			PauseGUI.ForceClosePause();
		}
	}

	private void ShowRetryPanel()
	{
		int season = SSHProgressData.Instance.GetSeason(LevelManager.Instance.GetLaunchedLevelIndex());
		m_retryPanel = PopupLauncher.ShowRewindPopup(season, Popup01, OnRetryClick);
		// The fill image is looked up by path inside the spawned popup. UpdateRemaingTime drives
		// it each frame.
		m_retryBar = m_retryPanel.transform.Find("ContainerPrefabs/ButtonRewind/BarEmpty/BarFull").GetComponent<Image>();
		m_timeLabelUpdateCoroutine = StartCoroutine(UpdateRemaingTime());
		// Shows the coin balance next to the rewind offer and hides the score and pause controls
		// while the offer is open.
		m_coins.SetActive(value: true);
		m_coinsText.text = string.Empty + SSHProgressData.Instance.Coins;
		m_scoreMatch.SetActive(value: false);
		m_pauseButtonContainer.SetActive(value: false);
		SSHSound.Timer();
	}

	private void RemoveReplayPopup()
	{
		// This can run from the timeout event, from the countdown loop and from OnRetryClick. Each
		// step is guarded, so repeated calls do not fail on an already destroyed panel.
		if (base.gameObject != null && m_timeLabelUpdateCoroutine != null)
		{
			StopCoroutine(m_timeLabelUpdateCoroutine);
		}
		if (m_retryPanel != null)
		{
			UnityEngine.Object.Destroy(m_retryPanel);
		}
		m_retryStarted = false;
		m_coins.SetActive(value: false);
		// Restores the match layout, which hides coins and stars again and passes through
		// CheckFlow.
		SetupMatchUI();
	}

	private void OnRetryClick()
	{
		// Free retries skip payment and go straight to relaunching the play.
		if (!LevelManager.Instance.IsFreeRetry())
		{
			int retryCost = Singleton<RetryMNG>.Instance.GetRetryCost(SSHProgressData.Instance.GetSeason(LevelManager.Instance.GetLaunchedLevelIndex()));
			// With too few coins, the countdown is paused and the coin shop opens. The method
			// returns without retrying, so the player must press rewind again after buying.
			if (SSHProgressData.Instance.Coins < retryCost)
			{
				ReplayMNG.Instance.PauseRetryTimeout();
				DeltaDnaData.SetCurrentScreen(DeltaDnaTypes.Screens.CoinsShop_Match);
				SSCamera.Instance.Camera.enabled = false;
				PopupLauncher.ShopPopup(Popup02, ShopContent.ShopProduct.ProductType.COIN, delegate
				{
					SSCamera.Instance.Camera.enabled = true;
					ReplayMNG.Instance.ResumeRetryTimeOut();
					ReplayMNG.Instance.ResetRetryTimeOut();
					DeltaDnaData.SetCurrentScreen(DeltaDnaTypes.Screens.Match);
				});
				return;
			}
			// Coins are taken locally before the payment is reported. The callback acts only when
			// the report returns false.
			SSHProgressData.Instance.SpendCoins(retryCost);
			Singleton<RetryMNG>.Instance.PayForRetry(SSHProgressData.Instance.GetSeason(LevelManager.Instance.GetLaunchedLevelIndex()), delegate(bool result)
			{
				if (!result)
				{
					PlayfabManager.Instance.SetPlayerAsSpecial(234);
				}
			});
		}
		// The popup is closed before the retry is launched, which stops the countdown loop so it
		// cannot cancel the retry.
		RemoveReplayPopup();
		ReplayMNG.Instance.LaunchRetry();
		LevelManager.Instance.RetryGoalkeeperDifficulty();
		LevelManager.Instance.SetCurrentJugadaParameters("fail");
		Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.repetir_jugada);
	}

	private IEnumerator UpdateRemaingTime()
	{
		while (true)
		{
			m_retryBar.fillAmount = ReplayMNG.Instance.GetNormalizedRemainingTimeout();
			if (ReplayMNG.Instance.GetNormalizedRemainingTimeout() <= 0f)
			{
				// RemoveReplayPopup stops this coroutine, but the current step still runs to its
				// yield, so CancelRetry is still called once.
				RemoveReplayPopup();
				ReplayMNG.Instance.CancelRetry();
			}
			yield return null;
		}
	}

	private IEnumerator LevelEndCoroutine()
	{
		// Yielding a plain value waits one frame before the level-end screen is built.
		yield return 1;
		SSHSound.SetLPF();
		UnityEngine.Object.Instantiate(AssetReferences.Instance.ConfettiParticles, Popup02);
		m_stars.SetActive(value: false);
		m_coins.SetActive(value: false);
		m_scoreMatch.SetActive(value: false);
		m_pauseButtonContainer.SetActive(value: false);
		m_energy.SetActive(value: false);
		LevelEndGUI.SpawnLevelEndPopup(Popup01);
		StartCoroutine(ShowChallenges());
		// Launched level indices 1 to 4 mark the first-time landmarks Level_End_2 to Level_End_5.
		// The landmark number is the index plus one.
		if (LevelManager.Instance.GetLaunchedLevelIndex() == 1)
		{
			SSHProgressData.Instance.CompleteFtueLandmark(DeltaDnaTypes.FtueLandmarks.Level_End_2);
		}
		if (LevelManager.Instance.GetLaunchedLevelIndex() == 2)
		{
			SSHProgressData.Instance.CompleteFtueLandmark(DeltaDnaTypes.FtueLandmarks.Level_End_3);
		}
		if (LevelManager.Instance.GetLaunchedLevelIndex() == 3)
		{
			SSHProgressData.Instance.CompleteFtueLandmark(DeltaDnaTypes.FtueLandmarks.Level_End_4);
		}
		if (LevelManager.Instance.GetLaunchedLevelIndex() == 4)
		{
			SSHProgressData.Instance.CompleteFtueLandmark(DeltaDnaTypes.FtueLandmarks.Level_End_5);
		}
	}

	private void OnLevelEnd()
	{
		SSHSound.SwipeSFX(0f);
		StartCoroutine(LevelEndCoroutine());
	}

	private IEnumerator ShowChallenges()
	{
		int currentLevel = LevelManager.Instance.GetLaunchedLevelIndex();
		// Challenge states are read before the first wait, so later changes do not alter which
		// sounds play.
		bool star1 = SSHProgressData.Instance.IsLevelChallengeCompleted(currentLevel);
		bool star2 = SSHProgressData.Instance.IsLevelChallengeCompleted(currentLevel, 1);
		bool star3 = SSHProgressData.Instance.IsLevelChallengeCompleted(currentLevel, 2);
		yield return new WaitForSecondsRealtime(0.5f);
		if (star1)
		{
			SSHSound.LevelEndStar(1);
		}
		// Star 1 sounds at 0.5 s. When stars 2 and 3 are both earned, they follow 0.5 s apart. A
		// lone star 2 or 3 waits 0.6 s instead. The stinger comes 0.5 s after the last star.
		if (star2 && star3)
		{
			yield return new WaitForSecondsRealtime(0.5f);
			SSHSound.LevelEndStar(2);
			yield return new WaitForSecondsRealtime(0.5f);
			SSHSound.LevelEndStar(3);
		}
		else if (star2)
		{
			yield return new WaitForSecondsRealtime(0.6f);
			SSHSound.LevelEndStar(2);
		}
		else if (star3)
		{
			yield return new WaitForSecondsRealtime(0.6f);
			SSHSound.LevelEndStar(3);
		}
		yield return new WaitForSecondsRealtime(0.5f);
		SSHSound.DialogStinger();
	}

	private void SetupStartScore()
	{
		string finalScore = m_levelData.FinalScore;
		int expectedPlayerGoals = 0;
		int expectedOpponentGoals = 0;
		int opponentGoalsBeforePlay = 0;
		bool beforeFirstPlay = true;
		foreach (Level.LevelSequence sequence in m_levelData.Sequences)
		{
			if (sequence.sequenceType == SoccerCore.SCSequenceType.PlayerGamePlay)
			{
				expectedPlayerGoals++;
				beforeFirstPlay = false;
			}
			if (sequence.sequenceType == SoccerCore.SCSequenceType.GoalCinematic)
			{
				expectedOpponentGoals++;
				if (beforeFirstPlay)
				{
					opponentGoalsBeforePlay++;
				}
			}
		}
		int localScoreMinusExpected;
		int visitorScoreMinusExpected;
		int localStartScore;
		int visitorStartScore;
		// As the visitor, the player's goals belong to the second number of FinalScore and the
		// early opponent goals go on the local side.
		if (m_levelData.Visitor)
		{
			localScoreMinusExpected = int.Parse(m_levelData.FinalScore.Split('-')[0]) - expectedOpponentGoals;
			visitorScoreMinusExpected = int.Parse(m_levelData.FinalScore.Split('-')[1]) - expectedPlayerGoals;
			localStartScore = opponentGoalsBeforePlay;
			visitorStartScore = 0;
		}
		else
		{
			localScoreMinusExpected = int.Parse(m_levelData.FinalScore.Split('-')[0]) - expectedPlayerGoals;
			visitorScoreMinusExpected = int.Parse(m_levelData.FinalScore.Split('-')[1]) - expectedOpponentGoals;
			visitorStartScore = opponentGoalsBeforePlay;
			localStartScore = 0;
		}
		// A final score below the expected goal count is clamped to zero and logged. These
		// differences do not feed the displayed score.
		if (localScoreMinusExpected < 0)
		{
			localScoreMinusExpected = 0;
			UnityEngine.Debug.LogError("Puntuacion final de local menor que goles esperados");
		}
		if (visitorScoreMinusExpected < 0)
		{
			visitorScoreMinusExpected = 0;
			UnityEngine.Debug.LogError("Puntuacion final de visitante menor que goles esperados");
		}
		m_scoreText.text = localStartScore + "-" + visitorStartScore;
	}

	private void OnGoalLocal()
	{
		int localScore = int.Parse(m_scoreText.text.Split('-')[0]) + 1;
		int visitorScore = int.Parse(m_scoreText.text.Split('-')[1]);
		m_scoreText.text = localScore + "-" + visitorScore;
		m_pauseButtonContainer.SetActive(value: false);
	}

	private void OnGoalVisitor()
	{
		int localScore = int.Parse(m_scoreText.text.Split('-')[0]);
		int visitorScore = int.Parse(m_scoreText.text.Split('-')[1]) + 1;
		m_scoreText.text = localScore + "-" + visitorScore;
		m_pauseButtonContainer.SetActive(value: false);
	}

	private void OnRetryLevel()
	{
		SetupStartScore();
	}

	private void SetupPauseUI()
	{
		m_stars.SetActive(value: true);
		m_coins.SetActive(value: true);
		m_scoreMatch.SetActive(value: false);
		m_pauseButtonContainer.SetActive(value: false);
		m_introUI.SetActive(value: false);
		m_energyButton.interactable = true;
		m_energyPlusIcon.SetActive(value: true);
		// Stars are formatted with at least two digits; 7 shows as "07".
		m_starsAmount.text = SSHProgressData.Instance.GetTotalStars().ToString("00");
		m_coinsText.text = string.Empty + SSHProgressData.Instance.Coins;
		CheckFlow();
	}

	private void SetupMatchUI()
	{
		m_stars.SetActive(value: false);
		m_coins.SetActive(value: false);
		m_scoreMatch.SetActive(!LevelManager.Instance.IsCurrentLevelTraining());
		m_pauseButtonContainer.SetActive(value: false);
		m_introUI.SetActive(value: false);
		m_energy.SetActive(!LevelManager.Instance.IsCurrentLevelTraining() && SSHFlow.EnergyUnlocked);
		m_energyButton.interactable = false;
		m_energyPlusIcon.SetActive(value: false);
		CheckFlow();
	}

	private void SetupIntroUI()
	{
		m_stars.SetActive(value: false);
		m_coins.SetActive(value: false);
		m_scoreMatch.SetActive(value: false);
		m_pauseButtonContainer.SetActive(value: false);
		m_energy.SetActive(value: false);
		m_introUI.SetActive(value: true);
		if (m_levelData.Visitor)
		{
			m_introUI.transform.Find("Base/LabelTextLeft").GetComponent<Text>().text = m_levelData.OpponentTeam.Name;
			m_introUI.transform.Find("Base/LabelTextRight").GetComponent<Text>().text = m_levelData.PlayerTeam.Name;
		}
		else
		{
			m_introUI.transform.Find("Base/LabelTextLeft").GetComponent<Text>().text = m_levelData.PlayerTeam.Name;
			m_introUI.transform.Find("Base/LabelTextRight").GetComponent<Text>().text = m_levelData.OpponentTeam.Name;
		}
		SSHSound.SwipeSFX(0.33f);
	}

	private void CheckFlow()
	{
		bool showEnergy = SSHFlow.EnergyUnlocked;
		if (!SSHFlow.FirstEnergyLevelCleared && LevelManager.Instance.GetLaunchedLevelIndex() < TutorialConfiguration.Instance.EnergyUnlockLevel)
		{
			showEnergy = false;
		}
		Debugger.Log("HIGHLIGHTS", "---------------------------------");
		Debugger.Log("HIGHLIGHTS", "SSHFlow.EnergyUnlocked:" + SSHFlow.EnergyUnlocked);
		Debugger.Log("HIGHLIGHTS", "SSHFlow.FirstEnergyLevelCleared:" + SSHFlow.FirstEnergyLevelCleared);
		Debugger.Log("HIGHLIGHTS", "LevelManager.GetLaunchedLevelIndex():" + LevelManager.Instance.GetLaunchedLevelIndex());
		Debugger.Log("HIGHLIGHTS", "TutorialConfiguration.Instance.EnergyUnlockLevel:" + TutorialConfiguration.Instance.EnergyUnlockLevel);
		Debugger.Log("HIGHLIGHTS", "showEnergy:" + showEnergy);
		Debugger.Log("HIGHLIGHTS", "---------------------------------");
		m_stars.SetActive(m_stars.activeSelf && SSHFlow.StarCounterEnabled);
		m_coins.SetActive(m_coins.activeSelf && SSHFlow.CoinsCounterEnabled);
		m_energy.SetActive(m_energy.activeSelf && showEnergy);
		m_scoreMatch.SetActive(m_scoreMatch.activeSelf && SSHFlow.MatchScoreUnlocked);
	}

	private void ShowPausePopup()
	{
		// Pausing is ignored while a replay is playing.
		if (!ReplayMNG.Instance.Playing)
		{
			SetupPauseUI();
			DisableGameplay();
			// The first callback resumes: match layout, gameplay input back on, pause button shown
			// again. The second ends the level as not cleared and takes one energy, except on the
			// first shooting level.
			PauseGUI.SpawnPausePopup(Popup01, delegate
			{
				SetupMatchUI();
				EnableGameplay();
				m_pauseButtonContainer.SetActive(value: true);
			}, delegate
			{
				LevelManager.Instance.EndLevel(cleared: false);
				if (!LevelManager.Instance.IsFirstLevelShoot())
				{
					SSHProgressData.Instance.DecreaseEnergy();
				}
				Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.missionAbandoned);
			});
		}
	}

	private void OnBallGoal()
	{
		SSHEffects.SpawnFX(SSHEffects.FXType.Goal, BallController.Instance.Ball.transform.position);
	}

	private void OnBallOut()
	{
		if (IsOutOfField(BallController.Instance.Ball.transform.position))
		{
			SSHEffects.SpawnFX(SSHEffects.FXType.Out, BallController.Instance.Ball.transform.position);
		}
	}

	private bool IsOutOfField(Vector3 position)
	{
		// The 0.1 margin counts a ball near a bound as out. With a maximum X of 50, a ball at x =
		// 49.95 gives 50.05 > 50 and is treated as out.
		float margin = 0.1f;
		return position.x + margin > AIManager.Instance.FieldBoundsMaxX || position.x - margin < AIManager.Instance.FieldBoundsMinX || position.z + margin > AIManager.Instance.FieldBoundsMaxZ || position.z - margin < AIManager.Instance.FieldBoundsMinZ;
	}

	private void OnGoalkeeperCatch()
	{
		SSHEffects.SpawnFX(SSHEffects.FXType.GoalkeeperCatch, AIManager.Instance.EnemyGoalkeeper.transform.position);
	}

	private void OnOffside()
	{
		SSHEffects.SpawnFX(SSHEffects.FXType.Offside, BallController.Instance.Ball.transform.position);
	}

	private void OnLevelIntro()
	{
		SetupIntroUI();
	}

	private void OnLevelOutro()
	{
		PauseGUI.ForceClosePause();
		m_pauseButtonContainer.SetActive(value: false);
	}

	private void OnAgentControl()
	{
		try
		{
			float value = UnityEngine.Random.value;
			debugNullFlag = 0;
			if (AIManager.Instance.IsControllingAgentAttacker())
			{
				debugNullFlag = 1;
				value = UnityEngine.Random.value;
				if (!LevelManager.Instance.IsCurrentLevelTraining() && !LevelManager.Instance.IsFirstSequenceAction())
				{
					debugNullFlag = 2;
					SSHEffects.SpawnFX(SSHEffects.FXType.Pass, AIManager.Instance.ControllingAgentPosition() + SSHEffects.FXOffsetPosition);
				}
			}
			else
			{
				debugNullFlag = 3;
				SSHEffects.SpawnFX(SSHEffects.FXType.Interception, AIManager.Instance.ControllingAgentPosition() + SSHEffects.FXOffsetPosition);
			}
		}
		catch (NullReferenceException ex)
		{
			SSHeroCrashlytics.Log(ex, "[Excepcion en MatchUI OnAgentControl]: \n\n[STATUS]: \n", AIManager.Instance, LevelManager.Instance, debugNullFlag, AIManager.Instance.AgentWithBall.AgentType);
		}
	}

	private void OnAgentInterceptionKick()
	{
		if (AIManager.Instance.IsControllingAgentAttacker())
		{
			if (!LevelManager.Instance.IsCurrentLevelTraining() && !LevelManager.Instance.IsFirstSequenceAction())
			{
				SSHEffects.SpawnFX(SSHEffects.FXType.Pass, AIManager.Instance.ControllingAgentPosition() + SSHEffects.FXOffsetPosition);
			}
		}
		else
		{
			SSHEffects.SpawnFX(SSHEffects.FXType.Interception, AIManager.Instance.ControllingAgentPosition() + SSHEffects.FXOffsetPosition);
		}
	}

	private void OnCelebrationStart()
	{
		// Any earlier skip message is destroyed first, so at most one copy is ever on screen.
		if (m_skipText != null)
		{
			UnityEngine.Object.Destroy(m_skipText);
		}
		m_skipText = UnityEngine.Object.Instantiate(AssetReferences.Instance.SkipMessage, Popup01);
		m_skipText.transform.Find("LabelText").GetComponent<Text>().text = Localization.Get("K_Skip");
	}

	private void OnCelebrationEnd()
	{
		if (m_skipText != null)
		{
			UnityEngine.Object.Destroy(m_skipText);
		}
	}

	private void DisableGameplay()
	{
		m_numberOfDisableCalls++;
		if (m_numberOfDisableCalls == 1)
		{
			if (BallController.Instance != null && BallController.Instance.BallSwipe != null)
			{
				// Both ball lookups are null-guarded because the ball may not exist yet when a
				// shop opens.
				m_shootEnabledState = BallController.Instance.BallSwipe.m_SwipeTrail.enabled;
			}
			m_rotationEnabledState = SSCamera.Instance.BlockInput;
			if (BallController.Instance != null && BallController.Instance.BallSwipe != null)
			{
				BallController.Instance.BallSwipe.m_SwipeTrail.enabled = false;
			}
			SSCamera.Instance.BlockInput = true;
		}
	}

	private void EnableGameplay()
	{
		m_numberOfDisableCalls--;
		if (m_numberOfDisableCalls == 0)
		{
			if (BallController.Instance != null && BallController.Instance.BallSwipe != null)
			{
				if (AIManager.Instance != null && AIManager.Instance.AgentWithBall != null)
				{
					if (AIManager.Instance.AgentWithBall.CurrentAgentStatus == Agent.AgentStatus.SHOOTING || AIManager.Instance.AgentWithBall.CurrentAgentStatus == Agent.AgentStatus.SPECIAL_SHOOT)
					{
						BallController.Instance.BallSwipe.m_SwipeTrail.enabled = true;
					}
					else
					{
						BallController.Instance.BallSwipe.m_SwipeTrail.enabled = m_shootEnabledState;
					}
				}
				else
				{
					BallController.Instance.BallSwipe.m_SwipeTrail.enabled = m_shootEnabledState;
				}
			}
			SSCamera.Instance.BlockInput = m_rotationEnabledState;
		}
	}

	public static void SetupShirtSprites(SCTypes.TipoEquipacion ShirtTypeA, SCTypes.TipoEquipacion ShirtTypeB)
	{
		// The texture path comes from the kit enum's name up to its first '-'; a value named X
		// loads ColorReplacement/tX from Resources.
		string teamAPath = "ColorReplacement/t" + ShirtTypeA.ToString().Split('-')[0];
		string teamBPath = "ColorReplacement/t" + ShirtTypeB.ToString().Split('-')[0];
		Texture2D teamATexture = Resources.Load<Texture2D>(teamAPath);
		Texture2D teamBTexture = Resources.Load<Texture2D>(teamBPath);
		// Writes onto the shared team A and team B materials, not onto these UI images, so every
		// user of those materials picks up the kit.
		AssetReferences.Instance.TeamAShirt.SetTexture("_MainTex", teamATexture);
		AssetReferences.Instance.TeamBShirt.SetTexture("_MainTex", teamBTexture);
	}

	public static void SetupUIShirtColors(Color TeamAColor1, Color TeamAColor2, Color TeamBColor1, Color TeamBColor2)
	{
		AssetReferences.Instance.TeamAShirt.SetColor("_ColorA", TeamAColor1);
		AssetReferences.Instance.TeamAShirt.SetColor("_ColorB", TeamAColor2);
		AssetReferences.Instance.TeamBShirt.SetColor("_ColorA", TeamBColor1);
		AssetReferences.Instance.TeamBShirt.SetColor("_ColorB", TeamBColor2);
	}

	private void OnBallReady()
	{
		// During autoplay the pause button is left as is. Otherwise it appears once the ball is
		// ready to launch and hides again when the ball is launched.
		if (!SequenceMNG.Instance.Autoplay)
		{
			m_pauseButtonContainer.SetActive(value: true);
		}
	}

	private void OnBallLaunched()
	{
		if (!SequenceMNG.Instance.Autoplay)
		{
			m_pauseButtonContainer.SetActive(value: false);
		}
	}
}
