using System;
using UnityEngine;

// The support popup opened by a low rating: the player may write to support, then both popups close.
public class SupportGUI : MonoBehaviour
{
    private string m_AdditionalInfo;
    private AssesmentGUI m_AssesmentGUI;
    private Action m_CloseAction;

    public void Init(string additionalInfo, AssesmentGUI assesmentGUIReference, Action closeAction)
    {
        m_AdditionalInfo = additionalInfo;
        m_AssesmentGUI = assesmentGUIReference;
        m_CloseAction = closeAction;
    }

    public void SendToSupport()
    {
        Application.OpenURL("mailto:support@example.com?subject=Rating%20" + m_AdditionalInfo);
        SSHProgressData.Instance.SetAppVoted();
        Close();
    }

    public void Close()
    {
        SSHSound.Button(0.75f);
        if (m_CloseAction != null)
        {
            m_CloseAction();
        }
        Destroy(m_AssesmentGUI.gameObject);
        Destroy(gameObject);
    }
}
