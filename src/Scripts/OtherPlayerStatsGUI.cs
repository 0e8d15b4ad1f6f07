/*
 * Shows another player's profile over the menu. Start turns on the shared customization character.
 * Init dresses that character with the given look and outfit, writes name, country, position,
 * score, stats, flag and a rank icon into the serialized UI fields, then hides the map UI's popup
 * canvas. Close and GoBack undo this by resetting and hiding the character, showing the canvas
 * again and destroying the panel; Close also closes the player ranking GUI when one exists.
 */
using UnityEngine;
using UnityEngine.UI;
using Telvano.CharacterCustomization;
using UnityEngine.SceneManagement;

public class OtherPlayerStatsGUI : MonoBehaviour
{
    #region Fields

    private CustomizationOutFit m_outfit;
    private AgentStyleAndColor m_look;
    private PlayfabManager.SSHStats m_stats;
    private int m_position;
    private string m_playerName;
    private string m_country;
    private int m_score;
    private Sprite m_flag;

	#endregion

	#region Serialized Fields
	[SerializeField]
	private RectTransform m_lintelBottom;

    [Header("Stats labels")]
    [SerializeField]
    private Text goalsStat;

    [SerializeField]
    private Text trainingsStat;

    [SerializeField]
    private Text starsStat;

    [SerializeField]
    private Text likesStat;

    [SerializeField]
    private Text itemsStat;

    [SerializeField]
    private Text Name;
    [SerializeField]
    private Text Country; // Country
    [SerializeField]
    private Text Score; // Score
    [SerializeField]
    private Text Position; // Position

    [SerializeField]
    private Image Flag; // Flag Image
    [SerializeField]
    private Image Rank; // Rank icon

    #endregion

    private void Start()
    {
        CharacterCustomization.Instance.EnableCharacter(true, -1);
    }

    /// <summary>
    /// Values are stored before FillData runs because FillData reads them from the fields, and the
    /// serialized labels and images must already be assigned.
    /// </summary>
    public void Init(CustomizationOutFit outfit, AgentStyleAndColor look, PlayfabManager.SSHStats stats, int position, string playerName, Sprite flag, string country, int score)
    {
        m_outfit = outfit;
        m_look = look;
        m_stats = stats;
        m_position = position;
        m_playerName = playerName;
        m_country = country;
        m_score = score;
        m_flag = flag;

        CharacterCustomization.Instance.CurrentModel.SetBasicLook(look);
        CharacterCustomization.Instance.CurrentModel.SetOutfit(outfit);

        GrabReferences();
        FillData();

        // Hides the map popup canvas while this panel is open; both exit paths turn it back on.
        SetCanvasVisibility(false);
    }

    private void SetCanvasVisibility(bool visible)
    {
        var canvas = SSHMenu.Instance.MapUI.Popup02.GetComponent<Canvas>();
        canvas.enabled = visible;
    }

    public void Close()
    {
        CharacterCustomization.Instance.CurrentModel.ResetRotation();
        CharacterCustomization.Instance.EnableCharacter(false, -1);
        SetCanvasVisibility(true);
		// Unity's object truth test, so nothing is called when the ranking GUI is absent or
		// destroyed.
		if (SSHMenu.Instance.PlayerRankingGUI)
		{
			SSHMenu.Instance.PlayerRankingGUI.OnButtonClose();
		}
        GameObject.Destroy(gameObject);
    }

    public void GoBack()
    {
        CharacterCustomization.Instance.CurrentModel.ResetRotation();
        CharacterCustomization.Instance.EnableCharacter(false, -1);
        SetCanvasVisibility(true);
        GameObject.Destroy(gameObject);
    }

    private void GrabReferences()
    {
    }

    private void FillData()
    {
        // Fill Names
        Name.text = m_playerName;

        // The key is "K_" plus the country's display name with spaces removed; for example, a name
        // "United States" becomes "K_UnitedStates".
        Country.text = Localization.Get("K_" + NationsData.GetName(NationsData.GetCountryData(m_country)).Replace(" ", string.Empty));

        // Fill position
        Position.text = m_position.ToString();
        Score.text = m_score.ToString();

        // Fill stats
        goalsStat.text = m_stats.Goals.ToString();
        trainingsStat.text = m_stats.TotalTrainings.ToString();
        starsStat.text = m_stats.TotalStars.ToString();
        likesStat.text = m_stats.CurrencySpent.ToString();
        itemsStat.text = m_stats.TotalBoughtItems.ToString();

        // Fill flag
        Flag.sprite = m_flag;

        // The score picks a popularity range index, which selects the rank icon; the index must
        // fall within rankIcons.
        int index = Singleton<SSHPopularityMNG>.Instance.GetCurrentRangeIndex(m_score);
        Rank.sprite = AssetReferences.Instance.rankIcons[index];
    }
}
