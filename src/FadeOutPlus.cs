/*
 * On entering its animator state, this locks the ShardsController gem text and shows the current
 * user's gems plus one in the GemCount label.
 */
using UnityEngine;
using TMPro;

public class FadeOutPlus : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        ShardsController.lockGemCountText = true;

        int gems = PlayerData.currentUser.gems;
        
        GameObject
            .Find("GemCount")
            .GetComponent<TextMeshProUGUI>().text = "" + (gems + 1);
    }
}
