/*
 * Popup announcing a newly unlocked season, with localized title and description; the OK button
 * runs an optional callback and then destroys the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class SeasonUnlockedMessage : MonoBehaviour
{
    public Text TitleText;
    public Text DescriptionText;
    public string TitleKey;
    public string DescriptionKey;
    public Button OkButton;

    public void Init(int season, System.Action buttonAction = null)
    {
        // The season is shown one-based, so season 0 fills the description's format slot with 1.
        Localize(season + 1);
        OkButton.onClick.AddListener(() =>
        {
            buttonAction?.Invoke();
            Close();
        }
        );
    }

    private void Localize(int season)
    {
        TitleText.text = Localization.Get(TitleKey);
        DescriptionText.text = string.Format(Localization.Get(DescriptionKey), season);
    }        
    
    public void Close()
    {
        Destroy(gameObject);
    }
}
