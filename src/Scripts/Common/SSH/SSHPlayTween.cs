/*
 * Plays every tween in TargetTweens when the event system delivers a pointer event whose matching
 * bool is set, or once at Start when OnStart is set. Each event is gated independently, so
 * enabling several bools replays the same tweens for each of them.
 */
using UnityEngine;
using UnityEngine.EventSystems;

// Helpers that plays defined tweens from Editor when getting some events
public class SSHPlayTween : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{

	#region Events
	[Header("Events")]
	public bool OnStart;
	public bool Click;
	public bool Press;
	public bool Release;
	public bool PointerEnter;
	public bool PointerExit;
	#endregion

	public SSHTween[] TargetTweens;

	/// <summary>
	/// OnStart is checked only here, so turning it on after Start has run has no effect.
	/// </summary>
	void Start()
	{
		if(OnStart) foreach(SSHTween t in TargetTweens)
			t.Play();
	}


	#region Events
	public void OnPointerClick(PointerEventData eventData)
	{
		if(Click) foreach(SSHTween t in TargetTweens)
			t.Play();
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if(Press) foreach(SSHTween t in TargetTweens)
			t.Play();
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if(Release) foreach(SSHTween t in TargetTweens)
			t.Play();
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if(PointerEnter) foreach(SSHTween t in TargetTweens)
			t.Play();
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if(PointerExit) foreach(SSHTween t in TargetTweens)
			t.Play();
	}
	#endregion
}
