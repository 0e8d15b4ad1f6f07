/*
 * Holds one inspector-editable Rect; Rect takes x, y, width and height, so the default spans -20
 * to 0 on both axes.
 */
using UnityEngine;

public class AgentLimit : MonoBehaviour {

	public Rect Limit = new Rect(-20f, -20f, 20f, 20f);
}
