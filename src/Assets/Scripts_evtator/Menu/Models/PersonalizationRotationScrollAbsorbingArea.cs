/*
 * Same rotation area, but its empty drag handler catches drags so an enclosing scroll view never
 * receives them.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PersonalizationRotationScrollAbsorbingArea : PersonalizationRotationArea, IDragHandler {
	public void OnDrag(PointerEventData eventData) { }
}
