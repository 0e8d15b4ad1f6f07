/*
 * Calls the agent's ball-control hook each time the animator float "ControlEvent" rises through
 * zero during the state, and calls its control-finished hook on exit.
 */
using UnityEngine;

public class ControlStateBehavior: StateMachineBehaviour {

    private float m_lastControlEventValue;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // Starting at -1 means a ControlEvent of zero or more on the first update already counts
        // as a crossing.
        m_lastControlEventValue = -1;
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        var controlEventValue = animator.GetFloat("ControlEvent");

        // For example, a previous value of -0.2 followed by 0.1 triggers, but 0.1 followed by 0.3
        // does not.
        if (m_lastControlEventValue <= 0 && controlEventValue >= 0)
        {
            animator.GetComponent<Telvano.SS.AI.Agent>().AgentAnimOnBallControl();
        }

        m_lastControlEventValue = controlEventValue;
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

        animator.GetComponent<Telvano.SS.AI.Agent>().AgentAnimOnBallControlFinished();
    }

}
