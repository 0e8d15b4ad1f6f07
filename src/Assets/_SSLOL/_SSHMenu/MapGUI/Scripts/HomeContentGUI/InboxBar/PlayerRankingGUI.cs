/*
 * Shows the leaderboard screen opened from the stats screen. Start chains three PlayfabManager
 * requests (local board, global board, then the player's own entry), each issued from the previous
 * callback. Only after the last one does it fill the player slot and the list. SwitchLoadedRanking
 * toggles the list between global and local entries and scrolls to match. The two exit handlers
 * restore the popup canvas and character look and unregister from SSHMenu.
 */
using Telvano.CharacterCustomization;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Behaviour for the player's table screen. Shows the local and global leaderboards as well as the player's position and score.
/// </summary>

public class PlayerRankingGUI : MonoBehaviour {
    [SerializeField] private RankingSlotGUI m_playerSlot;
    [SerializeField] private GameObject m_topButton;
    [SerializeField] private ScrollRect m_rankingScroll;
    [SerializeField] private Transform m_slotsContent;

    private List<PlayfabDataModelBase.LeaderboardEntryModel> m_globalEntries;
    private List<PlayfabDataModelBase.LeaderboardEntryModel> m_localEntries;
    private PlayfabDataModelBase.LeaderboardEntryModel m_playerEntry;
    /// <summary>
    /// Flipped at the end of each SwitchLoadedRanking; true means the global list is the one now
    /// shown.
    /// </summary>
    private bool m_showingGlobal;

    public PlayerStatsGUI PlayerStatsScreen { get; set; }

    private void Start()
    {
        // The loading indicator is a child of m_slotsContent, so the first LoadRanking destroys it
        // along with the old slots.
        Instantiate(AssetReferences.Instance.Loading, m_slotsContent);

        PlayfabManager.Instance.GetLocalLeaderBoard(delegate (List<PlayfabDataModelBase.LeaderboardEntryModel> localList)
        {
            m_localEntries = localList.Where(entry => entry != null).ToList();

            PlayfabManager.Instance.GetGlobalLeaderBoard(delegate (List<PlayfabDataModelBase.LeaderboardEntryModel> globalList)
            {
                m_globalEntries = globalList.Where(entry => entry != null).ToList();

                PlayfabManager.Instance.GetPlayerLeaderBoardEntry(delegate (PlayfabDataModelBase.LeaderboardEntryModel entry)
                {
                    // The callback can arrive after this screen was destroyed; Unity's null check
                    // on the serialized slot then ends it early.
                    if (m_playerSlot == null)
                    {
                        return;
                    }

                    m_playerEntry = entry;
                    LoadPlayerSlot();
                    // The first call runs with m_showingGlobal false, so the global list is shown
                    // first, scrolled to the top.
                    SwitchLoadedRanking();
                    // Hides the popup underneath while this screen is up; RestoreCustomization
                    // turns it back on.
                    SSHMenu.Instance.MapUI.Popup01.GetComponent<Canvas>().enabled = false;

                    if (m_playerEntry.Position < 5)
                    {
                        m_topButton.GetComponentInParent<Button>().interactable = false;
                    }
                });
            });
        });

        SSHMenu.Instance.PlayerRankingGUI = this;
    }

    private void LoadPlayerSlot()
    {
        m_playerSlot.gameObject.SetActive(true);

        // Positions are zero-based. From 100 on, the entry's own position is used. Below that, the
        // global list's position is preferred, falling back to the entry's own when the player is
        // not in that list.
        var needsRankingSwitching = m_playerEntry.Position >= 100;
        var position = needsRankingSwitching ? m_playerEntry.Position : FindPlayerGlobalPosition();

        // Pre-increment turns the zero-based position into the displayed rank, e.g. position 0
        // shows 1.
        m_playerSlot.Init(++position, m_playerEntry.PlayfabId, m_playerEntry.PlayerName, m_playerEntry.CountryCode, m_playerEntry.StatValue, true);
    }

    private int FindPlayerGlobalPosition()
    {
        foreach (var entry in m_globalEntries)
        {
            if(entry.PlayfabId == m_playerEntry.PlayfabId)
            {
                return entry.Position;
            }
        }

        return m_playerEntry.Position;
    }

    /// <summary>
    /// Rebuilds the leaderboard slots, setting each player's username, country flag and leaderboard score at their position.
    /// </summary>
    private void LoadRanking(List<PlayfabDataModelBase.LeaderboardEntryModel> entries)
    {
        foreach (Transform slot in m_slotsContent)
        {
            Destroy(slot.gameObject);
        }

        foreach (var entry in entries)
        {
            if (entry.PlayerName == null)
            {
                continue;
            }

            var slot = Instantiate(AssetReferences.Instance.RankingSlotPrefab, m_slotsContent).GetComponent<RankingSlotGUI>();
            var highlighted = entry.PlayfabId == m_playerEntry.PlayfabId;

            slot.Init(entry.Position + 1, entry.PlayfabId, entry.PlayerName, entry.CountryCode, entry.StatValue, highlighted);
        }
    }

    /// <summary>
    /// Shows the underlying popup again and restores the customization character's look.
    /// </summary>
    private void RestoreCustomization()
    {
        SSHMenu.Instance.MapUI.Popup01.GetComponent<Canvas>().enabled = true;

        CharacterCustomization.Instance.CurrentModel.SetBasicLook(SSHProgressData.Instance.PlayerLook);
        CharacterCustomization.Instance.CurrentModel.SetOutfit(SSHProgressData.Instance.PlayerOutfit);
    }

    public void SwitchLoadedRanking()
    {
        // For a player at positions 0 to 3 the global list stays up and the switch does nothing.
        if(m_playerEntry.Position < 4 && m_showingGlobal)
        {
            return;
        }

        LoadRanking(!m_showingGlobal ? m_globalEntries : m_localEntries);

        var position = 1f;
        if (m_showingGlobal)
        {
            // Passes the player's position, the local list's last and first positions and the 0 to
            // 1 scroll range, to place the view where the player sits in the local list.
            position = Telvano.RMath.Remap(
                m_playerEntry.Position, 
                m_localEntries.Last().Position, 
                m_localEntries[0].Position, 0, 1);
        }
        // The global view always opens at 1, the top of the list.
        m_rankingScroll.verticalNormalizedPosition = position;

        // The top button appears only on the local view, where pressing it switches back to the
        // global list.
        m_topButton.SetActive(m_showingGlobal);

        m_showingGlobal = !m_showingGlobal;
    }

    public void OnToStatsButton()
    {
        RestoreCustomization();
        DeltaDnaData.SetCurrentScreen(DeltaDnaTypes.Screens.Statistics);
        // Clears the registration made in Start; only this screen is destroyed, and the stats
        // screen underneath stays open.
        SSHMenu.Instance.PlayerRankingGUI = null;
        Destroy(gameObject);
    }

    public void OnButtonClose()
    {
        RestoreCustomization();

        // Set by PlayerStatsGUI.OnRankingButton; when present, the stats screen is closed too.
        if (PlayerStatsScreen)
        {
            PlayerStatsScreen.OnCloseButton();
        }
        SSHMenu.Instance.PlayerRankingGUI = null;
        Destroy(gameObject);
    }
}
