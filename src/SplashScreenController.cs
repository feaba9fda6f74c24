using UnityEngine;

public class SplashScreenController : MonoBehaviour {
	// Use this for initialization
	void Start () {
		Random.seed = System.DateTime.Now.Millisecond;
		AdMob.Init();
		AdMob.LoadInterstitialAd();
	}
	
	// Update is called once per frame
	void Update () {
		if (Time.timeSinceLevelLoad >= 2.0f) {
			Application.LoadLevel("SceneMainMenu");
		}
	}
}
