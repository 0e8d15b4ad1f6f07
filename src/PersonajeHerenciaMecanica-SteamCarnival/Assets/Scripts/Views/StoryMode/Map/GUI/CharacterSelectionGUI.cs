/*
 * This drives the first-run flow where the player picks a hero, then a nationality, then a name.
 * The constructor builds one flag button per entry in nations, and Init wires the shared close and
 * OK buttons, hides the screen and subscribes to CharacterSelected. Show reveals the screen and
 * dresses five scene characters. Choosing a character opens the nationality panel, and choosing a
 * flag enables OK. OK then moves the camera to a shirt and shows the name field. The same close
 * and OK buttons are rewired at each step. The final OK saves the name and hands control back to
 * the menu.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Facebook.Unity;
using MEC;
using Telvano;
using Telvano.CharacterCustomization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CharacterSelectionGUI
{

    #region Member Fields

    /// <summary>
    /// Parent of the five selectable scene characters, resolved each time Show runs.
    /// </summary>
    Transform CharactersRoot;
    private Transform m_characterSelectionTransform;
    private GameObject m_characterSelectionScreen;
    private CharacterSelection m_characterSelection;
    private Button m_buttonOk;
    private Text m_commentText;
    /// <summary>
    /// The flag button currently highlighted, so the previous highlight can be cleared when another
    /// flag is picked.
    /// </summary>
    private GameObject m_selectedButton;
    private InputField m_inputField;
    private GameObject m_inputCaret;
    /// <summary>
    /// The caret's x position when first found; the caret is later placed relative to it as the
    /// name grows.
    /// </summary>
    private float m_startXInputCaret;
    /// <summary>
    /// True while the name step is active. TurnOffInput clears it so the delayed reveal of the
    /// input field can be cancelled.
    /// </summary>
    private bool m_ShirtOn;
    /// <summary>
    /// Scene object, created on entering the name step, that renders the typed name into the shirt
    /// texture; the final OK destroys it.
    /// </summary>
    private GameObject m_textureGenerator;

    /// <summary>
    /// Buttons are created in this order. Each full name is the key for NationsData, and with
    /// spaces removed it forms the localization key.
    /// </summary>
    static string[] nations = new string[]
    {
        "Germany", "Australia", "Brazil", "China", "Spain", "France",
        "Finland", "Greece", "USA", "Portugal", "England", "Wales", "Italy",
        "Poland", "Netherlands", "Mexico", "Belgium","Switzerland", "Czech Republic","Argentina","Chile",         
        "Austria","Turkey", "Norway"
    };
    #endregion

    public CharacterSelectionGUI(Canvas canvas)
    {
        m_characterSelectionTransform = canvas.transform.Find("SelectNationalityScreen");
        // A child with the same name as its parent is looked up inside the outer
        // SelectNationalityScreen.
        m_characterSelectionScreen = m_characterSelectionTransform.Find("SelectNationalityScreen").gameObject;
        
        m_characterSelectionScreen.transform.Find("CommentContainer/CommentsContainerCharacter/Base/LabelText").GetComponent<Text>().text = Localization.Get("K_CharacterSelectionComment");
        // Both comment bubbles start with the same localized text; IntroduceNameView later swaps
        // the second one for the name prompt.
        m_characterSelectionScreen.transform.Find("CommentContainer/CommentsContainer/ContainerPrefabs/LabelText").GetComponent<Text>().text = Localization.Get("K_CharacterSelectionComment");

        var nationButtonsRoot = m_characterSelectionScreen.transform.Find("NacionalityScreenUi/ScrollView/ContainerFlagsPrefab"); 
        foreach (var nation in nations)
        {
            var flagButton = GameObject.Instantiate(AssetReferences.Instance.ButtonFlagNation, nationButtonsRoot).GetComponent<Button>();
            // Old listeners are cleared before wiring, so a click fires only this handler.
            flagButton.onClick.RemoveAllListeners();
            flagButton.onClick.AddListener(delegate
            {
                SSHSound.Button();
                // flagButton is declared inside the loop, so each delegate captures its own
                // button.
                OnClickNation(flagButton.gameObject);
            });
            flagButton.transform.Find("StateSelected").gameObject.SetActive(false);
            // For example, "Czech Republic" becomes the key K_CzechRepublic, while NationsData
            // still receives "Czech Republic".
            var key = nation.Replace(" ", string.Empty);
            flagButton.transform.Find("LabelNation").GetComponent<Text>().text = Localization.Get("K_" + key);
            flagButton.transform.Find("Flag/ContainerFlag").GetComponent<Image>().sprite =
                Resources.Load<Sprite>(string.Empty + NationsData.GetNationData(nation));

        }

        Init();
    }

    /// <summary>
    /// Init runs from the constructor and again from every Show. It re-finds the CharacterSelection
    /// in the current scene, restores the nationality-step handlers, hides OK and the name field,
    /// and leaves the screen inactive.
    /// </summary>
    void Init()
    {
        // The scroll view is switched back on because the name step hides it.
        m_characterSelectionScreen.transform.Find("NacionalityScreenUi/ScrollView").gameObject.SetActive(true);
        
        m_characterSelection = GameObject.FindObjectOfType<CharacterSelection>();
        ConfigureCancelForNacionalitySelection();
        ConfigureOKForNacionalitySelection();
        // OK stays hidden until a flag is clicked in OnClickNation.
        m_buttonOk.gameObject.SetActive(false);
        m_characterSelectionScreen.SetActive(false);
        
        m_inputField = m_characterSelectionScreen.transform.Find("NameInputField").GetComponent<InputField>();
        m_inputField.gameObject.SetActive(false);
        // Rebind restarts the pointing-hand animation from its initial state for the next time the
        // field is shown.
        m_inputField.transform.Find("HandPointing").GetComponent<Animator>().Rebind();
        SCEvents.Subscribe(SCEvents.SCEventTypes.CharacterSelected, OnCharacterSelected, false);
    }

    public void Show()
    {
        SSHSound.SetLPF();
        // Init deactivates the screen, so it must run before the screen is activated on the next
        // line.
        Init();
        m_characterSelectionScreen.SetActive(true);
        // The nationality panel stays hidden until OnCharacterSelected opens it.
        m_characterSelectionScreen.transform.Find("NacionalityScreenUi").gameObject.SetActive(false);

        ConfigureCharacters();
        // The scene's main camera has its AudioListener turned off.
        m_characterSelection.transform.parent.Find("Cameras/Main Camera").GetComponent<AudioListener>().enabled = false;

        m_characterSelection.transform.parent.Find("StaticGeometry/PlayerTShirt/AM_102_035_001 (4)").GetComponent<MeshRenderer>().material.SetTexture("_OcclusionTex",  AssetReferences.Instance.CSelectionOutfit);
        m_characterSelection.transform.parent.Find("StaticGeometry/PlayerTShirt/AM_102_035_001 (4)").GetComponent<MeshRenderer>().material.SetTexture("_BumpMap", AssetReferences.Instance.CSelectionOutfitMap);

        foreach (var lodGroup in GameObject.FindObjectsOfType<LODGroup>())
        {
            // Level 0 is the most detailed LOD, so every LODGroup in the scene is held at full
            // detail.
            lodGroup.ForceLOD(0);
        }
        SSHProgressData.Instance.CompleteFtueLandmark(DeltaDnaTypes.FtueLandmarks.Show_Hero);
    }
    public void Hide()
    {
    }

    private void ConfigureCharacters()
    {
        CharactersRoot = m_characterSelection.transform.parent.Find("DinamicGeometry");
        // The first five children of DinamicGeometry are paired by index with DefaultLooks 0 to 4,
        // so both need at least five entries.
        for (int i = 0; i < 5; ++i)
        {
            MatchAvatarAspectConfigMNG.Instance.SetAgentStyleAndColor(CharactersRoot.transform.GetChild(i).gameObject, CharacterCustomization.Instance.DefaultLooks[i]);
        }
        for (int i = 0; i < 5; i++)
        {
            MaterialConfigurer.Instance.SetOutfitMaterial(CharactersRoot.GetChild(i).gameObject, AssetReferences.Instance.EquipationSelectCharacter);
        }
    }
    /// <summary>
    /// Runs on the CharacterSelected event. It opens the nationality panel, blocks further
    /// character input and stores the chosen character ID. A NullReferenceException is logged with
    /// the screen, panel, selection and scene name, and is not rethrown.
    /// </summary>
    private void OnCharacterSelected()
    {
        try
        {
            if (m_characterSelection == null)
            {
                // The reference is re-found and the occurrence logged, so the flow can continue if
                // the cached object was lost.
                m_characterSelection = GameObject.FindObjectOfType<CharacterSelection>();
                SSHeroCrashlytics.LogMsg("m_characterSelection valía null. Escena activa es " + SceneManager.GetActiveScene().name, new object[0]);
            }
            SSHSound.Button();
            m_characterSelectionScreen.transform.Find("NacionalityScreenUi").gameObject.SetActive(true);
            m_characterSelection.SetIgnoreInput(true);
            SSHProgressData.Instance.SetPlayerCharacter(m_characterSelection.SelectedID);
        }
        catch (NullReferenceException e)
        {
            Transform nationalityScreen = m_characterSelectionScreen != null ? m_characterSelectionScreen.transform.Find("NacionalityScreenUi") : null;
            SSHeroCrashlytics.Log(e, "CharacterSelectionGUI OnCharacterSelected", new object[] { m_characterSelectionScreen, nationalityScreen, m_characterSelection, SceneManager.GetActiveScene().name });
        }
    }

    /// <summary>
    /// Undoes OnCharacterSelected: it hides the panel, lets the selection return, and re-enables
    /// character input.
    /// </summary>
    private void Back()
    {
        m_characterSelectionScreen.transform.Find("NacionalityScreenUi").gameObject.SetActive(false);
        m_characterSelection.GoBack();
        m_characterSelection.SetIgnoreInput(false);
    }

    /// <summary>
    /// Returns the camera to the default look target and CameraPosition, then zooms back out with
    /// ZoomOut.
    /// </summary>
    private void MoveCameraToCharacterSelection()
    {
        Transform cameraPosition = m_characterSelection.transform.parent.Find("CameraPosition");
        m_characterSelection.camera.LookAtSpeed = 2.0f;
        m_characterSelection.camera.MoveSpeed = 0.5f;
        m_characterSelection.camera.LookAtTarget = m_characterSelection.defaultLookAt;
        m_characterSelection.camera.Target = cameraPosition;
        m_characterSelection.StartCoroutine(m_characterSelection.UpdateFOV(m_characterSelection.ZoomOut));
    }
    
    private void SelectionOk()
    {
        IntroduceNameView();
    }

    /// <summary>
    /// Picking a flag shows and enables OK and moves the single highlight to this button.
    /// </summary>
    private void OnClickNation(GameObject button)
    {
        m_buttonOk.gameObject.SetActive(true);
        m_buttonOk.interactable = true;
        if (m_selectedButton)
        {
            m_selectedButton.transform.Find("StateSelected").gameObject.SetActive(false);
        }
        m_selectedButton = button;
        m_selectedButton.transform.Find("StateSelected").gameObject.SetActive(true);
        // The nation stored is the button's localized label text, not the English name from
        // nations.
        SSHProgressData.Instance.SetPlayerNation(m_selectedButton.transform.Find("LabelNation").GetComponent<Text>().text);
    }

    /// <summary>
    /// Frames the shirt using TShirtLookAt and TShirtCameraPosition and narrows the field of view
    /// to 34.
    /// </summary>
    private void MoveCameraShirt()
    {
        Transform lookAt = m_characterSelection.transform.parent.Find("TShirtLookAt");
        Transform cameraPosition = m_characterSelection.transform.parent.Find("TShirtCameraPosition");
        m_characterSelection.camera.LookAtSpeed = 2.0f;
        m_characterSelection.camera.MoveSpeed = 0.5f;
        m_characterSelection.camera.LookAtTarget = lookAt;
        m_characterSelection.camera.Target = cameraPosition;
        m_characterSelection.StartCoroutine(m_characterSelection.UpdateFOV(34));
    }
    
    private void UnSelectCurrentFlag()
    {
        if (m_selectedButton)
        {
            m_selectedButton.transform.Find("StateSelected").gameObject.SetActive(false); 
        }
    }
    
    /// <summary>
    /// Enters the name step: it changes the prompt text, applies the shirt-name material, starts
    /// the delayed input reveal, hides the flags, moves the camera, and swaps both buttons to their
    /// name-step handlers.
    /// </summary>
    private void IntroduceNameView()
    {
        m_characterSelectionScreen.transform.Find("CommentContainer/CommentsContainer/ContainerPrefabs/LabelText").GetComponent<Text>().text = Localization.Get("K_NameInputComment");
        m_characterSelection.transform.parent.Find("StaticGeometry/PlayerTShirt/PlayerName").GetComponent<MeshRenderer>().material = AssetReferences.Instance.IntroShirtName;
        Timing.StartUpdateCoroutine(DelayedShowInput());
        m_characterSelectionScreen.transform.Find("NacionalityScreenUi/ScrollView").gameObject.SetActive(false);
        MoveCameraShirt();
        ConfigureCancelForNameEntered();
        ConfigureOKForNameEntered();
        m_inputField.onValueChanged.AddListener(delegate (string s)
        {

            // Any character that is not an ASCII letter, a digit, whitespace or one of the listed
            // accented letters is removed; for example, "Ana-Mª" becomes "AnaM".
            string correctName = Regex.Replace(s, @"[^a-zA-Z0-9\sñÑáéíóúàèìòùäëïöüçÀÁÄÈÉËÌÍÏÒÓÖÙÚÜ]", string.Empty);
                m_inputField.text = correctName;
                // The cleaned name is written to the generator's text and rendered once by its
                // camera.
                m_textureGenerator.transform.Find("Canvas/Text").GetComponent<Text>().text = correctName;
                m_textureGenerator.transform.Find("Camera").GetComponent<Camera>().Render();
                InitCaret();
                if (m_inputCaret != null)
                {
                    // The caret moves 6 units left per character from its starting x; a
                    // 4-character name places it 24 units left of the start.
                    m_inputCaret.transform.position = new Vector3(m_startXInputCaret + m_inputField.text.Length * -6, m_inputCaret.transform.position.y, m_inputCaret.transform.position.z);
                }

                // OK is enabled only for 3 or more cleaned characters: "Jo" disables it and "Joe"
                // enables it.
                if (string.IsNullOrEmpty(correctName) || correctName.Length < 3)
                {
                    m_buttonOk.interactable = false;
                }
                else
                {
                    m_buttonOk.interactable = true;
                }
            });

    }

    /// <summary>
    /// The caret object is looked up until it is found, then cached, and its first x position is
    /// taken as the reference.
    /// </summary>
    private void InitCaret()
    {
        if (m_inputCaret == null && m_inputField.transform.Find("NameInputField Input Caret") != null)
        {
            m_inputCaret = m_inputField.transform.Find("NameInputField Input Caret").gameObject;
            m_startXInputCaret = m_inputCaret.transform.position.x;
        }
    }
    
    /// <summary>
    /// Creates the name texture generator and renders it empty, then shows the input field one
    /// second later, but only if the name step was not cancelled meanwhile.
    /// </summary>
    private IEnumerator<float> DelayedShowInput()
    {
        m_ShirtOn = true;
        m_textureGenerator = GameObject.Instantiate(AssetReferences.Instance.TextTextureGenerator);
        m_textureGenerator.transform.Find("Camera").GetComponent<Camera>().Render();
        yield return Timing.WaitForSeconds(1);
        if (m_ShirtOn)
        {
            m_inputField.gameObject.SetActive(true);
        }
    }
    
    /// <summary>
    /// Clears the shirt texture by rendering empty text and hides the field; clearing m_ShirtOn
    /// stops a pending DelayedShowInput from showing it.
    /// </summary>
    private void TurnOffInput()
    {
        m_textureGenerator.transform.Find("Canvas/Text").GetComponent<Text>().text = String.Empty;
        m_textureGenerator.transform.Find("Camera").GetComponent<Camera>().Render();
        m_ShirtOn = false;
        m_inputField.gameObject.SetActive(false);
    }
    
    
    private void ConfigureCancelForNacionalitySelection()
    {
        m_characterSelectionScreen.transform.Find("NacionalityScreenUi/ButtonContainer/ButtonClose").GetComponent<Button>().onClick.RemoveAllListeners();
        m_characterSelectionScreen.transform.Find("NacionalityScreenUi/ButtonContainer/ButtonClose").GetComponent<Button>().onClick.AddListener(delegate
        {
            SSHSound.Button();
            Back();
        });
    }
    
    /// <summary>
    /// In the name step, close steps back to the nationality step: it restores the camera and flag
    /// list, clears the highlight, hides the input and reinstalls the nationality handlers.
    /// </summary>
    private void ConfigureCancelForNameEntered()
    {
        m_characterSelectionScreen.transform.Find("NacionalityScreenUi/ButtonContainer/ButtonClose").GetComponent<Button>().onClick.RemoveAllListeners();
        m_characterSelectionScreen.transform.Find("NacionalityScreenUi/ButtonContainer/ButtonClose").GetComponent<Button>().onClick.AddListener(delegate
        {
            SSHSound.Button();            
            MoveCameraToCharacterSelection();
            m_characterSelectionScreen.transform.Find("NacionalityScreenUi/ScrollView").gameObject.SetActive(true);
            UnSelectCurrentFlag();
            TurnOffInput();
            ConfigureCancelForNacionalitySelection();
            ConfigureOKForNacionalitySelection();
        });
    }
    /// <summary>
    /// This also caches m_buttonOk, which OnClickNation and ConfigureOKForNameEntered rely on, so
    /// it must run first; Init calls it.
    /// </summary>
    private void ConfigureOKForNacionalitySelection()
    {
        m_buttonOk = m_characterSelectionScreen.transform.Find("NacionalityScreenUi/ButtonContainer/ButtonOk").GetComponent<Button>();
        m_buttonOk.onClick.RemoveAllListeners();
        m_buttonOk.onClick.AddListener(delegate
        {
            SSHSound.Button();
            SelectionOk();
        });
    }
    /// <summary>
    /// The final OK sends the entered name through SetInitialPlayfabData, restores default sound,
    /// hides the screen, tells the menu selection is finished, and destroys the texture generator.
    /// </summary>
    private void ConfigureOKForNameEntered()
    {
        m_buttonOk.onClick.RemoveAllListeners();
        m_buttonOk.onClick.AddListener(delegate
        {            
            SSHSound.Button();
            SSHProgressData.Instance.SetInitialPlayfabData(m_inputField.text);
            SSHSound.SetDefault();
            m_characterSelectionScreen.SetActive(false);
            SSHMenu.Instance.FinishCharacterSelection();
            GameObject.Destroy(m_textureGenerator);
        });
        // OK starts disabled in the name step until the onValueChanged handler sees at least 3
        // characters.
        m_buttonOk.interactable = false;
    }
}
