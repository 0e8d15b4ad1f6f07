/*
 * Derives which tutorial-gated features are available from the player's last cleared level
 * compared with the TutorialConfiguration thresholds. UpdateFlags recomputes the flags, and
 * MatchStartCheck calls it before applying the camera block. SequenceStartCheck can then clear
 * AllowCameraInput for tutorial sequences until the next recompute. LevelCleared only queues
 * post-match events on SSHMenu. The energy tutorial shares m_firstTimeEnergyPopupShow between
 * ShowEnergyTutorialPopup, its two callbacks and SequenceStartCheck. This keeps swipe and camera
 * input disabled from the moment the popup appears until it is closed.
 */
using System;
using Telvano.Debugging;
using Telvano.SS.Ball;
using Telvano.SS.CameraSystem;

public static class SSHFlow
{
	public static bool StarCounterEnabled { get; private set; }
	public static bool StarCounterTutorial { get; private set; }
	public static bool CoinsCounterEnabled { get; private set; }
	public static bool ConfigButtonsEnabled { get; private set; }

	public static bool EnergyUnlocked { get; private set; }
	/// <summary>
	/// Computed on each read. For example, with EnergyUnlockLevel 5 and last cleared level 3,
	/// launching level index 5 already returns true.
	/// </summary>
	public static bool RetryUnlocked
	{
		get { return FirstEnergyLevelCleared || LevelManager.Instance.GetLaunchedLevelIndex() >= TutorialConfiguration.Instance.EnergyUnlockLevel; }
	}

	public static bool FirstEnergyLevelCleared
	{
		get { return SSHProgressData.Instance.LastClearedLevel >= TutorialConfiguration.Instance.EnergyUnlockLevel; }
	}

	public static bool MatchScoreUnlocked { get; private set; }

	public static bool AllowCameraInput { get; private set; }

	public static int CurrentFTUEStep { get; private set; }

	/// <summary>
	/// True only between ShowEnergyTutorialPopup and the popup's close callback.
	/// </summary>
	static bool m_firstTimeEnergyPopupShow = false;

	#region Functions
	public static void UpdateFlags()
	{
		// Holds the last cleared level, not the level being played; every threshold below compares
		// against it with >=.
		int lastPlayedLevel = SSHProgressData.Instance.LastClearedLevel;

		(StarCounterEnabled, StarCounterTutorial) = (true, lastPlayedLevel < TutorialConfiguration.Instance.StarCounterUnlockLevel);
		CoinsCounterEnabled = lastPlayedLevel >= TutorialConfiguration.Instance.CoinsUnlockLevel;

		ConfigButtonsEnabled = lastPlayedLevel >= TutorialConfiguration.Instance.ConfigButtonUnlockLevel;
		EnergyUnlocked = lastPlayedLevel >= TutorialConfiguration.Instance.EnergyUnlockLevel;
		MatchScoreUnlocked = lastPlayedLevel >= TutorialConfiguration.Instance.MatchScoreUnlockLevel;

		// Camera input opens only once the TCZ level has been cleared. On the TCZ level itself,
		// SequenceStartCheck disables it for its tutorial sequence.
		AllowCameraInput = lastPlayedLevel >= TutorialConfiguration.Instance.TCZLevel;
	}

	/// <summary>
	/// Leaves CurrentFTUEStep and m_firstTimeEnergyPopupShow as they are; RetryUnlocked and
	/// FirstEnergyLevelCleared read progress directly and are unaffected.
	/// </summary>
	public static void Reset()
	{
		StarCounterEnabled = false;
		StarCounterTutorial = false;
		CoinsCounterEnabled = false;
		ConfigButtonsEnabled = false;
		EnergyUnlocked = false;
		MatchScoreUnlocked = false;
		AllowCameraInput = false;
	}

	public static void MatchStartCheck(int launchedLevel)
	{
		UpdateFlags();
		// Flags are recomputed first, so the camera block reflects current progress and undoes any
		// tutorial block left from a previous match.
		SSCamera.Instance.BlockInput = !AllowCameraInput;
	}

	public static void SequenceStartCheck(int launchedLevel, int sequenceIndex)
	{
		// Each tutorial check is independent. A false AllowCameraInput persists for the following
		// sequences of the match until UpdateFlags runs again.
		if(launchedLevel == TutorialConfiguration.Instance.TS1Level && TutorialConfiguration.Instance.TS1Sequence == sequenceIndex)
		{
			TutorialManager.Instance.SpawnSwipeTutorial(MatchUI.Popup01, 1);
			AllowCameraInput = false;
			SSHProgressData.Instance.CompleteFtueLandmark(DeltaDnaTypes.FtueLandmarks.Tutorial_ShootLeft_Start);
		}

		if(launchedLevel == TutorialConfiguration.Instance.TS2Level && TutorialConfiguration.Instance.TS2Sequence == sequenceIndex)
		{
			TutorialManager.Instance.SpawnSwipeTutorial(MatchUI.Popup01, 2);
			AllowCameraInput = false;
			SSHProgressData.Instance.CompleteFtueLandmark(DeltaDnaTypes.FtueLandmarks.Tutorial_ShootRight_Start);
		}

		if(launchedLevel == TutorialConfiguration.Instance.TS3Level && TutorialConfiguration.Instance.TS3Sequence == sequenceIndex)
		{
			TutorialManager.Instance.SpawnSwipeTutorial(MatchUI.Popup01, 3);
			AllowCameraInput = false;
			SSHProgressData.Instance.CompleteFtueLandmark(DeltaDnaTypes.FtueLandmarks.Tutorial_ShortPass_Start_1);
		}

		if(launchedLevel == TutorialConfiguration.Instance.TS4Level && TutorialConfiguration.Instance.TS4Sequence == sequenceIndex)
		{
			TutorialManager.Instance.SpawnSwipeTutorial(MatchUI.Popup01, 4);
			AllowCameraInput = false;
			SSHProgressData.Instance.CompleteFtueLandmark(DeltaDnaTypes.FtueLandmarks.Tutorial_ShortPass_Start_2);
		}

		if(launchedLevel == TutorialConfiguration.Instance.TS5Level && TutorialConfiguration.Instance.TS5Sequence == sequenceIndex)
		{
			TutorialManager.Instance.SpawnSwipeTutorial(MatchUI.Popup01, 5);
			AllowCameraInput = false;
			SSHProgressData.Instance.CompleteFtueLandmark(DeltaDnaTypes.FtueLandmarks.Tutorial_HeadPass_Start);
		}

		if(launchedLevel == TutorialConfiguration.Instance.TCZLevel && TutorialConfiguration.Instance.TCZSequence == sequenceIndex)
		{
			TutorialManager.Instance.SpawnSwipeTutorial(MatchUI.Popup01, 6);
			AllowCameraInput = false;
			SSHProgressData.Instance.CompleteFtueLandmark(DeltaDnaTypes.FtueLandmarks.Tutorial_Curved_Start);
		}

		// On the energy level's configured sequence, gameplay is disabled only while the energy
		// popup is still open.
		if(launchedLevel == TutorialConfiguration.Instance.TELevel && TutorialConfiguration.Instance.TESequence == sequenceIndex
										&& m_firstTimeEnergyPopupShow)
		{
			DisableGameplay();
		}

		// Applied after all checks, so any tutorial match above blocks the camera for this
		// sequence.
		SSCamera.Instance.BlockInput = !AllowCameraInput;
	}

	public static void LevelCleared(int clearedLevel)
	{
		// Team selection check
		for(int i = 0; i < TutorialConfiguration.Instance.TeamsSelection.Length; i++)
		{
			if(clearedLevel == TutorialConfiguration.Instance.TeamsSelection[i].EventLevel)
			{
				SSHMenu.Instance.SetPostMatchEvent(SSHMenu.PostMatchEvent.TEAM_SELECTION, clearedLevel);
			}
		}

		// Video reward helper
		if(TutorialConfiguration.Instance.VideoRewardLevels.Contains(clearedLevel))
		{
			SSHMenu.Instance.SetPostMatchEvent(SSHMenu.PostMatchEvent.MAP_VIDEO_REWARD, clearedLevel);
		}

		// end of the demo
		if(clearedLevel == SSHeroValues.LEVELS_PER_SEASON * AssetReferences.Instance.Seasons.Count-1)
		{
			SSHMenu.Instance.SetPostMatchEvent(SSHMenu.PostMatchEvent.GAME_END, -1);
		}
		else
		{
			// If the next level is playable but the one after is not, a season boundary has just
			// been reached. SEASON_REACHED is queued before the map mark moves. If the next level
			// itself is locked, SEASON_LOCKED is queued instead.
			if(SSHProgressData.Instance.IsLevelSeasonUnlocked(clearedLevel+1))
			{
				if(!SSHProgressData.Instance.IsLevelSeasonUnlocked(clearedLevel+2))
					SSHMenu.Instance.SetPostMatchEvent(SSHMenu.PostMatchEvent.SEASON_REACHED, -1);

				SSHMenu.Instance.SetPostMatchEvent(SSHMenu.PostMatchEvent.MARK_MOVE, -1);
				SSHMenu.Instance.SetPostMatchEvent(SSHMenu.PostMatchEvent.AUTOPOPUP, -1);
			}
			else
			{
				SSHMenu.Instance.SetPostMatchEvent(SSHMenu.PostMatchEvent.SEASON_LOCKED, -1);
			}
		}

		if(SSHProgressData.Instance.CheckIfAssesmentLevel(clearedLevel))
			SSHMenu.Instance.SetPostMatchEvent(SSHMenu.PostMatchEvent.ASSESSMENT, -1);

		// Queued after every cleared level, whatever branch ran above.
		SSHMenu.Instance.SetPostMatchEvent(SSHMenu.PostMatchEvent.LEVEL_STARS_LOCK, -1);
	}

	public static void CheckEnergyTutorial()
	{
		Debugger.Log("HIGHLIGHTS", "CheckEnergyTutorial");

		// Sets EnergyUnlocked directly, without waiting for UpdateFlags, before showing the popup.
		if(!EnergyTutorialAlreadyShowed())
		{
			EnergyUnlocked = true;
			ShowEnergyTutorialPopup();
		}
	}

	public static void ShowEnergyTutorialPopup()
	{
		Debugger.Log("HIGHLIGHTS", "ShowEnergyTutorialPopup");
		// Stored as shown before the popup opens, so the tutorial is not offered again even if the
		// popup is never closed.
		SSHProgressData.Instance.MarkEnergyTutorialShown();

		// Re-disables swipe and camera each time the ball becomes ready to launch while the popup
		// flag is still set.
		SCEvents.Subscribe(SCEvents.SCEventTypes.BallReadyToLaunch, () => {
			if(m_firstTimeEnergyPopupShow)
				DisableGameplay();
		}, true);

		DisableGameplay();

		m_firstTimeEnergyPopupShow = true;

		// Closing the popup is the only place that re-enables gameplay and clears the flag.
		PopupLauncher.MessagePopup(MatchUI.Popup01, Localization.Get("K_EnergyTutorial"), new System.Action(() => {
			EnableGameplay();
			m_firstTimeEnergyPopupShow = false;
		}));

		SSHSound.PlayTutorialVoice(6);
	}

	/// <summary>
	/// Mirrors EnableGameplay: swipe finish, camera input and swipe trail are toggled together.
	/// </summary>
	static void DisableGameplay()
	{
		BallController.Instance.DisableSwipeFinish();
		SSCamera.Instance.BlockInput = true;
		BallController.Instance.BallSwipe.m_SwipeTrail.enabled = false;
	}

	static void EnableGameplay()
	{
		BallController.Instance.EnableSwipeFinish();
		SSCamera.Instance.BlockInput = false;
		BallController.Instance.BallSwipe.m_SwipeTrail.enabled = true;
	}

	public static bool EnergyTutorialAlreadyShowed()
	{
		// por seguridad, si han jugado tanto, que no vayan avisando
		if(SSHProgressData.Instance.LastClearedLevel > TutorialConfiguration.Instance.EnergyUnlockLevel + 3)
			return true;

		// Only the stored value 1 counts as shown.
		return SSHProgressData.Instance.EnergyTutorialShown == 1;
	}

	#endregion

	#region Debug
	public static void LogFlags()
	{
		Debugger.Log("HIGHLIGHTS", "<color=#0099ff>StarCounterEnabled: " + StarCounterEnabled + "</color>");
		Debugger.Log("HIGHLIGHTS", "<color=#0099ff>CoinsCounterEnabled: " + CoinsCounterEnabled + "</color>");
		Debugger.Log("HIGHLIGHTS", "<color=#0099ff>ConfigButtonsEnabled: " + ConfigButtonsEnabled + "</color>");
		Debugger.Log("HIGHLIGHTS", "<color=#0099ff>EnergyUnlocked: " + EnergyUnlocked + "</color>");
		Debugger.Log("HIGHLIGHTS", "<color=#0099ff>MatchScoreUnlocked: " + MatchScoreUnlocked + "</color>");
		// The label says CameraZoomUnlocked but prints AllowCameraInput.
		Debugger.Log("HIGHLIGHTS", "<color=#0099ff>CameraZoomUnlocked: " + AllowCameraInput + "</color>");
		Debugger.Log("HIGHLIGHTS", "<color=#0099ff>RetryUnlocked: " + RetryUnlocked + "</color>");
	}
	#endregion
}
