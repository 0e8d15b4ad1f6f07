/*
 * Builds one season page of the map: it numbers the level buttons, sets up the season header,
 * restores this season's unlocked video-reward offers and scatters clouds. Most other public
 * methods pass straight to the level buttons or to SeasonInfoGUI. Init must run first, since it
 * fills the button array and the header reference.
 */
using System;
using System.Collections.Generic;
using Telvano;
using UnityEngine;
using Random = UnityEngine.Random;

public class SeasonGUI : MonoBehaviour
{
    public int Season { get; private set; }

    private LevelButtonGUI[] m_levelButtons;
    private SeasonInfoGUI m_seasonInfo;

    public LevelButtonGUI[] Levels { get { return m_levelButtons; } }

    public void Init(int season)
    {
        this.Season = season;

        Transform buttonsContainer = transform.Find("Map/Levels");

        // Inactive buttons are included, and their order in the hierarchy sets their level
        // numbers.
        m_levelButtons = buttonsContainer.GetComponentsInChildren<LevelButtonGUI>(true);
        // Example: if LEVELS_PER_SEASON were 20, the buttons of season 2 would get global levels
        // 40, 41 and onward.
        int startIndex = SSHeroValues.LEVELS_PER_SEASON * season;
        for (int i = 0; i < m_levelButtons.Length; i++)
        {
            m_levelButtons[i].Setup(startIndex + i);
        }

        m_seasonInfo = transform.Find("SeasonInfo").GetComponent<SeasonInfoGUI>();
        m_seasonInfo.Setup(season);

        RestoreMapVideoReward();

        AddTravellingClouds();
    }

    /// <summary>
    /// Takes the index within this season, not the global level index.
    /// </summary>
    public void UpdateLevelData(int levelLocalIndex)
    {
        m_levelButtons[levelLocalIndex].UpdateUI();
    }

    public void UpdateAllLevelsData()
    {
        for (int i = 0; i < m_levelButtons.Length; i++)
        {
            m_levelButtons[i].UpdateUI();
        }
    }

    public void UpdateAllLevelsFacebookData()
    {
        for (int i = 0; i < m_levelButtons.Length; i++)
        {
            m_levelButtons[i].ShowFBFriend();
        }
    }

    public void UpdateSeasonInfo()
    {
        m_seasonInfo.UpdateSeasonInfo();
    }

    public void PlayWaitToUnlockSeason()
    {
        m_seasonInfo.PlayWaitToUnlockSeason();
    }

    public void PlayLockedSeason()
    {
        m_seasonInfo.PlayLockedSeason();
    }

    public void PlayUnlockedSeason(Action endAction = null)
    {
        m_seasonInfo.PlayUnlockedSeason(endAction);
    }

    public void LaunchSeasonUnlockPopup(Action successAction = null, Action failureAction = null)
    {
        m_seasonInfo.LaunchSeasonUnlockPopup(successAction, failureAction);
    }
    public void UnlockSeason()
    {
        m_seasonInfo.UnlockSeason();
    }

    #region --- VIDEO REWARDS --

    public void ShowMapVideoReward(int videoRewardIndex, int season, Action<int> videoCallback, int callbackParameter)
    {
        // The slot is the child at videoRewardIndex under Map/RewardedAds, and any offer already
        // in it is replaced.
        Transform seasonSideVideoRewards = transform.Find("Map/RewardedAds").GetChild(videoRewardIndex);
        NotificationMap.SpawnNotificationMap(seasonSideVideoRewards, season, videoCallback, callbackParameter);
    }

    public void RestoreMapVideoReward()
    {
        for (int i = 0; i < TutorialConfiguration.Instance.VideoRewardLevels.Count; i++)
        {
            int globalIndex = TutorialConfiguration.Instance.VideoRewardLevels[i];
            if (SSHProgressData.Instance.MapVideoRewardsUnlocked.Contains(globalIndex))
            {
                // IndexOf returns the first match, which is i unless the list repeats a level.
                int index = TutorialConfiguration.Instance.VideoRewardLevels.IndexOf(globalIndex);
                // Example: with 3 rewards per season, list position 7 gives season 2 and slot 1.
                int season = index / SSHeroValues.VIDEO_REWARDS_PER_SEASON;
                int localIndex = index % SSHeroValues.VIDEO_REWARDS_PER_SEASON;

                if (season == Season)
                {
                    // SetVideoRewardAsViewed receives globalIndex once the video pays out.
                    ShowMapVideoReward(localIndex, season, SSHProgressData.Instance.SetVideoRewardAsViewed, globalIndex);
                }
            }
        }
    }

    #endregion

    private void AddTravellingClouds()
    {
        Queue<RectTransform> cloudsQueue = new Queue<RectTransform>();

        Cloud[] clouds = GetComponentsInChildren<Cloud>(true);

        foreach (var item in clouds)
        {
            cloudsQueue.Enqueue(item.transform as RectTransform);
        }

        int mirrorSide = Random.Range(0, 2) > 0 ? -1 : 1;
        int distance = 1000;
        // The integer Random.Range excludes its max, so the start lies in [-1000, 999] and at most
        // two clouds are placed 1000 apart. A start of -300 gives -300 and 700, while a start of
        // 400 gives only 400.
        for (int startPoint = Random.Range(-distance, distance); startPoint < distance; startPoint += distance)
        {
            if (cloudsQueue.Count == 0)
            {
                return;
            }

            RectTransform cloud = cloudsQueue.Dequeue();
            cloud.gameObject.SetActive(true);
            // Only y changes; mirrorSide randomly flips the layout upside down.
            cloud.anchoredPosition = new Vector2(cloud.anchoredPosition.x, startPoint * mirrorSide);
        }
    }
}
