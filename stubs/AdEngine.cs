// Stand-in for the game's ad-network hub, whose ad services are not rebuilt: cached ads are flags,
// a shown video ad ends at once and raises onCompleteReward; a line is printed per call.
using System;
using UnityEngine;

public class AdEngine : MonoBehaviour
{
    public static Action<bool> onCompleteReward;
    bool interstitial, reward;

    public void CacheInterstial()
    {
        interstitial = true;
        Debug.Log("[AdEngine] CacheInterstial");
    }

    public void CacheRewardAd()
    {
        reward = true;
        Debug.Log("[AdEngine] CacheRewardAd");
    }

    public void ShowInterstial()
    {
        if (Show(ref interstitial, "ShowInterstial")) onCompleteReward?.Invoke(true);
    }

    public void ShowChartboostInter() => Debug.Log("[AdEngine] ShowChartboostInter");

    public bool ShowRewardAd()
    {
        if (!Show(ref reward, "ShowRewardAd")) return false;
        onCompleteReward?.Invoke(true);
        return true;
    }

    public bool NeedShowReward() => reward;

    static bool Show(ref bool cached, string call)
    {
        Debug.Log("[AdEngine] " + call + (cached ? string.Empty : ": nothing cached"));
        bool shown = cached;
        cached = false;
        return shown;
    }
}
