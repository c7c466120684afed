using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class AlbumAdsTests : GameTest
{
	/// <summary>
	/// Saves a photo dictionary in which only the given photo is owned, boots to the main screen,
	/// opens the album and gives it one second to come up.
	/// </summary>
	static void OpenAlbumOwning (string photo)
	{
		DataSerializer.SetData (DataKeys.HasPhotosDict.ToString (), new Dictionary<string, bool> { [photo] = true });
		BootToMain ();
		Tap ("AlbumButton");
		Run (1);
	}

	/// <summary>
	/// Gives the asset name that the object at the path shows through its AssetBundleImage. The
	/// tests expect an owned photo to show "&lt;name&gt;_sm" and a locked one "none_sm".
	/// </summary>
	static string Image (string path) => Find (path).GetComponent<AssetBundleImage> ().AssetName;

	[Fact]
	public void AlbumOwnedPhotoOpensViewerLockedOneOffersRoulette ()
	{
		OpenAlbumOwning ("photo003");
		// photo003 is the only key in the saved dictionary, so it shows its own thumbnail, while
		// photo001 shows the locked one.
		Assert.Equal ("photo003_sm", Image ("photo003"));
		Assert.Equal ("none_sm", Image ("photo001"));
		Tap ("photo003");
		Assert.Equal ("photo003", PhotoScene.Param.PhotoName);
		Tap ("Closebutton");
		// A locked photo opens a dialog that offers the roulette instead of opening the viewer.
		Tap ("photo001");
		Run (Dt);
		Assert.Equal ("シークレット自撮り", TextOf ("DialogScene/TitleText"));
		Assert.Equal ("ルーレットへ", TextOf ("PositiveButtonText"));
		Tap ("PositiveButton");
		Run (1);
		// Accepting replaces the album with the roulette scene, rather than stacking the two.
		Assert.Null (FindScene<AlbumScene> ());
		Assert.NotNull (FindScene<RouletteScene> ());
		Tap ("RouletteScene/CloseButton");
		Run (1);
		Assert.Null (FindScene<RouletteScene> ());
		// Once the roulette closes, the main screen's EventSystem has to be enabled again, or taps
		// on main would go nowhere.
		Assert.True (Find ("MainScene/EventSystem").GetComponent<EventSystem> ().enabled);
		// Closed before its bundle arrives, the album leaves the main screen on when it does.
		BundleTable ("assetBundleDict").Remove ("ui_album");
		// The ui_album entry is gone and the root is suffixed while the album opens and closes, so
		// its bundle is not at hand then. The root is restored before the final Run(1).
		var root = WWW.ServerRoot;
		WWW.ServerRoot = root + "-down";
		try {
			Tap ("AlbumButton");
			Run (1);
			Tap ("AlbumScene/CloseButton");
			Run (1);
		} finally {
			WWW.ServerRoot = root;
		}
		Run (1);
		Assert.Null (FindScene<AlbumScene> ());
		Assert.True (FindScene<MainScene> ().gameObject.activeSelf);
	}

	[Fact]
	public void PhotoViewerLoadsThePhotoAndClosesOnATap ()
	{
		OpenAlbumOwning ("photo005");
		Tap ("photo005");
		// The loading panel shows as soon as the photo is tapped and is gone within half a second,
		// once the sprite named after the photo is set.
		Assert.NotNull (Find ("LoadingPanelRT"));
		Run (0.5f);
		Assert.Null (Find ("LoadingPanelRT"));
		Assert.Equal ("photo005", Find ("PhotoImage").GetComponent<Image> ().sprite.name);
		Tap ("PhotoImage");
		Assert.Null (FindScene<PhotoScene> ());
	}

	/// <summary>
	/// Puts the current talent on event 3 of the main page before booting, which is the state in
	/// which the review request comes up.
	/// </summary>
	static void BootAtEvent3 ()
	{
		var talent = TalentData.GetData ();
		talent.CurrentEventNumber = 3;
		talent.CurrentPage = TalentData.Page.Main;
		Boot ();
	}

	/// <summary>
	/// Reads the saved review status, falling back to a new ReviewStatus when nothing is saved.
	/// </summary>
	static ReviewManager.ReviewStatus.Status Review => DataSerializer.GetData (DataKeys.ReviewStatus.ToString (), new ReviewManager.ReviewStatus ()).State;

	[Fact]
	public void ReviewRequestGrantsATicketAndOpensTheStorePage ()
	{
		BootAtEvent3 ();
		Assert.Equal ("レビューのお願い", TextOf ("DialogScene/TitleText"));
		Tap ("PositiveButton");
		Run (Dt);
		// Accepting the request grants exactly one free fever ticket, logs the store URL, follows
		// up with the ticket dialog and saves Finished.
		Assert.Equal (1, Count (DataKeys.NumberOfFeverTicketFree));
		Assert.Contains ("OpenURL: https://play.google.com/store/apps/details?id=", Log);
		Assert.Equal ("チケットプレゼント", TextOf ("DialogScene/TitleText"));
		Assert.Equal (ReviewManager.ReviewStatus.Status.Finished, Review);
	}

	[Fact]
	public void DecliningTheReviewRequestMarksItDoneAndItIsNotAskedAgain ()
	{
		BootAtEvent3 ();
		Tap ("DialogScene/CloseButton");
		Run (Dt);
		// Declining also saves Finished, but gives no ticket and no URL. After a restart, the main
		// screen comes up with no dialog.
		Assert.Equal (ReviewManager.ReviewStatus.Status.Finished, Review);
		Assert.Equal (0, Count (DataKeys.NumberOfFeverTicketFree));
		Assert.DoesNotContain ("OpenURL", Log);
		EnginePlayer.Quit ();
		Boot ();
		Assert.NotNull (FindScene<MainScene> ());
		Assert.Null (FindScene<DialogScene> ());
	}

	[Fact]
	public void ReviewRequestIsNotShownWhenTheServerSaysNoOrBeforeThreeEvents ()
	{
		// The first boot, with VersionName 0.9.0, is the case the test name calls the server
		// saying no. The second boot, through BootToMain instead of BootAtEvent3, is the
		// before-three-events case.
		NativeUtilsPlugin.VersionName = "0.9.0";
		try {
			BootAtEvent3 ();
		} finally {
			NativeUtilsPlugin.VersionName = "1.0.0";
		}
		Assert.NotNull (FindScene<MainScene> ());
		Assert.Null (FindScene<DialogScene> ());
		EnginePlayer.Quit ();
		BootToMain ();
		Assert.NotNull (FindScene<MainScene> ());
		Assert.Null (FindScene<DialogScene> ());
	}

	[Fact]
	public void NativeAdSlotOpensItsUrlAndAdDialogShowsAtStartAndAfter60IdleSeconds ()
	{
		// A main screen seen before, and the dialog ad received before this one starts.
		DataSerializer.SetData (DataKeys.MainModel.ToString (), new MainModel { EnableNativeAd = true });
		// Loads the dialog ad before boot, so the ad dialog can show right at start.
		AdSwitcher.NativeDialogAd.Load ();
		BootToMain ();
		Assert.Equal ("私のオススメなんだけど、\nみてくれないかな？", TextOf ("CommentText"));
		Assert.Equal ("[PR] Stand-in ad", TextOf ("AdText"));
		Tap ("AdDialogScene/CloseButton");
		Run (Dt);
		Assert.Null (FindScene<AdDialogScene> ());
		// The NativeAd slot shows the ad's text, and only tapping it logs the ad URL.
		Assert.Equal ("[PR] Stand-in ad", TextOf ("NativeAd/text"));
		Assert.DoesNotContain ("OpenURL", Log);
		Tap ("NativeAd");
		Assert.Contains ("OpenURL: https://example.com/ad", Log);
		// After the dialog closes, 58 seconds bring no dialog, while 3 more (about 61 idle
		// seconds) bring it back with the second comment text.
		Run (58);
		Assert.Null (FindScene<AdDialogScene> ());
		Run (3);
		Assert.Equal ("予算が回復するまで\n遊んでみたらどうかな？", TextOf ("CommentText"));
		Tap ("AdButton");
		Run (0.1f);
		Assert.Null (FindScene<AdDialogScene> ());
		// Splitting the log on the URL gives 3 pieces, so the URL was logged twice: once from
		// NativeAd and once from AdButton, which also closes the dialog.
		Assert.Equal (3, Log.Split ("OpenURL: https://example.com/ad").Length);
	}
}
