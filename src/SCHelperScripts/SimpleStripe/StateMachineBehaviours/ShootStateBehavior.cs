/*
 * During a shot, the first frame that "ControlEvent" turns positive tells the agent to stop time,
 * and shoot variations 4 and 5 also turn on root motion; leaving the enclosing state machine
 * clears root motion and reports that the shot finished.
 */
using UnityEngine;

public class ShootStateBehavior : StateMachineBehaviour {

    private float m_lastShootEventValue;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // Starting at -1 lets a positive value on the first update trigger.
        m_lastShootEventValue = -1;
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        var controlEventValue = animator.GetFloat("ControlEvent");

        // The comparisons are strict, so a value of exactly 0 neither triggers nor sets up a
        // trigger on the next frame.
        if (m_lastShootEventValue < 0 && controlEventValue > 0)
        {
            animator.GetComponent<Telvano.SS.AI.Agent>().AgentAnimEventStopTime();

            var shootVariation = animator.GetInteger("ShootVariation");
            if (shootVariation == 4 || shootVariation == 5)
            {
                animator.applyRootMotion = true;
            }
        }

        m_lastShootEventValue = controlEventValue;
    }

    override public void OnStateMachineExit(Animator animator, int stateMachinePathHash) {
        animator.applyRootMotion = false;

        var agent = animator.GetComponent<Telvano.SS.AI.Agent>();
        // The finish callback runs only if an Agent component is found.
        if (agent)
        {
            agent.AgentAnimOnShootFinished();
        }
    }
}
