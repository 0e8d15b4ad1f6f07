using System.Collections.Generic;
using System.Linq;
using Telvano.TelvanoCore.Audio;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class OptionsTests : EngineTest
    {
        // The map, with the first-run privacy notice taken away.
        static void BootToMapWithoutThePrivacyNotice()
        {
            BootToMap();
            foreach (Transform popup in SSHMenu.Instance.MapUI.Popup01.Cast<Transform>().ToArray())
                Object.Destroy(popup.gameObject);
            EngineLoop.Frame();
        }

        // The map's settings button, then its options button: the settings popup on the map's first popup layer.
        static Transform OpenSettings()
        {
            Transform settings = GameObject.Find("MainNavigationCanvas").GetComponentsInChildren<Transform>(true).First(t => t.name == "ButtonSettings");
            Tap(settings.Find("ButtonOptions"));
            Tap(settings.Find("ButtonContainer").GetChild(0));
            return SSHMenu.Instance.MapUI.Popup01.Find("SettingsScreen(Clone)");
        }

        static List<Transform> Rows(Transform popup, string prefab)
        {
            return popup.Find("ContainerPrefabs").Cast<Transform>().Where(t => t.name == prefab + "(Clone)").ToList();
        }

        static float Mixer(SoundBus bus)
        {
            Singleton<SoundSystem>.Instance.Mixer.GetFloat(bus + "Volume", out float value);
            return value;
        }

        // The settings popup sets the effects and music volumes on the mixer; closing saves them, and a restart applies them again.
        [Fact]
        public void VolumesChangedInSettingsAreAppliedAndKeptAcrossARestart()
        {
            SeedServer();
            BootToMapWithoutThePrivacyNotice();
            Transform popup = OpenSettings();

            Assert.Equal(Localization.Get("K_Settings"), popup.Find("ContainerPrefabs/HeaderBase/Base/LabelHeader").GetComponent<Text>().text);
            List<Transform> toggles = Rows(popup, "ContainerOptionToggle");
            Assert.Equal(Localization.Get("K_ToggleFXTitle"), toggles[0].Find("LabelTitle").GetComponent<Text>().text);
            toggles[0].Find("Slider").GetComponent<Slider>().value = 0.25f;
            toggles[1].Find("Slider").GetComponent<Slider>().value = 0.5f;

            Assert.Equal(-12.04f, Mixer(SoundBus.Sfx), 2);
            Assert.Equal(-12.04f, Mixer(SoundBus.Voice), 2);
            Assert.Equal(-6.02f, Mixer(SoundBus.Music), 2);

            Tap(popup.Find("ContainerPrefabs/HeaderBase/Base/ButtonClose"));
            Assert.True(popup == null);

            Restart();
            BootToMapWithoutThePrivacyNotice();

            Assert.Equal(-12.04f, Mixer(SoundBus.Sfx), 2);
            Assert.Equal(-6.02f, Mixer(SoundBus.Music), 2);
            Assert.Equal(0.25f, OpenSettings().Find("ContainerPrefabs").GetComponentsInChildren<Slider>()[0].value, 3);
        }

        // A language change asks first; Yes relocalizes, goes back to the title screen and keeps the language.
        [Fact]
        public void LanguageChangeConfirmedRelocalizesAndRestartsAtTitle()
        {
            SeedServer();
            BootToMapWithoutThePrivacyNotice();
            Transform popup = OpenSettings();
            Transform navigation = Rows(popup, "ContainerOptionNavigation").Single();

            Tap(navigation.Find("NavigationOptions/ButtonRight"));
            Assert.Equal("Spanish", Localization.language);
            Assert.Equal(Localization.Get("K_Spanish"), navigation.Find("NavigationOptions/LabelLanguages").GetComponent<Text>().text);

            Tap(popup.Find("ContainerPrefabs/HeaderBase/Base/ButtonClose"));
            Transform confirm = SSHMenu.Instance.MapUI.Popup02.GetChild(0);
            Assert.Equal("English", Localization.language);
            Assert.Contains(Localization.Get("K_LanguageConfirm"), confirm.GetComponentsInChildren<Text>().Select(t => t.text));

            Tap(confirm.GetComponentsInChildren<Button>()[0].transform);
            Assert.Equal("Spanish", Localization.language);
            Assert.True(EngineLoop.RunUntil(() => SSHMenu.Instance != null && SSHMenu.Instance.MapUI != null && !SSHMenu.Instance.IsLoading(), 15f));

            Restart();
            BootToMapWithoutThePrivacyNotice();
            Assert.Equal("Spanish", Localization.language);
            Assert.Equal(Localization.Get("K_Settings"), OpenSettings().Find("ContainerPrefabs/HeaderBase/Base/LabelHeader").GetComponent<Text>().text);
        }

        // No keeps the language and stays on the map; the support button only logs its address.
        [Fact]
        public void LanguageChangeRefusedKeepsLanguageAndSupportOnlyLogsTheLink()
        {
            SeedServer();
            BootToMapWithoutThePrivacyNotice();
            Transform popup = OpenSettings();
            Transform navigation = Rows(popup, "ContainerOptionNavigation").Single();
            var logs = new List<string>();
            Application.LogCallback log = (text, stack, type) => logs.Add(text);
            Application.logMessageReceived += log;
            try
            {
                Button support = Rows(popup, "ContainerOptionButton").Single().Find("ButtonPrincipal").GetComponent<Button>();
                Tap(support.transform);
                Assert.Contains("OpenURL: https://discord.gg/exampleinvite", logs);
            }
            finally
            {
                Application.logMessageReceived -= log;
            }

            Tap(navigation.Find("NavigationOptions/ButtonLeft"));
            Assert.Equal("Brazilian", Localization.language);
            Tap(popup.Find("ContainerPrefabs/HeaderBase/Base/ButtonClose"));
            Transform confirm = SSHMenu.Instance.MapUI.Popup02.GetChild(0);
            Tap(confirm.GetComponentsInChildren<Button>()[1].transform);

            Assert.Equal("English", Localization.language);
            Assert.True(popup == null);
            Assert.Equal(0, SSHMenu.Instance.MapUI.Popup02.childCount);
            Assert.True(SceneManager.GetSceneByName(SSHeroValues.MAP_SCENE_NAME).isLoaded);
        }
    }
}
