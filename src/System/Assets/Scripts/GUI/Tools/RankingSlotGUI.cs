/*
 * Shows one leaderboard row: position, name, score, flag and a decoration chosen by rank or by
 * whether the row is the local player. Init stores the row's data. OnClick uses that data to fetch
 * the player's outfit, style and stats one after another, then opens a profile popup.
 */
using UnityEngine;
using UnityEngine.UI;
using Telvano.CharacterCustomization;

public class RankingSlotGUI : MonoBehaviour
{
    [SerializeField]
    Text m_nameLabel;
    [SerializeField]
    Text m_scoreLabel;
    [SerializeField]
    Text m_positionLabel;
    [SerializeField]
    Image m_flag;
    [SerializeField]
    string m_playfabId;

    [Header("Type decos")]
    [SerializeField]
    GameObject m_enemyBase;
    [SerializeField]
    GameObject m_playerBase;
    [SerializeField]
    Image m_frame;

    GameObject m_loadingPanel;
    int m_position;
    string m_playerName;
    string m_country;
    int m_score;

    public void Init(int position, string playerId, string playerName, string country, int score, bool isPlayer)
    {
        // The country code "XX" skips the flag lookup, so the flag keeps the sprite it already
        // had.
        if (!country.Equals("XX"))
        {
            InitFlag(country);
        }

        m_position = position;
        m_playfabId = playerId;
        m_playerName = playerName;
        m_country = country;
        m_score = score;

        m_positionLabel.text = position.ToString();
        m_nameLabel.text = playerName;
        m_scoreLabel.text = score.ToString();

        // The top three get an avatar frame instead of a base, indexed in reverse: position 1 uses
        // avatarFrames[2] and position 3 uses avatarFrames[0].
        if (position <= 3)
        {
			m_frame.sprite = AssetReferences.Instance.avatarFrames[3 - position];
			m_frame.gameObject.SetActive(true);
        }
        else if (isPlayer)
        {
            m_playerBase.SetActive(true);
        }
        else
        {
            m_enemyBase.SetActive(true);
        }
    }

    void InitFlag(string country)
    {
        // "UK" is mapped to "GB" before the lookup.
        if (country.Equals("UK"))
        {
            country = "GB";
        }

        // A nonzero result is loaded as a sprite from Resources, using the number as the asset
        // name; a zero result leaves the flag unchanged.
        int flagAsset = NationsData.GetCountryData(country);
        if (flagAsset != 0)
        {
            m_flag.sprite = Resources.Load<Sprite>(flagAsset.ToString());
        }
    }

    public void OnClick()
    {
        m_loadingPanel = Instantiate(AssetReferences.Instance.LoadingPanel, SSHMenu.Instance.MapUI.Popup02);

        // Each request starts only inside the previous one's callback, so the popup opens once
        // outfit, style and stats have all arrived. The loading panel covers the wait.
        PlayfabManager.Instance.GetPlayerOutfit(m_playfabId, outfit =>
            PlayfabManager.Instance.GetPlayerStyle(m_playfabId, style =>
                PlayfabManager.Instance.GetPlayerStats(m_playfabId, stats =>
                {
                    Destroy(m_loadingPanel);

                    OtherPlayerStatsGUI playerSlot = PopupLauncher.OthePlayerProfilePopup(SSHMenu.Instance.MapUI.Bubble03).GetComponent<OtherPlayerStatsGUI>();

                    // A missing outfit falls back to the first default outfit, so the profile
                    // always has something to render.
                    if (outfit == null)
                    {
                        outfit = new CustomizationOutFit();
                        outfit.FromJSON(CharacterCustomization.Instance.DefaultOutfits[0].text);
                    }
                    
                    playerSlot.Init(outfit, style, stats, m_position, m_playerName, m_flag.sprite, m_country, m_score);
                })));
    }
}
