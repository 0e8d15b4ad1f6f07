using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Telvano.SS.Ball;
using Telvano.SS.CameraSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// Each test starts the player afresh: no scenes, no objects, a new empty save folder.
    public abstract class EngineTest : IDisposable
    {
        protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", SaveFolder);
            EngineLoop.Reset();
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            if (Directory.Exists(SaveFolder))
                Directory.Delete(SaveFolder, true);
        }

        // The server stand-in's file: the title data the boot checks with moreTitleData's entries, the wallet a new player gets,
        // and the catalog and accounts a test adds (JSON members, e.g. "\"Accounts\":[...]").
        protected void SeedServer(int coins = 120, int likes = 35, int energy = 16, string moreTitleData = "", string catalogAndAccounts = "")
        {
            Directory.CreateDirectory(SaveFolder);
            File.WriteAllText(Path.Combine(SaveFolder, "PlayFabStandIn.json"),
                "{\"TitleData\":{\"IOS_VERSION\":\"1.0.0\",\"ANDROID_VERSION\":\"1.0.0\"" + (moreTitleData == "" ? "" : "," + moreTitleData) + "}," +
                "\"VirtualCurrencyDefaults\":" + Wallet(coins, likes, energy) + (catalogAndAccounts == "" ? "" : "," + catalogAndAccounts) + "}");
        }

        protected static string Wallet(int coins, int likes, int energy)
        {
            return "{\"CO\":" + coins + ",\"PO\":" + likes + ",\"EN\":" + energy + "}";
        }

        // The game from its first scene to the map screen, settled.
        protected static void BootToMap()
        {
            SceneManager.LoadScene(SSHeroValues.GLOBAL_SCENE_NAME);
            EngineLoop.Frame();
            Assert.True(EngineLoop.RunUntil(() => SSHMenu.Instance.MapUI != null && !SSHMenu.Instance.IsLoading(), 15f));
            EngineLoop.Run(0.5f);
        }

        // Quit and start the player again: every object goes, the event bus is emptied, the save stays on disk.
        protected virtual void Restart()
        {
            EngineLoop.Quit();
            foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).ToArray())
                UnityEngine.Object.DestroyImmediate(root.gameObject);
            EngineLoop.Reset();
            ClearEventListeners();
        }

        // The event bus is static: drop the listeners left by objects of an earlier run of the player.
        protected static void ClearEventListeners()
        {
            foreach (SCEvents.SCEventTypes type in Enum.GetValues(typeof(SCEvents.SCEventTypes)))
            {
                SCEvents.Subscribe(type, () => { });
                SCEvents.ClearEvent(type);
            }
        }

        // A tap on a button (pressed, so that what its click throws fails the test) or a toggle (clicked), then a few frames.
        protected static void Tap(Component target)
        {
            Button button = target.GetComponent<Button>();
            if (button != null)
                button.Press();
            else
                Assert.True(ExecuteEvents.Execute(target.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler));
            EngineLoop.Run(0.2f);
        }

        // The shooter's Shoot state reaches its ControlEvent: time stops and the ball waits for the swipe.
        protected static bool WaitingForSwipe()
        {
            return BallController.Instance != null && Time.timeScale == 0f && SSCamera.Instance.CurrentMode == CameraMode.INTERACTION;
        }

        // As the player does, seen by the match camera unless another is given: press on the ball, drag in steps, release.
        protected static void Swipe(Vector3 worldFrom, Vector3 worldTo, Camera camera = null)
        {
            camera = camera ?? SSCamera.Instance.Camera;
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

        // A file of the tests' Data folder.
        protected static string Data(string name, [CallerFilePath] string source = "")
        {
            return File.ReadAllText(Path.Combine(Path.GetDirectoryName(source), "Data", name));
        }
    }
}
