using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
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

        // What the player logged, from the test's start and across restarts.
        protected readonly List<string> LogMessages = new List<string>();

        protected EngineTest()
        {
            Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", SaveFolder);
            EngineLoop.Reset();
            Application.logMessageReceived += OnLog;
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            EngineLoop.Reset();
            if (Directory.Exists(SaveFolder))
                Directory.Delete(SaveFolder, true);
        }

        // The server stand-in's file: the title's settings (PlayFabTitle.json) with moreTitleData's entries, the wallet a new player gets,
        // and the accounts (or catalog) a test puts in (JSON members, e.g. "\"Accounts\":[...]").
        protected void SeedServer(int coins = 120, int likes = 35, int energy = 16, string moreTitleData = "", string catalogAndAccounts = "")
        {
            JsonObject title = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PlayFabTitle.json"))).AsObject();
            foreach (var entry in JsonNode.Parse("{" + moreTitleData + "}").AsObject().ToList())
                title["TitleData"][entry.Key] = entry.Value.DeepClone();
            foreach (var member in JsonNode.Parse("{\"VirtualCurrencyDefaults\":" + Wallet(coins, likes, energy) + (catalogAndAccounts == "" ? "" : "," + catalogAndAccounts) + "}").AsObject().ToList())
                title[member.Key] = member.Value.DeepClone();
            Directory.CreateDirectory(SaveFolder);
            File.WriteAllText(Path.Combine(SaveFolder, "PlayFabStandIn.json"), title.ToJsonString());
        }

        protected static string Wallet(int coins, int likes, int energy)
        {
            return "{\"CO\":" + coins + ",\"PO\":" + likes + ",\"EN\":" + energy + "}";
        }

        // The server's account of this device's player, as SeedServer's accounts: its wallet and more of its JSON members (e.g. "\"Statistics\":{...}").
        protected static string DeviceAccount(int coins, int likes, int energy, string members = "")
        {
            return "\"Accounts\":[{\"PlayFabId\":\"DEVICEPLAYER\",\"AndroidDeviceId\":\"" + SystemInfo.deviceUniqueIdentifier + "\",\"VirtualCurrency\":"
                + Wallet(coins, likes, energy) + (members == "" ? "" : "," + members) + "}]";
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
            // A new player process: statics start afresh, so the log is listened to again.
            Application.logMessageReceived -= OnLog;
            Application.logMessageReceived += OnLog;
        }

        void OnLog(string condition, string stack, LogType type)
        {
            LogMessages.Add(condition);
        }

        // A player with a name and the levels up to lastCleared cleared (none for -1), back on the map after a restart.
        protected void BootWithLevelsCleared(int lastCleared)
        {
            BootToMap();
            SSHProgressData.Instance.SetInitialPlayfabData("Alex");
            for (int level = 0; level <= lastCleared; level++)
                SSHProgressData.Instance.SetLevelCleared(level);
            Restart();
            BootToMap();
        }

        // What a level end does for the map: the level is cleared (its map events queued), then the map works through them.
        protected static void ClearOnTheMap(int level)
        {
            SSHProgressData.Instance.SetLevelCleared(level);
            SSHMenu.Instance.MapUI.PostMatch();
            EngineLoop.Run(1f);
        }

        // The map's button of a level.
        protected static Transform MapLevelButton(int level)
        {
            return UnityEngine.Object.FindObjectsOfType<LevelButtonGUI>().First(b => b.GetComponentInChildren<Text>().text == (level + 1).ToString()).transform;
        }

        // The stars the map shows on a level's button: * filled, . empty.
        protected static string MapLevelStars(int level)
        {
            Transform button = MapLevelButton(level);
            return string.Concat(new[] { "StarLeft", "StarMiddle", "StarRight" }.Select(s => button.Find("Level/ContainerStars/" + s + "/StarFill").gameObject.activeSelf ? "*" : "."));
        }

        // Taps the map's button of a level and, once its dialogue has run, Play.
        protected static void TapLevelThenPlay(int level)
        {
            MapLevelButton(level).GetComponent<Button>().Press();

            Transform popup = UnityEngine.Object.FindObjectOfType<LaunchLevelGUI>().transform;
            GameObject play = popup.Find("ContainerButtons/ButtonContainer/ButtonPrincipalStore").gameObject;
            Assert.True(EngineLoop.RunUntil(() => play.activeInHierarchy, 10f));
            play.GetComponent<Button>().Press();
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
        // On the match camera a person first looks at the screen a moment, and swipes only within it.
        protected static void Swipe(Vector3 worldFrom, Vector3 worldTo, Camera camera = null)
        {
            bool match = camera == null;
            camera = camera ?? SSCamera.Instance.Camera;
            if (match)
                EngineLoop.Run(1f);
            Vector3 from = camera.WorldToScreenPoint(worldFrom);
            Vector3 to = camera.WorldToScreenPoint(worldTo);
            Assert.True(!match || OnScreen(from) && OnScreen(to), "a swipe off the screen: " + from + " -> " + to);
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

        static bool OnScreen(Vector3 p)
        {
            return p.z > 0f && p.x >= 0f && p.x <= Screen.width && p.y >= 0f && p.y <= Screen.height;
        }

        // Waits for the shot's swipe, then swipes the ball towards the target.
        protected static void ShootAt(Vector3 target)
        {
            Assert.True(EngineLoop.RunUntil(WaitingForSwipe, 30f));
            Swipe(BallController.Instance.CurrentBallPosition(), target);
        }

        // A file of the tests' Data folder.
        protected static string Data(string name, [CallerFilePath] string source = "")
        {
            return File.ReadAllText(Path.Combine(Path.GetDirectoryName(source), "Data", name));
        }
    }
}
