/*
 * After a frame's layout, sets the grid's square cell size so constraintCount rows fit the
 * parent's height; a frame later it refreshes an enclosing HorizontalScrollSnap, if there is one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.UI.Extensions;

public class GridContentFitter : MonoBehaviour
{
    void Start ()
	{
		StartCoroutine(ResizeGrid());
	}

	IEnumerator ResizeGrid()
	{
		yield return new WaitForEndOfFrame();

		GridLayoutGroup gridLayoutGroup = GetComponent<GridLayoutGroup>();
		float height = transform.parent.GetComponent<RectTransform>().rect.height;
		int rows = gridLayoutGroup.constraintCount;
		// For example, parent height 500, spacing.y 20 and 2 rows give (500 − 20) / 2 = 240 per
		// side.
		float newTileLength = (height - gridLayoutGroup.spacing.y) / rows;
		gridLayoutGroup.cellSize = new Vector2(newTileLength, newTileLength);
		yield return new WaitForEndOfFrame();
		if (transform.GetComponentInParent<HorizontalScrollSnap>() != null)
		{
			transform.GetComponentInParent<HorizontalScrollSnap>().UpdateLayout();
		}

	}
}
