/*
 * Animator state behaviour for the shard reward sequence. On state entry it refreshes the ShardBar
 * count, writes it as "n/10" and, if the Shard object numbered by shards earned still has
 * FlyFirstGem set, updates the bar and clears that flag. While the state runs, it starts the next
 * shard's flight or, when NextGem is zero or less, hides the reward rays.
 */
using UnityEngine;
using TMPro;

public class FlyNextGem : StateMachineBehaviour
{
	/// <summary>
	/// Number of the Shard object to fly next, so NextGem 3 drives "Shard3"; zero or less ends the
	/// sequence.
	/// </summary>
	public int NextGem;

	private bool _shouldUpdateShardBar;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        GameObject
            .Find("ShardBar")
            .GetComponent<ShardsController>().UpdateCurrentShardsCount();

        int currentShards = GameObject
            .Find("ShardBar")
            .GetComponent<ShardsController>().GetCurrentShardsCount();

        GameObject
            .Find("ShardCountText")
            .GetComponent<TextMeshProUGUI>().text = currentShards + "/10";

        // The flag is read before it is cleared, so the bar update happens once for each time
        // FlyFirstGem is set.
        if (GameObject.Find("Shard" + GetShardsEarned())
            .GetComponent<Animator>().GetBool("FlyFirstGem"))
        {
            GameObject.Find("ShardBar")
                .GetComponent<ShardsController>()
                .UpdateShardsBar();

            GameObject.Find("Shard" + GetShardsEarned())
                .GetComponent<Animator>().SetBool("FlyFirstGem", false);
        }
    }

    private int GetShardsEarned()
    {
        return GameObject.Find("ShardBar")
                .GetComponent<ShardsController>()._shardsEarned;
    }

    public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
        if (NextGem > 0) {
            GameObject.Find("Shard" + NextGem).GetComponent<Animator>().SetBool("FlyGem", true);
        } else {
            GameObject.Find("RewardRays").GetComponent<Animator>().SetBool("ShowRays", false);
        }
	}
}
