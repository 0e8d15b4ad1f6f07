using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

namespace Telvano.SS.AI
{
    public class SSAction : Action
    {
        #region PROTECTED FIELDS
        protected Agent m_agent;
        #endregion

        #region PUBLIC METHODS
        public override void OnStart()
        {
           m_agent = GetComponent<Agent>();
        }
        #endregion
    }
}
