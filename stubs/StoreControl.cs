// Stand-in for the in-app purchase store, a billing service that is not rebuilt: it answers
// unpaid, and only a test's own call completes a purchase.
using System;
using UnityEngine;

public class StoreControl : MonoBehaviour
{
    internal static bool noAd, unlimitedTry;
    static Action onComplete;

    public static bool isNodAd() => noAd;
    public static bool isUnlimitedTry() => unlimitedTry;
    public void setCompleteCallback(Action callback) => onComplete = callback;

    internal static void CompletePurchase(bool removeAds, bool unlimited)
    {
        noAd |= removeAds;
        unlimitedTry |= unlimited;
        Debug.Log("[Store] purchase completed");
        onComplete?.Invoke();
    }
}
