/*
 * Shows the intro popup before a level. It fills the header with mission progress, the league week
 * and the team names, plays the level's pre-play dialogue as typed-out text, and then turns the
 * bottom button into a Play button. SpawnLaunchLevelPopup instantiates the prefab and calls
 * SetupPopup, which starts the static Dialogue coroutine. Dialogue runs SetupCharacter and then
 * DialogueText for each line, and calls back at the end so SetupPlayButton can run. The static
 * fields m_levelData and TapText are shared between the instance and the static coroutines, so
 * placeholder text follows the level of the popup that was set up most recently.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Telvano.CharacterCustomization;
using Telvano.RTween;
using Telvano.SoccerCORE;
using UnityEngine;
using UnityEngine.UI;

public class LaunchLevelGUI : MonoBehaviour
{
	/// <summary>
	/// Threshold for the estimated typing time of the first dialogue line; InitStartDialogue shows
	/// the tap hint only when the line needs at least this many seconds.
	/// </summary>
	public static float MinSecondsToShowTap = 1.5f;

	/// <summary>
	/// Static so the static DialogueText coroutine can read the team names for placeholders; each
	/// SetupPopup call overwrites it.
	/// </summary>
	private static Level m_levelData;

	private int m_level;
	private Button m_playButton;
	/// <summary>
	/// Optional callback, run when the close button is pressed or after a level has been launched
	/// from the Play button.
	/// </summary>
	private Action closeAction;

	/// <summary>
	/// Tap hint label shared with the static DialogueText, which looks it up again in the popup
	/// hierarchy and shows it while text overflows.
	/// </summary>
	public static Text TapText;
	
	/// <summary>
	/// Handle of the running InitStartDialogue; that coroutine sets it to null when it finishes, so
	/// skipDialogue stops it only while it is pending.
	/// </summary>
	private  Coroutine m_StartCoroutine;
	/// <summary>
	/// Last step reached inside SetupEncounterData, reported together with any null reference
	/// caught there.
	/// </summary>
	private int debugNullFlag;

	private void Start()
	{
	}

	/// <summary>
	/// Builds the popup under parent from the intro screen prefab; m_level and closeAction are set
	/// before SetupPopup because SetupPopup reads them straight away.
	/// </summary>
	public static void SpawnLaunchLevelPopup(Transform parent, int level, Action closeAction = null)
	{
		LaunchLevelGUI launchLevel =
			Instantiate(AssetReferences.Instance.LevelIntroScreen, parent).AddComponent<LaunchLevelGUI>();
		launchLevel.m_level = level;
		launchLevel.closeAction = closeAction;

        SSHSound.LaunchLevelScreen();

        launchLevel.SetupPopup();
	}

	private void SetupPopup()
	{
		// Loaded first because every later step and the dialogue coroutines read it.
		m_levelData = LevelManager.Instance.GetLevel(m_level);

		Button closeButton = transform.Find("NarrativeContainer/ButtonClose").GetComponent<Button>();
		closeButton.onClick.RemoveAllListeners();
		closeButton.onClick.AddListener(delegate
		{
            SSHSound.Button(0.75f);
            SSHSound.SetDefault();
			if (closeAction != null)
			{
				closeAction();
			}

			Destroy(transform.gameObject);
		});

		m_playButton = transform.Find("ContainerButtons/ButtonContainer/ButtonPrincipalStore").GetComponent<Button>();
		m_playButton.enabled = true;
		m_playButton.onClick.RemoveAllListeners();
		// Until the dialogue ends, the button stays hidden and only plays a sound; SetupPlayButton
		// replaces this listener and relabels the button.
		m_playButton.onClick.AddListener(() => SSHSound.Button(0.75f));
		m_playButton.transform.Find("OnlyText/Label_Text").GetComponent<Text>().text = Localization.Get("K_Continue");
		m_playButton.transform.Find("OnlyText").gameObject.SetActive(true);
		m_playButton.gameObject.SetActive(false);
		
		// Training levels show no missions. A cleared non-training level shows its three challenge
		// rows, and an uncleared one hides the whole missions block.
		if (!m_levelData.IsTraining)
		{
			if (SSHProgressData.Instance.IsLevelCleared(m_level))
			{
				Text missionLbl = transform.Find("HeaderContainer/BaseMissions/MisionInfo01/Mission01").GetComponent<Text>();
				missionLbl.text = LevelManager.Instance.GetLevelChallengeDescription(m_level, 0);
                
				Text missionLbl2 = transform.Find("HeaderContainer/BaseMissions/MisionInfo02/Mission02").GetComponent<Text>();
				missionLbl2.text = LevelManager.Instance.GetLevelChallengeDescription(m_level, 1);

				Text missionLbl3 = transform.Find("HeaderContainer/BaseMissions/MisionInfo03/Mission03").GetComponent<Text>();
				missionLbl3.text = LevelManager.Instance.GetLevelChallengeDescription(m_level, 2);

				int challengesCompleted = 0;
				
				// Challenge 1
				if (SSHProgressData.Instance.IsLevelChallengeCompleted(m_level, 0))
				{
					// A completed challenge hides its empty-star icon and tints its label pale
					// blue. An incomplete one hides its check mark and its win star, so the
					// visible win stars match the completed challenges.
					transform.Find("HeaderContainer/BaseMissions/MisionInfo01/StarFull").gameObject.SetActive(false);
					missionLbl.color = new Color(160f / 255f, 169f / 255f, 235f / 255f);
					challengesCompleted++;
				}
				else
				{
					transform.Find("HeaderContainer/BaseMissions/MisionInfo01/Check01").gameObject.SetActive(false);
					transform.Find("HeaderContainer/BaseMissions/WinStars/Star01").gameObject.SetActive(false);
				}

				// Challenge 2
				if (SSHProgressData.Instance.IsLevelChallengeCompleted(m_level, 1))
				{
					transform.Find("HeaderContainer/BaseMissions/MisionInfo02/StarFull").gameObject.SetActive(false);
					missionLbl2.color = new Color(160f / 255f, 169f / 255f, 235 / 255f);
					challengesCompleted++;
				}
				else
				{
					transform.Find("HeaderContainer/BaseMissions/MisionInfo02/Check02").gameObject.SetActive(false);
					transform.Find("HeaderContainer/BaseMissions/WinStars/Star02").gameObject.SetActive(false);
				}

				// Challenge 3
				if (SSHProgressData.Instance.IsLevelChallengeCompleted(m_level, 2))
				{
					transform.Find("HeaderContainer/BaseMissions/MisionInfo03/StarFull").gameObject.SetActive(false);
					missionLbl3.color = new Color(160f / 255f, 169f / 255f, 235 / 255f);
					challengesCompleted++;
				}
				else
				{
					transform.Find("HeaderContainer/BaseMissions/MisionInfo03/Check03").gameObject.SetActive(false);
					transform.Find("HeaderContainer/BaseMissions/WinStars/Star03").gameObject.SetActive(false);
				}
				
				// The currency prize is hidden for every cleared level.
				transform.Find("HeaderContainer/BaseMissions/CurrencyPrize").gameObject.SetActive(false);
			}
			else
			{
				transform.Find("HeaderContainer/BaseMissions").gameObject.SetActive(false);
			}
			
			int curSeason = SSHProgressData.Instance.GetSeason(m_level);
			SSHProgressDataModels.SSHPopularityRangeBonus currentRangeBonus = Singleton<SSHPopularityMNG>.Instance.GetPopularityRangesBonus().BonusList?[curSeason];
		}
		else
		{
			transform.Find("HeaderContainer/BaseMissions").gameObject.SetActive(false);
		}

		SetupEncounterData();

		transform.Find("NarrativeContainer/TitleBase/TitleText").GetComponent<Text>().text =
			Localization.Get(m_levelData.Title);

		GetComponent<Animator>().Rebind();

		Transform characterContainer = transform.Find("CharacterContainer");
		Transform narrativeContainer = transform.Find("NarrativeContainer");
		TapText = transform.Find("ContainerButtons/TextContainer/TapText").GetComponent<Text>();
		TapText.gameObject.SetActive(false);

	
		// Starts the timer for the first-line tap hint; Dialogue calls this after its initial
		// delay.
		Action StartDialogue = delegate()
		{
			m_StartCoroutine = StartCoroutine(InitStartDialogue(0.5f, m_levelData.PrePlayDialogue[0]));
		};
		
		// Called by Dialogue after the last line. It stops the hint timer if it is still pending,
		// so the timer cannot show the hint again after SetupPlayButton has hidden it.
		Action skipDialogue = delegate()
		{
			if (m_StartCoroutine != null)
			{
				StopCoroutine(m_StartCoroutine);
			}
			SetupPlayButton();
		};

		StartCoroutine(Dialogue(narrativeContainer, characterContainer, m_levelData.PrePlayDialogue, skipDialogue, 0.7f,
			GetComponent<Animator>(), StartDialogue));
	}

	/// <summary>
	/// Waits, then estimates how long the first line takes to type using the same rate as
	/// DialogueText, and shows the tap hint if that reaches MinSecondsToShowTap. Example: a
	/// 90-character line gives 45 frames, which is 1.5 s at a 30 fps target, so the hint is shown;
	/// at 60 fps it is 0.75 s and the hint stays hidden.
	/// </summary>
	IEnumerator InitStartDialogue(float waitTime, Level.DialogueText firstDialogue)
	{
		yield return new WaitForSeconds(waitTime);

		string fullText = Localization.Get(firstDialogue.text).Trim('"');

		// Placeholders are replaced the same way as in DialogueText, so the length estimate
		// matches the text that is actually typed.
		fullText = fullText.Replace("$PlayerName", SSHProgressData.Instance.PlayerName);

		if (m_levelData != null)
		{
			if (m_levelData.PlayerTeam != null && m_levelData.OpponentTeam != null)
			{
                // $TeamA is the home side, so when the player is the visitor it becomes the
                // opponent's name.
                fullText = fullText.Replace("$TeamA", m_levelData.Visitor ? m_levelData.OpponentTeam.Name : m_levelData.PlayerTeam.Name);
                fullText = fullText.Replace("$TeamB", m_levelData.Visitor ? m_levelData.PlayerTeam.Name : m_levelData.OpponentTeam.Name);
            }
			if (m_levelData.PlayerTeam != null)	fullText = fullText.Replace("$PlayerTeam", m_levelData.PlayerTeam.Name);
		}

		float frames = 0.5f;
		int framesToWait = (int) (fullText.Length * frames);

		float totalSeconds = framesToWait / (Application.targetFrameRate * 1f);
		if (totalSeconds >= MinSecondsToShowTap) TapText.gameObject.SetActive(true);

		m_StartCoroutine = null;
	}

	private void SetupEncounterData()
	{
		try
		{
			// Only the first sequence decides whether the header shows training or a league match.
			if (m_levelData.Sequences[0].sequenceType == SoccerCore.SCSequenceType.TrainingGamePlay)
			{
				debugNullFlag = 1;
				transform.Find("HeaderContainer/TeamBase").gameObject.SetActive(false);
				transform.Find("HeaderContainer/DecorationMiddle").gameObject.SetActive(false);
				transform.Find("HeaderContainer/LeagueBase/LabelTextLeague").GetComponent<Text>().text =
					Localization.Get("K_Training");
				debugNullFlag = 2;
			}
			else
			{
				debugNullFlag = 3;
				// The second space-separated token of EncounterLeague is the match week, so "X 7"
				// gives 7. int.Parse throws on a non-numeric token, and the catch below handles
				// only null references.
				int leagueMatchWeek = int.Parse(m_levelData.EncounterLeague.Split(' ')[1]);
				transform.Find("HeaderContainer/LeagueBase/LabelTextLeague").GetComponent<Text>().text =
					Localization.Get("K_Week") + " " + leagueMatchWeek;
				
				debugNullFlag = 4;
				// The home side goes on the left label and the visitor on the right, matching the
				// $TeamA/$TeamB substitution.
				if (m_levelData.Visitor)
				{
					debugNullFlag = 5;
					transform.Find("HeaderContainer/TeamBase/LabelLeft").GetComponent<Text>().text =
						m_levelData.OpponentTeam.Name;
					transform.Find("HeaderContainer/TeamBase/LabelRight").GetComponent<Text>().text =
						m_levelData.PlayerTeam.Name;
				}
				else
				{
					debugNullFlag = 6;
					transform.Find("HeaderContainer/TeamBase/LabelLeft").GetComponent<Text>().text =
						m_levelData.PlayerTeam.Name;
					transform.Find("HeaderContainer/TeamBase/LabelRight").GetComponent<Text>().text =
						m_levelData.OpponentTeam.Name;
				}
			}

			debugNullFlag = 7;
			// The shield shows the level number counted from 1, so index 0 displays 1.
			transform.Find("HeaderContainer/Shield/Label").GetComponent<Text>().text = (m_level + 1).ToString();
		}
		catch (NullReferenceException e)
		{
			SSHeroCrashlytics.Log(e, $"[Excepcion en LaunchLevelGUI SetupEncounterData]: \n\n[STATUS]: \n", debugNullFlag);
		}
	}


	/// <summary>
	/// Plays a conversation. It clears the text, hides the right-side character, waits textDelay in
	/// real time and calls startCallback. For each line it swaps the speaker and types the text,
	/// then calls endCallback after 0.1 s of scaled time. Dialogue must hold at least one line,
	/// because the first line's character seeds the speaker comparison.
	/// </summary>
	public static IEnumerator Dialogue(Transform NarrativeContainer, Transform CharacterContainer,
		List<Level.DialogueText> Dialogue,
		Action endCallback, float textDelay, Animator animator = null, Action startCallback = null)
	{
		NarrativeContainer.Find("Base/NarrativeText").GetComponent<Text>().text = String.Empty;
		// Seeding with the first line's speaker means the first line never fires the "Replace"
		// animation.
		Level.DialogueCharacter currentChar = Dialogue[0].character;

		CharacterContainer.Find("CharacterRight").gameObject.SetActive(false);
		CharacterContainer.Find("CharacterNameBaseRight").gameObject.SetActive(false);

		Transform character = null;
		yield return new WaitForSecondsRealtime(textDelay);
		
		if (startCallback != null)
			startCallback();

		for (int i = 0; i < Dialogue.Count; i++)
		{
			yield return SetupCharacter(i, Dialogue, animator, character, CharacterContainer, currentChar);
			// Updated after SetupCharacter, so the next line is compared against this speaker.
			currentChar = Dialogue[i].character;

			NarrativeContainer.Find("Base/NarrativeText").GetComponent<Text>().text = String.Empty;
			yield return DialogueText(i, NarrativeContainer, Dialogue);
		}

		yield return new WaitForSeconds(0.1f);
		
		if (endCallback != null)
			endCallback();
	}

	/// <summary>
	/// When the speaker differs from the previous one, fires "Replace" and waits 1.2 s in real
	/// time. It then puts a new portrait of this line's character under CharacterLeft, turns on the
	/// expression child that matches the line, and sets the name label.
	/// </summary>
	public static IEnumerator SetupCharacter(int i, List<Level.DialogueText> Dialogue, Animator animator,
		Transform character, Transform CharacterContainer, Level.DialogueCharacter currentChar)
	{
		Level.DialogueText current = Dialogue[i];
		if (current.character != currentChar && animator != null)
		{
			animator.SetTrigger("Replace");
			yield return new WaitForSecondsRealtime(1.2f);
		}

		{
			Level.DialogueText currentDialogue = Dialogue[i];
			currentChar = currentDialogue.character;
		}

		if (character != null)
			Destroy(character.gameObject);

		// Any earlier portrait under CharacterLeft is destroyed, so only the new one remains
		// there.
		if (CharacterContainer.Find("CharacterLeft").childCount > 0)
		{
			Destroy(CharacterContainer.Find("CharacterLeft").GetChild(0).gameObject);
		}

		character = Instantiate(AssetReferences.Instance.GetCharacterAsset(currentChar),
			CharacterContainer.Find("CharacterLeft")).transform;

		CharacterContainer.Find("CharacterNameBase/LabelName").GetComponent<Text>().text = currentChar.ToString();
		
		Level.DialogueText expressionDialogue = Dialogue[i];
		// An expression not listed here leaves every expression child as the prefab set it.
		switch (expressionDialogue.expression)
		{
			case Level.DialogueExpression.NORMAL:
				character.Find("ExpressionNormal").gameObject.SetActive(true);
				break;
			case Level.DialogueExpression.ANGRY:
				character.Find("ExpressionAngry").gameObject.SetActive(true);
				break;
			case Level.DialogueExpression.HAPPY:
				character.Find("ExpressionHappy").gameObject.SetActive(true);
				break;
			case Level.DialogueExpression.SURPRISE:
				character.Find("ExpressionSurprise").gameObject.SetActive(true);
				break;
			case Level.DialogueExpression.SAD:
				character.Find("ExpressionSad").gameObject.SetActive(true);
				break;
			case Level.DialogueExpression.SERIOUS:
				character.Find("ExpressionSerious").gameObject.SetActive(true);
				break;
			case Level.DialogueExpression.LAUGHING:
				character.Find("ExpressionLaughing").gameObject.SetActive(true);
				break;
		}

		// The label ends up with a localized role name, which overwrites the enum name set above;
		// a speaker not matched below gets an empty label.
		string charName = String.Empty;
		
		Level.DialogueText temp2 = Dialogue[i];
		if (temp2.character == Level.DialogueCharacter.UNCLE) charName = Localization.Get("K_Uncle");
		
		Level.DialogueText temp3 = Dialogue[i];
		if (temp3.character == Level.DialogueCharacter.FRENEMY) charName = Localization.Get("K_Rival");

		Level.DialogueText temp4 = Dialogue[i];
		if (temp4.character == Level.DialogueCharacter.FATHER) charName = Localization.Get("K_Dad");
		
		if (Dialogue[i].character == Level.DialogueCharacter.JOURNALIST01 || Dialogue[i].character == Level.DialogueCharacter.JOURNALIST02)  charName = Localization.Get("K_Journalist");

		if (Dialogue[i].character == Level.DialogueCharacter.COACH01) charName = Localization.Get("K_Coach");
		
		CharacterContainer.Find("CharacterNameBase/LabelName").GetComponent<Text>().text = charName;
	}

	/// <summary>
	/// Types one line at two characters per counted frame. Frames are counted as targetFrameRate ×
	/// unscaled delta time, so the speed ignores the real frame rate and timeScale. A click while
	/// typing shows the whole line; a click on a full line that fits moves on; a click on a full
	/// line that overflows grows the box until the text fits. The last line moves on by itself once
	/// it is fully shown and fits. Example: a 40-character line is complete after 20 counted
	/// frames, about 0.33 s at a 60 fps target.
	/// </summary>
	public static IEnumerator DialogueText(int i, Transform NarrativeContainer, List<Level.DialogueText> Dialogue)
	{
		string fullText = Localization.Get(Dialogue[i].text).Trim('"');

		fullText = fullText.Replace("$PlayerName", SSHProgressData.Instance.PlayerName);
        if (m_levelData != null) {
            if (m_levelData.PlayerTeam != null && m_levelData.OpponentTeam != null) {
                fullText = fullText.Replace("$TeamA", m_levelData.Visitor ? m_levelData.OpponentTeam.Name : m_levelData.PlayerTeam.Name);
                fullText = fullText.Replace("$TeamB", m_levelData.Visitor ? m_levelData.PlayerTeam.Name : m_levelData.OpponentTeam.Name);

			}

            if (m_levelData.PlayerTeam != null) fullText = fullText.Replace("$PlayerTeam", m_levelData.PlayerTeam.Name);
        }

		float frames = 0.5f;
		int framesToWait = (int)(fullText.Length * frames);

		float framesCount = 0;

		bool showFullText = false;
		bool nextText = false;

		bool textOverflow = false;

		GameObject narrative = NarrativeContainer.Find("Base/NarrativeText").gameObject;
		RectTransform narrativeRect = narrative.GetComponent<RectTransform>();
		Text narrativeText = narrative.GetComponent<Text>();

		Vector2 originalTextSize = narrativeRect.sizeDelta;
		Vector3 originalTextPos = narrativeRect.localPosition;

		while (!nextText)
		{
			// framesCount / frames is the number of characters revealed; capping it here keeps
			// Substring within the string.
			if (showFullText || framesCount / frames >= fullText.Length)
			{
				narrativeText.text = fullText;
			}
			else
			{
				narrativeText.text = fullText.Substring(0, (int)(framesCount / frames));
			}

			// Once the counter reaches framesToWait the whole line is visible, and from then on
			// the loop only waits for input or for the last line to finish.
			if (!showFullText && framesCount >= framesToWait)
			{
				showFullText = true;
				if (i == Dialogue.Count - 1 && !textOverflow)
				{
					nextText = true;
				}
			}

			framesCount += Application.targetFrameRate * Time.unscaledDeltaTime; //getting # of frames passed (60, 30,.. depending on platform)
			// Checked every frame against the current box height, so a box grown by the click
			// handler stops reporting overflow.
			textOverflow = narrativeText.preferredHeight > narrativeRect.rect.height;

			NarrativeContainer.Find("TextOverflowArrow").gameObject.SetActive(textOverflow);
			// The hint is looked up under the container's parent; while text overflows it is
			// switched on so the player knows a click will expand the box.
			if(NarrativeContainer.parent.transform.Find("ContainerButtons/TextContainer/TapText")!=null){
				TapText = NarrativeContainer.parent.transform.Find("ContainerButtons/TextContainer/TapText").GetComponent<Text>();
				if (textOverflow)
				{
					TapText.gameObject.SetActive(true);
				}
			}

			if (showFullText && !textOverflow && i == Dialogue.Count - 1)
			{
				nextText = true;
			}


			if (Input.GetMouseButtonDown(0))
			{
				//If press while all the dialogue has been shown with NO text overflow --> next dialogue
				if (showFullText && !textOverflow)
				{
					nextText = true;

					//Set text to original size if not last dialogue
					if (i < Dialogue.Count - 1)
					{
						// Restores the box grown for overflow so the next line starts at the
						// original size; the last line keeps its grown box.
						narrativeRect.sizeDelta = originalTextSize; 
						narrativeRect.localPosition = originalTextPos;
					}
				}
				//If press while all the dialogue has been shown with text overflow --> show overflow
				else if (showFullText && textOverflow == true)
				{
					// Grows the box by 3 units and moves it up 1.5 units each frame until the text
					// fits; no input is read during this inner loop.
					while (narrativeText.preferredHeight > narrativeRect.rect.height)
					{
						Vector2 newSize = narrativeRect.sizeDelta;
						Vector3 newPos = narrativeRect.localPosition;

						newSize.y += 3;
						newPos.y += 1.5f;

						narrativeRect.sizeDelta = newSize;
						narrativeRect.localPosition = newPos;

						yield return null;
					}
				}
				//if press while the dialogue is playing --> show full text
				else if (!showFullText)
				{
					showFullText = true;
				}
			}

			yield return null;
		}
		// Leaves the complete line on screen whichever way the loop ended.
		narrativeText.text = fullText;
	}

	/// <summary>
	/// Runs once the dialogue has ended. It hides the tap hint, shows the button labelled Play and
	/// swaps its listener.
	/// </summary>
	private void SetupPlayButton()
	{
		TapText.gameObject.SetActive(false);
		m_playButton.gameObject.SetActive(true);
		m_playButton.transform.Find("OnlyText/Label_Text").GetComponent<Text>().text = Localization.Get("K_Play");
		m_playButton.onClick.RemoveAllListeners();
		m_playButton.onClick.AddListener(delegate
		{
            SSHSound.Button(0.75f);

            // The level starts if energy remains, if the energy system is still locked, or if
            // unlimited energy is active. Otherwise the energy shop opens, and screen tracking
            // goes back to Map when the shop closes.
            if (SSHProgressData.Instance.EnergyUnits > 0 || !SSHFlow.EnergyUnlocked || Singleton<EnergyRecovery>.Instance.IsUnlimitedEnergyActive())
            {
                CharacterCustomization.Instance.EnableCharacter(false, -1);
                SSHSound.StopMusic();
                SSHMenu.Instance.LaunchLevel(m_level);
                // closeAction runs after the level launch is requested and before the popup is
                // destroyed.
                if (closeAction != null)
                {
                    closeAction();
                }

                // Stops any tween on the button before its object is destroyed.
                RTweenBase rTweenBase = m_playButton.GetComponent<RTweenBase>();
                if (rTweenBase != null)
                {
                    rTweenBase.Stop();
                }

                Destroy(transform.gameObject);    
            }
            else
            {
                SSHSound.NoEnergy();
                DeltaDnaData.SetCurrentScreen (DeltaDnaTypes.Screens.EnergyShop);
                PopupLauncher.ShopPopup(SSHMenu.Instance.MapUI.Bubble02, ShopContent.ShopProduct.ProductType.ENERGY, () => { DeltaDnaData.SetCurrentScreen (DeltaDnaTypes.Screens.Map); });
            }
		});
	}
}
