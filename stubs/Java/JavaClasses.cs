// Stands in for the game's Android Java classes (interstitial and banner ads, the +1 button, file share) reached through AndroidJavaObject.
using System;

namespace com.tellemex.admob {

	public class AdMob {

		/// <summary>Host hook: what the user does with the next interstitial, "close" or "click".</summary>
		public static string NextUserAction = "close";

		public float BannerWidth, BannerHeight;

		private bool loaded;
		private UnityEngine.AndroidJavaProxy listener;

		/// <summary>Host hook: the user closes the next interstitial.</summary>
		public static void Reset() {
			NextUserAction = "close";
		}

		public void loadInterstitialAd() {
			loaded = true;
		}

		public string getInterstitialAdStatus() {
			return loaded ? "Ready" : "";
		}

		public void setInterstitialAdListener(UnityEngine.AndroidJavaProxy listener) {
			this.listener = listener;
		}

		public void showInterstitialAd() {
			if (!loaded) {
				Console.WriteLine("AdMob: no interstitial ad loaded");
				return;
			}
			loaded = false;
			bool click = NextUserAction == "click";
			Console.WriteLine("AdMob: interstitial ad shown, user " + (click ? "clicks it" : "closes it"));
			UnityEngine.AndroidJavaProxy l = listener;
			if (l != null) {
				l.Invoke("AdOpened", new object[0]);
				l.Invoke(click ? "AdLeftApplication" : "AdClosed", new object[0]);
			}
			loadInterstitialAd();
		}

		public void showBanner() {
			BannerWidth = 320;
			BannerHeight = 50;
			Console.WriteLine("AdMob: banner shown");
		}

		public void hideBanner() {
			BannerWidth = 0;
			BannerHeight = 0;
			Console.WriteLine("AdMob: banner hidden");
		}
	}
}

namespace com.tellemex.gplus {

	public class PlusOne {

		public void ShowPlusOneButton() {
			Console.WriteLine("Google +1 button shown");
		}

		public void HidePlusOneButton() {
			Console.WriteLine("Google +1 button hidden");
		}
	}
}

namespace com.tellemex.airforce306 {

	public class FileShare {

		public static void Share(string path) {
			Console.WriteLine("Share: " + path);
		}
	}
}
