using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using Telvano.RTween;
using Telvano.Debugging;

#pragma warning disable 618


public class LevelButtonGUI : MonoBehaviour
{
	#region PRIVATE_MEMBERS
	
	private Text m_label;
	private Button m_button;
	private int m_level;
	private GameObject m_FBFriend;
	private bool m_animate;

	private GameObject m_currentLevel;
	private GameObject m_starsLeft;
	private GameObject m_allStars;
	private GameObject m_locked;

	private GameObject m_starFill1, m_starFill2, m_starFill3;
	private Transform m_PositionRight;

	
	private RTweenBase m_LevelTween, m_GlowTween;
	private	RTweenBase m_starTween1, m_starTween2, m_starTween3;
	private bool m_starPlayed1, m_starPlayed2, m_starPlayed3;


	#endregion

	#region PUBLIC_MEMBERS

	public float TweenDelayStars = 0.25f;

	#endregion

	#region STATE_METHODS
    // Create the level buttons, setup name and add event to load the scene when pressed
	public void Setup(int level)
	{
		m_level = level;
		m_button = GetComponent<Button>();
		// Best way to add event when you create dynamically the button
		m_button.onClick.RemoveAllListeners();
		m_button.onClick.AddListener( ()=> 
			{
				// Click sound
				SSHSound.ButtonLevel(0.75f);
				// The lambda reads m_level when clicked, so it uses the value from the latest
				// Setup.
				SSHMenu.Instance.GoToLaunchLevel(m_level, null);
			}
		);

		m_label = GetComponentInChildren<Text> ();
		// m_level is zero-based, and the label shows it one-based: level 0 shows "1".
		m_label.text = (m_level + 1).ToString ();
		
		// Get the FB photo
		m_FBFriend = transform.Find("FacebookFriend/FacebookImageContainer").gameObject;

		// Search the elements of the UI
		m_currentLevel = transform.Find("Level/Current").gameObject;
		m_starsLeft = transform.Find("Level/Left").gameObject;
		m_allStars = transform.Find("Level/Full").gameObject;
		m_locked = transform.Find("Level/Locked").gameObject;

		m_starFill1 = transform.Find("Level/ContainerStars/StarLeft/StarFill").gameObject;
		m_starFill2 = transform.Find("Level/ContainerStars/StarMiddle/StarFill").gameObject;
		m_starFill3 = transform.Find("Level/ContainerStars/StarRight/StarFill").gameObject;
		m_PositionRight = transform.Find ("PositionRight").gameObject.transform;

		m_LevelTween = transform.Find("Level").GetComponent<RTweenBase>();
		m_GlowTween = transform.Find("Level/Glow").GetComponent<RTweenBase>();

		m_starTween1 = m_starFill1.GetComponent<RTweenBase> ();
		m_starTween2 = m_starFill2.GetComponent<RTweenBase> ();
		m_starTween3 = m_starFill3.GetComponent<RTweenBase> ();


		// First update
		UpdateUI ();
		// Shows the stars as they are now, with no animation, and sets the played flags.
		SetStarsUI(false);
	}

    // Update which UI elements are shown (STARS, CURRENT LEVEL, LOCKED, etc)
	public void UpdateUI(){

		// interactable also serves as the unlocked flag for the branches below.
		m_button.interactable = SSHProgressData.Instance.IsLevelUnlocked(m_level);
		transform.Find("Level/ContainerStars").gameObject.SetActive(m_button.interactable);
		m_animate = false;

		// Is locked
		if(!m_button.interactable) {

			// Only show the locked lock
			m_currentLevel.SetActive(false);
			m_starsLeft.SetActive(false);
			m_allStars.SetActive(false);
			m_locked.SetActive(true);
			// A locked level stops its animation and resets its pose.
			StopLevelTweens();
		} 

		// Is not cleared - Current level
		else if(!SSHProgressData.Instance.IsLevelCleared(m_level)){

			// Only show the current selected level
			m_currentLevel.SetActive(true);
			m_starsLeft.SetActive(false);
			m_allStars.SetActive(false);
			m_locked.SetActive(false);

			// Active animation
			m_animate = true;
			PlayLevelTweens();
		}

		// Cleared, check stars
		else{
			StopLevelTweens();

			// Stars 1–3 map to challenges 0–2.
			bool star1 = SSHProgressData.Instance.IsLevelChallengeCompleted(m_level, 0);
			bool star2 = SSHProgressData.Instance.IsLevelChallengeCompleted(m_level, 1);
			bool star3 = SSHProgressData.Instance.IsLevelChallengeCompleted(m_level, 2);

			// Is cleared - Does is have 3 stars?
			if(star1 && star2 && star3){
				// Only show the all stars
				m_currentLevel.SetActive(false);
				m_starsLeft.SetActive(false);
				m_allStars.SetActive(true);
			}
			// Is cleared - Does it have less than 3 stars?
			else{
				// Left stars
				m_currentLevel.SetActive(false);
				m_starsLeft.SetActive(true);
				m_allStars.SetActive(false);
			}

			m_locked.SetActive(false);
		}
	}

	public void ShowFBFriend()
	{
		// A null list means there is nothing to show for this level. Only the first friend is
		// used.
		List<PlayfabDataModelBase.FacebookFriendModel> friends =FacebookMNG.GetFriendsData(m_level); //check if FB friends data is ready for that level

		if(friends != null)//Creates image of friend if image exists and if not then no
		{
			m_FBFriend.transform.parent.gameObject.SetActive(true);
			Texture2D tex=friends[0].Image;
			if(tex!=null)
			{
				// Uses the whole texture, with the pivot at its bottom-left corner.
				m_FBFriend.GetComponent<Image>().sprite=Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
				Debugger.Log("HIGHLIGHTS", "<color=#ffcc00>sprite creado " + tex.width + "/" + tex.height + "</color>");
			}
			
		}
		else{
			m_FBFriend.transform.parent.gameObject.SetActive(false);
		}
	}

	public Transform GetMarkTransform(){
		return m_PositionRight;
	}
	
    // Launch the level
	public void OpenLevelPopUp(System.Action endAction = null){
		// Sound
		SSHSound.ButtonLevel(0.75f);

		SSHMenu.Instance.GoToLaunchLevel(m_level, endAction);
	}

	#endregion

	#region UNITY_METHODS
	
	private void OnEnable()
	{
	}
	
	private void OnDisable()
	{
		// Optimization
		StopLevelTweens();
	}

	#endregion

	#region PRIVATE_METHODS

	// Update the stars after a match
	public void UpdateStarsUIPostMatch(System.Action endAction = null)
	{
		StartCoroutine(LaunchStarsAndWait(endAction));
		// Yield To
		// Animate stars
		// End action
	}

	IEnumerator LaunchStarsAndWait(System.Action endAction = null)
	{
		// Wait if the menu is loading
		while(SSHMenu.Instance.IsLoading()){
			// Checks the menu's loading state every 0.25 s.
			yield return new WaitForSeconds(0.25f);
		}

		// Waint more to let the user see something has changed
		yield return new WaitForSeconds(SSHeroValues.WaitTimeForStarsUpdated);

		// Launch stars tween
		SetStarsUI(true);

		// Wait for the star tweens to finish
		for(int tries=0; ((m_starTween1.isPlaying || m_starTween2.isPlaying || m_starTween3.isPlaying)) && tries<20; tries++) {
			yield return new WaitForSeconds(0.5f);
		}

		// Do not wait more, inmediatelly update the rest of the
		// values of the level
		yield return new WaitForSeconds(0.1f);

		// Last event
		if(endAction != null) {
			endAction();
		}
	}

	


	// Set stars UI
	private void SetStarsUI(bool playTween=false){
		// Stars
		bool star1 = SSHProgressData.Instance.IsLevelChallengeCompleted(m_level, 0);
		bool star2 = SSHProgressData.Instance.IsLevelChallengeCompleted(m_level, 1);
		bool star3 = SSHProgressData.Instance.IsLevelChallengeCompleted(m_level, 2);

		// Play tween
		if(playTween){
			// The stars animate in their own coroutine. LaunchStarsAndWait follows them by polling
			// isPlaying.
			StartCoroutine(PlayStarsTweens(star1, star2, star3));
		}
		// Just update
		else{
			m_starFill1.SetActive(star1);
			m_starFill2.SetActive(star2);
			m_starFill3.SetActive(star3);

			// These flags record the stars already shown, so a later PlayStarsTweens animates only
			// stars earned since then.
			m_starPlayed1 = star1;
			m_starPlayed2 = star2;
			m_starPlayed3 = star3;
		}
	}

	// Play stars animations
	public IEnumerator PlayStarsTweens(bool star1, bool star2, bool star3)
	{
		// STAR 1
		if(star1 && !m_starPlayed1){
			m_starFill1.SetActive(true);
			m_starTween1.Play(false);
			m_starPlayed1 = true;

			// Wait a little bit to play next star
			yield return new WaitForSeconds(TweenDelayStars);
		}
		// STAR 3
		if(star3 && !m_starPlayed3){
			m_starFill3.SetActive(true);
			m_starTween3.Play(false);
			m_starPlayed3 = true;

			// Wait a little bit to play next star
			yield return new WaitForSeconds(TweenDelayStars);
		}
		// STAR 2 - TO BE IN THE MIDDLE OF FRONT
		if(star2 && !m_starPlayed2){
			m_starFill2.SetActive(true);
			m_starTween2.Play(false);
			m_starPlayed2 = true;

			// Wait a little bit to play next star
			yield return new WaitForSeconds(TweenDelayStars);
		}
	}

	// Optimize RTween playing/destroy situation
	private void StopLevelTweens(){
		// The fields are null until Setup runs, and OnDisable can call this before Setup. A
		// missing child leaves its tween null, and that tween is skipped.
		if(m_LevelTween == null || m_GlowTween == null){
			var l_LevelTransform = this.transform.Find("Level");
			var l_GlowTransform = this.transform.Find("Level/Glow");
			
			m_LevelTween = l_LevelTransform == null ? null : l_LevelTransform.GetComponent<RTweenBase>();
			m_GlowTween = l_GlowTransform == null ? null : l_GlowTransform.GetComponent<RTweenBase>() ;
		}
		
		// Stop already and reset properly the squad
		if(m_LevelTween != null){
			m_LevelTween.Stop();
			// Puts the level back at its local origin and shrinks the glow to zero scale, so a
			// stopped tween leaves no offset or visible glow.
			m_LevelTween.gameObject.transform.localPosition = Vector3.zero;
		}
		if(m_GlowTween != null){
			m_GlowTween.Stop();
			m_GlowTween.gameObject.transform.localScale = Vector3.zero;
		}
	}
	
	/// <summary>
	/// This has no null check, so it needs Setup to have found both tweens first.
	/// </summary>
	private void PlayLevelTweens(){
		// Play
		if(!m_LevelTween.isPlaying && m_LevelTween.gameObject.activeInHierarchy) {
			m_LevelTween.Play(false);
		}
		if(!m_GlowTween.isPlaying && m_GlowTween.gameObject.activeInHierarchy) {
			m_GlowTween.Play(false);
		}
	}
	

	#endregion
}
