/*
 * Sets ParticlesDone on the animator on entering this state.
 */
using UnityEngine;

public class RewardParticlesLeftDone : StateMachineBehaviour {
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

        animator.SetBool("ParticlesDone", true);
    }
}
