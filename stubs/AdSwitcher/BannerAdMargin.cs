// Stand-in for the ad switcher plug-in's banner margin: an ad service, not rebuilt.
public struct BannerAdMargin
{
	public static readonly BannerAdMargin Zero;
}
