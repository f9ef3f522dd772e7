using UnityEngine;

/// <summary>
/// Clears the ParticlesDone flag that its StateMachineBehaviour raises, so the loot box view can play again.
/// </summary>
public class RewardParticlesMiddle : MonoBehaviour {
    public void reset() {
        GetComponent<Animator>().SetBool("ParticlesDone", false);
    }
}
