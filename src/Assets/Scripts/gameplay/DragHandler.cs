/*
 * Moves a ScrollRect's content by one season map height when the map changes during a drag, and
 * repeats that move on every later drag event until the drag ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DragHandler : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler {
	
	private bool m_resnapping;
	private bool m_lastResnapWasPrevious;

	private bool m_isDragging;

	public void OnBeginDrag(PointerEventData eventData) {
		m_isDragging = true;
	}

	public void OnEndDrag(PointerEventData eventData) {
		m_isDragging = false;
		m_resnapping = false;
	}

	public void OnDrag(PointerEventData eventData) {
		if (m_resnapping) {
			Resnap(m_lastResnapWasPrevious);
		}
	}

	public void Resnap(bool isPrevious) {
		Vector2 anchoredPosition = GetComponent<ScrollRect>().content.anchoredPosition;
        // Previous moves the content down and next moves it up, by SEASON_MAP_SIZE.
        anchoredPosition.y += SSHeroValues.SEASON_MAP_SIZE * (isPrevious ? -1 : 1);
		GetComponent<ScrollRect>().content.anchoredPosition = anchoredPosition;

		if (!m_resnapping) {
			OnMapChanged(isPrevious);
		}
	}
	
	public void OnMapChanged(bool isPrevious){
		// A map change outside a drag is ignored.
		if (!m_isDragging) {
			return;
		}
		m_resnapping = true;
		m_lastResnapWasPrevious = isPrevious;
	}
}
