/*
 * Static sound entry points for menus, the map and the tutorial, built on the SoundSystem,
 * TaggedSoundManager and NarratorVoice singletons. Most methods look up a clip by tag on a bus and
 * play it. Music runs as named sound events, so it can later be faded out by that name, and the
 * filter effect is switched through mixer snapshots. The scene's SSHSound component stores itself
 * in s_instance during Awake. That instance is needed by Subscribe, which adds it as a toggle
 * listener, and by tutorial voice 6, which runs a coroutine on it. Awake must therefore run before
 * either of those calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Telvano.TelvanoCore.Audio;
using Telvano.SoccerCORE.Audio;
using UnityEngine.Audio;
using Telvano;

public class SSHSound : MonoBehaviour
{
	/// <summary>
	/// Default volume for the UI effects that take an optional volume. Methods without that
	/// parameter call PlaySound without a volume and get SoundSystem's own default.
	/// </summary>
	private const float DEFAULT_UI_SFX = 0.75f;

    /// <summary>
    /// Holds the most recently awakened component. Subscribe and PlayTutorialVoice(6) dereference
    /// it.
    /// </summary>
    private static SSHSound s_instance;
	private static bool subscribed = false;

	/// <summary>
	/// Resetting the flag here lets the next Subscribe call wire the tab toggles to this new
	/// instance.
	/// </summary>
	private void Awake()
	{
		s_instance = this;
		subscribed = false;
	}

	/// <summary>
	/// Adds SoundButton to the Business, Map and Shop tab toggles once. The flag is set even when
	/// the canvas is null, so an early call is not retried until Awake runs again. A missing
	/// "TabsNavigation" or tab child throws.
	/// </summary>
	public static void Subscribe()
	{
		if(!subscribed){
			Canvas mainCanvas = SSHMenu.Instance.MapUI.MainNavigationCanvas;
			if(mainCanvas != null){
				Transform tabNavigation = mainCanvas.transform.Find("TabsNavigation").transform;
				tabNavigation.Find("BusinessTab").GetComponent<Toggle>().onValueChanged.AddListener(s_instance.SoundButton);
				tabNavigation.Find("MapTab").GetComponent<Toggle>().onValueChanged.AddListener(s_instance.SoundButton);
				tabNavigation.Find("ShopTab").GetComponent<Toggle>().onValueChanged.AddListener(s_instance.SoundButton);
			}
			subscribed = true;
		}
			
	}

	/// <summary>
	/// Fires on every change of the toggle, whether it turns on or off, and ignores the new state.
	/// </summary>
	public void SoundButton(bool isOn)
	{
		Button();
	}

	#region AUDIOMANAGER FUNCTIONS

    /// <summary>
    /// Stops the narrator's coroutines and the current voice line first, so lines never overlap.
    /// "Tutorial" is always a tag, and the index adds more tags. For example, index 3 searches
    /// {"Tutorial", "Pass", "Short"}. An index outside 1 to 6 picks a random clip tagged only
    /// "Tutorial".
    /// </summary>
    public static void PlayTutorialVoice(int index)
	{
        Singleton<NarratorVoice>.Instance.StopAllCoroutines();
		
		Singleton<SoundSystem>.Instance.StopMainAudioSource(SoundBus.Voice);
		AudioClip audioClip;

		List<string> tutorialTags = new List<string>();
		tutorialTags.Add("Tutorial");
        
		if(index == 1)
		{
			tutorialTags.Add("DrawLineToShot");
		}
		else if(index == 2)
		{
			tutorialTags.Add("Goal");
		}
		else if(index == 3)
		{
			tutorialTags.Add("Pass");
			tutorialTags.Add("Short");
		}
		else if(index == 4)
		{
			tutorialTags.Add("Assist");
		}
		else if(index == 5)
		{
			tutorialTags.Add("Pass");
			tutorialTags.Add("Effect");
		}
		else if(index == 6)
		{
			tutorialTags.Add("Energy");
			tutorialTags.Add("Fail");

			// Only index 6 switches the narrator to tutorial mode, and the coroutine switches it
			// back to match mode.
			Singleton<NarratorVoice>.Instance.ConfigureTutorialMode();
            s_instance.StartCoroutine(s_instance.WaitForTutorialVoice());
		}

		audioClip = TaggedSoundManager.Instance.GetRandomSoundByTags(SoundBus.Voice, tutorialTags.ToArray());
    	Singleton<SoundSystem>.Instance.PlaySound(SoundBus.Voice, audioClip);
    }

    public static void ConfigureTutorialNarrator()
    {
        Singleton<NarratorVoice>.Instance.ConfigureTutorialMode();

    }

	/// <summary>
	/// WaitForSeconds uses scaled time, so a time scale of zero holds the narrator in tutorial
	/// mode. Deactivating this GameObject or destroying this component stops the coroutine before
	/// the switch back.
	/// </summary>
	IEnumerator WaitForTutorialVoice()
    {
        yield return new WaitForSeconds(5f);
        Singleton<NarratorVoice>.Instance.ConfigureMatchMode();
    }

	/// <summary>
	/// The first clip passed is the one tagged "IntroMusicInit" and the second "IntroMusicLoop",
	/// whatever the variable names say. PlayMapMusic and StopMusic fade out the
	/// "SoundEvent_MusicIntro" name.
	/// </summary>
	public static void PlayIntroMusic()
	{
		AudioClip audioClipIntroLoop = TaggedSoundManager.Instance.GetSoundByTag(SoundBus.Music, "IntroMusicInit");
		AudioClip audioClipIntro = TaggedSoundManager.Instance.GetSoundByTag(SoundBus.Music, "IntroMusicLoop");
		float targetVolume = 1.0f;
		float volume = 1.0f;
		Singleton<SoundSystem>.Instance.SoundEvent_IntroLoop(SoundBus.Music, "SoundEvent_MusicIntro", audioClipIntroLoop, audioClipIntro, targetVolume, volume);
	}

	/// <summary>
	/// Fades out the intro event over one second before starting the map music at 0.834. With intro
	/// true, it plays the init clip and then the loop. Otherwise it fades in the loop clip alone.
	/// </summary>
	public static void PlayMapMusic(bool intro)
	{
		Singleton<SoundSystem>.Instance.StopEventFadeOut("SoundEvent_MusicIntro", 1f);

		AudioClip audioClipMapLoop = TaggedSoundManager.Instance.GetSoundByTag(SoundBus.Music, "MenuMusicInit");
		AudioClip audioClipMap = TaggedSoundManager.Instance.GetSoundByTag(SoundBus.Music, "MenuMusicLoop");
		float targetVolume = .834f;
		float volume = .834f; 
        if (intro)
        {
            Singleton<SoundSystem>.Instance.SoundEvent_IntroLoop(SoundBus.Music, "SoundEvent_MusicMap", audioClipMapLoop, audioClipMap, targetVolume, volume);
        }
        else
        {
            Singleton<SoundSystem>.Instance.SoundEvent_FadeIn(SoundBus.Music, "SoundEvent_MusicMap", audioClipMap,true, 1.0f, volume);
        }
    }

    /// <summary>
    /// Fades out both music events over a quarter second.
    /// </summary>
    public static void StopMusic()
    {
        Singleton<SoundSystem>.Instance.StopEventFadeOut("SoundEvent_MusicMap",0.25f);
		Singleton<SoundSystem>.Instance.StopEventFadeOut("SoundEvent_MusicIntro", 0.25f);
    }

	public static void Button(float volume = DEFAULT_UI_SFX)
	{
		AudioClip audioClip = TaggedSoundManager.Instance.GetSoundByTag(SoundBus.Sfx, "Button");
        Singleton<SoundSystem>.Instance.PlaySound(SoundBus.Sfx, audioClip,false, volume);
    }

	public static void ButtonLevel(float volume = DEFAULT_UI_SFX)
	{
		AudioClip audioClip = TaggedSoundManager.Instance.GetSoundByTag(SoundBus.Sfx, "ButtonLevel");
        Singleton<SoundSystem>.Instance.PlaySound(SoundBus.Sfx, audioClip, false, volume);
    }

	/// <summary>
	/// Passes no volume, so the clip plays at SoundSystem's default rather than 0.75.
	/// </summary>
	public static void ButtonBuy()
	{
		AudioClip audioClip = TaggedSoundManager.Instance.GetSoundByTag(SoundBus.Sfx, "ButtonBuy");
        Singleton<SoundSystem>.Instance.PlaySound(SoundBus.Sfx, audioClip);
    }

	/// <summary>
	/// Uses the "NoEnergy" tag, the same clip as NoEnergy.
	/// </summary>
	public static void NoCoins()
	{
		AudioClip audioClip = TaggedSoundManager.Instance.GetSoundByTag(SoundBus.Sfx, "NoEnergy");
        Singleton<SoundSystem>.Instance.PlaySound(SoundBus.Sfx, audioClip);
    }

	public static void Coin(float volume = DEFAULT_UI_SFX)
	{
		AudioClip audioClip = TaggedSoundManager.Instance.GetSoundByTag(SoundBus.Sfx, "Coin");
        Singleton<SoundSystem>.Instance.PlaySound(SoundBus.Sfx, audioClip, false, volume);
    }

	public static void CoinHud(float volume = DEFAULT_UI_SFX)
	{
		AudioClip audioClip = TaggedSoundManager.Instance.GetSoundByTag(SoundBus.Sfx, "CoinHud");
        Singleton<SoundSystem>.Instance.PlaySound(SoundBus.Sfx, audioClip, false, volume);
    }

	public static void LikesHud(float volume = DEFAULT_UI_SFX)
	{
		AudioClip audioClip = TaggedSoundManager.Instance.GetSoundByTag(SoundBus.Sfx, "LikesHud");
        Singleton<SoundSystem>.Instance.PlaySound(SoundBus.Sfx, audioClip, false, volume);
    }

	public static void StarHud(float volume = DEFAULT_UI_SFX)
	{
		AudioClip audioClip = TaggedSoundManager.Instance.GetSoundByTag(SoundBus.Sfx, "StarHud");
        Singleton<SoundSystem>.Instance.PlaySound(SoundBus.Sfx, audioClip, false, volume);
    }

    /// <summary>
    /// The mixer moves to the "LPF" snapshot over one second and stays there until SetDefault runs.
    /// </summary>
    public static void LaunchLevelScreen()
    {
        // LPF on the score
        AudioMixerSnapshot lpfSnapshot = Singleton<SoundSystem>.Instance.GetSnapshot("LPF");
        Singleton<SoundSystem>.Instance.PlaySnapshot(lpfSnapshot, 1f);

        AudioClip audioClip = TaggedSoundManager.Instance.GetSoundByTag(SoundBus.Sfx, "LaunchLevelScreen");
        Singleton<SoundSystem>.Instance.PlaySound(SoundBus.Sfx, audioClip);
    }

	/// <summary>
	/// Plays the same clip as LaunchLevelScreen but leaves the mixer snapshot unchanged.
	/// </summary>
	public static void DialogStinger()
	{
		AudioClip audioClip = TaggedSoundManager.Instance.GetSoundByTag(SoundBus.Sfx, "LaunchLevelScreen");
        Singleton<SoundSystem>.Instance.PlaySound(SoundBus.Sfx, audioClip);
    }
	

	/// <summary>
	/// This and the popup methods below all play the "ButtonLevel" clip. PlayerRankingPopup alone
	/// takes no volume.
	/// </summary>
	public static void PlayerProfilePopup(float volume = DEFAULT_UI_SFX)
	{
		AudioClip audioClip = TaggedSoundManager.Instance.GetSoundByTag(SoundBus.Sfx, "ButtonLevel");
        Singleton<SoundSystem>.Instance.PlaySound(SoundBus.Sfx, audioClip, false, volume);
    }

	public static void PlayerRankingPopup()
	{
		AudioClip audioClip = TaggedSoundManager.Instance.GetSoundByTag(SoundBus.Sfx, "ButtonLevel");
        Singleton<SoundSystem>.Instance.PlaySound(SoundBus.Sfx, audioClip);
    }

	public static void PopularityCollectPopup(float volume = DEFAULT_UI_SFX)
	{
		AudioClip audioClip = TaggedSoundManager.Instance.GetSoundByTag(SoundBus.Sfx, "ButtonLevel");
        Singleton<SoundSystem>.Instance.PlaySound(SoundBus.Sfx, audioClip, false, volume);
    }

	public static void PopularityLostPopup(float volume = DEFAULT_UI_SFX)
	{
		AudioClip audioClip = TaggedSoundManager.Instance.GetSoundByTag(SoundBus.Sfx, "ButtonLevel");
        Singleton<SoundSystem>.Instance.PlaySound(SoundBus.Sfx, audioClip, false, volume);
    }

	public static void RankUpPopup(float volume = DEFAULT_UI_SFX)
	{
		AudioClip audioClip = TaggedSoundManager.Instance.GetSoundByTag(SoundBus.Sfx, "ButtonLevel");
        Singleton<SoundSystem>.Instance.PlaySound(SoundBus.Sfx, audioClip, false, volume);
    }

	public static void PersonalizationShopPopUp(float volume = DEFAULT_UI_SFX)
	{
		AudioClip audioClip = TaggedSoundManager.Instance.GetSoundByTag(SoundBus.Sfx, "ButtonLevel");
        Singleton<SoundSystem>.Instance.PlaySound(SoundBus.Sfx, audioClip, false, volume);
    }

	public static void ConnectionLostCheckPopup(float volume = DEFAULT_UI_SFX)
	{
		AudioClip audioClip = TaggedSoundManager.Instance.GetSoundByTag(SoundBus.Sfx, "ButtonLevel");
        Singleton<SoundSystem>.Instance.PlaySound(SoundBus.Sfx, audioClip, false, volume);
    }

	public static void MediaActionsPopup(float volume = DEFAULT_UI_SFX)
	{
		AudioClip audioClip = TaggedSoundManager.Instance.GetSoundByTag(SoundBus.Sfx, "ButtonLevel");
        Singleton<SoundSystem>.Instance.PlaySound(SoundBus.Sfx, audioClip, false, volume);
    }

	public static void ShopPopup(float volume = DEFAULT_UI_SFX)
	{
		AudioClip audioClip = TaggedSoundManager.Instance.GetSoundByTag(SoundBus.Sfx, "ButtonLevel");
        Singleton<SoundSystem>.Instance.PlaySound(SoundBus.Sfx, audioClip, false, volume);
    }

	public static void EnergyUp()
	{
		AudioClip audioClip = TaggedSoundManager.Instance.GetSoundByTag(SoundBus.Sfx, "EnergyUp");
        Singleton<SoundSystem>.Instance.PlaySound(SoundBus.Sfx, audioClip);
    }
    
	public static void EnergyDown()
	{
		AudioClip audioClip = TaggedSoundManager.Instance.GetSoundByTag(SoundBus.Sfx, "EnergyDown");
        Singleton<SoundSystem>.Instance.PlaySound(SoundBus.Sfx, audioClip);
    }

	public static void NoEnergy()
	{
		AudioClip audioClip = TaggedSoundManager.Instance.GetSoundByTag(SoundBus.Sfx, "NoEnergy");
        Singleton<SoundSystem>.Instance.PlaySound(SoundBus.Sfx, audioClip);
    }
	
	/// <summary>
	/// Star counts 1 to 3 each have a clip; any other value, such as 0, plays nothing.
	/// </summary>
	public static void LevelEndStar(int star)
	{
		if ( star == 1)
		{
			AudioClip audioClip = TaggedSoundManager.Instance.GetSoundByTag(SoundBus.Sfx, "StarsScreen1");
			Singleton<SoundSystem>.Instance.PlaySound(SoundBus.Sfx, audioClip);
		}
		else if ( star == 2)
		{
			AudioClip audioClip = TaggedSoundManager.Instance.GetSoundByTag(SoundBus.Sfx, "StarsScreen2");
			Singleton<SoundSystem>.Instance.PlaySound(SoundBus.Sfx, audioClip);
		}
		else if ( star == 3)
		{
			AudioClip audioClip = TaggedSoundManager.Instance.GetSoundByTag(SoundBus.Sfx, "StarsScreen3");
			Singleton<SoundSystem>.Instance.PlaySound(SoundBus.Sfx, audioClip);
		}

	}
	
	public static void Timer()
	{
		AudioClip audioClip = TaggedSoundManager.Instance.GetSoundByTag(SoundBus.Sfx, "Timer");
        Singleton<SoundSystem>.Instance.PlaySound(SoundBus.Sfx, audioClip);
    }
	
	/// <summary>
	/// Plays at full volume and passes the delay on to PlaySound.
	/// </summary>
	public static void SwipeSFX(float delay = 0)
	{
		AudioClip audioClip = TaggedSoundManager.Instance.GetSoundByTag(SoundBus.Sfx, "MatchStartScoreBoard");
		Singleton<SoundSystem>.Instance.PlaySound(SoundBus.Sfx, audioClip, false, 1f, delay);
	}

	/// <summary>
	/// Moves to the "LPF" snapshot over half a second; SetDefault moves back to "Default" at the
	/// same speed.
	/// </summary>
	public static void SetLPF()
	{
		AudioMixerSnapshot lpfSnapshot = Singleton<SoundSystem>.Instance.GetSnapshot("LPF");
        Singleton<SoundSystem>.Instance.PlaySnapshot(lpfSnapshot, 0.5f);
	}

	public static void SetDefault()
	{
		AudioMixerSnapshot defaultSnapshot = Singleton<SoundSystem>.Instance.GetSnapshot("Default");
        Singleton<SoundSystem>.Instance.PlaySnapshot(defaultSnapshot, 0.5f);
	}

	/// <summary>
	/// Forwards the volume to SoundSystem's effects volume; nothing here stores it.
	/// </summary>
	public static void SetFXVolume(float volume)
	{
		Singleton<SoundSystem>.Instance.SetSoundVolume(volume);
	}

	public static void SetMusicVolume(float volume)
	{
		Singleton<SoundSystem>.Instance.SetMusicVolume(volume);
	}

	#endregion
}
