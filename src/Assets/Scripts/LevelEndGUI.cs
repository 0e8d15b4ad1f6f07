/*
 * Builds and runs the end-of-level score popup. SpawnLevelEndPopup instantiates the prefab and
 * attaches this component, and its Start fills in the mission texts, star images, title and two
 * buttons. It then plays the post-play dialogue. The callback passed to that dialogue reveals the
 * buttons and stops any pending InitStartDialogue coroutine, and the end callback starts that
 * coroutine to decide whether the shared TapText prompt appears. OnHeaderShowed sets the rank icon
 * once per popup and animates the popularity slider from the pre-match value to the post-match
 * value, splitting the animation when a range threshold is crossed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LevelEndGUI : MonoBehaviour
{
    /// <summary>
    /// Guards OnHeaderShowed so the icon setup and slider animation start only once, even if it is
    /// called again.
    /// </summary>
    private bool m_headerShowed = false;

    /// <summary>
    /// Holds the running InitStartDialogue coroutine so the reveal action can stop it; the
    /// coroutine sets it back to null when it finishes.
    /// </summary>
    private Coroutine m_StartCoroutine = null;

    /// <summary>
    /// Static, so all popups share it; SetupPopup reassigns it only when a TapText object is found,
    /// otherwise it keeps whatever an earlier popup stored.
    /// </summary>
    public static Text TapText;

    private void Start()
    {
        SetupPopup();
    }

    /// <summary>
    /// The caller needs nothing further, because Start on the added component runs SetupPopup.
    /// </summary>
    public static void SpawnLevelEndPopup(Transform parent)
    {
        GameObject popupGO = Instantiate(AssetReferences.Instance.ScoreScreen, parent);
        popupGO.AddComponent<LevelEndGUI>();
    }

    private void SetupPopup()
    {
        int levelIndex = LevelManager.Instance.GetLaunchedLevelIndex();
        // Star images use these saved-progress flags for challenge indices 0 to 2, while the
        // mission text colour and check marks below use the DeltaDnaData completion flags.
        bool star0Completed = SSHProgressData.Instance.IsLevelChallengeCompleted(levelIndex, 0);
        bool star1Completed = SSHProgressData.Instance.IsLevelChallengeCompleted(levelIndex, 1);
        bool star2Completed = SSHProgressData.Instance.IsLevelChallengeCompleted(levelIndex, 2);

        // Cleared first so non-training levels show an empty league label; only the training
        // branch puts a localized string here.
        transform.Find("HeaderContainer/LeagueBase/LabelTextLeague").GetComponent<Text>().text = string.Empty;
        if (LevelManager.Instance.IsCurrentLevelTraining())
        {
            transform.Find("HeaderContainer/BaseMissions").gameObject.SetActive(false);
            transform.Find("HeaderContainer/BaseRange").gameObject.SetActive(false);
            transform.Find("HeaderContainer/LeagueBase/LabelTextLeague").GetComponent<Text>().text = Localization.Get("K_Training");
        }
        else
        {
            Text star1Text = transform.Find("HeaderContainer/BaseMissions/MissionInfo01/Mission01").GetComponent<Text>();
            Text star2Text = transform.Find("HeaderContainer/BaseMissions/MissionInfo02/Mission02").GetComponent<Text>();
            Text star3Text = transform.Find("HeaderContainer/BaseMissions/MissionInfo03/Mission03").GetComponent<Text>();
            star1Text.text = LevelManager.Instance.GetLevelChallengeDescription(levelIndex, 0);
            star2Text.text = LevelManager.Instance.GetLevelChallengeDescription(levelIndex, 1);
            star3Text.text = LevelManager.Instance.GetLevelChallengeDescription(levelIndex, 2);

            // A mission counts as done if it was completed in this run or earlier; done missions
            // get the tinted text and keep their check mark, the others have the check hidden.
            if (DeltaDnaData.ChallengeCompletion.newStar1 || DeltaDnaData.ChallengeCompletion.alreadyCompleted1)
            {
                star1Text.color = new Color(160/255f, 169/255f, 235/255f);
            }
            else
            {
                transform.Find("HeaderContainer/BaseMissions/MissionInfo01/Check01").gameObject.SetActive(false);
            }
            if (DeltaDnaData.ChallengeCompletion.newStar2 || DeltaDnaData.ChallengeCompletion.alreadyCompleted2)
            {
                star2Text.color = new Color(160/255f, 169/255f, 235/255f);
            }
            else
            {
                transform.Find("HeaderContainer/BaseMissions/MissionInfo02/Check02").gameObject.SetActive(false);
            }
            if (DeltaDnaData.ChallengeCompletion.newStar3 || DeltaDnaData.ChallengeCompletion.alreadyCompleted3)
            {
                star3Text.color = new Color(160/255f, 169/255f, 235/255f);
            }
            else
            {
                transform.Find("HeaderContainer/BaseMissions/MissionInfo03/Check03").gameObject.SetActive(false);
            }

            transform.Find("HeaderContainer/BaseMissions/CoinCount").gameObject.SetActive(false);
        }
        transform.Find("StarsContainer/ScoreStarLeft/StarFullL").GetComponent<Image>().enabled = star0Completed;
        transform.Find("StarsContainer/ScoreStarMiddle/StarFullM").GetComponent<Image>().enabled = star1Completed;
        transform.Find("StarsContainer/ScoreStarRight/StarFullR").GetComponent<Image>().enabled = star2Completed;

        // Both buttons come from the same prefab; the icon toggles below are what make one look
        // like retry and the other like home.
        Button buttonRetry = Instantiate(AssetReferences.Instance.ButtonScoreScreen, transform.Find("ContainerButtons")).GetComponent<Button>();
        Button buttonBackToMenu = Instantiate(AssetReferences.Instance.ButtonScoreScreen, transform.Find("ContainerButtons")).GetComponent<Button>();
        // The handlers refer to each other's button variables, so both buttons are created before
        // either listener is attached. Each handler disables both buttons before destroying the
        // popup.
        buttonRetry.onClick.AddListener(() =>
        {
            // Only the retry path shows the loading screen, before RetryLevel is requested.
            SSHMenu.Instance.ShowLoading();
            buttonBackToMenu.interactable = false;
            buttonRetry.interactable = false;
            SSHSound.Button(0.75f);
            LevelManager.Instance.RetryLevel();
            // Both buttons send the same missionReward event before the popup is destroyed.
            Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.missionReward);
            Destroy(gameObject);
        });
        buttonBackToMenu.onClick.AddListener(() =>
        {
            buttonRetry.interactable = false;
            buttonBackToMenu.interactable = false;
            SSHSound.Button(0.75f);
            LevelManager.Instance.EndLevel(true);
            Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.missionReward);
            Destroy(gameObject);
        });

        buttonRetry.transform.Find("IconHome").gameObject.SetActive(false);
        buttonRetry.transform.Find("IconReplay").gameObject.SetActive(true);
        buttonBackToMenu.transform.Find("IconHome").gameObject.SetActive(true);
        buttonBackToMenu.transform.Find("IconReplay").gameObject.SetActive(false);

        // Kept hidden until the dialogue's action callback turns them back on.
        buttonRetry.gameObject.SetActive(false);
        buttonBackToMenu.gameObject.SetActive(false);

        transform.Find("NarrativeContainer/TitleBase/TitleText").GetComponent<Text>().text = Localization.Get(LevelManager.Instance.LastLaunchedLevel.Title);

        //Rewinds the animation of the overlay/score screen
        GetComponent<Animator>().Rebind();

        Transform characterContainer = transform.Find("CharacterContainer");
        Transform narrativeContainer = transform.Find("NarrativeContainer");

        // narrativeContainer.parent is this popup's own transform, so the lookup searches
        // ContainerButtons inside the popup.
        if (narrativeContainer.parent.transform.Find("ContainerButtons/TextContainer/TapText") != null)
        {
            TapText = narrativeContainer.parent.transform.Find("ContainerButtons/TextContainer/TapText").GetComponent<Text>();
            TapText.gameObject.SetActive(false);
        }

        // Passed to Dialogue as its callback. It shows both buttons, stops a still-waiting
        // InitStartDialogue, and hides the tap prompt.
        Action action = () =>
        {
            buttonRetry.gameObject.SetActive(true);
            buttonBackToMenu.gameObject.SetActive(true);
            if (m_StartCoroutine != null)
            {
                StopCoroutine(m_StartCoroutine);
            }

            if (TapText != null)
            {
                TapText.gameObject.SetActive(false);
            }
        };

        // Runs when Dialogue invokes its end callback. It reads the level at
        // LastLaunchedLevelIndex and starts InitStartDialogue on its first pre-play line after 0.5
        // seconds, so PrePlayDialogue needs at least one entry.
        Action actionInEnd = () =>
        {
            Level levelData = LevelManager.Instance.GetLevel(LevelManager.Instance.LastLaunchedLevelIndex);
            m_StartCoroutine = StartCoroutine(InitStartDialogue(0.5f, levelData.PrePlayDialogue[0], levelData, narrativeContainer));
        };
        
        // Plays the launched level's post-play dialogue in the narrative and character containers,
        // with the two callbacks above.
        StartCoroutine(LaunchLevelGUI.Dialogue(narrativeContainer, characterContainer, LevelManager.Instance.LastLaunchedLevel.PostPlayDialogue, action, 2f, null, actionInEnd));
        
        // Runs alongside the dialogue coroutine started on the line before.
        StartCoroutine(HideAndShow());
    }

    /// <summary>
    /// Builds the first pre-play line with its placeholders filled in only to estimate how long it
    /// would take to show; the text itself is never displayed here.
    /// </summary>
    private IEnumerator InitStartDialogue(float waitTime, Level.DialogueText firstDialogue, Level levelData, Transform NarrativeContainer)
    {
        yield return new WaitForSeconds(waitTime);
        string fullText = Localization.Get(firstDialogue.text).Trim('"');
        fullText = fullText.Replace("$PlayerName", SSHProgressData.Instance.PlayerName);

        if (levelData != null)
        {
            if (levelData.PlayerTeam != null && levelData.OpponentTeam != null)
            {
                // When Visitor is set, $TeamA becomes the opponent and $TeamB the player team;
                // otherwise the other way round.
                fullText = fullText.Replace("$TeamA", (!levelData.Visitor) ? levelData.PlayerTeam.Name : levelData.OpponentTeam.Name);
                fullText = fullText.Replace("$TeamB", (!levelData.Visitor) ? levelData.OpponentTeam.Name : levelData.PlayerTeam.Name);
            }
            if (levelData.PlayerTeam != null)
            {
                fullText = fullText.Replace("$PlayerTeam", levelData.PlayerTeam.Name);
            }
        }

        // Calculate frames of dialogue
        float frames = 0.5f;
        // Half a frame per character. For example, 120 characters give 60 frames, and at a target
        // frame rate of 30 that is 2 seconds.
        int framesToWait = (int)(fullText.Length * frames);
        float totalSeconds = framesToWait / (Application.targetFrameRate * 1f);

        // The tap prompt appears only when that estimate reaches
        // LaunchLevelGUI.MinSecondsToShowTap and a prompt object was found.
        if (totalSeconds >= LaunchLevelGUI.MinSecondsToShowTap && TapText != null)
        {
            TapText.gameObject.SetActive(true);
        }

        // Cleared so the reveal action doesn't try to stop a coroutine that has already finished.
        m_StartCoroutine = null;
    }

    public void OnHeaderShowed()
    {
        if (!m_headerShowed)
        {
            m_headerShowed = true;
            // The icon uses the range index from the popularity manager's current state, which is
            // after the match.
            int currentRanderIndex = Singleton<SSHPopularityMNG>.Instance.GetCurrentRangeIndex();
            Transform rangeSlider = transform.Find("HeaderContainer/BaseRange/Slider");
            Transform rangeIcon = transform.Find("HeaderContainer/BaseRange/Insignia/Escudo");
            rangeIcon.GetComponent<Image>().sprite = AssetReferences.Instance.rankIcons[currentRanderIndex];
            ProcessRange(rangeSlider.GetComponent<Slider>(), rangeSlider.GetComponentInChildren<Text>());
        }
    }

    private void ProcessRange(Slider slider, Text text)
    {
        // Subtracts this match's earned popularity to get the pre-match value. ranges[0] is the
        // range holding that value and ranges[1] is the next one, which is null at the top range.
        int rangeEarned = LevelManager.Instance.LastLevelPlayfabResponse.PopularityRangeEarn;
        int currentPopularityValue = Singleton<SSHPopularityMNG>.Instance.CurrentPopularity - rangeEarned;
        SSHProgressDataModels.SSHPopularityRange[] ranges = Singleton<SSHPopularityMNG>.Instance.GetCurrentAndNextRanges(currentPopularityValue);
        SSHProgressDataModels.SSHPopularityRange currentRange = ranges[0];
        SSHProgressDataModels.SSHPopularityRange nextRange = ranges[1];
        // Rank-up case. For example, with 80 before, 30 earned and a next minimum of 100,
        // firstPass is 20 and secondPass is 10. The display counts 80 to 100 against "/100", then
        // the ranges are recomputed at 100 and it counts 100 to 110. RANK_UP is set immediately,
        // not after the animation.
        if (nextRange != null && currentPopularityValue + rangeEarned >= nextRange.MinPopularityRange)
        {
            int firstPass = nextRange.MinPopularityRange - currentPopularityValue;
            int secondPass = rangeEarned - firstPass;
            text.text = string.Format("{0}/{1}", currentPopularityValue, nextRange.MinPopularityRange);
            SSHEffects.NumberLerp(currentPopularityValue, (currentPopularityValue + firstPass), (current) =>
            {
                text.text = string.Format("{0}/{1}", current, nextRange.MinPopularityRange);
                // The slider is current divided by (threshold - 1); for example 99 with a
                // threshold of 100 gives 99/99 = 1.
                slider.value = (current) / (float)(nextRange.MinPopularityRange - 1);
            }, 1f, () => {
                int previousMinRange = nextRange.MinPopularityRange;
                // Re-evaluated at the threshold value so nextRange becomes the range after the one
                // just reached; a null result means the top range, shown as "/-" with a full
                // slider.
                ranges = Singleton<SSHPopularityMNG>.Instance.GetCurrentAndNextRanges(currentPopularityValue + firstPass);
                nextRange = ranges[1];
                SSHEffects.NumberLerp((currentPopularityValue + firstPass), (currentPopularityValue + firstPass + secondPass), (current) =>
                {
                    if (nextRange == null)
                    {
                        text.text = string.Format("{0}/-", current);
                        slider.value = 1;
                    }
                    else
                    {
                        text.text = string.Format("{0}/{1}", current, nextRange.MinPopularityRange);
                        // Offsets by the threshold just passed, so the second bar starts near
                        // zero; for example 105 gives (105 - 100) / (next min - 1).
                        slider.value = (current - previousMinRange) / (float)(nextRange.MinPopularityRange - 1);
                    }
                }, 1f, null);
            });
            SSHMenu.Instance.SetPostMatchEvent(SSHMenu.PostMatchEvent.RANK_UP, -1);
        }
        else if (nextRange == null)
        {
            text.text = string.Format("{0}/-", currentPopularityValue);
            SSHEffects.NumberLerp(currentPopularityValue, (currentPopularityValue + rangeEarned), (current) =>
            {
                text.text = string.Format("{0}/-", current);
                slider.value = 1;
            }, 1f, null);
        }
        else
        {
            text.text = string.Format("{0}/{1}", currentPopularityValue, nextRange.MinPopularityRange);
            SSHEffects.NumberLerp(currentPopularityValue, (currentPopularityValue + rangeEarned), (current) => {
                text.text = string.Format("{0}/{1}", current, nextRange.MinPopularityRange);
                slider.value = (current) / (float)(nextRange.MinPopularityRange - 1);
            }, 1f, () => { slider.value = (currentPopularityValue + rangeEarned) / (float)(nextRange.MinPopularityRange - 1); });
        }
    }

    /// <summary>
    /// Counts stars already completed and stars new in this run, and pays the bonuses for star
    /// slots after the already-completed ones. For example, 1 already done plus 2 new gives Star2 +
    /// Star3. Zero new stars, or counts that together exceed three, give 0. The bonus table is
    /// chosen by the launched level's season.
    /// </summary>
    private int CalculateCoinsReward()
    {
        int alreadyCompleted = 0;
        if (DeltaDnaData.ChallengeCompletion.alreadyCompleted1)
        {
            alreadyCompleted++;
        }
        if (DeltaDnaData.ChallengeCompletion.alreadyCompleted2)
        {
            alreadyCompleted++;
        }
        if (DeltaDnaData.ChallengeCompletion.alreadyCompleted3)
        {
            alreadyCompleted++;
        }

        int newStar = 0;
        if (DeltaDnaData.ChallengeCompletion.newStar1)
        {
            newStar++;
        }
        if (DeltaDnaData.ChallengeCompletion.newStar2)
        {
            newStar++;
        }
        if (DeltaDnaData.ChallengeCompletion.newStar3)
        {
            newStar++;
        }

        int levelIndex = LevelManager.Instance.GetLaunchedLevelIndex();
        int season = SSHProgressData.Instance.GetSeason(levelIndex);
        SSHProgressDataModels.SSHPopularityRangeBonus rangeBonus = Singleton<SSHPopularityMNG>.Instance.GetPopularityRangesBonus().BonusList[season];
        int coinReward = 0;
        if (alreadyCompleted == 0)
        {
            if (newStar == 1)
            {
                coinReward = rangeBonus.Star1;
            }
            else if (newStar == 2)
            {
                coinReward = rangeBonus.Star1 + rangeBonus.Star2;
            }
            else if (newStar == 3)
            {
                coinReward = rangeBonus.Star1 + rangeBonus.Star2 + rangeBonus.Star3;
            }
        }
        else if (alreadyCompleted == 1)
        {
            if (newStar == 1)
            {
                coinReward = rangeBonus.Star2;
            }
            else if (newStar == 2)
            {
                coinReward = rangeBonus.Star2 + rangeBonus.Star3;
            }
        }
        else if (alreadyCompleted == 2)
        {
            if (newStar == 1)
            {
                coinReward = rangeBonus.Star3;
            }
        }

        return coinReward;
    }

    private IEnumerator HideAndShow()
    {
        // Deactivates the four content containers now and reactivates them after yield return
        // null, which waits one frame.
        transform.Find("HeaderContainer").gameObject.SetActive(false);
        transform.Find("NarrativeContainer").gameObject.SetActive(false);
        transform.Find("CharacterContainer").gameObject.SetActive(false);
        transform.Find("StarsContainer").gameObject.SetActive(false);

        yield return null;
        transform.Find("HeaderContainer").gameObject.SetActive(true);
        transform.Find("NarrativeContainer").gameObject.SetActive(true);
        transform.Find("CharacterContainer").gameObject.SetActive(true);
        transform.Find("StarsContainer").gameObject.SetActive(true);
    }
}
