/*
 * Static bridge to two Android Java objects, one for ads and one for the +1 button. Init creates
 * both only once. Every other method forwards a call or field read by name, so Init must run
 * before any of them. ShowInterstitialAdE is a coroutine that waits for an interstitial to become
 * ready before showing it.
 */
using UnityEngine;
using System.Collections;

public class AdMob {

	static public AndroidJavaObject joAdMob = null;
	static public AndroidJavaObject joGPlusOne;

	static public	void Init()
	{
		if(joAdMob == null)
		{
			AndroidJNIHelper.debug = true;
			joAdMob = new AndroidJavaObject("com.tellemex.admob.AdMob");
		}
		if(joGPlusOne == null)
		{
			AndroidJNIHelper.debug = true;
			joGPlusOne = new AndroidJavaObject("com.tellemex.gplus.PlusOne");
		}
	}
	static public	void LoadInterstitialAd()
	{
		joAdMob.Call("loadInterstitialAd");
	}
	static public	void ShowInterstitialAd()
	{
		joAdMob.Call("showInterstitialAd");
	}
	static public  IEnumerator	ShowInterstitialAdE()
	{
		// The loop polls once a second, up to 120 times (about two minutes). The ad is shown only
		// if it reports ready afterwards; otherwise the coroutine ends silently.
		int i = 120;
		while(i>0)
		{
			i--;
			if(IsInterstitialAdReady())
				break;
			yield return new WaitForSeconds(1);
		}
		if(IsInterstitialAdReady())
			ShowInterstitialAd();
	}
	static public	bool IsInterstitialAdReady()
	{
		// Readiness is an exact string match of the Java status against "Ready".
		return joAdMob.Call<string>("getInterstitialAdStatus").Equals("Ready");
	}
	static public	void SetInterstitialAdListener(AndroidJavaProxy listener)
	{
		joAdMob.Call("setInterstitialAdListener",listener);
	}
	static public	void	ShowBanner()
	{
		joAdMob.Call("showBanner");
	}
	static public	void	HideBanner()
	{
		joAdMob.Call("hideBanner");
	}
	static public	void	ShowPlusOneButton()
	{
		joGPlusOne.Call("ShowPlusOneButton");
	}
	static public	void	HidePlusOneButton()
	{
		joGPlusOne.Call("HidePlusOneButton");
	}
	static public	float	BannerWidth()
	{
		// These read Java fields named BannerWidth and BannerHeight rather than calling methods.
		return	joAdMob.Get<float>("BannerWidth");		
	}
	static public	float	BannerHeight()
	{
		return	joAdMob.Get<float>("BannerHeight");		
	}
}
