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

        // A new player back on the menu after the first level picks a character, a nation (by its name) and a name, and reaches the map with them.
        [Fact]
        public void NewPlayerPicksCharacterNationAndNameThenReachesTheMap()
        {
            SeedServer();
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
            string server = File.ReadAllText(Path.Combine(SaveFolder, "PlayFabStandIn.json"));
            Assert.Contains("\"DisplayName\": \"Ana\"", server);
            // The nation is saved by the name the nations' data knows, not by its key.
            Assert.Contains(System.Text.Json.JsonDocument.Parse(server).RootElement.GetProperty("Accounts")[0].GetProperty("Data").EnumerateObject(),
                model => model.Value.GetString().Contains("\"Nation\":\"Spain\""));
        }

        // An item bought with likes in personalization is owned, equipped and coloured, saved with the look on closing, and the same after a restart.
        [Fact]
        public void ItemBoughtWithLikesIsEquippedColouredAndSaved()
        {
            SeedServer(likes: 300);
            BootToMap();
            OpenBusiness("PersonalizationButton");
            PersonalizationGUI shop = Object.FindObjectOfType<PersonalizationGUI>();

            Tap(ShopItem(shop, "Headband01"));
            Assert.True(shop.ButtonBuy.activeSelf);
            Tap(shop.ButtonBuy.transform);
            Assert.True(CharacterCustomization.Instance.CurrentModel.EquippedItems.IsItemEquip("Headband01", -1));
            Assert.True(shop.ButtonUnEquip.activeSelf);
            Assert.Equal(200, SSHProgressData.Instance.PopularityCurrency);

            Tap(shop.ColorGrid.GetComponentsInChildren<ButtonColor>().First(color => color.ColorID == 1).transform);
            Tap(shop.transform.Find("ButtonClose"));
            string hair = SSHProgressData.Instance.PlayerLook.hairStyle;

            Restart();
            BootToMap();
            EquippedVariant saved = SSHProgressData.Instance.PlayerOutfit.GetByType(CustomizationItemType.Headband);
            Assert.Equal("Headband01", saved.Id);
            Assert.Equal(1, saved.Color);
            Assert.Equal(hair, SSHProgressData.Instance.PlayerLook.hairStyle);
            Assert.True(InventoryAndCatalogMNG.Instance.OwnItem("Headband01"));
            Assert.Equal(200, SSHProgressData.Instance.PopularityCurrency);
        }

        // The colour picked for the hair worn is in the look saved on closing, and on the character after a restart; the item's name reads as words.
        [Fact]
        public void HairColourPickedIsInTheLookSaved()
        {
            SeedServer(likes: 300);
            BootToMap();
            OpenBusiness("PersonalizationButton");
            PersonalizationGUI shop = Object.FindObjectOfType<PersonalizationGUI>();

            Tap(ShopItem(shop, "Hair02"));
            Assert.Equal("Hairstyle 2", shop.TextItemName.text);
            Tap(shop.ButtonBuy.transform);
            Tap(shop.ColorGrid.GetComponentsInChildren<ButtonColor>().First(color => color.ColorID == 1).transform);
            Tap(shop.transform.Find("ButtonClose"));

            Restart();
            BootToMap();
            OpenBusiness("PersonalizationButton");
            EquippedVariant hair = CharacterCustomization.Instance.CurrentModel.EquippedItems.GetEquippedVariant(CustomizationItemType.Hair);
            Assert.Equal("Hair02", hair.Id);
            Assert.Equal(1, hair.Color);
        }

        // A new player's first collect waits, and no media action is sold meanwhile; the one owned raises the collect by its bonus and is used up by it.
        // One bought with coins then waits for the next collect; the server keeps the likes, the coins and the item.
        [Fact]
        public void CollectUsesTheOwnedMediaActionAndTheNextOneIsBoughtWithCoins()
        {
            SeedServer(catalogAndAccounts: DeviceAccount(100, 0, 16, "\"Inventory\":[{\"ItemId\":\"MediaAction1\",\"ItemInstanceId\":\"1\"}]"));
            BootToMap();
            OpenBusiness("MediaActionsButton");
            Transform popup = SSHMenu.Instance.MapUI.Popup01.GetComponentInChildren<MediaActionGUI>().transform;
            MediaAction first = popup.Find("Slots/Slot1/MediaAction").GetComponent<MediaAction>();
            MediaAction second = popup.Find("Slots/Slot2/MediaAction").GetComponent<MediaAction>();
            Assert.Equal("+25%", first.transform.Find("Bonus").GetComponent<Text>().text);
            Assert.Equal("60", first.transform.Find("Cost").GetComponent<Text>().text);
            Assert.Equal(MediaAction.MediaActionState.ON, first.State);
            Tap(second.transform);
            Assert.Equal(MediaAction.MediaActionState.WAITING, second.State);
            Assert.Equal(100, SSHProgressData.Instance.Coins);

            Transform likes = Navigation("Pages/Tabs/Content/BusinessCanvas/Grid/LikesCollecting");
            Assert.True(likes.Find("Button/OnIcon").gameObject.activeSelf);
            Tap(likes.Find("Button"));
            EngineLoop.Run(1f);
            Assert.False(likes.Find("Button/OnIcon").gameObject.activeSelf);
            Assert.Matches("^00:59:[0-9]{2}$", likes.Find("Counter/Time").GetComponent<Text>().text);

            OpenBusiness("MediaActionsButton");
            first = SSHMenu.Instance.MapUI.Popup01.GetComponentInChildren<MediaActionGUI>().transform.Find("Slots/Slot1/MediaAction").GetComponent<MediaAction>();
            Tap(first.transform);
            Assert.Equal(MediaAction.MediaActionState.ON, first.State);

            Restart();
            BootToMap();
            Assert.Equal(125, SSHProgressData.Instance.PopularityCurrency);
            Assert.Equal(40, SSHProgressData.Instance.Coins);
            Assert.True(InventoryAndCatalogMNG.Instance.OwnItem("MediaAction1"));
        }
    }
}
