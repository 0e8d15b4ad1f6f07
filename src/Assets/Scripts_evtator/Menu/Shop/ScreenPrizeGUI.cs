using Telvano.CharacterCustomization;
using UnityEngine;
using UnityEngine.UI;

// The full-screen prize shown when coins, likes or a personalization item are won or bought.
public class ScreenPrizeGUI : MonoBehaviour
{
    public enum PrizeType
    {
        Coins,
        Likes
    }

    public Text Label;

    public void Init(PrizeType type, int amount)
    {
        Label.text = "+" + amount;
    }

    public void Init(CustomizationItemType type, PersonalizationItem item)
    {
        Label.text = Localization.Get(item.Name);
    }
}
