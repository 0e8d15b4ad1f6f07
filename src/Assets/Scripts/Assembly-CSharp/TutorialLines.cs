/*
 * Shows at most one of six tutorial guide lines. Awake caches the children TutorialLine01 to
 * TutorialLine06, storing null when a child is missing, and hides them all. ShowLine hides every
 * line and then activates the one matching an index from 1 to 6. The static methods go through
 * Instance, so a TutorialLines must have awakened before ShowLine or HideLines is called.
 */
using UnityEngine;

public class TutorialLines : MonoBehaviour
{
	public static TutorialLines Instance { get; private set;}

	private void Awake()
	{
		Instance = this;
        m_line1 = transform.Find("TutorialLine01") != null ? transform.Find("TutorialLine01").gameObject : null;
        m_line2 = transform.Find("TutorialLine02") != null ? transform.Find("TutorialLine02").gameObject : null;
        m_line3 = transform.Find("TutorialLine03") != null ? transform.Find("TutorialLine03").gameObject : null;
        m_line4 = transform.Find("TutorialLine04") != null ? transform.Find("TutorialLine04").gameObject : null;
        m_line5 = transform.Find("TutorialLine05") != null ? transform.Find("TutorialLine05").gameObject : null;
        m_line6 = transform.Find("TutorialLine06") != null ? transform.Find("TutorialLine06").gameObject : null;
		DissableLines();
	}

	private void DissableLines()
	{
		try
		{
			// If a cached line is null, the first SetActive on it throws; the lines after it keep
			// their state and the error is logged.
			m_line1.SetActive(false);
			m_line2.SetActive(false);
			m_line3.SetActive(false);
			m_line4.SetActive(false);
			m_line5.SetActive(false);
			m_line6.SetActive(false);
		}
		catch (System.Exception e)
		{
			Debug.LogError( "Error al ocultar lineas de tutorial: " + e.Message );
		}
	}

	public static void ShowLine(int index)
	{
		Instance.DissableLines();
		try
		{
			// An index outside 1 to 6, such as 0 or 7, leaves every line hidden.
			if (index == 1)
			{
				Instance.m_line1.SetActive(true);
			}
			if (index == 2)
			{
				Instance.m_line2.SetActive(true);
			}
			if (index == 3)
			{
				Instance.m_line3.SetActive(true);
			}
			if (index == 4)
			{
				Instance.m_line4.SetActive(true);
			}
			if (index == 5)
			{
				Instance.m_line5.SetActive(true);
			}
			if (index == 6)
			{
				Instance.m_line6.SetActive(true);
			}
		}
		catch (System.Exception e)
		{
			Debug.LogError( "Error al mostrar linea de tutorial: " + e.Message );
		}
	}

	public static void HideLines()
	{
		Instance.DissableLines();
	}

	private GameObject m_line1;
	private GameObject m_line2;
	private GameObject m_line3;
	private GameObject m_line4;
	private GameObject m_line5;
	private GameObject m_line6;
}
