using System.IO;
using System.Linq;
using Telvano;
using Telvano.SoccerCORE;
using Telvano.CharacterCustomization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class CustomizationTests : EngineTest, System.IDisposable
    {
        // The engine's reset forgets objects without destroying them; destroying them first lets cached instances (MEC, menus) go too.
        public new void Dispose()
        {
            DestroyAll();
            base.Dispose();
        }

        static void DestroyAll()
        {
            foreach (Transform root in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).ToArray())
                Object.DestroyImmediate(root.gameObject);
        }

        // The server's title: what the boot checks, the wallet, the catalog (every personalization item at 100 likes but Hair04 at 900
        // and Boots02 at 50 for the third rank; two media actions for coins),
        // and what its popularity CloudScript answers (title data "CloudScript.<function>"): three ranks, 50 popularity (first rank), next collect in an hour.
        void SeedServer(int likes)
        {
            string[] titleData =
            {
                Pair("IOS_VERSION", "1.0.0"), Pair("ANDROID_VERSION", "1.0.0"),
                Pair("CloudScript.GetPopularityRanges", "{\"Ranges\":[{\"MinPopularityRange\":0,\"CurrencyEarnBonus\":10},{\"MinPopularityRange\":100,\"CurrencyEarnBonus\":20},{\"MinPopularityRange\":300,\"CurrencyEarnBonus\":40}]}"),
                Pair("CloudScript.GetPopularityRangesBonus", "{\"BonusList\":[{},{},{}]}"),
                Pair("CloudScript.GetCurrentPopularityValue", "{\"CurrentPopularityValue\":50,\"MaxPopularityReached\":50}"),
                Pair("CloudScript.GetNextCollectTime", "{\"RemainingCollectTimeInSeconds\":3600}")
            };
            string[] catalog = CharacterCustomization.Instance.Items.Select(item => item.ID)
                .Select(id => Item(id, "Personalization", "\"PO\":" + (id == "Hair04" ? 900 : id == "Boots02" ? 50 : 100), "{\"MinRange\":" + (id == "Boots02" ? 2 : 0) + "}"))
                .Concat(new[]
                {
                    Item("MediaAction1", "PopularityConsumible", "\"CO\":60", "{\"Bonus\":0.25}"),
                    Item("MediaAction2", "PopularityConsumible", "\"CO\":500", "{\"Bonus\":0.5}")
                }).ToArray();
            Directory.CreateDirectory(SaveFolder);
            File.WriteAllText(Path.Combine(SaveFolder, "PlayFabStandIn.json"),
                "{\"TitleData\":{" + string.Join(",", titleData) + "},\"VirtualCurrencyDefaults\":{\"CO\":100,\"PO\":" + likes + ",\"EN\":16},\"Catalog\":[" + string.Join(",", catalog) + "]}");
        }

        static string Pair(string key, string value)
        {
            return System.Text.Json.JsonSerializer.Serialize(key) + ":" + System.Text.Json.JsonSerializer.Serialize(value);
        }

        static string Item(string id, string itemClass, string price, string customData)
        {
            return "{\"ItemId\":\"" + id + "\",\"ItemClass\":\"" + itemClass + "\",\"VirtualCurrencyPrices\":{" + price + "},\"CustomData\":" + System.Text.Json.JsonSerializer.Serialize(customData) + "}";
        }

        static void Boot()
        {
            SceneManager.LoadScene(SSHeroValues.GLOBAL_SCENE_NAME);
            EngineLoop.Frame();
            Assert.True(EngineLoop.RunUntil(() => SSHMenu.Instance.MapUI != null && !SSHMenu.Instance.IsLoading(), 15f));
            EngineLoop.Run(0.5f);
        }

        static Transform Selection(string path)
        {
            return SceneManager.GetSceneByName(SoccerCore.CharacterSelectionScene).GetRootGameObjects()
                .First(root => root.name == "CharacterSelectionCanvas").transform.Find("SelectNationalityScreen/SelectNationalityScreen/" + path);
        }

        // Quit and start the player again: every object goes, the save stays on disk.
        static void Restart()
        {
            EngineLoop.Quit();
            DestroyAll();
            EngineLoop.Reset();
        }

        static Transform Navigation(string path)
        {
            return GameObject.Find("MainNavigationCanvas").transform.Find(path);
        }

        static void Press(Transform button)
        {
            button.GetComponent<Button>().Press();
            EngineLoop.Run(0.2f);
        }

        // The business tab, then its personalization button's popup.
        static PersonalizationGUI OpenPersonalization()
        {
            ExecuteEvents.Execute(Navigation("TabsNavigation/BusinessTab").gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            EngineLoop.Run(0.5f);
            PopupLauncher.PersonalizationShopPopup(SSHMenu.Instance.MapUI.Popup01);
            EngineLoop.Run(0.5f);
            return Object.FindObjectOfType<PersonalizationGUI>();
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
            SeedServer(0);
            Boot();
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

        // J15: an item bought with likes in personalization is owned, equipped and coloured, saved on closing, and the same after a restart.
        [Fact]
        public void ItemBoughtWithLikesIsOwnedEquippedColouredAndSaved()
        {
            SeedServer(300);
            Boot();
            PersonalizationGUI shop = OpenPersonalization();

            Press(ShopItem(shop, "Headband01"));
            Assert.Equal("100", shop.TextItemPrice.text);
            Assert.True(shop.ButtonBuy.activeSelf);
            Press(shop.ButtonBuy.transform);
            Assert.Equal(200, SSHProgressData.Instance.PopularityCurrency);
            Assert.True(InventoryAndCatalogMNG.Instance.OwnItem("Headband01"));
            Assert.True(CharacterCustomization.Instance.CurrentModel.EquippedItems.IsItemEquip("Headband01", -1));
            Assert.True(shop.ButtonUnEquip.activeSelf);

            Press(shop.ColorGrid.GetComponentsInChildren<ButtonColor>().First(color => color.ColorID == 1).transform);
            Assert.Equal(1, CharacterCustomization.Instance.CurrentModel.EquippedItems.GetEquippedVariant(CustomizationItemType.Headband).Color);
            Press(shop.transform.Find("ButtonClose"));
            EquippedVariant saved = SSHProgressData.Instance.PlayerOutfit.GetByType(CustomizationItemType.Headband);
            Assert.Equal("Headband01", saved.Id);
            Assert.Equal(1, saved.Color);

            Restart();
            Boot();
            Assert.Equal(200, SSHProgressData.Instance.PopularityCurrency);
            Assert.True(InventoryAndCatalogMNG.Instance.OwnItem("Headband01"));
            saved = SSHProgressData.Instance.PlayerOutfit.GetByType(CustomizationItemType.Headband);
            Assert.Equal(1, saved.Color);
        }

        // An item dearer than the likes in the wallet goes to the likes shop instead; one of a higher rank shows locked, with no buy button.
        [Fact]
        public void NotEnoughLikesOrHigherRankIsRefused()
        {
            SeedServer(300);
            Boot();
            PersonalizationGUI shop = OpenPersonalization();

            Press(ShopItem(shop, "Hair04"));
            Press(shop.ButtonBuy.transform);
            Assert.Equal(300, SSHProgressData.Instance.PopularityCurrency);
            Assert.False(InventoryAndCatalogMNG.Instance.OwnItem("Hair04"));

            Press(ShopItem(shop, "Boots02"));
            Assert.True(shop.ButtonLock.activeSelf);
            Assert.False(shop.ButtonBuy.activeSelf);
            Assert.True(ShopItem(shop, "Boots02").Find("States/Lock").gameObject.activeSelf);
        }

        // J14: a media action bought with coins is owned and on, and shows the likes bonus it adds; one dearer than the coins left is refused.
        [Fact]
        public void MediaActionBoughtWithCoinsRaisesTheLikesBonus()
        {
            SeedServer(0);
            Boot();
            ExecuteEvents.Execute(Navigation("TabsNavigation/BusinessTab").gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            Transform popup = PopupLauncher.MediaActionsPopup(SSHMenu.Instance.MapUI.Popup01).transform;
            EngineLoop.Run(0.5f);
            MediaAction first = popup.Find("Slots/Slot1/MediaAction").GetComponent<MediaAction>();
            MediaAction second = popup.Find("Slots/Slot2/MediaAction").GetComponent<MediaAction>();
            Assert.Equal("+25%", first.transform.Find("Bonus").GetComponent<Text>().text);
            Assert.Equal("60", first.transform.Find("Cost").GetComponent<Text>().text);

            Press(first.transform);
            Assert.Equal(40, SSHProgressData.Instance.Coins);
            Assert.True(InventoryAndCatalogMNG.Instance.OwnItem("MediaAction1"));
            Assert.Equal(MediaAction.MediaActionState.ON, first.State);

            Press(second.transform);
            Assert.Equal(40, SSHProgressData.Instance.Coins);
            Assert.False(InventoryAndCatalogMNG.Instance.OwnItem("MediaAction2"));
            Assert.Equal(MediaAction.MediaActionState.OFF, second.State);
        }
    }
}
