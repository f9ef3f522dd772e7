// Stand-in for the game's ad service: no ad is ever loaded. Each call prints a line prefixed [ads].
using UnityEngine;

public class AdManager : MonoBehaviour
{
    public bool IsRewardVideoLoaded() { Debug.Log("[ads] reward video loaded: no"); return false; }
    public void ShowRewardVideo() => Debug.Log("[ads] show reward video: none loaded");
    public bool IsInterstitialLoaded() { Debug.Log("[ads] interstitial loaded: no"); return false; }
    public void ShowInterstitial() => Debug.Log("[ads] show interstitial: none loaded");
}
