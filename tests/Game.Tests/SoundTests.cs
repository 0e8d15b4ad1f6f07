using System.Linq;
using Telvano.TelvanoCore.Audio;
using UnityEngine;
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

        static float MixerVolume(SoundBus bus)
        {
            SoundSystem.Instance.Mixer.GetFloat(bus + "Volume", out float value);
            return value;
        }

        // J11: the settings' volumes reach the buses: Options clamps them to 0..1 and the mixer's bus volumes follow in decibels.
        [Fact]
        public void SettingsVolumesReachTheBuses()
        {
            Boot();

            Options.SetFXVolume(0.5f);
            Options.SetMusicVolume(3f);

            Assert.Equal(-6.02f, MixerVolume(SoundBus.Sfx), 2);
            Assert.Equal(-6.02f, MixerVolume(SoundBus.Voice), 2);
            Assert.Equal(0f, MixerVolume(SoundBus.Music), 3);

            Options.SetFXVolume(-1f);
            Assert.Equal(-80f, MixerVolume(SoundBus.Sfx));
        }

        // A UI sound goes through the facade: the clip tagged for it plays on the main effects source at the facade's volume.
        [Fact]
        public void FacadeSoundPlaysTheTaggedClipOnTheEffectsBus()
        {
            Boot();

            SSHSound.Button();
            AudioSource sfx = Bus(SoundBus.Sfx)[0];
            Assert.Equal("Sfx_Button", sfx.clip.name);
            Assert.Equal(0.75f, sfx.volume);
            Assert.True(sfx.isPlaying);

            SSHSound.LevelEndStar(3);
            Assert.Equal("Sfx_StarsScreen3", sfx.clip.name);
            Assert.Equal(1f, sfx.volume);
        }

        static void BootToMap()
        {
            Boot();
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetSceneByName(SSHeroValues.MAP_SCENE_NAME).isLoaded, 30f));
        }

        // The boot plays the title intro then its loop; the map fades the title music out and plays its own intro and loop.
        [Fact]
        public void TitleMusicGivesWayToTheMapMusic()
        {
            Boot();
            AudioSource intro = Source(SoundBus.Music, "Music_IntroMusicInit");
            Assert.Equal(1f, intro.volume);

            BootToMap();
            EngineLoop.Run(0.5f);
            AudioSource title = Source(SoundBus.Music, "Music_IntroMusicLoop");
            Assert.True(title.loop);
            Assert.InRange(title.volume, 0.01f, 0.99f);
            Assert.False(intro.isPlaying);

            EngineLoop.Run(0.6f);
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
            BootToMap();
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
    }
}
