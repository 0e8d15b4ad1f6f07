/*
 * Shows a connection-lost popup when PlayfabManager raises OnDisconnected, then retries login on a
 * coroutine. If the player is still logged out afterwards, it swaps in a second popup whose
 * callback restarts the whole cycle.
 */
using Debugger = Telvano.Debugging.Debugger;
using UnityEngine;

public class SSHNoConnection : MonoBehaviour
{

	Transform m_popUpParent;
	GameObject m_popup;
	GameObject m_checkPopup;
	public const int CONNECTION_RETRIES = 2;

	void Awake()
	{
		m_popUpParent = GetComponentInParent<Canvas>().transform.Find("PopUpLayers/PopUp02");
		PlayfabManager.Instance.OnDisconnected += ShowNoInternetConnection;
	}
	void OnDestroy()
	{
		if (PlayfabManager.Instance != null)
		{
			PlayfabManager.Instance.OnDisconnected -= ShowNoInternetConnection;
		}
	}
	public void ShowNoInternetConnection()
	{
		// The m_popup check stops repeated disconnect events from stacking popups or starting
		// parallel retry coroutines while a cycle is running.
		if (!m_popup)
		{
			Debug.Log("Conexión perdida.");
			if (m_checkPopup)
			{
				Destroy(m_checkPopup);
				m_checkPopup = null;
			}
			m_popup = PopupLauncher.ConnectionLostPopup(m_popUpParent);
			StartCoroutine(CheckConnection());
		}
	}
	System.Collections.IEnumerator CheckConnection()
	{
		int f = 0;
		yield return new WaitForSecondsRealtime(1f);
		// With CONNECTION_RETRIES at 2, this makes at most two login attempts, after a 1 s wait
		// and then 2 s apart, and stops early once LoggedIn.
		while (f < CONNECTION_RETRIES && !PlayfabManager.Instance.LoggedIn)
		{
			f++;
			Debug.Log("Intento " + f + " de Login.");

			if (PlayfabManager.Instance.ConnectionLost)
			{
				SSHMenu.Instance.PlayfabLoginOnConnectionLost();
			}
			else
			{
				SSHMenu.Instance.PlayfabLogin();
			}
			yield return new WaitForSecondsRealtime(2f);
		}
		Destroy(m_popup);
		m_popup = null;
		if (!PlayfabManager.Instance.LoggedIn)
		{
			Debug.Log("No hemos conseguido loguear, mostramos popup de checkea modem, etc.");
			m_checkPopup = PopupLauncher.ConnectionLostCheckPopup(m_popUpParent, () => { ShowNoInternetConnection(); });
		}
	}
}
