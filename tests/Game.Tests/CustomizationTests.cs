using System.IO;
using System.Linq;
using Telvano;
using Telvano.SoccerCORE;
using Telvano.CharacterCustomization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class CustomizationTests : EngineTest
    {
        // The server's title: what the boot checks, the wallet, and the catalog (every personalization item at 100 likes;
        // two media actions for coins); with owned items, the device's account holding them. Its popularity CloudScript is not rebuilt:
        // ranks, popularity, rewards and collect times come back empty.
        void SeedServerWithCatalog(int likes, params string[] owned)
        {
            string[] catalog = CharacterCustomization.Instance.Items.Select(item => Item(item.ID, "Personalization", "\"PO\":100", null))
                .Concat(new[]
                {
                    Item("MediaAction1", "PopularityConsumible", "\"CO\":60", "{\"Bonus\":0.25}"),
                    Item("MediaAction2", "PopularityConsumible", "\"CO\":500", "{\"Bonus\":0.5}")
                }).ToArray();
            string account = owned.Length == 0 ? "" : ",\"Accounts\":[{\"PlayFabId\":\"DEVICEPLAYER\",\"AndroidDeviceId\":\"" + SystemInfo.deviceUniqueIdentifier
                + "\",\"Inventory\":[" + string.Join(",", owned.Select((id, i) => "{\"ItemId\":\"" + id + "\",\"ItemInstanceId\":\"" + i + "\"}")) + "],\"VirtualCurrency\":" + Wallet(100, likes, 16) + "}]";
            SeedServer(100, likes, 16, catalogAndAccounts: "\"Catalog\":[" + string.Join(",", catalog) + "]" + account);
        }

        static string Item(string id, string itemClass, string price, string customData)
        {
            return "{\"ItemId\":\"" + id + "\",\"ItemClass\":\"" + itemClass + "\",\"VirtualCurrencyPrices\":{" + price + "},\"CustomData\":" + System.Text.Json.JsonSerializer.Serialize(customData) + "}";
        }

        static Transform Selection(string path)
        {
            return SceneManager.GetSceneByName(SoccerCore.CharacterSelectionScene).GetRootGameObjects()
                .First(root => root.name == "CharacterSelectionCanvas").transform.Find("SelectNationalityScreen/SelectNationalityScreen/" + path);
        }

        static Transform Navigation(string path)
        {
            return GameObject.Find("MainNavigationCanvas").transform.Find(path);
        }

        // The business tab, then one of its buttons.
        static void OpenBusiness(string button)
        {
            Tap(Navigation("TabsNavigation/BusinessTab"));
            EngineLoop.Run(0.3f);
            Tap(Navigation("Pages/Tabs/Content/BusinessCanvas/Grid/" + button));
            EngineLoop.Run(0.5f);
        }

        static Transform ShopItem(PersonalizationGUI shop, string id)
        {
            return shop.GetComponentsInChildren<PersonalizationItem>().First(item => item.Id == id).transform;
        }

        // A finger down and up on a character of the 3D line-up, where the selection camera shows it.
        static void TapCharacter(int index)
        {
            CharacterSelection selection = Object.FindObjectOfType<CharacterSelection>();
            Transform character = selection.transform.parent.Find("DinamicGeometry").GetChild(index);
            Vector3 point = selection.camera.GetComponent<Camera>().WorldToScreenPoint(character.position);
            Input.SetMouse(point, true);
            EngineLoop.Frame();
            Input.SetMouse(point, false);
            EngineLoop.Run(0.5f);
        }

        // J02: a new player back on the menu after the first level picks a character, a nation and a name, and reaches the map with them.
        [Fact]
        public void NewPlayerPicksCharacterNationAndNameThenReachesTheMap()
        {
            SeedServerWithCatalog(0);
            BootToMap();
            SSHProgressData.Instance.SetLevelCleared(0);
            SSHMenu.Instance.LoadMenu(false, false);
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetSceneByName(SoccerCore.CharacterSelectionScene).isLoaded && !SSHMenu.Instance.IsLoading(), 5f));
            Assert.False(Selection("NacionalityScreenUi").gameObject.activeSelf);

            TapCharacter(2);
            Assert.True(Selection("NacionalityScreenUi").gameObject.activeSelf);
            Button spain = Selection("NacionalityScreenUi/ScrollView/ContainerFlagsPrefab").GetComponentsInChildren<Button>()
                .First(b => b.transform.Find("LabelNation").GetComponent<Text>().text == Localization.Get("K_Spain"));
            spain.Press();
            Button ok = Selection("NacionalityScreenUi/ButtonContainer/ButtonOk").GetComponent<Button>();
            ok.Press();
            EngineLoop.Run(1.5f);
            InputField name = Selection("NameInputField").GetComponent<InputField>();
            Assert.True(name.gameObject.activeInHierarchy);

            // An empty or too short name is refused; symbols are taken out of it.
            ok.Press();
            name.text = "Al";
            ok.Press();
            EngineLoop.Run(0.5f);
            Assert.True(string.IsNullOrEmpty(SSHProgressData.Instance.PlayerName));
            name.text = "Ana!";
            Assert.Equal("Ana", name.text);
            ok.Press();

            Assert.True(EngineLoop.RunUntil(() => !SceneManager.GetSceneByName(SoccerCore.CharacterSelectionScene).isLoaded && !SSHMenu.Instance.IsLoading(), 5f));
            Assert.Equal("Ana", SSHProgressData.Instance.PlayerName);
            Assert.Equal("Hair05", SSHProgressData.Instance.PlayerLook.hairStyle);
            Assert.True(GameObject.Find("MainNavigationCanvas").transform.Find("Pages/Tabs/Content/MapCanvas").gameObject.activeInHierarchy);
            Assert.Contains("\"DisplayName\": \"Ana\"", File.ReadAllText(Path.Combine(SaveFolder, "PlayFabStandIn.json")));
        }

        // J15: the player owns items on the server (buying one needs the ranks the popularity CloudScript gives, which are not rebuilt here).
        // An owned item is equipped and coloured in personalization, saved on closing, and the same after a restart; no likes are spent.
        [Fact]
        public void OwnedItemIsEquippedColouredAndSaved()
        {
            SeedServerWithCatalog(300, CharacterCustomization.Instance.Items.Select(item => item.ID).ToArray());
            BootToMap();
            OpenBusiness("PersonalizationButton");
            PersonalizationGUI shop = Object.FindObjectOfType<PersonalizationGUI>();

            Tap(ShopItem(shop, "Headband01"));
            Assert.True(shop.ButtonEquip.activeSelf);
            Assert.False(shop.ButtonBuy.activeSelf);
            Tap(shop.ButtonEquip.transform);
            Assert.True(CharacterCustomization.Instance.CurrentModel.EquippedItems.IsItemEquip("Headband01", -1));
            Assert.True(shop.ButtonUnEquip.activeSelf);

            Tap(shop.ColorGrid.GetComponentsInChildren<ButtonColor>().First(color => color.ColorID == 1).transform);
            Assert.Equal(1, CharacterCustomization.Instance.CurrentModel.EquippedItems.GetEquippedVariant(CustomizationItemType.Headband).Color);
            Tap(shop.transform.Find("ButtonClose"));
            EquippedVariant saved = SSHProgressData.Instance.PlayerOutfit.GetByType(CustomizationItemType.Headband);
            Assert.Equal("Headband01", saved.Id);
            Assert.Equal(1, saved.Color);
            Assert.Equal(300, SSHProgressData.Instance.PopularityCurrency);

            Restart();
            BootToMap();
            saved = SSHProgressData.Instance.PlayerOutfit.GetByType(CustomizationItemType.Headband);
            Assert.Equal("Headband01", saved.Id);
            Assert.Equal(1, saved.Color);
        }

        // J14: the server gives no collect time, so the business tab shows the likes ready to collect; the media actions show their
        // bonus and cost from the catalog, and while a collect waits a media action is not sold: no coins go, nothing is owned.
        [Fact]
        public void MediaActionsShowTheirBonusAndWaitForThePendingCollect()
        {
            SeedServerWithCatalog(0);
            BootToMap();
            OpenBusiness("MediaActionsButton");
            Transform likes = Navigation("Pages/Tabs/Content/BusinessCanvas/Grid/LikesCollecting");
            Assert.True(likes.Find("Button/OnIcon").gameObject.activeSelf);
            Assert.False(likes.Find("Counter").gameObject.activeSelf);

            Transform popup = SSHMenu.Instance.MapUI.Popup01.GetComponentInChildren<MediaActionGUI>().transform;
            MediaAction first = popup.Find("Slots/Slot1/MediaAction").GetComponent<MediaAction>();
            Assert.Equal("+25%", first.transform.Find("Bonus").GetComponent<Text>().text);
            Assert.Equal("60", first.transform.Find("Cost").GetComponent<Text>().text);
            Assert.Equal("+50%", popup.Find("Slots/Slot2/MediaAction/Bonus").GetComponent<Text>().text);

            Tap(first.transform);
            Assert.Equal(MediaAction.MediaActionState.WAITING, first.State);
            Assert.Equal(100, SSHProgressData.Instance.Coins);
            Assert.False(InventoryAndCatalogMNG.Instance.OwnItem("MediaAction1"));
        }
    }
}
