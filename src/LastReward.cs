using UnityEngine;

/// <summary>
/// Clears the LastRewardDone flag that its StateMachineBehaviour raises, so the loot box view can play again.
/// </summary>
public class LastReward : MonoBehaviour {
    public void reset() {
        GetComponent<Animator>().SetBool("LastRewardDone", false);
    }
}
