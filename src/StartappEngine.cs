/*
 * Thin wrapper over the StartApp ad SDK: Start initialises it, showInterstial shows an
 * interstitial and loads the next one right away, and showBanner adds an automatic bottom banner.
 */
using UnityEngine;

public class StartappEngine : MonoBehaviour
{
	public bool showSplashAd = false;

	void Start ()
	{
		//初始化SDK  
		StartApp.StartAppWrapper.init();  
	}

	public void loadInterstial()
	{
		//加载可以跳出应用的广告  
		StartApp.StartAppWrapper.loadAd(); 
	}

	public void showInterstial()
	{
		StartApp.StartAppWrapper.showAd(); 
		StartApp.StartAppWrapper.loadAd(); 
	}

	public void showBanner()
	{

		StartApp.StartAppWrapper.addBanner(StartApp.StartAppWrapper.BannerType.AUTOMATIC, StartApp.StartAppWrapper.BannerPosition.BOTTOM);

	}
}
