/*
 * Runs the player stats screen: a scrollable popularity bar made of PlayerProgressPieceGUI pieces,
 * totals labels, and bookmarks that scroll the bar. Start fills every piece from the popularity
 * ranges. SetReferences then finds the first piece flagged current and turns its offset into the
 * up bookmark's target, and LerpTo animates the ScrollRect there. While an animation runs, scroll
 * events do not update the bookmarks. OnEnable and OnDestroy show and hide the customization
 * character and the main tabs, and OnDestroy fires OnClosed once.
 */
using Telvano;
using Telvano.CharacterCustomization;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Displays the player's progressed stats and popularity rewards, and opens the screen with the other players' leaderboard ranking.
/// </summary>
public class PlayerStatsGUI : MonoBehaviour {
    [Header("Rewards bar")]
    [SerializeField] private GameObject m_slidersContainer;
    [SerializeField] private ScrollRect m_scrollProgress;

    /// <summary>
    /// Content height in pixels; offsets are divided by it to get normalized scroll positions.
    /// </summary>
    private float m_scrollContentSizeY;

    [Header("Bookmarks")]
    [SerializeField] private GameObject m_bookmarkBottom;
    [SerializeField] private GameObject m_bookmarkUp;
    [SerializeField] private GameObject m_bookmarkBlock;

    [Header("Spacing")]
    [SerializeField] private RectTransform m_lintelTop;
    [SerializeField] private RectTransform m_lintelBottom;

    [Header("Stats labels")]
    [SerializeField] private Text goalsStat;
    [SerializeField] private Text trainingsStat;
    [SerializeField] private Text starsStat;
    [SerializeField] private Text likesStat;
    [SerializeField] private Text itemsStat;

    /// <summary>
    /// m_currentPositionY is the pixel offset of the current piece; m_initPositionY holds the
    /// height of one piece.
    /// </summary>
    private float m_currentPositionY;
    private float m_initPositionY;
    
    private List<PlayerProgressPieceGUI> m_sliders = new List<PlayerProgressPieceGUI>();
    private bool m_lerp;

    public Action OnClosed;

    private void Awake()
    {
        foreach (var slider in m_slidersContainer.GetComponentsInChildren<PlayerProgressPieceGUI>(false))
        {
            m_sliders.Add(slider);
        }

        // Reversed so index 0 is the last piece in hierarchy order; FillSliders fills pieces in
        // this order, from the lowest milestone up.
        m_sliders.Reverse();
    }

    private void Start()
    {
        FillSliders(Singleton<SSHPopularityMNG>.Instance.CurrentPopularity, (int)Singleton<SSHPopularityMNG>.Instance.MaxPopularityReached);

        m_bookmarkBlock.SetActive(false);
        m_bookmarkUp.GetComponentInChildren<Text>(true).text = Singleton<SSHPopularityMNG>.Instance.CurrentPopularity.ToString();

        // Must come after FillSliders, because it reads the isCurrent flags that Fill sets.
        SetReferences();
        OnBookMarkUp();
        FillStats();
    }

    private void SetReferences()
    {
        m_scrollContentSizeY = m_scrollProgress.content.rect.height;
        // Offsets below take every piece to be as tall as the first one.
        m_initPositionY = (m_sliders[0].transform as RectTransform).rect.height;

        for (var index = 0; index < m_sliders.Count; index++)
        {
            if (m_sliders[index].isCurrent)
            {
                // Example: a current piece at index 3, piece height 200 and bottom lintel 50 give
                // 650. With content 1000 and top lintel 100 the cap is 900, so 650 stays and the
                // up target is 0.65.
                float local = index * m_initPositionY + m_lintelBottom.rect.height;
                m_currentPositionY = Mathf.Min(local, m_scrollContentSizeY - m_lintelTop.rect.height);
                break;
            }
        }

        UpdateBookmarks(m_scrollProgress.verticalNormalizedPosition);
    }

    private void OnEnable()
    {
        // Unity calls OnEnable before Start, so on the first enable no piece is flagged current
        // yet; Start calls this again after filling.
        SetReferences();

        Singleton<MainTabsMNG>.Instance.HideAllTabs();
        CharacterCustomization.Instance.EnableCharacter(true);
        SSHProgressData.Instance.InitCharacterLookAndOutfit(true);

        CharacterCustomization.Instance.CurrentModel.SetBasicLook(SSHProgressData.Instance.PlayerLook);
        CharacterCustomization.Instance.CurrentModel.SetOutfit(SSHProgressData.Instance.PlayerOutfit);
    }
    
    private void OnDestroy()
    {
        CharacterCustomization.Instance.EnableCharacter(false);

        if (OnClosed != null)
        {
            OnClosed.Invoke();
            // Cleared after the call, so the callback runs at most once.
            OnClosed = null;
        }

        Singleton<MainTabsMNG>.Instance.ShowAllTabs();
    }

    public void OnCloseButton()
    {
        SSHSound.Button();
        DeltaDnaData.SetCurrentScreen(DeltaDnaTypes.Screens.Map);
        Destroy(gameObject);
    }

    public void OnRankingButton()
    {
        var rankingScreen = PopupLauncher.RankingPopup(SSHMenu.Instance.MapUI.Popup02).GetComponent<PlayerRankingGUI>();
        rankingScreen.PlayerStatsScreen = this;
    }

    private void FillSliders(int upTo, int maxReached)
    {
        List<SSHProgressDataModels.SSHPopularityRange> ranks = Singleton<SSHPopularityMNG>.Instance.GetRanges().Ranges;
        List<float> milestones = new List<float>();
        for (int i = 0; i < ranks.Count; i++)
        {
            milestones.Add(ranks[i].MinPopularityRange);
            if (i < ranks.Count - 1)
            {
                // A midpoint milestone is added between each pair of range minimums: minimums 0,
                // 100, 300 give milestones 0, 50, 100, 200, 300.
                milestones.Add((ranks[i].MinPopularityRange + ranks[i + 1].MinPopularityRange) / 2);
            }
        }

        for (int i = 0; i < milestones.Count - 1; i++)
        {
            // Each piece spans two neighbouring milestones, so there is one piece fewer than
            // milestones (four in the example), and m_sliders must hold at least that many.
            m_sliders[i].Fill(i, (int)milestones[i + 1], (int)milestones[i], upTo, maxReached);
        }
    }

    private void FillStats()
    {
        goalsStat.text = SSHProgressData.Instance.PlayerTotalGoals.ToString();
        trainingsStat.text = SSHProgressData.Instance.PlayerTotalTrainings.ToString();
        starsStat.text = SSHProgressData.Instance.GetTotalStars().ToString();
        likesStat.text = SSHProgressData.Instance.PlayerTotalLikes.ToString();
        itemsStat.text = SSHProgressData.Instance.PlayerTotalItems.ToString();
    }

    public void OnProgressScroll(Vector2 pos)
    {
        if (!m_lerp)
        {
            UpdateBookmarks(pos.y);
        }
    }

    public void OnBookMarkBottom()
    {
        StartCoroutine(LerpTo(0));
    }

    public void OnBookMarkUp()
    {
        StartCoroutine(LerpTo(m_currentPositionY / m_scrollContentSizeY));
    }

    private void UpdateBookmarks(float y)
    {
        // The bottom bookmark shows once the view is more than one piece height above the bottom.
        m_bookmarkBottom.SetActive(y > m_initPositionY / m_scrollContentSizeY);

        // The up bookmark shows only while the current piece's target lies more than 0.05 above
        // the view, e.g. target 0.65 with the view at 0.5.
        m_bookmarkUp.SetActive(m_currentPositionY / m_scrollContentSizeY - y > 0.05f);
    }

    private void HideBookmarks()
    {
        m_bookmarkBottom.SetActive(false);
        m_bookmarkUp.SetActive(false);
    }

    private IEnumerator LerpTo(float yNormalizedPosition)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        var startingNormalizedPosition = m_scrollProgress.verticalNormalizedPosition;
        m_lerp = true;

        m_bookmarkBlock.SetActive(true);

        // A start already at the target gives true here and false in the loop test, so the loop is
        // skipped.
        bool initialSign = m_scrollProgress.verticalNormalizedPosition - yNormalizedPosition >= 0;
        while (m_scrollProgress.verticalNormalizedPosition - yNormalizedPosition > 0 == initialSign)
        {
            // Each frame moves by the fixed share (target minus start) times deltaTime times 4, so
            // any trip takes about a quarter second. The loop ends once the view crosses the
            // target, possibly a little past it.
            m_scrollProgress.verticalNormalizedPosition += (yNormalizedPosition - startingNormalizedPosition) * Time.deltaTime * 4;
            yield return new WaitForEndOfFrame();
        }
        m_bookmarkBlock.SetActive(false);
        m_lerp = false;

        // The bookmarks are set from the target rather than from the final, possibly overshot,
        // position.
        UpdateBookmarks(yNormalizedPosition);
    }
}
