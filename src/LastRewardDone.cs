/*
 * Sets the animator's LastRewardDone flag on entering this state.
 */
using UnityEngine;

public class LastRewardDone : StateMachineBehaviour {
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

        animator.SetBool("LastRewardDone", true);
    }
}
