using UnityEngine;


/// <summary>
/// On leaving the tackle jump state, the agent on the same object, if present, is told that the
/// jump finished.
/// </summary>
public class TackleJumpStateBehavior : StateMachineBehaviour {

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

        var agent = animator.GetComponent<Telvano.SS.AI.Agent>();
        if (agent)
        {
            agent.AgentAnimOnTackleJumpFinished();
        }
    }

}
