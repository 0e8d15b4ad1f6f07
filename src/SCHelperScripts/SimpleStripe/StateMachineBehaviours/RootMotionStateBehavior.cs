/*
 * Turns on animator root motion while the attached state plays and turns it off when that state
 * exits.
 */
using UnityEngine;


public class RootMotionStateBehavior: StateMachineBehaviour
{

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.applyRootMotion = true;
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.applyRootMotion = false;
    }

}
