using System.IO;
using System.Linq;
using Telvano.TelvanoCore.Audio;
using Telvano.SS.CameraSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class TmpMatchDebug : EngineTest
    {
        readonly ITestOutputHelper o;
        public TmpMatchDebug(ITestOutputHelper o) { this.o = o; Application.logMessageReceived += (c, s, t) => { if (t == LogType.Exception || t == LogType.Error) o.WriteLine("ERR " + c + " " + string.Join(" | ", s.Split((char)10).Take(4))); }; }
        [Fact]
        public void Dbg()
        {
            foreach (SCEvents.SCEventTypes type in System.Enum.GetValues(typeof(SCEvents.SCEventTypes))) { SCEvents.Subscribe(type, () => { }); SCEvents.ClearEvent(type); }
            Directory.CreateDirectory(SaveFolder);
            File.WriteAllText(Path.Combine(SaveFolder, "PlayFabStandIn.json"), "{\"TitleData\":{\"IOS_VERSION\":\"1.0.0\",\"ANDROID_VERSION\":\"1.0.0\"},\"VirtualCurrencyDefaults\":{\"CO\":120,\"PO\":35,\"EN\":16}}");
            SceneManager.LoadScene(SSHeroValues.GLOBAL_SCENE_NAME);
            EngineLoop.Frame();
            EngineLoop.RunUntil(() => SSHMenu.Instance.MapUI != null && !SSHMenu.Instance.IsLoading(), 15f);
            o.WriteLine("map at " + Time.unscaledTime);
            foreach (SCEvents.SCEventTypes type in System.Enum.GetValues(typeof(SCEvents.SCEventTypes))) { var tt = type; SCEvents.Subscribe(type, () => o.WriteLine("EVT " + tt + " t=" + Time.unscaledTime + " ts=" + Time.timeScale)); }
            SSHMenu.Instance.LaunchLevel(1);
            for (int i = 0; i < 24; i++)
            {
                EngineLoop.Run(i < 12 ? 0.17f : 0.5f);
                var ui = Object.FindObjectOfType<MatchUI>();
                string score = ui == null ? "-" : ui.transform.Find("UI/MatchUI/ScoreMatch/BaseScore/LabelText").GetComponent<Text>().text;
                string min = ui == null ? "-" : ui.transform.Find("UI/MatchUI/ScoreMatch/TimerContainer/LabelText").GetComponent<Text>().text;
                var voice = SoundSystem.Instance.transform.Find("Voice").GetComponent<AudioSource>();
                o.WriteLine("t=" + Time.unscaledTime + " score=" + score + " min=" + min + " cam=" + (SSCamera.Instance == null ? "-" : SSCamera.Instance.CurrentMode.ToString()) + " ts=" + Time.timeScale + " pause=" + (ui == null ? "-" : ui.transform.Find("UI/MatchUI/ButtonPauseContainer").gameObject.activeSelf.ToString() + ui.transform.Find("UI/MatchUI").gameObject.activeSelf + ui.transform.Find("UI").gameObject.activeSelf + ui.gameObject.activeInHierarchy + " autoplay=" + SequenceMNG.Instance.Autoplay));
            }
            Assert.True(false);
        }
    }
}
