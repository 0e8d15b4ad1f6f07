using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SeasonTests : EngineTest
    {
        // The season rules in the title data: the stars a season needs and the coins a missing star costs.
        static string SeasonRules(int starsPerSeason, int starCost)
        {
            return "\"STARS_NEEDED_PER_SEASON\":\"" + starsPerSeason + "\",\"UNLOCK_NEW_SEASON_STAR_COST\":\"" + starCost + "\"";
        }

        // A player who cleared the whole first season with the given stars on each level, back on the map after a restart.
        void ClearFirstSeason(int starsPerLevel)
        {
            BootToMap();
            SSHProgressData progress = SSHProgressData.Instance;
            progress.SetInitialPlayfabData("Alex");
            for (int level = 0; level < SSHeroValues.LEVELS_PER_SEASON; level++)
            {
                for (int challenge = 0; challenge < starsPerLevel; challenge++)
                    progress.SetLevelChallengeCompleted(level, challenge);
                progress.SetLevelCleared(level);
            }
            Restart();
            BootToMap();
        }

        static Transform SeasonInfo(int season)
        {
            return Object.FindObjectsOfType<SeasonGUI>().First(s => s.Season == season).transform.Find("SeasonInfo");
        }

        static Transform Popup02
        {
            get { return SSHMenu.Instance.MapUI.Popup02; }
        }

        // With enough stars the chapter button unlocks the next season; the unlocked message, the map animation, then the next level's popup; kept after a restart.
        [Fact]
        public void EnoughStarsUnlockTheNextSeasonAndItStaysUnlocked()
        {
            SeedServer(likes: 0, moreTitleData: SeasonRules(20, 10));
            ClearFirstSeason(1);
            Assert.True(SeasonInfo(1).Find("SeasonUnlock").gameObject.activeSelf);

            Tap(SeasonInfo(1).Find("SeasonUnlock/Button"));

            Assert.True(SSHProgressData.Instance.IsSeasonUnlocked(1));
            SeasonUnlockedMessage message = Popup02.GetComponentInChildren<SeasonUnlockedMessage>();
            Assert.NotNull(message);
            Tap(message.OkButton.transform);
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<LaunchLevelGUI>() != null, 10f));
            Assert.True(SeasonInfo(1).Find("SeasonNormal").gameObject.activeSelf);
            Assert.False(SeasonInfo(1).Find("SeasonUnlock").gameObject.activeSelf);
            Assert.Equal(120, SSHProgressData.Instance.Coins);

            Restart();
            BootToMap();

            Assert.True(SSHProgressData.Instance.IsSeasonUnlocked(1));
            Assert.True(SeasonInfo(1).Find("SeasonNormal").gameObject.activeSelf);
            Assert.True(SSHProgressData.Instance.IsLevelUnlocked(SSHeroValues.LEVELS_PER_SEASON));
        }

        // Too few stars: the buy popup asks coins for the missing stars; paying unlocks the season, and the server keeps it and the coins spent
        // (its stars are those the level results gave it).
        [Fact]
        public void TooFewStarsOpenTheBuyPopupAndCoinsUnlockTheSeason()
        {
            SeedServer(moreTitleData: SeasonRules(30, 10), catalogAndAccounts: DeviceAccount(120, 0, 16, "\"Statistics\":{\"TotalStars\":20}"));
            ClearFirstSeason(1);

            Tap(SeasonInfo(1).Find("SeasonUnlock/Button"));

            BuySeasonGUI buy = Popup02.GetComponentInChildren<BuySeasonGUI>();
            Assert.NotNull(buy);
            Assert.Equal("100", buy.ButtonPriceText.text);
            Assert.False(SSHProgressData.Instance.IsSeasonUnlocked(1));
            Tap(buy.OkButton.transform);

            Assert.True(SSHProgressData.Instance.IsSeasonUnlocked(1));
            Assert.Equal(20, SSHProgressData.Instance.Coins);
            Assert.NotNull(Popup02.GetComponentInChildren<SeasonUnlockedMessage>());

            Restart();
            BootToMap();
            Assert.True(SSHProgressData.Instance.IsSeasonUnlocked(1));
            Assert.Equal(20, SSHProgressData.Instance.Coins);
        }

        // A video-reward level puts a video bubble on the season's map; with no ad to show, tapping it tells the player and gives nothing.
        [Fact]
        public void MapVideoBubbleWithoutAnAdShowsTheErrorAndGivesNoCoins()
        {
            SeedServer(likes: 0, moreTitleData: SeasonRules(20, 10));
            int videoLevel = TutorialConfiguration.Instance.VideoRewardLevels[0];
            BootWithLevelsCleared(videoLevel - 1);

            ClearOnTheMap(videoLevel);

            Transform bubble = Object.FindObjectsOfType<SeasonGUI>().First(s => s.Season == 0).transform.Find("Map/RewardedAds").GetChild(0).GetChild(0);
            Assert.Equal("+" + SSHeroValues.COINS_MAP_VIDEO_REWARD, bubble.Find("ContainerOffer/Base/LabelText").GetComponent<Text>().text);
            Assert.Contains(videoLevel, SSHProgressData.Instance.MapVideoRewardsUnlocked);
            Tap(bubble);

            Assert.Contains(Localization.Get("K_RewardedVideoError"), SSHMenu.Instance.MapUI.Popup01.GetComponentsInChildren<Text>().Select(t => t.text));
            Assert.Equal(120, SSHProgressData.Instance.Coins);
            Assert.DoesNotContain(videoLevel, SSHProgressData.Instance.MapVideoRewardsViewed);
            Assert.False(SSHMenu.Instance.IsLoading());
        }

        // Without the coins the code refuses: the coins shop opens and the season stays locked.
        [Fact]
        public void TooFewCoinsOpenTheCoinsShopAndTheSeasonStaysLocked()
        {
            SeedServer(likes: 0, moreTitleData: SeasonRules(30, 20));
            ClearFirstSeason(1);

            Tap(SeasonInfo(1).Find("SeasonUnlock/Button"));
            BuySeasonGUI buy = Popup02.GetComponentInChildren<BuySeasonGUI>();
            Assert.Equal("200", buy.ButtonPriceText.text);
            Tap(buy.OkButton.transform);

            Assert.NotNull(Popup02.GetComponentInChildren<ShopGUI>());
            Assert.False(SSHProgressData.Instance.IsSeasonUnlocked(1));
            Assert.Equal(120, SSHProgressData.Instance.Coins);
            Tap(buy.CloseButton.transform);
            Assert.Null(Popup02.GetComponentInChildren<BuySeasonGUI>());
            Assert.True(SeasonInfo(1).Find("SeasonUnlock").gameObject.activeSelf);
        }
    }
}
