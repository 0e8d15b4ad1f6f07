using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Clase que gestiona la celda de un item de personalización en la interfáz gráfica.
/// </summary>
public class PersonalizationItem : MonoBehaviour
{
    #region enums

    /// <summary>
    /// Define todos los estados posibles de un elemento de personalización (su apariencia en la Interfáz)
    /// </summary>
    public enum GUIState
    {
        /// <summary>
        /// Cell appearance. Selection is an overlay that can be shown in any of these states.
        /// </summary>
        None, Purchased, Equiped, Locked
    }
    #endregion

    #region variables

    /// <summary>
	/// Indica si el elemento está seleccionado.
	/// </summary>
	public bool Selected;

	/// <summary>
	/// Estado actual de la GUI del elemento de personalización.
	/// </summary>
    private GUIState m_currentGUIState;

    /// <summary>
	/// El identificador del item.
	/// </summary>
	private string m_id;

	/// <summary>
	/// El nombre del item.
	/// </summary>
	private string m_name;

	/// <summary>
	/// La variante equipada del item.
	/// </summary>
	private int m_variant;

	/// <summary>
	/// El color equipado del item.
	/// </summary>
	private int m_color;

    /// <summary>
    /// El grado de rango necesario para adquirir el item.
    /// </summary>
	private int m_range;

	/// <summary>
	/// La textura que muestra el item.
	/// </summary>
	private RawImage m_image;

	/// <summary>
	/// El controlador de la tienda de personalización.
	/// </summary>
	private PersonalizationGUI m_personalizationGUI;
    #endregion

    #region properties

    /// <summary>
	/// Obtiene el identificador del item.
	/// </summary>
	public string Id
	{
		get { return m_id; }
	}

	/// <summary>
	/// Obtiene y establece el nombre del item.
	/// </summary>
	public string Name
	{
		get { return m_name; }
		set { m_name = value; }
	}

	/// <summary>
	/// Obtiene la variante equipada del item.
	/// </summary>
	public int Variant
	{
		get { return m_variant; }
	}

	/// <summary>
	/// Obtiene el color equipado del item.
	/// </summary>
	public int Color
	{
		get { return m_color; }
		set { m_color = value; }
	}

	/// <summary>
	/// Obtiene la textura del item.
	/// </summary>
	public Texture ImageTexture
	{
		get { return m_image.texture; }
	}
    #endregion

    #region methods

    /// <summary>
	/// Inicialización de la celda de item de personalización.
	/// </summary>
	public void Init(string id, string name, int variant = -1, int color = -1, int range = 0)
	{
        // SetParent keeps world scale, so the cell is reset to unit local scale.
        transform.localScale = Vector3.one;
		m_id = id;
		m_variant = variant;
		m_color = color;
		m_name = name;
        m_range = range;

		// The cell must already be parented under a PersonalizationGUI. ResetGUIState below
		// depends on that link.
		m_personalizationGUI = GetComponentInParent<PersonalizationGUI>();

		// The icon is loaded from Resources using the id as the path. With no texture, the Icon
		// keeps its current image and m_image stays null.
		Texture texture = Resources.Load<Texture>(id);

		if (texture)
		{
			m_image = transform.Find("Icon").GetComponent<RawImage>();
			m_image.texture = texture;
		}

		InitGUI();
		ResetGUIState();
	}

	/// <summary>
	/// Inicialización de la celda de item de personalización.
	/// </summary>
	public void Init(string id)
	{
		// Sets only the id and icon. There is no GUI link or state, so OnClick and ResetGUIState
		// need the other Init.
		m_id = id;

		Texture texture = Resources.Load<Texture>(id);

		if (texture)
		{
			transform.Find("Icon").GetComponent<RawImage>().texture = texture;
		}
	}

	/// <summary>
	/// Implementación de los eventos de clic en la celda del personaje de personalización.
	/// </summary>
	public void OnClick()
    {
        Selected = true;
        // SelectItem clears the previous cell's flag and sets Selected on this cell again.
        m_personalizationGUI.SelectItem(this);
    }

    /// <summary>
    /// Actualiza la apariencia de la celda del item en personalización
    /// </summary>
    public void RepaintGUIState()
    {
        // Reapplies the stored state so the Selection overlay follows the current Selected flag.
        SetGUIState(m_currentGUIState);
    }

    /// <summary>
    /// Actualiza la apariencia de la celda del item en personalización al estado solicitado.
    /// </summary>
    public void SetGUIState(GUIState state)
    {
        m_currentGUIState = state;

        // Each state turns on exactly one of the four state children. Selection mirrors Selected.
        switch(state)
        {
            case GUIState.None:
                transform.Find("States/Equiped").gameObject.SetActive(false);
                transform.Find("States/Selection").gameObject.SetActive(Selected);
                transform.Find("States/ItemPurchased").gameObject.SetActive(false);
                transform.Find("States/Lock").gameObject.SetActive(false);
                transform.Find("States/NoPurchased").gameObject.SetActive(true);
                break;
            case GUIState.Purchased:
                transform.Find("States/Equiped").gameObject.SetActive(false);
                transform.Find("States/Selection").gameObject.SetActive(Selected);
                transform.Find("States/ItemPurchased").gameObject.SetActive(true);
                transform.Find("States/Lock").gameObject.SetActive(false);
                transform.Find("States/NoPurchased").gameObject.SetActive(false);
                break;
            case GUIState.Equiped:
                transform.Find("States/Equiped").gameObject.SetActive(true);
                transform.Find("States/Selection").gameObject.SetActive(Selected);
                transform.Find("States/ItemPurchased").gameObject.SetActive(false);
                transform.Find("States/Lock").gameObject.SetActive(false);
                transform.Find("States/NoPurchased").gameObject.SetActive(false);
                break;
            case GUIState.Locked:
                transform.Find("States/Equiped").gameObject.SetActive(false);
                transform.Find("States/Selection").gameObject.SetActive(Selected);
                transform.Find("States/ItemPurchased").gameObject.SetActive(false);
                transform.Find("States/Lock").gameObject.SetActive(true);
                transform.Find("States/NoPurchased").gameObject.SetActive(false);
                break;
        }

    }

	/// <summary>
	/// Reinicia el estado del item de personalización.
	/// </summary>
	public void ResetGUIState()
	{
        // Priority order: equipped, owned, locked by range, then available.
        Selected = false;

		if (m_personalizationGUI.IsItemEquipped(m_id))
		{
            SetGUIState(GUIState.Equiped);
        }
		else if (m_personalizationGUI.IsItemOwn(m_id))
		{
            SetGUIState(GUIState.Purchased);
        }
		else if (m_range > SSHPopularityMNG.Instance.GetCurrentRangeIndex())
        {
            SetGUIState(GUIState.Locked);
        }
        else
        {
            SetGUIState(GUIState.None);
        }
	}

	private void InitGUI()
	{
	}

    #endregion
}
