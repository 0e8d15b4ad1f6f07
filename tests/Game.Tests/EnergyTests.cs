using System;
using System.Linq;
using LocalNotifications;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // EnergyRecovery's timer and the server's energy, the map's energy bar, unlimited energy, local notifications.
    public class EnergyTests : EngineTest
    {
        static Transform Bar(string child)
        {
            return ShopTests.Find("MainNavigationCanvas/HUD/Floating/Energy" + (child == "" ? "" : "/" + child));
        }

        static int PiecesShown()
        {
            return Bar("Container_Pieces").GetComponentsInChildren<Transform>(true).Count(t => t.name.StartsWith("Energy_P_") && t.gameObject.activeSelf);
        }

        // A player past the energy tutorial: the map shows the energy bar.
        static void UnlockEnergyOnTheMap()
        {
            for (int level = 0; level <= TutorialConfiguration.Instance.EnergyUnlockLevel + 4; level++)
                SSHProgressData.Instance.SetLevelCleared(level);
            SSHMenu.Instance.GoToMap(true, false, false);
            EngineLoop.Run(1f);
        }

        // A unit spent (a missed shot) leaves 15 and the bar counts down to the next unit; after a restart the server gives the same.
        [Fact]
        public void SpentEnergyCountsDownToTheNextUnitAndTheServerKeepsIt()
        {
            SeedServer();
            BootWithLevelsCleared(TutorialConfiguration.Instance.EnergyUnlockLevel + 4);
            Assert.Equal(16, PiecesShown());
            Assert.False(Bar("BaseTimer").gameObject.activeSelf);

            SSHProgressData.Instance.DecreaseEnergy();
            EngineLoop.Run(1.5f);
            Assert.Equal(15, PiecesShown());
            Assert.True(Bar("BaseTimer").gameObject.activeSelf);
            Assert.Matches("^04:[23][0-9]$", ShopTests.Label("MainNavigationCanvas/HUD/Floating/Energy/BaseTimer/LabelTimer"));

            Restart();
            BootToMap();
            Assert.True(EngineLoop.RunUntil(() => EnergyRecovery.Instance.DataFetched, 5f));
            EngineLoop.Run(1.5f);
            Assert.Equal(15, PiecesShown());
            Assert.Matches("^04:[23][0-9]$", ShopTests.Label("MainNavigationCanvas/HUD/Floating/Energy/BaseTimer/LabelTimer"));
        }

        [Fact]
        public void UnlimitedEnergyFromTheInventoryShowsItsTimeLeft()
        {
            DateTime expiry = DateTime.UtcNow.AddHours(2);
            SeedServer(catalogAndAccounts: DeviceAccount(1000, 0, 16, "\"Inventory\":[{\"ItemId\":\"" + EnergyRecovery.UNLIMITED_ENERGY_ID_GP + "\",\"ItemInstanceId\":\"1\",\"Expiration\":\"" + expiry.ToString("o") + "\"}]"));
            BootToMap();
            UnlockEnergyOnTheMap();

            Assert.True(EnergyRecovery.Instance.IsUnlimitedEnergyActive());
            Assert.InRange((EnergyRecovery.Instance.UnlimitedEnergyEndTime - expiry).Duration().TotalSeconds, 0, 1);
            Assert.False(Bar("Container_Pieces").gameObject.activeSelf);
            Assert.True(Bar("Base_Energy/LabelTimer24h").gameObject.activeSelf);
            Assert.Matches("^01:5[89]:[0-5][0-9]$", ShopTests.Label("MainNavigationCanvas/HUD/Floating/Energy/Base_Energy/LabelTimer24h"));
        }

        [Fact]
        public void LeavingTheGameSchedulesTheFullEnergyAndFansNotifications()
        {
            LocalNotificationProvider.Scheduled.Clear();
            SeedServer();
            BootToMap();
            SSHProgressData.Instance.SetInitialPlayfabData("Ana");
            SSHProgressData.Instance.SetEnergy(0);
            DateTime quitTime = DateTime.Now;

            EngineLoop.Quit();

            Assert.Equal(2, LocalNotificationProvider.Scheduled.Count);
            ScheduledNotification energy = LocalNotificationProvider.Scheduled[0];
            Assert.Equal("Ana, your energy is full. Time to play!", energy.Text);
            Assert.InRange((energy.When - quitTime.AddMinutes(72)).TotalSeconds, -5, 5);
            ScheduledNotification fans = LocalNotificationProvider.Scheduled[1];
            Assert.Equal("Ana, your fans are waiting for you!", fans.Text);
            Assert.InRange((fans.When - quitTime.AddDays(1)).TotalSeconds, -5, 5);
        }

        [Fact]
        public void AtFullEnergyOnlyTheFansNotificationIsScheduled()
        {
            LocalNotificationProvider.Scheduled.Clear();
            SeedServer();
            BootToMap();
            SSHProgressData.Instance.SetInitialPlayfabData("Ana");

            EngineLoop.Quit();

            Assert.Equal("Ana, your fans are waiting for you!", Assert.Single(LocalNotificationProvider.Scheduled).Text);
        }

        // Sent to the background, the game hands its notifications to the device; back in front, it takes them back; a quit from the background leaves one set.
        [Fact]
        public void BackgroundingTheGameSchedulesTheNotificationsAndComingBackCancelsThem()
        {
            LocalNotificationProvider.Scheduled.Clear();
            SeedServer();
            BootToMap();
            SSHProgressData.Instance.SetInitialPlayfabData("Ana");
            SSHNotifications notifications = UnityEngine.Object.FindObjectOfType<SSHNotifications>();

            notifications.SendMessage("OnApplicationPause", true);
            Assert.Equal("Ana, your fans are waiting for you!", Assert.Single(LocalNotificationProvider.Scheduled).Text);

            notifications.SendMessage("OnApplicationPause", false);
            Assert.Empty(LocalNotificationProvider.Scheduled);

            notifications.SendMessage("OnApplicationPause", true);
            EngineLoop.Quit();
            Assert.Single(LocalNotificationProvider.Scheduled);
        }

        [Fact]
        public void APlayerWithoutANameGetsNoNotifications()
        {
            LocalNotificationProvider.Scheduled.Clear();
            SeedServer();
            BootToMap();

            EngineLoop.Quit();

            Assert.Empty(LocalNotificationProvider.Scheduled);
        }
    }
}
