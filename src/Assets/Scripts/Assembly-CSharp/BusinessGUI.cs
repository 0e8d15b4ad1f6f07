/*
 * Button handlers for the business menu; each one opens a single popup (player profile,
 * personalization shop or media actions) under the map UI's Popup01 container.
 */
using UnityEngine;

public class BusinessGUI : MonoBehaviour
{
    public void OnPlayerStatsButton()
    {
        PopupLauncher.PlayerProfilePopup(SSHMenu.Instance.MapUI.Popup01);
    }

    public void OnPersonalizationButton()
    {
        PopupLauncher.PersonalizationShopPopup(SSHMenu.Instance.MapUI.Popup01);
    }

    public void OnMediaActionsButton()
    {
        PopupLauncher.MediaActionsPopup(SSHMenu.Instance.MapUI.Popup01);
    }
}
