/*
 * Shows the popup for a popularity rank penalty after cycles without play. Show finds child
 * widgets, which also hides the object and wires the OK button, then reactivates it, hides OK and
 * fills in the cycles, the penalty, the per-range likes and the rank badge. When a next range
 * exists, a coroutine drains the progress bar from the fill before the penalty to the current
 * fill, then reveals OK. At the top range the bar is full and OK shows at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopularityRangeLostGUI : MonoBehaviour
{
    #region private references
    Text m_daysWithoutMatch;
    Text m_lostRange;
    Text m_likesEarnThisRange;
    Text m_rangeCurrentProgressText;
    Slider m_rangeCurrentProgress;
    Slider m_rangeLostProgress;
    Button m_okButton;
    GameObject m_rankPrefab;
    #endregion

    #region private methods
    private void SetReferences()
    {
        const string dataContainerPath = "Container/DataContainer/";
        m_daysWithoutMatch = transform.Find(dataContainerPath + "CyclesWithoutMatch/Cycles").GetComponent<Text>();
        m_lostRange = transform.Find(dataContainerPath + "RankProgressBar/LabelRank/Text").GetComponent<Text>();
        m_likesEarnThisRange = transform.Find(dataContainerPath + "RankImprovementsLayout/LabelText").GetComponent<Text>();
        m_okButton = transform.Find("Container/Footer/OkButton").GetComponent<Button>();
        m_rangeCurrentProgressText = transform.Find(dataContainerPath + "RankProgressBar/RankBarNumber").GetComponent<Text>();
        m_rangeCurrentProgress = transform.Find(dataContainerPath + "RankProgressBar/RankActualProgressBar").GetComponent<Slider>();
        m_rangeLostProgress = transform.Find(dataContainerPath + "RankProgressBar/RankHigherProgressBar").GetComponent<Slider>();
        m_rankPrefab = transform.Find("Container/RangeBackground/RageIcon").gameObject;

        // ResetGui deactivates the object, which is why Show re-enables it right after this call.
        ResetGui();
    }

    private void ResetGui()
    {
        gameObject.SetActive(false);
        // Clearing first keeps exactly one OnContinueClick listener, however often ResetGui runs.
        m_okButton.onClick.RemoveAllListeners();
        m_okButton.onClick.AddListener(OnContinueClick);
    }

    void OnPopularityPenalty(SSHProgressDataModels.SSHPopularityInitialInfo popularityInfo)
    {
        //cycles
        m_daysWithoutMatch.text = popularityInfo.CyclesWithoutPlaying.ToString();

        //current and next ranges
        var currentAndNextRanges = Singleton<SSHPopularityMNG>.Instance.GetCurrentAndNextRanges();
        var current = currentAndNextRanges[0];
        var next = currentAndNextRanges[1];
        m_lostRange.text = popularityInfo.TotalPenalty.ToString();

        if (next != null)
        {
            // CurrentPopularity is treated as the value after the penalty, so adding TotalPenalty
            // back gives the earlier fill. For example, ranges starting at 100 and 200, popularity
            // 130 and penalty 20 give 0.5 before and 0.3 after.
            float rank = (float)(Singleton<SSHPopularityMNG>.Instance.CurrentPopularity + popularityInfo.TotalPenalty - current.MinPopularityRange) / (next.MinPopularityRange - current.MinPopularityRange);
            float rankAfterLost = (float)(Singleton<SSHPopularityMNG>.Instance.CurrentPopularity - current.MinPopularityRange) / (float)(next.MinPopularityRange - current.MinPopularityRange);

            StartCoroutine(AnimateRankProgress(rank, rankAfterLost, next));
        }
        else
        {
            // No next range means the top range: the bar is full, the text reads like "500/∞", and
            // there is no animation.
            m_rangeCurrentProgress.value = 1;
            m_rangeCurrentProgressText.text = string.Format("{0}/{1}", Singleton<SSHPopularityMNG>.Instance.CurrentPopularity, "∞");
            m_okButton.gameObject.SetActive(true);
        }

        //likes earned per range
        SSHProgressDataModels.SSHPopularityRange rangeData = Singleton<SSHPopularityMNG>.Instance.GetCurrentRange();

        m_likesEarnThisRange.text = "+" + rangeData.CurrencyEarnBonus + " " + Localization.Get("K_LikesRankInfo");

        //current Badge
        if (m_rankPrefab.transform.childCount > 0)
            Destroy(m_rankPrefab.transform.GetChild(0).gameObject);

        int currentRangeIndex = Singleton<SSHPopularityMNG>.Instance.GetCurrentRangeIndex();
        // The previous badge was removed above, so reopening doesn't stack icons; the range index
        // must lie within bigRanges.
        Instantiate(AssetReferences.Instance.bigRanges[currentRangeIndex], m_rankPrefab.transform);
    }

    IEnumerator AnimateRankProgress(float rankBeforeLost, float rankAfterLost, SSHProgressDataModels.SSHPopularityRange next)
    {
        m_rangeCurrentProgress.value = rankBeforeLost;
        // The lost bar stays at the old fill behind the current bar, so the drained strip shows
        // the penalty.
        m_rangeLostProgress.value = rankBeforeLost;
        m_rangeCurrentProgressText.text = string.Format("{0}/{1}", Singleton<SSHPopularityMNG>.Instance.CurrentPopularity, next.MinPopularityRange);

        yield return new WaitForSeconds(1f);
        float current = 1f;
        do
        {
            // current falls from 1 to 0 over about a second, and Lerp(after, before, current)
            // moves the bar from the old fill to the new one. Lerp clamps t, so the last frame
            // lands exactly on rankAfterLost.
            current -= Time.deltaTime;
            m_rangeCurrentProgress.value = Mathf.Lerp(rankAfterLost, rankBeforeLost, current);
            yield return new WaitForEndOfFrame();

        } while (current > 0f);

        m_okButton.gameObject.SetActive(true);
    }
    #endregion

    #region public methods
    public void Show(SSHProgressDataModels.SSHPopularityInitialInfo popularityInfo)
    {
        SetReferences();
        gameObject.SetActive(true);
        m_okButton.gameObject.SetActive(false);
        // Called after SetActive(true) because the coroutine it may start needs an active
        // GameObject.
        OnPopularityPenalty(popularityInfo);
    }

    void OnContinueClick()
    {
        ResetGui();
        Destroy(gameObject);
    }
    #endregion
}
