using System.Linq;
using UnityEngine;

// Sends analytics events; deltaDNA is not here, so an event goes to the log with its parameters and screen.
public class SSHDeltaDna : Singleton<SSHDeltaDna>
{
    public void SendEvent(DeltaDnaTypes.Events gameEvent)
    {
        string parameters = string.Join(", ", DeltaDnaData.Parameters.Select(p => p.Key + "=" + p.Value));
        Debug.Log("[deltaDNA] " + gameEvent + " on " + DeltaDnaData.CurrentScreen + (parameters.Length > 0 ? " {" + parameters + "}" : ""));
        DeltaDnaData.Parameters.Clear();
    }
}
