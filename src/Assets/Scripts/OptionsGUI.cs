/*
 * Builds a settings popup at runtime. A static spawner instantiates the settings prefab and
 * attaches this component, and its Start fills in the header and adds rows for language, effects
 * volume, music volume and support under ContainerPrefabs. The language arrows step through
 * Options and refresh the label and the flag sprite. The language active when the popup was built
 * is remembered, and the close button compares against it. If it is unchanged, the popup saves and
 * closes; otherwise it asks for confirmation before switching language and returning to the title
 * screen.
 */
using UnityEngine.UI;
using UnityEngine;

public class OptionsGUI : MonoBehaviour
{
	private Transform m_optionsTransform;
	private Slider m_FXVolumeSlider;
	private Slider m_musicVolumeSlider;
	private Text m_languageButtonText;
	/// <summary>
	/// Language captured when the popup is built; the close handler compares against it to detect a
	/// change made while the popup was open.
	/// </summary>
	private string m_previousLanguage;

	void Start()
	{
		SetupPopup();
	}

	/// <summary>
	/// Instantiates the settings prefab under parent and adds this component; the rows are created
	/// in Start, so they appear only once Unity runs Start on the new object.
	/// </summary>
	public static void SpawnOptionsPopup(Transform parent)
	{
		GameObject inst = GameObject.Instantiate(AssetReferences.Instance.SettingsScreen, parent);
		OptionsGUI opt = inst.AddComponent<OptionsGUI>();
	}

	private void SetupPopup()
	{
		m_previousLanguage = Localization.language;
		//Header:
		Button closeButton = transform.Find("ContainerPrefabs/HeaderBase/Base/ButtonClose").GetComponent<Button>();
		// Drops listeners added at runtime to the prefab's close button, so the handler below is
		// the only runtime one attached.
		closeButton.onClick.RemoveAllListeners();
		closeButton.onClick.AddListener(() => {
			if(Localization.language == m_previousLanguage)
			{
				SSHProgressData.Instance.PlayfabSaveData();
				GameObject.Destroy(gameObject);
			}
			else
			{
				// Restores the previous language before asking, so the confirmation text and, on
				// refusal, the game keep the old language; the new one is applied only in the yes
				// callback.
				string newLanguage = Localization.language;
				Localization.language = m_previousLanguage;
				var popupTransform = MatchUI.Popup02;
				// The confirmation is parented to the match UI popup while the MatchArt scene is
				// loaded, and to the map UI's popup otherwise.
				if (!UnityEngine.SceneManagement.SceneManager.GetSceneByName("MatchArt").isLoaded)
				{
					popupTransform = SSHMenu.Instance.MapUI.Popup02;
				}
				PopupLauncher.YesNoPopup(popupTransform, Localization.Get("K_LanguageConfirm"), ()=> { 
					// Accepting applies the new language, broadcasts OnLocalize so listeners
					// refresh their text, returns to the title screen, then saves and closes.
					Localization.language = newLanguage;
					SSHeroEvents.Notify(SSHeroEvents.SSHEventTypes.OnLocalize);
					SSHMenu.Instance.GoToTitleScreen();
					SSHProgressData.Instance.PlayfabSaveData();
					GameObject.Destroy(gameObject);
				}, ()=> {
					SSHProgressData.Instance.PlayfabSaveData();
					GameObject.Destroy(gameObject);
				});
			}
		});

		transform.Find("ContainerPrefabs/HeaderBase/Base/LabelHeader").GetComponent<Text>().text = Localization.Get("K_Settings");


		//Language options:
		GameObject navigationOption = GameObject.Instantiate(AssetReferences.Instance.ContainerOptionNavigation, transform.Find("ContainerPrefabs"));
		m_languageButtonText = navigationOption.transform.Find("NavigationOptions/LabelLanguages").GetComponent<Text>();
		Button leftLanguagesButton = navigationOption.transform.Find("NavigationOptions/ButtonLeft").GetComponent<Button>();
		Button rightLanguagesButton = navigationOption.transform.Find("NavigationOptions/ButtonRight").GetComponent<Button>();
		Image imageFlags = navigationOption.transform.Find("NavigationOptions/ContainerFlags").GetComponent<Image>();

		navigationOption.transform.Find("LabelTitle").GetComponent<Text>().text = Localization.Get("K_Language");
		navigationOption.transform.Find("LabelSubtitle").GetComponent<Text>().text = Localization.Get("K_LanguageDescription");
		leftLanguagesButton.onClick.AddListener(()=> 
		{
			Options.SetPreviousLanguage();
			// The label key is "K_" plus the language name; for example, "French" gives
			// "K_French".
			m_languageButtonText.text = Localization.Get("K_" + Options.GetLanguage());
			imageFlags.sprite = GetFlagSpriteFromLanguageName(Options.GetLanguage());
		});
		rightLanguagesButton.onClick.AddListener(()=> 
		{
			Options.SetNextLanguage();
			m_languageButtonText.text = Localization.Get("K_" + Options.GetLanguage());
			imageFlags.sprite = GetFlagSpriteFromLanguageName(Options.GetLanguage());
		});
		// Initial label and flag show the current language before any arrow is pressed.
		m_languageButtonText.text = Localization.Get("K_" + Options.GetLanguage());
		imageFlags.sprite = GetFlagSpriteFromLanguageName(Options.GetLanguage());

		//FX volume:
		Transform container = GameObject.Instantiate(AssetReferences.Instance.ContainerOptionToggle, transform.Find("ContainerPrefabs")).transform;
		container.Find("LabelTitle").GetComponent<Text>().text = Localization.Get("K_ToggleFXTitle");
		container.Find("LabelSubtitle").GetComponent<Text>().text = Localization.Get("K_ToggleFXSubtitle");
		container.Find("Slider").GetComponent<Slider>().onValueChanged.AddListener((float value)=>
		{
			Options.SetFXVolume(value);
		});
		// Set after the listener is attached, so if the stored value differs from the prefab's
		// default the slider's change event fires and writes the same value back through
		// Options.SetFXVolume.
		container.Find("Slider").GetComponent<Slider>().value = Options.GetFXVolume();


		//Music volume:
		container = GameObject.Instantiate(AssetReferences.Instance.ContainerOptionToggle, transform.Find("ContainerPrefabs")).transform;
		container.Find("LabelTitle").GetComponent<Text>().text = Localization.Get("K_ToggleMusicTitle");
		container.Find("LabelSubtitle").GetComponent<Text>().text = Localization.Get("K_ToggleMusicSubtitle");
		container.Find("Slider").GetComponent<Slider>().onValueChanged.AddListener((float value)=> 
		{
			Options.SetMusicVolume(value);
		});
		// Same order as the effects slider: listener first, then the stored music volume.
		container.Find("Slider").GetComponent<Slider>().value = Options.GetMusicVolume();




		//Option support:
		container = GameObject.Instantiate(AssetReferences.Instance.ContainerOptionButton, transform.Find("ContainerPrefabs")).transform;
		container.Find("LabelTitle").GetComponent<Text>().text = Localization.Get("K_Support");
		container.Find("LabelSubtitle").GetComponent<Text>().text = Localization.Get("K_SupportInfo");
		container.Find("Icon").GetComponent<Image>().sprite = AssetReferences.Instance.IconSupport;
		Button supportButton = container.Find("ButtonPrincipal").GetComponent<Button>();
		supportButton.onClick.AddListener(()=> 
		{
			Application.OpenURL("https://discord.gg/exampleinvite");
		});
		supportButton.transform.Find("OnlyText").gameObject.SetActive(true);
		supportButton.transform.Find("OnlyText/Label_Text").GetComponent<Text>().text = "Discord";

	}

	public void Show()
	{
		m_optionsTransform.gameObject.SetActive(true);
		m_FXVolumeSlider.value = Options.GetFXVolume();
		m_musicVolumeSlider.value = Options.GetMusicVolume();
		m_languageButtonText.text = Options.GetLanguage();
	}

	public void Hide()
	{
		m_optionsTransform.gameObject.SetActive(false);
	}

	/// <summary>
	/// Maps a language name to a flag sprite by loading, as a Resources path, the string form of
	/// the nation data for the matching country; any name other than the six listed, including
	/// null, returns null.
	/// </summary>
	public Sprite GetFlagSpriteFromLanguageName(string language)
	{
		if(language == "Spanish")
		{
			// Concatenating with string.Empty turns the nation data into a string for
			// Resources.Load.
			return Resources.Load<Sprite>(string.Empty + NationsData.GetNationData("Spain"));
		}
		else if(language == "English")
		{
			return Resources.Load<Sprite>(string.Empty + NationsData.GetNationData("England"));
		}
		else if (language == "French")
		{
			return Resources.Load<Sprite>(string.Empty + NationsData.GetNationData("France"));
		}
		else if (language == "German")
		{
			return Resources.Load<Sprite>(string.Empty + NationsData.GetNationData("Germany"));
		}
		else if (language == "Italian")
		{
			return Resources.Load<Sprite>(string.Empty + NationsData.GetNationData("Italy"));
		}
		else if (language == "Brazilian")
		{
			return Resources.Load<Sprite>(string.Empty + NationsData.GetNationData("Brazil"));
		}
		else
		{
			return null;
		}
	}
}
