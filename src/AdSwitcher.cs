/*
 * Static holder that builds four shared ad switchers (banner, video, native and native dialog),
 * all reading from the one config loader instance, then starts loading the remote JSON config and
 * loads the native dialog ad.
 */
using UnityEngine;

public class AdSwitcher {

	private const string jsonUrl = "https://config.example/adswitcher/app/android/default/adswitcher.json";

	/// <summary>
	/// テストモードに指定すると広告がすぐに切り替わる.
	/// リリースビルドに入る直前はfalseにするのを忘れがち。
	/// Inspectorの設定では上書きしないようにとりあえず固定している.
	/// </summary>
	private const bool testMode = false;
	
	public static AdSwitcherBannerView Banner;
	public static AdSwitcherInterstitial Video;
	public static AdSwitcherNativeAd NativeAd;
	public static AdSwitcherNativeAd NativeDialogAd;

	/// <summary>
	/// Runs once, the first time any static member is used, so even reading Banner triggers
	/// construction and the config load.
	/// </summary>
	static AdSwitcher ()
	{
		// swithcerを初期化.
		Banner = new AdSwitcherBannerView(AdSwitcherConfigLoader.Instance, "banner", BannerAdSize.Size_320x50, BannerAdAlign.BottomCenter, BannerAdMargin.Zero, testMode);
		Video = new AdSwitcherInterstitial(AdSwitcherConfigLoader.Instance, "video", testMode);
		NativeAd = new AdSwitcherNativeAd(AdSwitcherConfigLoader.Instance, "native", testMode);
		NativeDialogAd = new AdSwitcherNativeAd(AdSwitcherConfigLoader.Instance, "native_dialog", testMode);
		// The switchers are created before this call, so each one already exists when the load
		// starts.
		AdSwitcherConfigLoader.Instance.StartLoad (jsonUrl);
	
		// 明示的に初期化.
		NativeDialogAd.Load();
	}
}
