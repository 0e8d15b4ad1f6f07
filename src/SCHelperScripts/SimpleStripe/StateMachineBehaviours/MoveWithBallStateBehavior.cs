/*
 * While the agent moves with the ball, its AgentIK component is enabled with move-with-ball IK
 * running, and a BallCollidedGround event is raised whenever the "BallSound" float rises through
 * zero; on exit the IK stops and the component is disabled.
 */
using UnityEngine;

public class MoveWithBallStateBehavior : StateMachineBehaviour {

    /// <summary>
    /// This value is set only here and not on state entry, so the last sample from an earlier run
    /// of the state decides whether the first update triggers.
    /// </summary>
    private float m_lastBallSoundValue = -1;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        var agentik = animator.gameObject.GetComponent<AgentIK>();
        agentik.enabled = true;
        agentik.StartMoveWithBallIK();
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

        var ballSoundValue = animator.GetFloat("BallSound");

        if (m_lastBallSoundValue <= 0 && ballSoundValue >= 0)
        {
            SCEvents.Notify(SCEvents.SCEventTypes.BallCollidedGround);
        }

        m_lastBallSoundValue = ballSoundValue;
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        var agentik = animator.gameObject.GetComponent<AgentIK>();
        animator.gameObject.GetComponent<AgentIK>().StopMovewithBallIK();
        agentik.enabled = false;
	}

}
