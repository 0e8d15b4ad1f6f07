using System.Linq;
using Telvano.SS.Ball;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Sequence and level results, misses and retries, and the training level, played from the map with the player's swipes.
    public class LevelResultTests : EngineTest
    {
        static readonly Vector3 IntoTheGoal = new Vector3(1.5f, 1f, 45.5f);
        static readonly Vector3 IntoTheTopCorner = new Vector3(-3.2f, 2f, 45.5f);
        static readonly Vector3 WideOfThePost = new Vector3(8f, 1f, 45.5f);
        static readonly Vector3 Target = new Vector3(0f, 1.5f, 44f);
        static readonly Vector3 AtTheKeeper = new Vector3(0f, 1f, 45.5f);

        public LevelResultTests()
        {
            ClearEventListeners();
        }

        static bool OnTheMap()
        {
            return SSHMenu.Instance.MapUI.MainNavigationCanvas.gameObject.activeSelf && !SSHMenu.Instance.IsLoading()
                && !SceneManager.GetSceneByName("MatchGamePlay").isLoaded;
        }

        // A new player's level 1 played from the map and scored: its level-end popup, once it shows.
        LevelEndGUI ScoreLevelOne()
        {
            BootWithLevelsCleared(-1);
            TapLevelThenPlay(0);

            ShootAt(IntoTheTopCorner);
            LevelEndGUI popup = null;
            Assert.True(EngineLoop.RunUntil(() => (popup = Object.FindObjectOfType<LevelEndGUI>()) != null, 30f));
            EngineLoop.Run(0.1f);
            return popup;
        }

        // A goal in the level's last sequence saves the level's stars (kept across a restart), raises the player's popularity and shows the level-end popup
        // with the stars, their particles and the rank bar counting up to the next rank; Home goes back to the map showing the stars and the rank-up.
        [Fact]
        public void GoalInTheLastSequenceSavesStarsAndShowsTheLevelEnd()
        {
            SeedServer(energy: 16);
            LevelEndGUI popup = ScoreLevelOne();

            bool[] stars = Enumerable.Range(0, 3).Select(c => SSHProgressData.Instance.IsLevelChallengeCompleted(0, c)).ToArray();
            Assert.True(SSHProgressData.Instance.IsLevelCleared(0));
            Assert.Equal(new[] { true, true, true }, stars);
            int earned = LevelManager.Instance.LastLevelPlayfabResponse.PopularityRangeEarn;
            Assert.True(earned > 0);
            Assert.Equal(earned, SSHPopularityMNG.Instance.CurrentPopularity);
            Assert.Equal(stars, new[] { "Left/StarFullL", "Middle/StarFullM", "Right/StarFullR" }.Select(s => popup.transform.Find("StarsContainer/ScoreStar" + s).GetComponent<Image>().enabled));
            Assert.Equal(Localization.Get("K_StandardGoals1"), popup.transform.Find("HeaderContainer/BaseMissions/MissionInfo01/Mission01").GetComponent<Text>().text);

            Button[] buttons = popup.transform.Find("ContainerButtons").GetComponentsInChildren<Button>(true);
            Button home = buttons.First(b => b.transform.Find("IconHome").gameObject.activeSelf);
            Assert.True(EngineLoop.RunUntil(() => home.gameObject.activeInHierarchy, 20f));
            Assert.Equal(3, popup.transform.Find("StarsContainer").GetComponentsInChildren<ParticleSystem>().Length);
            Assert.Equal("20/20", popup.transform.Find("HeaderContainer/BaseRange/Slider/Text").GetComponent<Text>().text);
            home.Press();

            Assert.True(EngineLoop.RunUntil(() => OnTheMap(), 15f));
            string starsShown = string.Concat(stars.Select(s => s ? "*" : "."));
            EngineLoop.RunUntil(() => MapLevelStars(0) == starsShown, 15f);
            Assert.Equal(starsShown, MapLevelStars(0));
            Assert.True(EngineLoop.RunUntil(() => SSHMenu.Instance.MapUI.Popup01.GetComponentInChildren<RankUpGUI>() != null, 5f));
            Assert.True(MapLevelButton(1).GetComponent<Button>().interactable);

            Restart();
            BootToMap();
            Assert.Equal(stars, Enumerable.Range(0, 3).Select(c => SSHProgressData.Instance.IsLevelChallengeCompleted(0, c)));
            Assert.Equal(earned, SSHPopularityMNG.Instance.CurrentPopularity);
        }

        // A win that takes the player into the highest rank shows the rank bar full, with no next rank to count to, there and in the map's rank-up.
        [Fact]
        public void GoalIntoTheHighestRankShowsTheRankBarFull()
        {
            SeedServer(catalogAndAccounts: DeviceAccount(120, 35, 16, "\"Statistics\":{\"PopularityValue\":290}"));
            LevelEndGUI popup = ScoreLevelOne();
            Button home = popup.transform.Find("ContainerButtons").GetComponentsInChildren<Button>(true).First(b => b.transform.Find("IconHome").gameObject.activeSelf);
            Assert.True(EngineLoop.RunUntil(() => home.gameObject.activeInHierarchy, 20f));
            Text bar = popup.transform.Find("HeaderContainer/BaseRange/Slider/Text").GetComponent<Text>();
            EngineLoop.RunUntil(() => bar.text == SSHPopularityMNG.Instance.CurrentPopularity + "/-", 5f);
            Assert.Equal(SSHPopularityMNG.Instance.CurrentPopularity + "/-", bar.text);
            home.Press();

            RankUpGUI rankUp = null;
            Assert.True(EngineLoop.RunUntil(() => (rankUp = SSHMenu.Instance.MapUI.Popup01.GetComponentInChildren<RankUpGUI>()) != null, 20f));
            EngineLoop.Frame();
            Assert.Equal(SSHPopularityMNG.Instance.CurrentPopularity + "/∞", rankUp.transform.Find("RankSlider/Label").GetComponent<Text>().text);
        }

        // The keeper saves a new player's first shot and the play rewinds to it; the retried shot scores and the level ends.
        [Fact]
        public void ShotRetriedAfterAKeeperSaveScoresAndEndsTheLevel()
        {
            SeedServer(energy: 16);
            BootWithLevelsCleared(-1);
            bool saved = false, rewound = false;
            SCEvents.Subscribe(SCEvents.SCEventTypes.GoalkeeperCatch, () => saved = true);
            SCEvents.Subscribe(SCEvents.SCEventTypes.RetryRewindFinished, () => rewound = true);
            TapLevelThenPlay(0);
            Random.InitState(1);
            ShootAt(AtTheKeeper);
            Assert.True(EngineLoop.RunUntil(() => rewound, 20f));
            Assert.True(saved);

            ShootAt(IntoTheGoal);
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<LevelEndGUI>() != null, 30f));
            Assert.True(SSHProgressData.Instance.IsLevelCleared(0));
        }

        // Exit on the pause popup at a level's first shot leaves for the map at no energy cost; a level launched then plays:
        // its missed shot rewinds and waits for the retry, which nothing left from the match before ends.
        [Fact]
        public void ExitFromThePauseLeavesALevelThatCanBePlayedAgain()
        {
            SeedServer(energy: 16);
            BootWithLevelsCleared(TutorialConfiguration.Instance.ConfigButtonUnlockLevel);
            TapLevelThenPlay(2);
            Assert.True(EngineLoop.RunUntil(WaitingForSwipe, 30f));
            Object.FindObjectOfType<MatchUI>().transform.Find("UI/MatchUI/ButtonPauseContainer/ButtonPause").GetComponent<Button>().Press();
            EngineLoop.Frame();
            MatchUI.Popup01.Find("PauseMenu(Clone)/ButtonContainer/Button03").GetComponent<Button>().Press();
            Assert.True(EngineLoop.RunUntil(() => OnTheMap(), 15f));
            Assert.Equal(16, SSHProgressData.Instance.EnergyUnits);

            bool rewound = false, timedOut = false;
            SCEvents.Subscribe(SCEvents.SCEventTypes.RetryRewindFinished, () => rewound = true);
            SCEvents.Subscribe(SCEvents.SCEventTypes.ReplayTimeOut, () => timedOut = true);
            TapLevelThenPlay(0);
            ShootAt(WideOfThePost);
            Assert.True(EngineLoop.RunUntil(() => rewound, 20f));
            EngineLoop.Run(6f);
            Assert.False(timedOut);
            Assert.True(WaitingForSwipe());
        }

        // Plays the first sequence of the two-sequence level 3 into the goal, then waits for the second sequence's shot.
        // The engine's random generator is seeded when the retry window opens, just before the free retry roll.
        static void PlayLevelThreeToItsSecondShot(int randomSeedAtTheFail)
        {
            SCEvents.Subscribe(SCEvents.SCEventTypes.ReplayTimeStart, () => Random.InitState(randomSeedAtTheFail));
            TapLevelThenPlay(2);
            ShootAt(IntoTheGoal);
            Assert.True(EngineLoop.RunUntil(() => LevelManager.Instance.GetCurrentMinute() == 85 && WaitingForSwipe(), 30f));
        }

        // Level three played with these coins to its second shot, missed wide: the retry offer (the free roll seeded as given).
        Transform MissAfterTheFirstShot(int coins, int randomSeedAtTheFail, System.Action onRewound)
        {
            SeedServer(coins: coins, energy: 16);
            BootWithLevelsCleared(TutorialConfiguration.Instance.EnergyUnlockLevel);
            SCEvents.Subscribe(SCEvents.SCEventTypes.RetryRewindFinished, () => onRewound());
            PlayLevelThreeToItsSecondShot(randomSeedAtTheFail);
            ShootAt(WideOfThePost);
            return RetryOffer();
        }

        static Transform RetryOffer()
        {
            Transform offer = null;
            Assert.True(EngineLoop.RunUntil(() => (offer = MatchUI.Popup01.Find("PopUpRewind(Clone)/ContainerPrefabs/ButtonRewind")) != null, 10f));
            return offer;
        }

        // A miss on the level's first shot has no retry offer: it costs one energy unit (the first time with the energy tutorial) and the play starts again.
        [Fact]
        public void MissWithEnergyLeftCostsEnergyAndReplaysTheSequence()
        {
            SeedServer(energy: 16);
            BootWithLevelsCleared(TutorialConfiguration.Instance.EnergyUnlockLevel);
            int loads = 0;
            SCEvents.Subscribe(SCEvents.SCEventTypes.SequenceLoaded, () => loads++);
            TapLevelThenPlay(0);

            ShootAt(WideOfThePost);
            Assert.True(EngineLoop.RunUntil(() => SSHProgressData.Instance.EnergyUnits == 15 && loads == 2, 20f));

            Assert.True(EngineLoop.RunUntil(WaitingForSwipe, 30f));
            Assert.Equal(15, SSHProgressData.Instance.EnergyUnits);
            Assert.Null(MatchUI.Popup01.Find("PopUpRewind(Clone)"));
            Assert.Null(MatchUI.Popup02.GetComponentInChildren<ShopGUI>());
            Assert.Equal(Localization.Get("K_EnergyTutorial"), MatchUI.Popup01.Find("PopUpMessage(Clone)/ContainerPrefabs/LabelInfo").GetComponent<Text>().text);
        }

        // A miss that spends the last energy unit: the energy shop opens in the match; closed without buying, the level ends on the map.
        [Fact]
        public void MissWithoutEnergyOpensTheEnergyShopThenEndsTheLevel()
        {
            SeedServer(energy: 1);
            BootWithLevelsCleared(TutorialConfiguration.Instance.EnergyUnlockLevel);
            int loads = 0;
            SCEvents.Subscribe(SCEvents.SCEventTypes.SequenceLoaded, () => loads++);
            TapLevelThenPlay(0);
            ShootAt(WideOfThePost);
            ShopGUI shop = null;
            Assert.True(EngineLoop.RunUntil(() => (shop = MatchUI.Popup02.GetComponentInChildren<ShopGUI>()) != null, 20f));
            Assert.Equal(0, SSHProgressData.Instance.EnergyUnits);
            shop.transform.Find("ButtonClose").GetComponent<Button>().Press();

            Assert.True(EngineLoop.RunUntil(() => OnTheMap(), 15f));
            Assert.Equal(1, loads);
        }

        // A miss after the level's first shot offers the retry at its price; paid with coins, the play rewinds to the shot, and no energy is spent;
        // the retried shot missed again is offered the retry again.
        [Fact]
        public void PaidRetryRewindsThePlayForCoins()
        {
            bool rewound = false;
            Transform offer = MissAfterTheFirstShot(120, 1, () => rewound = true);
            Assert.True(offer.Find("PriceRewind").gameObject.activeSelf);
            Assert.False(offer.Find("FreeSticker").gameObject.activeSelf);
            Assert.Equal("10", offer.Find("PriceRewind/LabelValue").GetComponent<Text>().text);
            offer.Find("CircleContainer").GetComponent<Button>().Press();

            Assert.True(EngineLoop.RunUntil(() => rewound, 15f));
            Assert.Equal(110, SSHProgressData.Instance.Coins);
            Assert.Equal(16, SSHProgressData.Instance.EnergyUnits);
            Assert.Null(MatchUI.Popup01.Find("PopUpRewind(Clone)"));
            ShootAt(WideOfThePost);
            RetryOffer();
        }

        // A retry paid while the server can't be reached rewinds the play, and the server takes its price once it is back.
        [Fact]
        public void RetryPaidWhileTheServerIsUnreachableIsChargedOnceItIsBack()
        {
            bool rewound = false;
            Transform offer = MissAfterTheFirstShot(120, 1, () => rewound = true);
            PlayFab.StandInServer.Unavailable = true;
            offer.Find("CircleContainer").GetComponent<Button>().Press();
            bool rewoundOffline = EngineLoop.RunUntil(() => rewound, 15f);
            PlayFab.StandInServer.Unavailable = false;
            Assert.True(rewoundOffline);
            Assert.True(EngineLoop.RunUntil(() => PlayfabManager.Instance.LoggedIn, 10f));
            EngineLoop.Run(1f);

            Restart();
            BootToMap();
            Assert.Equal(110, SSHProgressData.Instance.Coins);
        }

        // The free retry roll won: the offer shows Free! and the rewind costs no coins.
        [Fact]
        public void FreeRetryRewindsThePlayWithoutPaying()
        {
            bool rewound = false;
            Transform offer = MissAfterTheFirstShot(120, 6, () => rewound = true);
            Assert.True(LevelManager.Instance.IsFreeRetry());
            Assert.False(offer.Find("PriceRewind").gameObject.activeSelf);
            Assert.Equal("Free!", offer.Find("FreeSticker/Text").GetComponent<Text>().text);
            offer.Find("CircleContainer").GetComponent<Button>().Press();

            Assert.True(EngineLoop.RunUntil(() => rewound, 15f));
            Assert.Equal(120, SSHProgressData.Instance.Coins);
            Assert.True(EngineLoop.RunUntil(WaitingForSwipe, 15f));
        }

        // Without the coins for the retry, the coin shop opens over the offer and its countdown waits.
        [Fact]
        public void RetryWithoutCoinsOpensTheCoinShop()
        {
            MissAfterTheFirstShot(5, 1, () => { }).Find("CircleContainer").GetComponent<Button>().Press();
            float left = ReplayMNG.Instance.GetNormalizedRemainingTimeout();
            EngineLoop.Run(6f);

            Assert.NotNull(MatchUI.Popup02.GetComponentInChildren<ShopGUI>());
            Assert.Equal(5, SSHProgressData.Instance.Coins);
            Assert.Equal(left, ReplayMNG.Instance.GetNormalizedRemainingTimeout());
            Assert.NotNull(MatchUI.Popup01.Find("PopUpRewind(Clone)"));
        }

        // The training level gives a point per shot through the target: two of three shots make two stars and clear the level.
        [Fact]
        public void TrainingGivesAStarPerTargetHit()
        {
            SeedServer(energy: 16);
            BootWithLevelsCleared(0);
            int ready = 0;
            SCEvents.Subscribe(SCEvents.SCEventTypes.BallReadyToLaunch, () => ready++);
            TapLevelThenPlay(1);

            foreach (Vector3 target in new[] { Target, WideOfThePost, Target })
            {
                int shot = ready;
                Assert.True(EngineLoop.RunUntil(() => ready > shot, 20f));
                Swipe(BallController.Instance.CurrentBallPosition(), target);
            }
            LevelEndGUI popup = null;
            Assert.True(EngineLoop.RunUntil(() => (popup = Object.FindObjectOfType<LevelEndGUI>()) != null, 20f));
            EngineLoop.Run(0.1f);

            Assert.Equal(2, TrainingPlay.Instance.Score);
            Assert.Equal(new[] { true, true, false }, Enumerable.Range(0, 3).Select(c => SSHProgressData.Instance.IsLevelChallengeCompleted(1, c)));
            Assert.True(SSHProgressData.Instance.IsLevelCleared(1));
            Assert.Equal(Localization.Get("K_Training"), popup.transform.Find("HeaderContainer/LeagueBase/LabelTextLeague").GetComponent<Text>().text);
            Assert.True(popup.transform.Find("StarsContainer/ScoreStarMiddle/StarFullM").GetComponent<Image>().enabled);
            Assert.False(popup.transform.Find("StarsContainer/ScoreStarRight/StarFullR").GetComponent<Image>().enabled);
        }

        // No target hit in the three shots: the training fails, with no star and the level not cleared; Retry on the level end plays it again.
        [Fact]
        public void TrainingWithoutHitsFails()
        {
            SeedServer(energy: 16);
            BootWithLevelsCleared(0);
            int ready = 0;
            bool failed = false;
            SCEvents.Subscribe(SCEvents.SCEventTypes.BallReadyToLaunch, () => ready++);
            SCEvents.Subscribe(SCEvents.SCEventTypes.TrainingFail, () => failed = true);
            TapLevelThenPlay(1);

            for (int i = 0; i < 3; i++)
            {
                int shot = ready;
                Assert.True(EngineLoop.RunUntil(() => ready > shot, 20f));
                Swipe(BallController.Instance.CurrentBallPosition(), WideOfThePost);
            }
            LevelEndGUI popup = null;
            Assert.True(EngineLoop.RunUntil(() => (popup = Object.FindObjectOfType<LevelEndGUI>()) != null, 20f));
            EngineLoop.Run(0.1f);

            Assert.True(failed);
            Assert.Equal(0, TrainingPlay.Instance.Score);
            Assert.False(SSHProgressData.Instance.IsLevelChallengeCompleted(1, 0));
            Assert.False(SSHProgressData.Instance.IsLevelCleared(1));

            Button retry = popup.transform.Find("ContainerButtons").GetComponentsInChildren<Button>(true).First(b => b.transform.Find("IconReplay").gameObject.activeSelf);
            Assert.True(EngineLoop.RunUntil(() => retry.gameObject.activeInHierarchy, 20f));
            TrainingPlay before = TrainingPlay.Instance;
            retry.Press();
            Assert.True(EngineLoop.RunUntil(() => TrainingPlay.Instance != null && TrainingPlay.Instance != before, 20f));
            bool readyAgain = false;
            SCEvents.Subscribe(SCEvents.SCEventTypes.BallReadyToLaunch, () => readyAgain = true);
            Assert.True(EngineLoop.RunUntil(() => readyAgain, 20f));
            Assert.Null(Object.FindObjectOfType<LevelEndGUI>());
            Assert.Equal(1, LevelManager.Instance.GetLaunchedLevelIndex());
        }
    }
}
