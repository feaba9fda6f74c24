// Stands in for the Applifier Impact video-ads SDK: plays the video outcome the host set next.
using System;

public static class ApplifierImpactMobile {

	public delegate void CampaignsFetchFailedDelegate();
	public delegate void VideoCompletedDelegate(string rewardItemKey, bool skipped);

	private static CampaignsFetchFailedDelegate campaignsFetchFailed;
	private static VideoCompletedDelegate videoCompleted;
	private static string nextOutcome, nextKey;

	/// <summary>Host hook: outcome is "complete", "skip", "fail" or "none"; key is the reward item key, e.g. "coins_10".</summary>
	public static void SetNextVideo(string outcome, string key) {
		if (outcome != "complete" && outcome != "skip" && outcome != "fail" && outcome != "none")
			throw new ArgumentException("video outcome must be complete, skip, fail or none: " + outcome);
		nextOutcome = outcome == "none" ? null : outcome;
		nextKey = key;
	}

	/// <summary>Host hook: no video set and no delegates.</summary>
	public static void Reset() {
		nextOutcome = null;
		nextKey = null;
		campaignsFetchFailed = null;
		videoCompleted = null;
	}

	public static bool canShowCampaigns() {
		return nextOutcome != null;
	}

	public static bool canShowImpact() {
		return nextOutcome != null;
	}

	public static void setCampaignsFetchFailedDelegate(CampaignsFetchFailedDelegate d) {
		campaignsFetchFailed = d;
	}

	public static void setVideoCompletedDelegate(VideoCompletedDelegate d) {
		videoCompleted = d;
	}

	public static void showImpact(string zoneOrKey) {
		string outcome = nextOutcome, key = nextKey;
		nextOutcome = null;
		nextKey = null;
		Console.WriteLine("Video ad (" + zoneOrKey + "): " + (outcome == null ? "no video" : outcome == "fail" ? "campaigns fetch failed" : outcome + " " + key));
		if (outcome == "fail") {
			if (campaignsFetchFailed != null)
				campaignsFetchFailed();
		} else if (outcome != null) {
			if (videoCompleted != null)
				videoCompleted(key, outcome == "skip");
		}
	}
}
