using System.Linq;
using Telvano.TelvanoCore.Audio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class SoundTests : EngineTest
    {
        static void Boot()
        {
            SceneManager.LoadScene(SSHeroValues.GLOBAL_SCENE_NAME);
            EngineLoop.Frame();
        }

        static AudioSource[] Bus(SoundBus bus)
        {
            return SoundSystem.Instance.transform.Find(bus.ToString()).GetComponents<AudioSource>();
        }

        static AudioSource Source(SoundBus bus, string clip)
        {
            return Bus(bus).FirstOrDefault(s => s.isPlaying && s.clip.name == clip);
        }

        // A tab of the map's navigation plays the button sound through the facade: the clip tagged Button, on the main effects source, at the UI volume.
        [Fact]
        public void MapTabPlaysTheButtonSoundOnTheEffectsBus()
        {
            Boot();
            WaitForMap();

            Transform tab = SSHMenu.Instance.MapUI.MainNavigationCanvas.transform.Find("TabsNavigation/BusinessTab");
            ExecuteEvents.Execute(tab.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);

            AudioSource sfx = Bus(SoundBus.Sfx)[0];
            Assert.Equal("Sfx_Button", sfx.clip.name);
            Assert.Equal(0.75f, sfx.volume);
            Assert.True(sfx.isPlaying);
        }

        static void WaitForMap()
        {
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetSceneByName(SSHeroValues.MAP_SCENE_NAME).isLoaded, 30f));
        }

        // The boot plays the title intro then its loop; the map fades the title music out and plays its own intro and loop.
        [Fact]
        public void TitleMusicGivesWayToTheMapMusic()
        {
            Boot();
            AudioSource intro = Source(SoundBus.Music, "Music_IntroMusicInit");
            Assert.Equal(1f, intro.volume);

            WaitForMap();
            EngineLoop.Run(0.5f);
            AudioSource title = Source(SoundBus.Music, "Music_IntroMusicLoop");
            Assert.True(title.loop);
            Assert.InRange(title.volume, 0.01f, 0.99f);

            EngineLoop.Run(0.6f);
            Assert.False(intro.isPlaying);
            Assert.False(title.isPlaying);
            Assert.Equal(0f, title.volume);
            AudioSource map = Source(SoundBus.Music, "Music_MenuMusicLoop");
            Assert.True(map.loop);
            Assert.Equal(1f, map.volume);
        }

        // Play stops the map music with a short fade; back from the match its loop fades in again up to its volume.
        [Fact]
        public void MapMusicFadesOutForAMatchAndBackIn()
        {
            Boot();
            WaitForMap();
            EngineLoop.Run(0.5f);
            AudioSource map = Source(SoundBus.Music, "Music_MenuMusicLoop");

            SSHSound.StopMusic();
            EngineLoop.Run(0.1f);
            Assert.InRange(map.volume, 0.01f, 0.99f);
            EngineLoop.Run(0.2f);
            Assert.False(map.isPlaying);
            Assert.Equal(0f, map.volume);

            SSHSound.PlayMapMusic(false);
            EngineLoop.Run(0.5f);
            AudioSource back = Source(SoundBus.Music, "Music_MenuMusicLoop");
            Assert.True(back.loop);
            Assert.InRange(back.volume, 0.2f, 0.8f);
            EngineLoop.Run(0.7f);
            Assert.InRange(back.volume, 0.8f, 0.834f);
        }

        // In a loaded match the swiped goal makes the narrator pick a clip tagged Goal, with none of the tags its filters
        // exclude (the other results, the tutorial), and play it on the voice bus at full volume.
        [Fact]
        public void GoalMakesTheNarratorPlayAGoalClipOnTheVoiceBus()
        {
            ClearEventListeners();
            SeedServer();
            MatchPresentationTests.PlayLevel(0);
            AudioSource voice = Bus(SoundBus.Voice)[0];

            MatchPresentationTests.ShootIntoGoal();
            Assert.True(EngineLoop.RunUntil(() => voice.clip.name.StartsWith("Voice_Goal"), 3f));

            Assert.Contains(voice.clip.name, new[] { "Voice_Goal", "Voice_Goal_Victory" });
            Assert.True(voice.isPlaying);
            Assert.Equal(1f, voice.volume);
        }

        // The full-time call follows the result: after the winning goal ends the level, the narrator calls a victory.
        [Fact]
        public void FullTimeCallFollowsTheResult()
        {
            ClearEventListeners();
            SeedServer();
            MatchPresentationTests.PlayLevel(0);
            AudioSource voice = Bus(SoundBus.Voice)[0];

            MatchPresentationTests.ShootIntoGoal();

            Assert.True(EngineLoop.RunUntil(() => voice.clip.name.StartsWith("Voice_MatchEnd"), 15f));
            Assert.Equal("Voice_MatchEnd_Victory", voice.clip.name);
        }
    }
}
