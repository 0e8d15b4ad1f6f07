/*
 * Coordinates three horizontally snapped main tabs (business, map, shop), each drawn by its own
 * Canvas. At rest only the current tab's canvas is enabled. Starting a drag enables all of them so
 * neighbours stay visible while scrolling, and the page-change call CheckIfHideTabs(int) disables
 * the rest again. The character model is shown only on the business tab. TabToGo overrides the
 * page index of the next page-change call once, and HideAllTabs/ShowAllTabs switch the parent
 * canvas and its interactivity.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Telvano.CharacterCustomization;

public class MainTabsMNG : Singleton<MainTabsMNG> {

    [SerializeField] private Canvas ParentCanvas;
    [SerializeField] private GameObject BusinessCanvas;
    [SerializeField] private GameObject MapCanvas;
    [SerializeField] private GameObject ShopCanvas;

    /// <summary>
    /// The scroll-snap page index is cast to the enum, so the MainTab values must follow the page
    /// order.
    /// </summary>
    public SSHeroValues.MainTab CurrentTab { get { return (SSHeroValues.MainTab)gameObject.GetComponent<HorizontalScrollSnap>()._currentPage; } }
    private ScrollRect m_scrollRect;
    private bool m_allTabsHidden;
    private bool m_dragging;
    private Dictionary<SSHeroValues.MainTab, Canvas> canvasList;
    private SSHeroValues.MainTab? tabToGo;
    public SSHeroValues.MainTab? TabToGo { set { tabToGo = value; } }

    void Awake()
    {
        canvasList = new Dictionary<SSHeroValues.MainTab, Canvas>();
        canvasList[SSHeroValues.MainTab.BUSINESS] = BusinessCanvas.GetComponent<Canvas>();
        canvasList[SSHeroValues.MainTab.MAP] = MapCanvas.GetComponent<Canvas>();
        canvasList[SSHeroValues.MainTab.SHOP] = ShopCanvas.GetComponent<Canvas>();
        m_scrollRect = GetComponent<ScrollRect>();
        tabToGo = null;
    }

	void Start ()
    {
        // We can start in map
        CheckIfHideTabs(SSHeroValues.MainTab.MAP);
	}

    void Update()
    {
        // With three pages the normalized positions are 0, 0.5 and 1, so 0.48 means the release
        // happened at or right of the middle page.
        if (Input.GetMouseButtonUp(0))
        {
            if (m_dragging)
            {
                // check if snap... then launch and OnEndDrag and disable character in this case
                if (m_scrollRect.normalizedPosition.x >= 0.48f)
                {
                    m_scrollRect.OnEndDrag(new PointerEventData(EventSystem.current));
                    CharacterCustomization.Instance.EnableCharacter(false);
                }
            }
            // Reset on every release, whether or not a drag was in progress.
            m_dragging = false;
        }
    }

    public void CheckIfHideTabs(int selectedIndex)
    {
        // The override is used once and cleared after either branch.
        if (tabToGo == null)
        {
            CheckIfHideTabs((SSHeroValues.MainTab)selectedIndex);
        }
        else
        {
            CheckIfHideTabs((SSHeroValues.MainTab)tabToGo);
        }
        tabToGo = null;
    }

    private void CheckIfHideTabs(SSHeroValues.MainTab tab)
    {
        foreach(KeyValuePair<SSHeroValues.MainTab, Canvas> it in canvasList)
        {
            // Leaves exactly the canvas of the chosen tab enabled.
            it.Value.enabled = (it.Key == tab);
        }

        // Skipped when no character model is loaded yet.
        if (CharacterCustomization.Instance.CurrentModel != null)
            CharacterCustomization.Instance.EnableCharacter((SSHeroValues.MainTab.BUSINESS == tab));
    }

    public void OnBeginDrag()
    {
        m_dragging = true;
        ShowAllTabs();
    }

    public void ShowAllTabs()
    {
        foreach(KeyValuePair<SSHeroValues.MainTab, Canvas> it in canvasList)
        {
            it.Value.enabled = true;
        }

        // The character comes back unless the tabs were hidden by HideAllTabs and the current page
        // is not business.
        if(!m_allTabsHidden || CurrentTab == SSHeroValues.MainTab.BUSINESS)
            CharacterCustomization.Instance.EnableCharacter(true);

        m_allTabsHidden = false;
        ParentCanvas.enabled = true;
        ParentCanvas.GetComponent<CanvasGroup>().interactable = true;
    }

    public void CheckIfResetPersonalizationModel()
    {
        // Resets the model's rotation whenever the current page is not business.
        if(CurrentTab != SSHeroValues.MainTab.BUSINESS)
            CharacterCustomization.Instance.CurrentModel.ResetRotation();
    }

    public void HideAllTabs()
    {
        CharacterCustomization.Instance.EnableCharacter(false);
        ParentCanvas.enabled = false;
        ParentCanvas.GetComponent<CanvasGroup>().interactable = false;
        // Read by ShowAllTabs to decide whether the character returns.
        m_allTabsHidden = true;
    }
}
