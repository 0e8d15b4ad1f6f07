/*
 * A color swatch button: SetColor and SetBorderColor tint its fill and frame images, and OnClick
 * reports ColorID to the PersonalizationGUI found above it in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonColor : MonoBehaviour
{
	public Image color;
	public Image frame;
	PersonalizationGUI m_personalizationGUI;
	
	public int ColorID;
	
	// Use this for initialization
	void Start()
	{
		transform.localScale = Vector3.one;
		// The search starts at the parent, so a PersonalizationGUI on this object itself is not
		// used; OnClick needs Start to have run first.
		m_personalizationGUI = transform.parent.GetComponentInParent<PersonalizationGUI>();
	}
	
	public void SetColor(Color col)
	{
		color.color = col;
	}
	
	public void SetBorderColor(Color col)
	{
		frame.color = col;
	}
	
	public void OnClick()
	{
		m_personalizationGUI.ColorItem( ColorID);
	}

}
