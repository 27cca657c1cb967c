// Stand-in for the AdMob controller, an ad service that is not rebuilt: an interstitial shows only
// once one is requested; a line is printed per call.
using UnityEngine;

public class AdmobController : MonoBehaviour
{
    bool interstitial;

    public void RequestInterstitial()
    {
        interstitial = true;
        Debug.Log("[Admob] RequestInterstitial");
    }

    public void ShowInterstitial()
    {
        Debug.Log(interstitial ? "[Admob] ShowInterstitial" : "[Admob] ShowInterstitial: none requested");
        interstitial = false;
    }

    public void RequestBanner() => Debug.Log("[Admob] RequestBanner");
    public void HideBanner() => Debug.Log("[Admob] HideBanner");
}
