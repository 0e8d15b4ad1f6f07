using System.IO;
using System.Linq;
using Telvano.SS.Ball;
using Telvano.SS.CameraSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The player's part shared by the tests that play a level from the map: boot, restart, level button and Play, swipe.
    static class LevelPlay
    {
        // The event bus is static: drop the listeners left by objects of an earlier run of the player.
        public static void ClearEventListeners()
        {
            foreach (SCEvents.SCEventTypes type in System.Enum.GetValues(typeof(SCEvents.SCEventTypes)))
            {
                SCEvents.Subscribe(type, () => { });
                SCEvents.ClearEvent(type);
            }
        }

        // The title data the boot checks and the wallet every new player gets.
        public static void SeedServer(string saveFolder, int energy, int coins = 120)
        {
            Directory.CreateDirectory(saveFolder);
            File.WriteAllText(Path.Combine(saveFolder, "PlayFabStandIn.json"),
                "{\"TitleData\":{\"IOS_VERSION\":\"1.0.0\",\"ANDROID_VERSION\":\"1.0.0\"},\"VirtualCurrencyDefaults\":{\"CO\":" + coins + ",\"PO\":35,\"EN\":" + energy + "}}");
        }

        public static void BootToMap()
        {
            SceneManager.LoadScene(SSHeroValues.GLOBAL_SCENE_NAME);
            EngineLoop.Frame();
            Assert.True(EngineLoop.RunUntil(() => SSHMenu.Instance.MapUI != null && !SSHMenu.Instance.IsLoading(), 15f));
        }

        // Quit and start the player again: every object goes, the save stays.
        public static void Restart()
        {
            EngineLoop.Quit();
            foreach (Transform root in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).ToArray())
                Object.DestroyImmediate(root.gameObject);
            EngineLoop.Reset();
            ClearEventListeners();
        }

        // A player with a name and the levels up to lastCleared cleared (none for -1), back on the map after a restart.
        public static void BootWithLevelsCleared(int lastCleared)
        {
            BootToMap();
            SSHProgressData.Instance.SetInitialPlayfabData("Alex");
            for (int level = 0; level <= lastCleared; level++)
                SSHProgressData.Instance.SetLevelCleared(level);
            Restart();
            BootToMap();
        }

        // Taps the map's button of a level and, once its dialogue has run, Play.
        public static void TapLevelThenPlay(int level)
        {
            Button levelButton = Object.FindObjectsOfType<LevelButtonGUI>()
                .Select(b => b.GetComponent<Button>())
                .First(b => b.GetComponentInChildren<Text>().text == (level + 1).ToString());
            levelButton.Press();

            Transform popup = Object.FindObjectOfType<LaunchLevelGUI>().transform;
            GameObject play = popup.Find("ContainerButtons/ButtonContainer/ButtonPrincipalStore").gameObject;
            Assert.True(EngineLoop.RunUntil(() => play.activeInHierarchy, 10f));
            play.GetComponent<Button>().Press();
        }

        // The shooter's Shoot state reaches its ControlEvent: time stops and the ball waits for the swipe.
        public static bool WaitingForSwipe()
        {
            return BallController.Instance != null && Time.timeScale == 0f && SSCamera.Instance.CurrentMode == CameraMode.INTERACTION;
        }

        // As the player does: press on the ball, drag in steps, release.
        public static void Swipe(Vector3 worldFrom, Vector3 worldTo)
        {
            Camera camera = SSCamera.Instance.Camera;
            Vector3 from = camera.WorldToScreenPoint(worldFrom);
            Vector3 to = camera.WorldToScreenPoint(worldTo);
            Input.SetMouse(from, true);
            EngineLoop.Frame();
            for (int i = 1; i <= 10; i++)
            {
                Input.SetMouse(Vector3.Lerp(from, to, i / 10f), true);
                EngineLoop.Frame();
            }
            Input.SetMouse(to, false);
            EngineLoop.Frame();
        }
    }
}
