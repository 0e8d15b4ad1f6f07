using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class BootTests : EngineTest
    {
        static Transform Navigation(string path)
        {
            return GameObject.Find("MainNavigationCanvas").transform.Find(path);
        }

        static string Hud(string currency)
        {
            return Navigation("HUD/CurrencyBar/CurrenciesLayout/" + currency + "/Base/Text").GetComponent<Text>().text;
        }

        // A level button's state as the map shows it: current, left (some stars), full or locked, then its stars.
        static string Level(int level)
        {
            Transform button = MapLevelButton(level);
            string state = new[] { "Current", "Left", "Full", "Locked" }.First(s => button.Find("Level/" + s).gameObject.activeSelf);
            return state + " " + MapLevelStars(level);
        }

        // A new player's first likes wait to be collected, on the map's popup layer.
        const string LikesToCollect = "PopularityRangeCollectPopup(Clone)";

        // Login, title data, progress, then the map with its HUD (wallet, rank bar, name) and levels; a tab switches page;
        // the progress is the same after a restart, and nothing throws.
        [Fact]
        public void BootShowsTheMapAsSavedAndKeepsItAcrossARestart()
        {
            SeedServer();
            BootToMap();

            Assert.True(PlayfabManager.Instance.LoggedIn);
            Assert.Equal("1.0.0", SSHeroValues.IOS_VERSION);
            Assert.Equal("00", Hud("TotalStars"));
            Assert.Equal("35", Hud("PopularityCurrency"));
            Assert.Equal("0/20", Navigation("HUD/Floating/Player/Bar/ProgressBar/Progress/Label").GetComponent<Text>().text);
            Assert.Equal("Current ...", Level(0));
            Assert.Equal("Locked ...", Level(1));
            Transform privacy = Navigation("PopUpLayers/PopUp01").GetChild(0);
            Assert.Contains(Localization.Get("K_PrivacyPolicyContent"), privacy.GetComponentsInChildren<Text>().Select(t => t.text));
            Tap(privacy.Find("ContainerPrefabs/ButtonPrincipal(Clone)"));
            Assert.Equal(new[] { LikesToCollect }, Navigation("PopUpLayers/PopUp01").Cast<Transform>().Select(t => t.name));

            // What a few played levels leave in the save.
            SSHProgressData progress = SSHProgressData.Instance;
            progress.SetInitialPlayfabData("Alex");
            int[] stars = { 3, 1, 2 };
            for (int level = 0; level < stars.Length; level++)
            {
                for (int challenge = 0; challenge < stars[level]; challenge++)
                    progress.SetLevelChallengeCompleted(level, challenge);
                progress.SetLevelCleared(level);
            }
            progress.MarkEnergyTutorialShown();

            Restart();
            BootToMap();

            Assert.Equal("06", Hud("TotalStars"));
            Assert.Equal("120", Hud("Coins"));
            Assert.Equal("35", Hud("PopularityCurrency"));
            Assert.True(Navigation("HUD/Floating/Energy").gameObject.activeInHierarchy);
            Assert.Equal(16, Navigation("HUD/Floating/Energy/Container_Pieces").GetComponentsInChildren<Transform>(true).Count(t => t.name.StartsWith("Energy_P_") && t.gameObject.activeSelf));
            Assert.Equal("Full ***", Level(0));
            Assert.Equal("Left *..", Level(1));
            Assert.Equal("Left **.", Level(2));
            Assert.Equal("Current ...", Level(3));
            Assert.Equal("Locked ...", Level(4));
            Assert.Equal("Alex", Navigation("HUD/Floating/Player/Bar/Name").GetComponent<Text>().text);
            Assert.Equal(new[] { LikesToCollect }, Navigation("PopUpLayers/PopUp01").Cast<Transform>().Select(t => t.name));

            Tap(Navigation("TabsNavigation/ShopTab"));
            Assert.Equal(SSHeroValues.MainTab.SHOP, MainTabsMNG.Instance.CurrentTab);
            Assert.False(Navigation("Pages/Tabs/Content/MapCanvas").GetComponent<Canvas>().enabled);
            Assert.False(Navigation("HUD/Floating").gameObject.activeSelf);
            Tap(Navigation("TabsNavigation/MapTab"));
            Assert.Equal(SSHeroValues.MainTab.MAP, MainTabsMNG.Instance.CurrentTab);
            Assert.True(Navigation("Pages/Tabs/Content/MapCanvas").GetComponent<Canvas>().enabled);
            Assert.True(Navigation("HUD/Floating").gameObject.activeSelf);
            Assert.DoesNotContain(LogMessages, line => line.Contains("Exception"));
        }
    }
}
