using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The shop page of the map, filled from the ShopContent asset, and its buttons through Shop.Buy.
    public class ShopTests : EngineTest
    {
        internal const string ShopPath = "MainNavigationCanvas/Pages/Tabs/Content/ShopCanvas/ShopScreen/ShopContainer/ShopPages/ShopTabs/ShopScrollContent/";
        internal const string HudPath = "MainNavigationCanvas/HUD/CurrencyBar/CurrenciesLayout/";

        // An object of a loaded scene by its path from a root, active or not.
        internal static Transform Find(string path)
        {
            string[] parts = path.Split(new[] { '/' }, 2);
            return Enumerable.Range(0, SceneManager.sceneCount)
                .SelectMany(i => SceneManager.GetSceneAt(i).GetRootGameObjects())
                .Where(root => root.name == parts[0])
                .Select(root => parts.Length == 1 ? root.transform : root.transform.Find(parts[1]))
                .First(t => t != null);
        }

        internal static string Label(string path)
        {
            return Find(path).GetComponent<Text>().text;
        }

        internal static void Tap(string category, int slot)
        {
            Find(ShopPath + category + "/CategoryContent").GetChild(slot).GetComponent<Button>().Press();
        }

        static IEnumerable<string> PopupTexts(Transform layer)
        {
            return layer.GetComponentsInChildren<Text>().Select(t => t.text);
        }

        [Fact]
        public void BuyingLikesWithEnoughCoinsMovesCoinsToLikesInTheWalletAndTheHudAndTheServerKeepsThem()
        {
            SeedServer(catalogAndAccounts: DeviceAccount(1000, 0, 16));
            BootToMap();
            Assert.Equal("2500\n" + Localization.Get("K_Shop_Likes"), Label(ShopPath + "PopularityCurrencyCategory/CategoryContent/ShopSlot(Clone)/NameBase/LabelValue"));
            Assert.Equal("50", Label(ShopPath + "PopularityCurrencyCategory/CategoryContent/ShopSlot(Clone)/Price/LabelPrice"));

            Tap("PopularityCurrencyCategory", 0);
            EngineLoop.Run(3f);

            Assert.Equal(950, SSHProgressData.Instance.Coins);
            Assert.Equal(2500, SSHProgressData.Instance.PopularityCurrency);
            Assert.Equal("950", Label(HudPath + "Coins/Base/Text"));
            Assert.Equal("2500", Label(HudPath + "PopularityCurrency/Base/Text"));

            Restart();
            BootToMap();
            Assert.Equal(950, SSHProgressData.Instance.Coins);
            Assert.Equal(2500, SSHProgressData.Instance.PopularityCurrency);
        }

        [Fact]
        public void BuyingLikesWithTooFewCoinsShowsTheRefusalAndKeepsTheWallet()
        {
            SeedServer(catalogAndAccounts: DeviceAccount(40, 0, 16));
            BootToMap();

            Tap("PopularityCurrencyCategory", 0);
            EngineLoop.Run(1f);

            Assert.Contains("You don't have enough Coins.", PopupTexts(SSHMenu.Instance.MapUI.Popup02));
            Assert.Equal(40, SSHProgressData.Instance.Coins);
            Assert.Equal(0, SSHProgressData.Instance.PopularityCurrency);
        }

        // The refill fills the bar and the server keeps it; a second one at full energy is refused.
        [Fact]
        public void RefillingEnergyWithCoinsFillsTheBarTheServerKeepsItAndAFullBarIsRefused()
        {
            SeedServer(catalogAndAccounts: DeviceAccount(150, 0, 10));
            BootToMap();

            Tap("EnergyCategory", 1);
            EngineLoop.Run(1f);
            Assert.Equal(16, SSHProgressData.Instance.EnergyUnits);
            Tap("EnergyCategory", 1);
            EngineLoop.Run(1f);

            Assert.Contains("Your energy is already full.", PopupTexts(SSHMenu.Instance.MapUI.Popup02));
            Assert.Equal(100, SSHProgressData.Instance.Coins);
            Restart();
            BootToMap();
            Assert.Equal(16, SSHProgressData.Instance.EnergyUnits);
            Assert.Equal(100, SSHProgressData.Instance.Coins);
        }

        [Fact]
        public void BuyingCoinsWithRealMoneyEndsUnpaidWithNoCoins()
        {
            SeedServer(catalogAndAccounts: DeviceAccount(1000, 0, 16));
            BootToMap();
            var log = new List<string>();
            Application.LogCallback record = (text, stack, type) => log.Add(text);
            Application.logMessageReceived += record;
            try
            {
                Tap("CoinsCategory", 1);
                EngineLoop.Run(3f);
            }
            finally
            {
                Application.logMessageReceived -= record;
            }

            Assert.Contains(log, line => line.Contains("Error comprando producto:com.braretor.sshero.coins500") && line.Contains("PaymentDeclined"));
            Assert.Equal(1000, SSHProgressData.Instance.Coins);
            Assert.Equal("1000", Label(HudPath + "Coins/Base/Text"));
        }

        // A paid coin pack: its coins fly to the HUD, which counts them up to the wallet.
        [Fact]
        public void PaidCoinPackReachesTheWalletAndTheHudCoins()
        {
            SeedServer(catalogAndAccounts: DeviceAccount(1000, 0, 16));
            BootToMap();
            StandInStore.PayPurchases = true;
            try
            {
                Tap("CoinsCategory", 1);
                EngineLoop.Run(3f);
            }
            finally
            {
                StandInStore.PayPurchases = false;
            }

            Assert.Equal(1500, SSHProgressData.Instance.Coins);
            Assert.Equal("1500", Label(HudPath + "Coins/Base/Text"));
        }

        [Fact]
        public void PaidUnlimitedEnergyPassesReceiptValidationAndLastsADay()
        {
            SeedServer(catalogAndAccounts: DeviceAccount(1000, 0, 16));
            BootToMap();
            StandInStore.PayPurchases = true;
            try
            {
                Tap("EnergyCategory", 0);
                EngineLoop.Run(1f);
            }
            finally
            {
                StandInStore.PayPurchases = false;
            }

            Assert.True(EnergyRecovery.Instance.IsUnlimitedEnergyActive());
            Assert.InRange(EnergyRecovery.Instance.GetRemainingUnlimitedEnergyTime().TotalHours, 23.9, 24.0);
            Assert.True(SSHProgressData.Instance.JustPaid);
        }

        [Fact]
        public void CoinsForAVideoEndInTheNoAdPath()
        {
            SeedServer(catalogAndAccounts: DeviceAccount(1000, 0, 16));
            BootToMap();

            Tap("CoinsCategory", 0);
            EngineLoop.Run(1f);

            Assert.Contains("The video could not be shown. Try again later.", PopupTexts(SSHMenu.Instance.MapUI.Bubble03));
            Assert.Equal(1000, SSHProgressData.Instance.Coins);
            Assert.Equal(0, PlayerPrefs.GetInt("CoinVideosToday", 0));
        }
    }
}
