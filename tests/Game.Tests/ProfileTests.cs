using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ProfileTests : EngineTest
    {
        // Three other players on the server, with their popularity statistic, country and stats.
        const string OtherPlayers = "\"Accounts\":[" +
            "{\"PlayFabId\":\"B0B\",\"DisplayName\":\"Bob\",\"CountryCode\":\"DE\",\"Statistics\":{\"PopularityValue\":900}}," +
            "{\"PlayFabId\":\"CA7\",\"DisplayName\":\"Cat\",\"CountryCode\":\"BR\",\"Statistics\":{\"PopularityValue\":400,\"Goals\":12}}," +
            "{\"PlayFabId\":\"D06\",\"DisplayName\":\"Dan\",\"Statistics\":{\"PopularityValue\":50}}]";

        static string Row(RankingSlotGUI slot)
        {
            Transform t = slot.transform;
            string look = t.Find("Frame").gameObject.activeSelf ? "top" : t.Find("PlayerBase").gameObject.activeSelf ? "me" : "other";
            return string.Join(" ", t.Find("LabelPosition").GetComponent<Text>().text, t.Find("LabelName").GetComponent<Text>().text, t.Find("LabelScore").GetComponent<Text>().text, look);
        }

        // The avatar opens the profile, its ranking button the leaderboard: the server's players by popularity, then another player's profile and stats.
        [Fact]
        public void ProfileOpensTheRankingOfTheServersPlayers()
        {
            SeedServer(catalogAndAccounts: OtherPlayers);
            BootToMap();
            SSHProgressData.Instance.SetInitialPlayfabData("Alex");
            EngineLoop.Run(0.5f);

            Tap(GameObject.Find("MainNavigationCanvas").transform.Find("HUD/Floating/Player/PlayerAvatar"));
            PlayerStatsGUI profile = SSHMenu.Instance.MapUI.Popup01.GetComponentInChildren<PlayerStatsGUI>();
            Assert.NotNull(profile);

            Tap(profile.transform.Find("ButtonRanking"));
            PlayerRankingGUI ranking = SSHMenu.Instance.MapUI.Popup02.GetComponentInChildren<PlayerRankingGUI>();
            Assert.True(EngineLoop.RunUntil(() => ranking.transform.Find("PlayerSlot").gameObject.activeSelf, 5f));

            Assert.Equal(new[] { "1 Bob 900 top", "2 Cat 400 top", "3 Dan 50 top" },
                ranking.transform.Find("Ranking/Viewport/Content").GetComponentsInChildren<RankingSlotGUI>().Select(Row));
            Assert.Equal("4 Alex 0 me", Row(ranking.transform.Find("PlayerSlot").GetComponent<RankingSlotGUI>()));
            Assert.False(SSHMenu.Instance.MapUI.Popup01.GetComponent<Canvas>().enabled);

            Tap(ranking.transform.Find("Ranking/Viewport/Content").GetComponentsInChildren<RankingSlotGUI>()[1].transform);
            OtherPlayerStatsGUI other = SSHMenu.Instance.MapUI.Bubble03.GetComponentInChildren<OtherPlayerStatsGUI>();
            Assert.NotNull(other);
            Assert.Equal("Cat", other.transform.Find("LabelName").GetComponent<Text>().text);
            Assert.Equal("2", other.transform.Find("LabelPosition").GetComponent<Text>().text);
            Assert.Equal("400", other.transform.Find("LabelScore").GetComponent<Text>().text);
            Assert.Equal("12", other.transform.Find("Stats/Goals").GetComponent<Text>().text);

            Tap(other.transform.Find("ButtonClose"));
            Assert.Null(Object.FindObjectOfType<OtherPlayerStatsGUI>());
            Assert.Null(Object.FindObjectOfType<PlayerRankingGUI>());
            Assert.Null(Object.FindObjectOfType<PlayerStatsGUI>());
        }

        // The profile shows the server's stats of the player; a reward the popularity reached is claimed once: its coins are given
        // and kept, and after a restart it shows as picked.
        [Fact]
        public void ProfileShowsTheStatsAndAReachedRewardIsClaimedOnce()
        {
            SeedServer(catalogAndAccounts: DeviceAccount(120, 35, 16, "\"Statistics\":{\"PopularityValue\":15,\"Goals\":7,\"TotalTrainings\":2}"));
            BootToMap();
            Tap(GameObject.Find("MainNavigationCanvas").transform.Find("HUD/Floating/Player/PlayerAvatar"));
            Transform profile = SSHMenu.Instance.MapUI.Popup01.GetComponentInChildren<PlayerStatsGUI>().transform;
            Assert.Equal("7", profile.Find("Stats/Goals").GetComponent<Text>().text);
            Assert.Equal("2", profile.Find("Stats/Trainings").GetComponent<Text>().text);

            RewardGUIState reached = profile.Find("Progress/Viewport/Content/Sliders/Piece1/Reward").GetComponent<RewardGUIState>();
            Assert.True(reached.Unlock.activeSelf);
            Assert.True(profile.Find("Progress/Viewport/Content/Sliders/Piece3/Reward").GetComponent<RewardGUIState>().Lock.activeSelf);
            Tap(reached);
            Tap(reached);
            Assert.True(reached.PickedUpState.activeSelf);
            Assert.Equal(140, SSHProgressData.Instance.Coins);

            Restart();
            BootToMap();
            Assert.Equal(140, SSHProgressData.Instance.Coins);
            Tap(GameObject.Find("MainNavigationCanvas").transform.Find("HUD/Floating/Player/PlayerAvatar"));
            profile = SSHMenu.Instance.MapUI.Popup01.GetComponentInChildren<PlayerStatsGUI>().transform;
            Assert.True(profile.Find("Progress/Viewport/Content/Sliders/Piece1/Reward").GetComponent<RewardGUIState>().PickedUpState.activeSelf);
        }
    }
}
