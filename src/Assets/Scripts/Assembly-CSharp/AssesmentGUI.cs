/*
 * Drives a rating popup. Stars start disabled and the vote button starts locked. Picking a star
 * lights it and every lower-indexed star and unlocks voting, and Vote then branches on the chosen
 * index: low picks open a support popup, higher ones open the store page and mark the app voted.
 * Every way out ends in Close, which runs the callback stored by Init and destroys the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class AssesmentGUI : MonoBehaviour
{

	public enum AssesmentStates
	{
		SetState,
		Vote
	}

	public Text HeaderText;
	public Text DescriptionText;
	public Text NoVoteText;
	public Text LaterText;
	public Text VoteText;

	public string LocalizationKeyHeader;
	public string LocalizationKeyDescription;
	public string LocalizationKeyNoVote;
	public string LocalizationKeyLater;
	public string LocalizationKeyVote;

	public Button NoVoteButton;
	public Button LaterButton;
	public Button VoteButton;

	public Sprite IddleButtonSprite;
	public Sprite PressedButtonSprite;

	[Header("Stars")]
	public VoteStarItem[] VoteStarItems;
	public Sprite SelectedStarSprite;
	public Sprite DisabledStarSprite;

	private int m_CurrentStar;
	private System.Action m_CloseAction;

	void Start()
	{
		// Voting stays locked until SetCurrentStar runs, so Vote never acts on the default index 0
		// without a pick.
		VoteButton.interactable = false;
		NoVoteButton.image.sprite = IddleButtonSprite;
		LaterButton.image.sprite = IddleButtonSprite;
		VoteButton.image.sprite = IddleButtonSprite;
		foreach(var item in VoteStarItems)
		{
			item.SetSprite(DisabledStarSprite);
		}
		Localize();
	}

	public void Init(System.Action closeAction)
	{
		m_CloseAction = closeAction;
	}

	public void Localize()
	{
		HeaderText.text = Localization.Get(LocalizationKeyHeader);
		DescriptionText.text = Localization.Get(LocalizationKeyDescription);
		NoVoteText.text = Localization.Get(LocalizationKeyNoVote);
		LaterText.text = Localization.Get(LocalizationKeyLater);
		VoteText.text = Localization.Get(LocalizationKeyVote);
	}

	public void SetCurrentStar(int starIndex)
	{
		foreach(var item in VoteStarItems)
		{
			// The fill is cumulative: with starIndex 2, items whose StarIndex is 0, 1 or 2 get the
			// selected sprite and the rest get the disabled one.
			if( item.StarIndex <= starIndex )
			{
				item.SetSprite(SelectedStarSprite);
			}
			else
			{
				item.SetSprite(DisabledStarSprite);
			}
		}
		m_CurrentStar = starIndex;
		// Only the first pick unlocks the button and swaps its sprite; later picks just move
		// m_CurrentStar.
		if (!VoteButton.interactable)
		{
			VoteButton.interactable = true;
			VoteButton.image.sprite = PressedButtonSprite;
		}

		SSHSound.StarHud(0.75f);
	}

	public void Vote()
	{
		// Index 2 or lower goes to support and passes the index plus one as text, so index 2 sends
		// "3"; index 3 and up takes the store branch.
		if (m_CurrentStar <= 2)
		{
			PopupLauncher.ShowSupportPopup(transform.parent, (m_CurrentStar + 1).ToString(), this, m_CloseAction);
			SSHSound.Button(0.75f);
		}
		else
		{
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.game");
			SSHProgressData.Instance.SetAppVoted();
			Close(true);
		}
	}

	public void VoteLater()
	{
        // Unlike NoVote, this leaves the voted flag unset.
        Close(true);
	}

	public void NoVote()
	{
		SSHProgressData.Instance.SetAppVoted();
        Close(true);
	}

    public void Close(bool playSound = false)
    {
        if (playSound)
        {
            SSHSound.Button(0.75f);
        }
        // Init is optional; without it Close only plays the sound and destroys the popup.
        if (m_CloseAction != null)
        {
            m_CloseAction();
        }
        GameObject.Destroy(gameObject);
    }
}
