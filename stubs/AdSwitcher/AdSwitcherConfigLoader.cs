// Stand-in for the ad switcher plug-in's configuration loader: an ad service, not rebuilt.
using UnityEngine;

public class AdSwitcherConfigLoader
{
	public static readonly AdSwitcherConfigLoader Instance = new AdSwitcherConfigLoader();

	public void StartLoad(string url) => Debug.Log("AdSwitcher: config " + url);
}
