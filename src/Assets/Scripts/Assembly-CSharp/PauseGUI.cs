/*
 * Builds and runs the in-match pause popup. SpawnPausePopup instantiates the prefab, stores the
 * callbacks and the popup in static fields and attaches this component, whose Start calls
 * SetupPopup. SetupPopup freezes time, disables multitouch, wires the buttons and fills the
 * header. Because the fields are static, only the callbacks and object of the most recently
 * spawned popup are kept, and ForceClosePause acts on that one. The header content depends on
 * whether the level is training and, if not, whether it was already cleared.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PauseGUI : MonoBehaviour
{
	private Level m_levelData;
	private static System.Action s_closeCallback;
	private static System.Action s_exitCallback;
	private static GameObject s_pausePopup;
	/// <summary>
	/// Holds the time scale in force when the popup opened; resume and ForceClosePause put it back.
	/// </summary>
	private float m_savedTimeScale;

	void Start () 
	{
		SetupPopup();
	}

	public static void SpawnPausePopup(Transform parent, System.Action closeCallback = null, System.Action exitCallback = null)
	{
		s_closeCallback = closeCallback;
		s_exitCallback = exitCallback;
		s_pausePopup = GameObject.Instantiate(AssetReferences.Instance.PauseMenu, parent) as GameObject;
		// The component is added at runtime, so SetupPopup runs later from Start, not during this
		// call.
		s_pausePopup.AddComponent<PauseGUI>();
	}

	public static void ForceClosePause()
	{
		if(s_pausePopup != null)
		{
			PauseGUI gui = s_pausePopup.GetComponent<PauseGUI>();
			if (gui != null)
			{
				// Restores the saved scale only when the component is still present; otherwise
				// time stays as it is.
				Time.timeScale = gui.m_savedTimeScale;
			}
			GameObject.Destroy(s_pausePopup);
		}
		// Multitouch is re-enabled even when no popup exists.
		SSHMenu.Instance.EnableMultiTouch(true);
	}

	private void SetupPopup()
	{
		m_levelData = LevelManager.Instance.LastLaunchedLevel;
		// The scale is saved before zeroing, so resume returns to the prior value, for example a
		// slowed 0.5 rather than 1.
		m_savedTimeScale = Time.timeScale;
		Time.timeScale = 0;
		SSHMenu.Instance.EnableMultiTouch(false);
		Button button01 = transform.Find("ButtonContainer/Button01").GetComponent<Button>();
		// Resume restores time and multitouch, then runs the close callback, then destroys this
		// popup.
		button01.onClick.AddListener(() => { Time.timeScale = m_savedTimeScale; SSHMenu.Instance.EnableMultiTouch(true); if (s_closeCallback != null) { s_closeCallback(); } GameObject.Destroy(gameObject); });
		button01.transform.Find("Label_Text").GetComponent<Text>().text = Localization.Get("K_Resume");
		// With config buttons disabled, only Resume is shown.
		if (SSHFlow.ConfigButtonsEnabled)
		{
			Button button02 = transform.Find("ButtonContainer/Button02").GetComponent<Button>();
			button02.onClick.AddListener(() => { OptionsGUI.SpawnOptionsPopup(MatchUI.Popup02); });
			button02.transform.Find("Label_Text").GetComponent<Text>().text = Localization.Get("K_Settings");
			Button button03 = transform.Find("ButtonContainer/Button03").GetComponent<Button>();
			// On exit, a training level first unsubscribes its multi-target helper events; then
			// the exit callback runs, multitouch returns and the popup is destroyed.
			button03.onClick.AddListener(() => { if( m_levelData.IsTraining ) { TrainingMultiTargetHelper.Instance.UnsubscribeEvents(); } if (s_exitCallback != null) { s_exitCallback(); } SSHMenu.Instance.EnableMultiTouch(true); GameObject.Destroy(gameObject); });
			button03.transform.Find("Label_Text").GetComponent<Text>().text = Localization.Get("K_Exit");
		}
		else
		{
			transform.Find("ButtonContainer/Button02").gameObject.SetActive(false);
			transform.Find("ButtonContainer/Button03").gameObject.SetActive(false);
		}
		// Non-training levels show missions (only if cleared), teams and the week; training hides
		// these and shows a training label instead.
		if (!m_levelData.IsTraining)
		{
			int level_idx = LevelManager.Instance.GetLaunchedLevelIndex();
			// Challenge rows appear only for a cleared level; otherwise the whole missions block
			// is hidden.
			if (SSHProgressData.Instance.IsLevelCleared(level_idx))
			{
				Text text01 = transform.Find("HeaderContainer/BaseMissions/MisionInfo01/Mission01").GetComponent<Text>();
				text01.text = LevelManager.Instance.GetLevelChallengeDescription(level_idx, 0);
				Text text02 = transform.Find("HeaderContainer/BaseMissions/MisionInfo02/Mission02").GetComponent<Text>();
				text02.text = LevelManager.Instance.GetLevelChallengeDescription(level_idx, 1);
				Text text03 = transform.Find("HeaderContainer/BaseMissions/MisionInfo03/Mission03").GetComponent<Text>();
				text03.text = LevelManager.Instance.GetLevelChallengeDescription(level_idx, 2);

				int score = 0;
				// The same pattern repeats for challenges 0, 1 and 2. A completed challenge hides
				// its StarFull icon and tints its text with a fixed RGB color built from 0–255
				// components. An incomplete one hides its check mark and its win star.
				if (SSHProgressData.Instance.IsLevelChallengeCompleted(level_idx, 0))
				{
					transform.Find("HeaderContainer/BaseMissions/MisionInfo01/StarFull").gameObject.SetActive(false);
					text01.color = new Color(160.0f / 255, 169.0f / 255, 235.0f / 255);
					score++;
				}
				else 
				{
					transform.Find("HeaderContainer/BaseMissions/MisionInfo01/Check01").gameObject.SetActive(false);
					transform.Find("HeaderContainer/BaseMissions/WinStars/Star01").gameObject.SetActive(false);
				}

				if (SSHProgressData.Instance.IsLevelChallengeCompleted(level_idx, 1))
				{
					transform.Find("HeaderContainer/BaseMissions/MisionInfo02/StarFull").gameObject.SetActive(false);
					text02.color = new Color(160.0f / 255, 169.0f / 255, 235.0f / 255);
					score++;
				}
				else 
				{
					transform.Find("HeaderContainer/BaseMissions/MisionInfo02/Check02").gameObject.SetActive(false);
					transform.Find("HeaderContainer/BaseMissions/WinStars/Star02").gameObject.SetActive(false);
				}

				if (SSHProgressData.Instance.IsLevelChallengeCompleted(level_idx, 2))
				{
					transform.Find("HeaderContainer/BaseMissions/MisionInfo03/StarFull").gameObject.SetActive(false);
					text03.color = new Color(160.0f / 255, 169.0f / 255, 235.0f / 255);
					score++;
				}
				else
				{
					transform.Find("HeaderContainer/BaseMissions/MisionInfo03/Check03").gameObject.SetActive(false);
					transform.Find("HeaderContainer/BaseMissions/WinStars/Star03").gameObject.SetActive(false);
				}
				// The currency prize is hidden whenever the challenges are shown.
				transform.Find("HeaderContainer/BaseMissions/CurrencyPrize").gameObject.SetActive(false);
			}
			else
			{
				transform.Find("HeaderContainer/BaseMissions").gameObject.SetActive(false);
			}

			int season = SSHProgressData.Instance.GetSeason(level_idx);
			// season indexes BonusList directly, so it must be within the list's range or this
			// line throws.
			SSHProgressDataModels.SSHPopularityRangeBonus popularity_ranges_bonus_list = Singleton<SSHPopularityMNG>.Instance.GetPopularityRangesBonus().BonusList[season];

			transform.Find("HeaderContainer/LeagueBase/LabelTextLeague").GetComponent<Text>().text = m_levelData.EncounterLeague;
			// For a visitor level the opponent is placed on the left and the player on the right;
			// otherwise the sides are reversed.
			if (m_levelData.Visitor)
			{
				transform.Find("HeaderContainer/TeamBase/LabelLeft").GetComponent<Text>().text = m_levelData.OpponentTeam.Name;
				transform.Find("HeaderContainer/TeamBase/LabelRight").GetComponent<Text>().text = m_levelData.PlayerTeam.Name;
			}
			else
			{
				transform.Find("HeaderContainer/TeamBase/LabelLeft").GetComponent<Text>().text = m_levelData.PlayerTeam.Name;
				transform.Find("HeaderContainer/TeamBase/LabelRight").GetComponent<Text>().text = m_levelData.OpponentTeam.Name;
			}
			// Takes the second space-separated word as the week number: "Division 4" gives 4. A
			// label without a numeric second word throws here.
			int league_num = int.Parse(m_levelData.EncounterLeague.Split(' ')[1]);
			transform.Find("HeaderContainer/LeagueBase/LabelTextLeague").GetComponent<Text>().text = Localization.Get("K_Week") + " " + league_num;			 
		}
		else
		{
			transform.Find("HeaderContainer/BaseMissions").gameObject.SetActive(false);
			transform.Find("HeaderContainer/TeamBase").gameObject.SetActive(false);
			transform.Find("HeaderContainer/DecorationMiddle").gameObject.SetActive(false);
			transform.Find("HeaderContainer/LeagueBase/LabelTextLeague").GetComponent<Text>().text = Localization.Get("K_Training");
		}

	// The shield shows the 1-based level number, so launched index 0 displays "1"; this runs for
	// training too.
	transform.Find("HeaderContainer/Shield/Label").GetComponent<Text>().text = (LevelManager.Instance.GetLaunchedLevelIndex()+1).ToString();
	}
}
