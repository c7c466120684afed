// Stand-in for the ad switcher plug-in's native ad: an ad service, not rebuilt.
using System;
using UnityEngine;

public class AdSwitcherNativeAd
{
	readonly string category;
	readonly AdSwitcherNativeAdData data;
	bool loaded;
	Action<AdConfig, bool> receivedHandler;

	public AdSwitcherNativeAd(AdSwitcherConfigLoader loader, string category, bool testMode)
	{
		this.category = category;
		data = new AdSwitcherNativeAdData
		{
			shortText = "Stand-in ad",
			longText = "A stand-in native ad, not served by any network.",
			buttonText = "Open",
			imageUrl = "https://example.com/ad/image.png",
			iconImageUrl = "https://example.com/ad/icon.png",
		};
	}

	public void SetAdReceivedHandler(Action<AdConfig, bool> handler) => receivedHandler = handler;

	// Fetches a new ad; it arrives on a later frame.
	public void Load()
	{
		loaded = false;
		AdSwitcherRunner.Later(() =>
		{
			loaded = true;
			if (receivedHandler != null) receivedHandler(new AdConfig { AdName = "StandIn" }, true);
		});
	}

	public bool IsLoaded() => loaded;

	public AdSwitcherNativeAdData GetAdData() => data;

	public void LoadImage(Action<Sprite> onLoaded)
	{
		var texture = new Texture2D(320, 180);
		onLoaded(Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
	}

	public void SendImpression() => Debug.Log("AdSwitcher: " + category + " impression");

	public void OpenUrl() => Application.OpenURL("https://example.com/ad");
}
