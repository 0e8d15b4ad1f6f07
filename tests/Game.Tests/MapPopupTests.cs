using System.Linq;
using Telvano.SoccerCORE;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MapPopupTests : EngineTest
    {
        // A named player who cleared the levels before the given one, back on the map after a restart.
        void BootHavingCleared(int levels)
        {
            SeedServer();
            BootWithLevelsCleared(levels - 1);
        }

        static Transform Popup02
        {
            get { return SSHMenu.Instance.MapUI.Popup02; }
        }

        // A played level ends; back on the map its events come in the code's order: the level's new stars, the mark, then the next level's popup.
        [Fact]
        public void AfterALevelTheMapShowsItsStarsThenTheNextLevelPopup()
        {
            BootHavingCleared(0);
            SSHMenu.Instance.GoToLaunchLevel(0, null);
            Transform play = Object.FindObjectOfType<LaunchLevelGUI>().transform.Find("ContainerButtons/ButtonContainer/ButtonPrincipalStore");
            Assert.True(EngineLoop.RunUntil(() => play.gameObject.activeInHierarchy, 10f));
            Tap(play);
            Assert.True(EngineLoop.RunUntil(() => SequenceMNG.Instance != null, 20f));

            LevelManager.Instance.DebugEndLevel(3);
            Assert.True(EngineLoop.RunUntil(() => SSHMenu.Instance.MapUI.Bubble01.GetComponentInChildren<LaunchLevelGUI>() != null, 20f));
            EngineLoop.Run(1f);

            Assert.Equal("***", MapLevelStars(0));
            Assert.True(SSHProgressData.Instance.IsLevelUnlocked(1));
            Assert.False(SceneManager.GetSceneByName("MatchGamePlay").isLoaded);
            Assert.DoesNotContain(Popup02.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("LockUI") && t.gameObject.activeSelf);
        }

        // The team-selection level asks for one of its teams; the choice is welcomed, saved and rewarded, and the next levels are played for it.
        [Fact]
        public void TeamSelectionLevelSavesTheChosenTeam()
        {
            TutorialConfiguration.TeamSelectionData selection = TutorialConfiguration.Instance.TeamsSelection[0];
            BootHavingCleared(selection.EventLevel);
            ClearOnTheMap(selection.EventLevel);

            Transform popup = SSHMenu.Instance.MapUI.Popup01.Cast<Transform>().Last();
            Button[] teams = popup.Find("ContainerPrefabs/TeamGroup").GetComponentsInChildren<Button>();
            Assert.Equal(selection.TeamNames, teams.Select(b => b.transform.Find("LabelTeam").GetComponent<Text>().text));
            Assert.Equal("England", teams[0].transform.Find("LabelCountry").GetComponent<Text>().text);
            Button accept = popup.Find("ContainerPrefabs/ButtonPrincipal").GetComponent<Button>();
            Assert.False(accept.interactable);
            Tap(teams[1]);
            Assert.True(teams[1].transform.Find("StateSelected").gameObject.activeSelf);
            Tap(accept);

            Transform message = SSHMenu.Instance.MapUI.Popup01.Cast<Transform>().Last();
            Assert.Equal("Welcome to " + selection.TeamNames[1] + "!", message.Find("ContainerPrefabs/LabelInfo").GetComponent<Text>().text);
            Tap(message.Find("ContainerPrefabs/ButtonPrincipal"));
            Assert.Equal(selection.TeamNames[1], SSHProgressData.Instance.GetLastPlayerTeam());
            Assert.Equal(120 + SSHeroValues.COINS_CHOOSE_TEAM_REWARD, SSHProgressData.Instance.Coins);

            Restart();
            BootToMap();
            Assert.Equal(new[] { selection.TeamNames[1] }, SSHProgressData.Instance.GetPlayerTeams());
            Assert.Equal(selection.TeamNames[1], LevelManager.Instance.GetLevel(selection.EventLevel + 1).PlayerTeam.Name);
        }

        // The season's last level cleared without the stars the next season needs: the map offers to buy it; closing keeps it locked.
        [Fact]
        public void LastLevelOfASeasonWithTooFewStarsOffersToBuyTheNextSeason()
        {
            BootHavingCleared(SSHeroValues.LEVELS_PER_SEASON - 1);
            Assert.True(SSHProgressData.Instance.GetTotalStars() < SSHeroValues.STARS_NEEDED_PER_SEASON);

            ClearOnTheMap(SSHeroValues.LEVELS_PER_SEASON - 1);
            Assert.True(EngineLoop.RunUntil(() => Popup02.GetComponentInChildren<BuySeasonGUI>() != null, 10f));
            Transform seasonInfo = Object.FindObjectsOfType<SeasonGUI>().First(s => s.Season == 1).transform.Find("SeasonInfo");
            Assert.True(seasonInfo.Find("SeasonUnlock").gameObject.activeSelf);

            Tap(Popup02.GetComponentInChildren<BuySeasonGUI>().CloseButton);

            Assert.Null(Popup02.GetComponentInChildren<BuySeasonGUI>());
            Assert.False(SSHProgressData.Instance.IsSeasonUnlocked(1));
            Assert.DoesNotContain(Popup02.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("LockUI") && t.gameObject.activeSelf);
        }

        // Reaching the rating level asks for a rating; one to three stars open support, whose message marks the app as rated.
        [Fact]
        public void LowRatingOpensSupportAndMarksTheAppRated()
        {
            BootHavingCleared(SSHeroValues.ShowAssesmentPopUpLevel - 1);
            ClearOnTheMap(SSHeroValues.ShowAssesmentPopUpLevel - 1);

            AssesmentGUI rating = Popup02.GetComponentInChildren<AssesmentGUI>();
            Assert.NotNull(rating);
            Assert.False(rating.VoteButton.interactable);
            Tap(rating.VoteStarItems[1]);
            Assert.Equal("StarSelected", rating.VoteStarItems[1].StarImage.sprite.name);
            Assert.Equal("StarDisabled", rating.VoteStarItems[2].StarImage.sprite.name);
            Tap(rating.VoteButton);

            SupportGUI support = Popup02.GetComponentInChildren<SupportGUI>();
            Assert.NotNull(support);
            Tap(support.transform.Find("ButtonSend"));

            Assert.Contains(LogMessages, l => l.StartsWith("OpenURL: mailto:") && l.EndsWith("2"));
            Assert.Null(Popup02.GetComponentInChildren<SupportGUI>());
            Assert.Null(Popup02.GetComponentInChildren<AssesmentGUI>());
            Assert.False(SSHProgressData.Instance.CheckIfAssesmentLevel(SSHeroValues.ShowAssesmentPopUpLevel - 1 + SSHeroValues.ShowAgainIfNoVoteLevel));
        }

        // Four or five stars send the player to the store page (only logged here) and close the popup.
        [Fact]
        public void HighRatingOpensTheStorePage()
        {
            BootHavingCleared(SSHeroValues.ShowAssesmentPopUpLevel - 1);
            ClearOnTheMap(SSHeroValues.ShowAssesmentPopUpLevel - 1);

            AssesmentGUI rating = Popup02.GetComponentInChildren<AssesmentGUI>();
            Tap(rating.VoteStarItems[4]);
            Tap(rating.VoteButton);

            Assert.Contains(LogMessages, l => l.StartsWith("OpenURL: https://play.google.com/store/apps/details"));
            Assert.Null(Popup02.GetComponentInChildren<SupportGUI>());
            Assert.Null(Popup02.GetComponentInChildren<AssesmentGUI>());
            Assert.False(SSHProgressData.Instance.CheckIfAssesmentLevel(SSHeroValues.ShowAssesmentPopUpLevel - 1 + SSHeroValues.ShowAgainIfNoVoteLevel));
        }

        // "Later" closes the popup without a rating: it comes again a few levels on.
        [Fact]
        public void RatingLaterAsksAgainLater()
        {
            BootHavingCleared(SSHeroValues.ShowAssesmentPopUpLevel - 1);
            ClearOnTheMap(SSHeroValues.ShowAssesmentPopUpLevel - 1);

            Tap(Popup02.GetComponentInChildren<AssesmentGUI>().LaterButton);

            Assert.Null(Popup02.GetComponentInChildren<AssesmentGUI>());
            Assert.DoesNotContain(LogMessages, l => l.StartsWith("OpenURL"));
            Assert.True(SSHProgressData.Instance.CheckIfAssesmentLevel(SSHeroValues.ShowAssesmentPopUpLevel - 1 + SSHeroValues.ShowAgainIfNoVoteLevel));
        }
    }
}
