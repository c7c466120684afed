// Stand-in for the ad switcher plug-in's video (interstitial) ad: an ad service, not rebuilt.
using System;
using UnityEngine;

public class AdSwitcherInterstitial
{
	// Setting: false leaves the video not loaded, as with no network.
	public static bool VideoAvailable = true;

	readonly string category;
	Action<AdConfig, bool, bool> closedHandler;

	public AdSwitcherInterstitial(AdSwitcherConfigLoader loader, string category, bool testMode) => this.category = category;

	public bool IsLoaded() => VideoAvailable;

	public void SetAdClosedHandler(Action<AdConfig, bool, bool> handler) => closedHandler = handler;

	// Plays the stand-in ad, which closes, watched to the end, on a later frame.
	public void Show()
	{
		Debug.Log("AdSwitcher: " + category + " playing");
		var handler = closedHandler;
		AdSwitcherRunner.Later(() =>
		{
			Debug.Log("AdSwitcher: " + category + " closed");
			if (handler != null) handler(new AdConfig { AdName = "StandIn" }, true, false);
		});
	}
}
