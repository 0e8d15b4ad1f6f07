using System;
using System.Collections.Generic;
using Telvano.CharacterCustomization;
using Telvano.Debugging;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// Esta clase genera y controla la interfáz de usuario de la tienda de personalización.
/// </summary>	
public class PersonalizationGUI : MonoBehaviour
{
 #region variables

 /// <summary>
 /// Almacén de los datos de los items de personalización.
 /// </summary>
 private Dictionary<string, PersonalizationItem> itemsButtons;

	/// <summary>
	/// Prefab del botón de item de personalización.
	/// </summary>
	public GameObject PersonalizationItemButtonPrefab;

 /// <summary>
	/// Botón de color.
	/// </summary>
	public GameObject ButtonColorPrefab;

 /// <summary>
 /// Botón para comprar.
 /// </summary>
 public GameObject ButtonBuy;

 /// <summary>
 /// Botón para equipar.
 /// </summary>
 public GameObject ButtonEquip;

 /// <summary>
 /// Botón para desequipar.
 /// </summary>
 public GameObject ButtonUnEquip;

 /// <summary>
 /// Botón de item no disponible.
 /// </summary>
 public GameObject ButtonLock;

	/// <summary>
	/// El contenedor de colores de item.
	/// </summary>
	public GridLayoutGroup ColorGrid;

 /// <summary>
 /// Muestra el nombre del item seleccionado.
 /// </summary>
 public Text TextItemName;

 /// <summary>
 /// Muestra el precio del item seleccionado.
 /// </summary>
 public Text TextItemPrice;

 /// <summary>
 /// Muestra el precio del item seleccionado si está bloqueado.
 /// </summary>
 public Text TextItemPriceLock;

	/// <summary>
	/// El actual item de personalización seleccionado.
	/// </summary>
	private PersonalizationItem m_itemSelected;

	/// <summary>
	/// El item de perzonalización seleccionado anteriormente.
	/// </summary>
	private PersonalizationItem m_previousSelected;

 /// <summary>
 /// La información del item de la tienda online.
 /// </summary>
 private InventoryAndCatalogMNG.SSHCatalogItem m_playfabItem;


	/// <summary>
	/// Todos los elementos <BookMarkTab> del del área de rangos dentro de la tienda de personalización.
	/// </summary>
    public GameObject[] m_rankTabs;

	/// <summary>
	/// Instancia del outfit actual del personaje.
	/// </summary>
	private CustomizationOutFit m_Outfit;

	/// <summary>
	/// Instancia del Look actual del personaje.
	/// </summary>
	private AgentStyleAndColor m_Look;

    /// <summary>
    /// Instancia del equippedVariant original del item en caso que se equipe otra variante del mismo para
    /// evitar perder el item visualmente en los cambios de color y/o variante
    /// </summary>
    private EquippedVariant m_originalItem;

 /// <summary>
 /// Id del último item comprado en caso que la compra falle y se deba revertir el cambio en los botones.
 /// </summary>
 private string lastBoughtId = string.Empty;

 #endregion



 #region methods

 /// <summary>
	/// Inicialización del script de interfáz gráfica de la tienda de personalización.
	/// </summary>	
	private void Start()
	{
        // Must exist before Init, because FillPersonalizationStore writes into it.
        itemsButtons = new Dictionary<string, PersonalizationItem>();

		//Look y outfit del jugador
		SSHProgressData.Instance.InitCharacterLookAndOutfit(true);
		CharacterCustomization.Instance.CurrentModel.SetBasicLook(SSHProgressData.Instance.PlayerLook);
		CharacterCustomization.Instance.CurrentModel.SetOutfit(SSHProgressData.Instance.PlayerOutfit);

		m_Outfit = SSHProgressData.Instance.PlayerOutfit;
		// With no saved outfit, the first default outfit JSON is used. The look has no fallback,
		// so m_Look can stay null, and IsItemEquipped then returns false.
		if (m_Outfit == null)
		{
			m_Outfit = new CustomizationOutFit();
			m_Outfit.FromJSON(CharacterCustomization.Instance.DefaultOutfits[0].text);
		}

		m_Look = SSHProgressData.Instance.PlayerLook;

        Init();
	}

    public void Init()
    {
        FillPersonalizationStore();

        TextItemName.text = string.Empty;

        UpdateButtons();
        SetIcons();
    }

	/// <summary>
	/// Establece los items de personalización que se habilitarán en la tienda a partir de los puntos del jugador.
	/// </summary>	
	private void SetIcons()
	{
        // Tabs whose index is above the current range index get their disabled sprite and disabled
        // icon. Index 0 maps to "IconRank01". Tabs are never re-enabled here.
        int range = SSHPopularityMNG.Instance.GetCurrentRangeIndex();

		//se desactiva la posibilidad de ver y comprar los items de rangos superiores a la popularidad actual de la tienda
		for (int i = 0; i < this.m_rankTabs.Length; i++)
		{
			if(i > range)
			{
				m_rankTabs[i].GetComponent<BookmarkTab>().DisabledSprite.SetActive(true);
				
				string iconName="IconContainer/IconRank0"+(i+1);
				string iconNameDisabled= iconName + "Disabled";

				m_rankTabs[i].transform.Find(iconName).gameObject.SetActive(false);
				m_rankTabs[i].transform.Find(iconNameDisabled).gameObject.SetActive(true);
			}
		}
	}

 public void CheckIfSave()
 {
  // Look and outfit are persisted only while the BUSINESS tab is current.
  if(Singleton<MainTabsMNG>.Instance.CurrentTab != SSHeroValues.MainTab.BUSINESS) return;

  SaveLook();
  SaveOutfit();
 }

 public void OnButtonBuy()
 {
  // The cost is truncated to int before comparing. When the player cannot afford it, the player is
  // sent to the likes shop and nothing is spent.
  int previousPrice = (int) m_playfabItem.PopularityCost;

  if(previousPrice > SSHProgressData.Instance.PopularityCurrency)
  {
    SSHMenu.Instance.MapUI.GoToShopLikes();
    return;
  }

  CustomizationItemData data = CharacterCustomization.Instance.CustomizationItems[m_itemSelected.Id];
  EquippedVariant ev = GetEquippedVariant(data.Type);

  // The item of the same type that was equipped before is shown as owned. Its id is what
  // OnBuyFailed resets.
  if(ev != null)
  {
   itemsButtons[ev.Id].SetGUIState(PersonalizationItem.GUIState.Purchased);
   lastBoughtId = ev.Id;
  }

  // Buttons are updated right away, before the server confirms. OnBuyFailed rolls back outfit and
  // button state on failure.
  BuyPersonalizationItem();
  m_itemSelected.SetGUIState(PersonalizationItem.GUIState.Equiped);

  ButtonBuy.SetActive(false);
  ButtonEquip.SetActive(false);
  ButtonUnEquip.SetActive(true);
  ButtonLock.SetActive(false);

  SSHSound.ButtonBuy();
 }

 	/// <summary>
	/// Equipa el item de personalización seleccionado.
	/// </summary>	
	public void OnButtonEquip()
	{
		if (!CharacterCustomization.Instance.CurrentModel.EquippedItems.IsItemEquip(m_itemSelected.Id, -1))
		{
			PreviewSelectedItem(m_itemSelected);
		}

        CustomizationItemData data = CharacterCustomization.Instance.CustomizationItems[m_itemSelected.Id];

        EquippedVariant ev = GetEquippedVariant(data.Type);

        if (ev != null)
        {
            itemsButtons[ev.Id].SetGUIState(PersonalizationItem.GUIState.Purchased);
        }

        // Snapshot the model after equipping. These fields are what CheckIfSave persists and what
        // IsItemEquipped reads.
        m_Outfit = CharacterCustomization.Instance.CurrentModel.EquippedItems.GetCustomizationOutfit();
        m_Look = CharacterCustomization.Instance.CurrentModel.GetBasicLook();
        m_originalItem = CharacterCustomization.Instance.CurrentModel.EquippedItems.GetEquippedVariant(data.Type);
        m_itemSelected.SetGUIState(PersonalizationItem.GUIState.Equiped);

		UpdateButtons();

		SSHSound.ButtonLevel(0.5f);

        DeltaDnaData.SavePersonalizationItemName(m_itemSelected.Id);
        Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.equipar);
	}

	/// <summary>
	/// Desequipa el item de personalización seleccionado.
	/// </summary>	
	public void OnButtonUnequip()
	{
		SSHSound.ButtonLevel(0.5f);

		// Unequips on the model, then re-reads outfit and look so the snapshot matches.
		CharacterCustomization.Instance.CurrentModel.UnequipItem(m_itemSelected.Id);

		ColorGrid.gameObject.SetActive(false);

		m_Outfit = CharacterCustomization.Instance.CurrentModel.EquippedItems.GetCustomizationOutfit();
		m_Look = CharacterCustomization.Instance.CurrentModel.GetBasicLook();

        m_originalItem = null;

        m_itemSelected.SetGUIState(PersonalizationItem.GUIState.Purchased);

        UpdateButtons();

        DeltaDnaData.SavePersonalizationItemName(m_itemSelected.Id);
        Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.desequipar);
    }

    /// <summary>
    /// Compra el item de personalización seleccionado.
    /// </summary>	
    private void BuyPersonalizationItem()
    {
	    int cost = (int)m_playfabItem.PopularityCost;

        SSHProgressData.Instance.SpendPopularity(cost);

        //actualización de la GUI para mostrar labalance de los currencies
        Text txtPoints = SSHMenu.Instance.GetCurrentPopularityCurrencyLabel();
        // The label is set to the balance before spending, then animated down to the new balance.
        // For example, 500 with cost 120 counts from 500 to 380.
        txtPoints.text = (SSHProgressData.Instance.PopularityCurrency + cost).ToString();

        SSHEffects.TextNumberLerp(txtPoints, SSHProgressData.Instance.PopularityCurrency + cost,
         SSHProgressData.Instance.PopularityCurrency, 2);

        //Se añade el item al inventario y se publica en PlayFab como comprado
        Singleton<InventoryAndCatalogMNG>.Instance.AddItemToInventory(m_itemSelected.Id);

	    CustomizationItemData data = CharacterCustomization.Instance.CustomizationItems[m_itemSelected.Id];

        PopupLauncher.ShowScreenPrizePopUp(SSHMenu.Instance.MapUI.Popup02).Init(data.Type, m_itemSelected);

        // The callback runs later and reads m_itemSelected at that moment, so a different item may
        // be selected by then. data and cost are the values captured at purchase time.
        PlayfabManager.Instance.BuyWithPopularity(m_itemSelected.Id, () =>
        {
            m_Outfit = CharacterCustomization.Instance.CurrentModel.EquippedItems.GetCustomizationOutfit();
            m_Look = CharacterCustomization.Instance.CurrentModel.GetBasicLook();

            m_originalItem = CharacterCustomization.Instance.CurrentModel.EquippedItems.GetEquippedVariant(data.Type);

            DeltaDnaData.SetBuyParameters(m_itemSelected.Id, "APPEARANCE", 1, cost,
                "LIKE");
            Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.buy);

            DeltaDnaData.SavePersonalizationItemName(m_itemSelected.Id);
            Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.equipar);
        },
        OnBuyFailed);
    }

    /// <summary>
    /// Resyncs currency and inventory from the server and restores the last saved outfit. The look
    /// is not reverted.
    /// </summary>
    private void OnBuyFailed()
    {
        SSHProgressData.Instance.ForceCurrencySync();
        Singleton<InventoryAndCatalogMNG>.Instance.FetchInventory(SSHProgressData.Instance.ForceCurrencySync);

        m_Outfit = SSHProgressData.Instance.PlayerOutfit;
        CharacterCustomization.Instance.CurrentModel.SetOutfit(m_Outfit);

        // ContainsKey also covers the case where no id was ever recorded.
        if (itemsButtons.ContainsKey(lastBoughtId))
        {
            itemsButtons[lastBoughtId].SetGUIState(PersonalizationItem.GUIState.None);
        }

        UpdateButtons();
    }

	/// <summary>
	/// Cambia el color del item de pesonalizacion equipado.
	/// </summary>
	public void ColorItem(int color)
	{
		SSHSound.Button(0.5f);

        CustomizationItemData data = CharacterCustomization.Instance.CustomizationItems[m_itemSelected.Id];

        // The color is applied to the model even for a preview. The snapshot and m_originalItem
        // change only when the item is equipped.
        CharacterCustomization.Instance.CurrentModel.SetEquippedItemColor(color, m_itemSelected.Id, m_itemSelected.Variant);

	    if (IsItemEquipped(m_itemSelected.Id))
	    {
            m_Outfit = CharacterCustomization.Instance.CurrentModel.EquippedItems.GetCustomizationOutfit();
            m_Look = CharacterCustomization.Instance.CurrentModel.GetBasicLook();
            m_originalItem.Color = color;
	    }
	}

    /// <summary>
    /// Cambia el Item de personalizacion seleccionado.
    /// </summary>
    public void SelectItem(PersonalizationItem item)
    {
        SSHSound.Button(0.5f);

        m_previousSelected = m_itemSelected;

        if (m_itemSelected != null)
        {
            m_itemSelected.ResetGUIState();
        }

        var itemType = CharacterCustomization.Instance.CustomizationItems[item.Id];
                
        // Undo the previous preview. A saved original of a different type is re-equipped. With no
        // original, the previous selection is removed. When the original has the same type, the
        // new preview replaces it.
        if (m_originalItem != null)
        {
            if (itemType.Type != CharacterCustomization.Instance.CustomizationItems[m_originalItem.Id].Type)
            {
                CharacterCustomization.Instance.CurrentModel.EquipItem(m_originalItem.Id, m_originalItem.Variant, m_originalItem.Color);
            }
        }
        else if (m_itemSelected != null)
        {
            CharacterCustomization.Instance.CurrentModel.UnequipItem(m_itemSelected.Id);
        }

        // This is the equipped color only when this exact id and variant are on the model,
        // otherwise -1. Hair always previews with color 4.
        item.Color = GetColor(itemType, item.Variant);

        if (itemType.Type == CustomizationItemType.Hair)
        {
            item.Color = 4;
        }


        // Runs before m_itemSelected changes. PreviewSelectedItem records the snapshot's item of
        // this type as m_originalItem.
        PreviewSelectedItem(item);

        m_itemSelected = item;
        m_itemSelected.Selected = true;

        
        TextItemName.text = Localization.Get(item.Name);

        m_playfabItem = InventoryAndCatalogMNG.Instance.GetCatalogItem(item.Id);
        // An item missing from the catalog shows a price of 0.
        int goodsPrice = m_playfabItem != null ? (int)m_playfabItem.PopularityCost : 0;
        TextItemPrice.text = TextItemPriceLock.text = goodsPrice.ToString();
        
        UpdateButtons();
    }

	/// <summary>
	/// Revisa si el jugador posee el item de personalización seleccionado.
	/// </summary>	
	public bool IsItemOwn(string id)
	{
        return Singleton<InventoryAndCatalogMNG>.Instance.OwnItem(id);
	}

	/// <summary>
	/// Revisa si el item de personalización seleccionado está actualmente equipado.
	/// </summary>	
	public bool IsItemEquipped(string id)
	{
        if (m_Outfit == null || m_Look == null || string.IsNullOrEmpty(id) || m_Outfit.Items == null)
        {
            Debugger.LogWarning("SHOP", "Error en los datos de personalización.");
            return false;
        }

		// Hair and facial hair live in the look; every other type is in the outfit items.
		return m_Outfit.Items.Contains(id) || m_Look.hairStyle == id || m_Look.facialHairStyle == id;
	}

	/// <summary>
	/// Almacena la info del look actual en el progreso del juego y lo guarda en PlayFab.
	/// </summary>	
	private void SaveLook()
	{
		SSHProgressData.Instance.PlayerLook = m_Look;
		PlayfabManager.Instance.SaveAgentStyleAndColor(m_Look);
	}

	/// <summary>
	/// Guarda la info del outfit actual en el progreso del juego y lo guarda en PlayFab.
	/// </summary>	
	private void SaveOutfit()
	{
		SSHProgressData.Instance.PlayerOutfit = m_Outfit;
		PlayfabManager.Instance.SaveCustomizationOutfit(m_Outfit);
	}

    /// <summary>
    /// MinRange values 0 to 5 map to the Rank1 to Rank6 pages. Any other value, or missing catalog
    /// data, falls back to Rank1.
    /// </summary>
    private Transform GetItemParent(InventoryAndCatalogMNG.SSHCatalogItem catalogItem)
    {
        int range = 0;

        if (catalogItem != null && catalogItem.CustomData != null)
        {
            range = catalogItem.CustomData.MinRange;
        }

        Transform result = null;

        switch (range)
        {
            case 0:
                result = this.transform.Find("Tienda/RankPages/RankPagesContent/Rank1");
                break;
            case 1:
                result = this.transform.Find("Tienda/RankPages/RankPagesContent/Rank2");
                break;
            case 2:
                result = this.transform.Find("Tienda/RankPages/RankPagesContent/Rank3");
                break;
            case 3:
                result = this.transform.Find("Tienda/RankPages/RankPagesContent/Rank4");
                break;
            case 4:
                result = this.transform.Find("Tienda/RankPages/RankPagesContent/Rank5");
                break;
            case 5:
                result = this.transform.Find("Tienda/RankPages/RankPagesContent/Rank6");
                break;
            default:
                result = this.transform.Find("Tienda/RankPages/RankPagesContent/Rank1");
                break;
        }

        return result;
    }

    /// <summary>
    /// Rellena la GUI de la tienda de personalizacion por aspecto en la correspondiente división en rango.
    /// </summary>
    private void FillPersonalizationStore()
    {
        //se recorren todos los items del CharacterCustomization
        for (int i = 0; i < CharacterCustomization.Instance.Items.Count; i++)
        {
            //Obtener item del catálogo del playfab. Obtener el rango en el que estará
            CustomizationItemData item = CharacterCustomization.Instance.Items[i];

            if (item.Active)
            {
                InventoryAndCatalogMNG.SSHCatalogItem catalogItem = InventoryAndCatalogMNG.Instance.GetCatalogItem(item.ID);

                int range = 0;

                if (catalogItem != null && catalogItem.CustomData != null)
                {
                    range = catalogItem.CustomData.MinRange;
                }

                //cada item tiene multiples variantes
                for (int j = 0; j < item.variants.Count; j++)
                {
                    //Creando el botón en el rango correspondiente:
                    CustomizationItemData item2 = CharacterCustomization.Instance.Items[i];


                    GameObject itemButton = (GameObject)UnityEngine.Object.Instantiate(PersonalizationItemButtonPrefab);
                    // SetParent keeps world position and scale. PersonalizationItem.Init resets
                    // localScale to one afterwards.
                    itemButton.transform.SetParent(GetItemParent(catalogItem));
                    //Inicializacion datos del prefab del boton de personalizacion de item
                    PersonalizationItem itemData = itemButton.GetComponent<PersonalizationItem>();
                    int color = GetColor(item, j);
                    // The name "K_" + ID is used as a localization key in SelectItem.
                    itemData.Init(item2.ID, "K_" + item.ID, j, color, range);

                    itemsButtons[item.ID] = itemData;
                }
            }
        }
    }

    /// <summary>
    /// Returns -1 unless this item id with variant j is what the model has equipped for that type.
    /// </summary>
    private int GetColor(CustomizationItemData item, int j)
    {
        var items = CharacterCustomization.Instance.CurrentModel.EquippedItems;
        var ev = items.GetEquippedVariant(item.Type);

        int colorid = -1;

        if (ev != null && item.ID == ev.Id && ev.Variant == j)
        {
            colorid = ev.Color;
        }

        return colorid;
    }

    /// <summary>
    /// Rellena la GUI de la rejilla de color con los botones.
    /// </summary>
    private void FillColorGrid(List<Color> colors, List<int> colorsID, Color orgColor)
    {
	  	// The first button shows the variant's base "_Color" with ColorID -1. colors and colorsID
	  	// are indexed together and must have the same length.
	  	ColorGrid.transform.DestroyAllChildren();

        ButtonColor button = UnityEngine.Object.Instantiate(ButtonColorPrefab).GetComponent<ButtonColor>();
        button.SetColor(orgColor);
        button.ColorID = -1;
        button.transform.SetParent(ColorGrid.transform);

        for (int i = 0; i < colors.Count; i++)
        {
            ButtonColor buttonColor = UnityEngine.Object.Instantiate(ButtonColorPrefab).GetComponent<ButtonColor>();
            buttonColor.SetColor(colors[i]);
            buttonColor.ColorID = colorsID[i];

            buttonColor.transform.SetParent(ColorGrid.transform);
        }
    }

    /// <summary>
    /// Actualiza los botones de la GUI de la tienda.
    /// </summary>
    private void UpdateButtons()
    {
	    if (m_itemSelected == null)
	    {
			ButtonBuy.SetActive(false);
			ButtonEquip.SetActive(false);
			ButtonUnEquip.SetActive(false);
			ButtonLock.SetActive(false);
        }
	    else
	    {
            m_itemSelected.RepaintGUIState();

			CustomizationItemData item = CharacterCustomization.Instance.CustomizationItems[m_itemSelected.Id];

			if (IsItemOwn(m_itemSelected.Id))
			{
				ButtonLock.SetActive(false);
				ButtonBuy.SetActive(false);

				if (IsItemEquipped(m_itemSelected.Id))
				{
					ButtonEquip.SetActive(false);
					ButtonUnEquip.SetActive(true);
				}
				else
				{
					ButtonEquip.SetActive(true);
					ButtonUnEquip.SetActive(false);
				}
            }
			else
			{
				ButtonLock.SetActive(false);
				ButtonBuy.SetActive(true);

                // An item that is not owned and has a MinRange above the current rank shows the
                // lock instead of buy.
                if (m_playfabItem != null && m_playfabItem.CustomData != null &&
                    m_playfabItem.CustomData.MinRange > SSHPopularityMNG.Instance.GetCurrentRangeIndex())
                {
                    ButtonLock.SetActive(true);
                    ButtonBuy.SetActive(false);
                }

				ButtonEquip.SetActive(false);
				ButtonUnEquip.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Previsualiza el cambio al item seleccionado en personalización.
	/// </summary>	
	private void PreviewSelectedItem(PersonalizationItem item)
	{
		if (item == null)
		{
			return;
		}

		CustomizationItemData my_item = CharacterCustomization.Instance.CustomizationItems[item.Id];

		if (my_item != null)
		{
            // Taken from the snapshot before the preview is equipped, so SelectItem can put it
            // back.
            this.m_originalItem = GetEquippedVariant(my_item.Type);

			CharacterCustomization.Instance.CurrentModel.EquipItem(item.Id, item.Variant, item.Color);

			if (my_item.IsVariantColorable(item.Variant))
			{
				ColorGrid.gameObject.SetActive(true);

                Color org = my_item.variants[item.Variant].GetColor("_Color");

                FillColorGrid(my_item.GetVariantColors(item.Variant), my_item.GetVariantColorsID(item.Variant), org);
			}
			else
			{
				ColorGrid.gameObject.SetActive(false);
			}
		}
		else
		{
            Debugger.LogWarning("SHOP", "El item de personalización solicitado no existe.");
        }
	}

    private EquippedVariant GetEquippedVariant(CustomizationItemType type)
    {
        EquippedVariant result = null;

        // Hair types come from the look, all others from the outfit. Returns null when the
        // matching source is null.
        if (type == CustomizationItemType.FacialHair || type == CustomizationItemType.Hair)
        {
            if(m_Look != null)
            {
                result = m_Look.GetByType(type);
            }
        }
        else
        {
            if(m_Outfit != null)
            {
                result = m_Outfit.GetByType(type);
            }
        }

        return result;
    }

 #endregion

}
