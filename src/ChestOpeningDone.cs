/*
 * Sets the animator's ChestOpeningDone flag when the chest-opening state exits.
 */
using UnityEngine;

public class ChestOpeningDone : StateMachineBehaviour {

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

        animator.SetBool("ChestOpeningDone", true);
    }
}
