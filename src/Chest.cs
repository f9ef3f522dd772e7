using UnityEngine;

/// <summary>
/// Clears the ChestOpeningDone flag that its StateMachineBehaviour raises, so the loot box view can play again.
/// </summary>
public class Chest : MonoBehaviour {
    public void reset() {
        GetComponent<Animator>().SetBool("ChestOpeningDone", false);
    }
}
