// Stand-in for the ad switcher plug-in's banner view: an ad service, not rebuilt.
using UnityEngine;

public class AdSwitcherBannerView
{
	readonly string category;
	readonly Vector2 size;

	public AdSwitcherBannerView(AdSwitcherConfigLoader loader, string category, BannerAdSize size, BannerAdAlign align, BannerAdMargin margin, bool testMode)
	{
		this.category = category;
		var wh = size.ToString().Substring(5).Split('x');
		this.size = new Vector2(int.Parse(wh[0]), int.Parse(wh[1]));
	}

	// The banner spans the screen width, so its size in pixels is scaled by Screen.width / 320.
	public Vector2 GetSize() => size * (Screen.width / 320f);

	public Vector2 GetScreenSize() => new Vector2(Screen.width, Screen.height);

	public void Hide() => Debug.Log("AdSwitcher: " + category + " hidden");

	public void Load(bool show) => Debug.Log("AdSwitcher: " + category + " loaded, shown " + show);
}
