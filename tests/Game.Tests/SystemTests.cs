/*
 * Tests the game's cross-screen systems: saving on pause and quit, background music per screen,
 * the shared dialog, asset bundle loading, and several UI components. The component tests build
 * bare GameObjects, attach the component and step frames with Run. Helpers here cast transforms to
 * RectTransform and read the music line from the screen description.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SystemTests : GameTest
{
	/// <summary>
	/// The last line of the screen description holds the music state.
	/// </summary>
	static string Bgm => EnginePlayer.DescribeScreen ().TrimEnd ().Split ('\n') [^1];

	static RectTransform Rt (Component c) => (RectTransform)c.transform;

	static RectTransform NewRt (string name, Transform parent = null)
	{
		var rt = (RectTransform)new GameObject (name).transform;
		if (parent != null)
			rt.SetParent (parent, false);
		return rt;
	}

	[Fact]
	public void PauseAndQuitKeepBudgetRatingHeartsTicketsPhotosAndPage ()
	{
		var main = BootToMain ();
		Tap ("HeartButton");
		Tap ("HeartButton");
		main.Model.TvViewingPercent.Value = 300;
		DataSerializer.SetData (DataKeys.NumberOfFeverTicketFree.ToString (), 2);
		DataSerializer.SetData (DataKeys.HasPhotosDict.ToString (), new Dictionary<string, bool> { ["photo004"] = true });
		// Pausing writes the main model and the rating; one heart from two taps leaves 990 and one
		// saved heart position.
		EnginePlayer.Pause (true);
		var saved = DataSerializer.GetData<MainModel> (DataKeys.MainModel.ToString ());
		Assert.Equal ((990, 1), (saved.BudgetPercent.Value, saved.HeartPositionDict.Count));
		Assert.Equal (300, TalentData.GetData ().TvViewingPercent);
		EnginePlayer.Pause (false);
		EnginePlayer.Quit ();
		// A fresh boot resumes on the main screen with the saved budget, rating, heart, photo and
		// two free tickets.
		Boot ();
		main = FindScene<MainScene> ();
		Assert.Equal (TalentData.Page.Main, TalentData.GetData ().CurrentPage);
		Assert.Equal ((990, 300), (main.Model.BudgetPercent.Value, main.Model.TvViewingPercent.Value));
		Assert.NotNull (Find ("HeartsRT/Image_HeartNormal(Clone)"));
		Assert.True (DataSerializer.GetData<Dictionary<string, bool>> (DataKeys.HasPhotosDict.ToString ()) ["photo004"]);
		Tap ("FeverButton");
		Run (Dt);
		Assert.Equal ("2", TextOf ("HasTicketText"));
		// A pause while the main screen is on its way to an event leaves the saved game as it was.
		EnginePlayer.Quit ();
		TalentData.GetData ().CurrentPage = TalentData.Page.Event;
		SceneManager.LoadScene ("MainScene");
		// Two frames let the main scene start while the page is already Event; the saved 990 and
		// 300 must survive the pause.
		EnginePlayer.Frame (Dt);
		EnginePlayer.Frame (Dt);
		EnginePlayer.Pause (true);
		Assert.Equal ((990, 300), (DataSerializer.GetData<MainModel> (DataKeys.MainModel.ToString ()).BudgetPercent.Value, TalentData.GetData ().TvViewingPercent));
	}

	[Fact]
	public void BgmFollowsTheScreenIsNotRestartedWhenTheSameAndIsMutedDuringAVideo ()
	{
		var main = BootToMain ();
		Assert.Equal ("BGM: bgm_game", Bgm);
		Tap ("HeartButton");
		Tap ("HeartButton");
		Assert.Contains ("SE: se_appearance_heart", Log);
		Tap ("AlbumButton");
		Run (1);
		Assert.Equal ("BGM: bgm_album", Bgm);
		Tap ("AlbumScene/CloseButton");
		Run (1);
		Assert.Equal ("BGM: bgm_game", Bgm);
		// A restart would play the stopped source again.
		FindScene<AudioSource> ().Stop ();
		Tap ("StageChangeButton");
		Run (1);
		Assert.NotNull (FindScene<StageSelectScene> ());
		// The screen change does not restart the stopped source, so it reads none; returning to
		// the main screen does not restart it either.
		Assert.Equal ("BGM: none", Bgm);
		Tap ("BackButton");
		Run (1);
		main = FindScene<MainScene> ();
		Assert.Equal ("BGM: none", Bgm);
		main.Model.FeverRemainingSec.Value = 30;
		// A different track, fever's, does play at once when the fever time is set.
		Assert.Equal ("BGM: bgm_fever", Bgm);
		main.Model.BudgetPercent.Value = 500;
		Tap ("RecoveryButton");
		Run (Dt);
		Tap ("PositiveButton");
		// During the recovery video the same track stays but is muted.
		Assert.Equal ("BGM: bgm_fever (muted)", Bgm);
		Run (0.1f);
		Assert.Equal ("BGM: bgm_fever", Bgm);
		Assert.Equal (1000, main.Model.BudgetPercent.Value);
	}

	static void OpenDialog (DialogScene.Parameter param)
	{
		// The dialog reads this static on start and clears it to null.
		DialogScene.Param = param;
		SceneManager.LoadScene ("DialogScene", LoadSceneMode.Additive);
		// Two frames let the additive dialog scene load and lay out.
		Run (2 * Dt);
	}

	[Fact]
	public void DialogShowsTitleAndButtonsByTheirTextsRunsTheirActionsAndTheCallbackOnce ()
	{
		var calls = new List<string> ();
		DialogScene.Parameter Param (string first, string second) => new DialogScene.Parameter {
			TitleText = "Title", ContentText = "Content", PositiveButtonText = first, SecondPositiveButtonText = second, DialogHeight = 1500,
			PositiveButtonAction = () => calls.Add ("first"), SecondPositiveButtonAction = () => calls.Add ("second"),
			NegativeButtonAction = () => calls.Add ("close"), Callback = () => calls.Add ("callback"),
		};
		OpenDialog (Param ("Yes", "Also"));
		Assert.Null (DialogScene.Param);
		Assert.Equal (new[] { "Title", "Content", "Yes", "Also" },
			new[] { TextOf ("TitleText"), TextOf ("ContentText"), TextOf ("PositiveButtonText"), TextOf ("SecondPositiveButtonText") });
		Assert.Equal (1500, FindScene<DialogScene> ().View.DialogRT.sizeDelta.y);
		// With two buttons shown, the first sits at y 260.
		Assert.Equal (260, Rt (Find ("PositiveButton").transform).anchoredPosition.y);
		Tap ("SecondPositiveButton");
		Run (1);
		Assert.Null (FindScene<DialogScene> ());
		// A button runs its own action, then Callback, and the dialog closes.
		Assert.Equal (new[] { "second", "callback" }, calls);
		OpenDialog (Param ("Yes", null));
		// A null button text hides that button.
		Assert.Null (Find ("SecondPositiveButton"));
		Tap ("PositiveButton");
		Run (Dt);
		OpenDialog (Param (null, null));
		Assert.Null (Find ("PositiveButton"));
		Assert.Null (Find ("SecondPositiveButton"));
		Tap ("CloseButton");
		Run (1);
		Assert.Null (FindScene<DialogScene> ());
		// Callback runs once per close, after whichever action closed the dialog.
		Assert.Equal (new[] { "second", "callback", "first", "callback", "close", "callback" }, calls);
	}

	[Fact]
	public void BundleLoadsAreJoinedListsFireOnceAndCheckLoadedSendsToLoadingScene ()
	{
		var calls = new List<string> ();
		AssetBundleManager.StartLoad ("ui_event", () => calls.Add ("first"));
		// A second load of a bundle that is already loading joins it, so only one loader object
		// exists.
		AssetBundleManager.StartLoad ("ui_event", () => calls.Add ("joined"));
		// The list callback waits until both bundles are loaded.
		AssetBundleManager.StartLoad (new[] { "ui_event", "ui_main" }, () => calls.Add ("list"));
		// A bundle that cannot be found never calls back.
		AssetBundleManager.StartLoad ("no_such_bundle", () => calls.Add ("missing"));
		Assert.Null (Find ("~AssetBundleLoader-ui_event", 2));
		// CheckLoaded answers false when any bundle is missing and routes to the loading scene.
		// That scene opens a frame later and goes to StageSelectScene when done.
		Assert.False (AssetBundleManager.CheckLoaded (typeof (StageSelectScene), "ui_event", "ui_common"));
		Assert.Equal (typeof (StageSelectScene), LoadingScene.Param.ReturnScene);
		Run (Dt);
		Assert.NotNull (FindScene<LoadingScene> ());
		Run (1);
		Assert.Equal (new[] { "first", "joined", "list" }, calls);
		Assert.True (AssetBundleManager.IsLoaded ("ui_event", "ui_main", "ui_common"));
		Assert.False (AssetBundleManager.IsLoaded ("no_such_bundle"));
		Assert.NotNull (FindScene<StageSelectScene> ());
		// Everything requested is already loaded, so the callback runs before StartLoad returns.
		AssetBundleManager.StartLoad (new[] { "ui_event" }, () => calls.Add ("at once"));
		Assert.Equal ("at once", calls [^1]);
		Assert.True (AssetBundleManager.CheckLoaded (typeof (MainScene), "ui_event"));
	}

	[Fact]
	public void SwipeablePanelSnapsToTheNearestPageFlicksOnePageAndSwipesOutVertically ()
	{
		var panel = NewRt ("Panel").gameObject.AddComponent<SwipeablePanel> ();
		var rt = Rt (panel);
		rt.sizeDelta = new Vector2 (1080, 1920);
		// The wired backdrop goes out of the panel, whose children are its pages.
		panel.CanvasImage.transform.SetParent (null);
		for (int i = 0; i < 3; i++)
			NewRt ("Page" + i, rt).anchoredPosition = new Vector2 (1080 * i, 0);
		// Pages are 1080 wide, so page 1 puts the panel at -1 × 1080.
		panel.CurrentIndex = 1;
		Run (Dt);
		Assert.Equal (-1080, rt.anchoredPosition.x);
		void Swipe (float x0, float y0, float x1, float y1, int steps, int page, float x, float y = 0)
		{
			EnginePlayer.Drag ("Panel", new Vector2 (x0, y0), new Vector2 (x1, y1), steps, Dt);
			Run (0.4f);
			Assert.Equal ((page, new Vector2 (x, y)), (panel.CurrentIndex, rt.anchoredPosition));
		}
		// A 700-pixel drag to the left passes half a page and snaps on to page 2.
		Swipe (1000, 960, 300, 960, 30, 2, -2160);
		// Dragging 300 pixels back over 30 frames is under half a page and too slow to flick, so
		// the panel stays on page 2.
		Swipe (300, 960, 600, 960, 30, 2, -2160);
		// A 100-pixel drag in three frames counts as a flick and moves one page back.
		Swipe (300, 960, 400, 960, 3, 1, -1080);
		int swipedOut = 0;
		panel.EnableVerticalSwipeOut = true;
		panel.SwipeOutCallback = () => swipedOut++;
		// With swipe-out on, a vertical drag moves the panel up by its 1920 height, calls the
		// callback once and fades the backdrop, while the page stays 1.
		Swipe (540, 300, 560, 1500, 30, 1, -1080, 1920);
		Assert.Equal (1, swipedOut);
		Assert.True (panel.CanvasImage.color.a < 0.1f);
	}

	class Cell : ScrollableGridComponentsView.Component
	{
		public int Index = -1;
		/// <summary>
		/// Records the index the grid gives each cell.
		/// </summary>
		public override void InitComponent (int index) => Index = index;
	}

	[Fact]
	public void ScrollableGridLaysComponentsOutInRowsAndSizesTheContent ()
	{
		var view = NewRt ("Grid");
		view.sizeDelta = new Vector2 (1000, 800);
		var content = NewRt ("Content", view);
		view.gameObject.AddComponent<ScrollRect> ().content = content;
		var grid = view.gameObject.AddComponent<ScrollableGridComponentsView> ();
		Rt (grid.ComponentPrefab.transform).sizeDelta = new Vector2 (300, 200);
		grid.ComponentPrefab.AddComponent<Cell> ();
		grid.NumberOfColumnPerRow = 3;
		grid.NumberOfComponents = 5;
		// Width 1000 minus margins 40 minus three 300-wide cells leaves 60, which makes four gaps
		// of 15, so x is 20+15, 350 and 665. Rows start at -(10+15) and step 215, so the height is
		// 10+15+200+15+200+15+30 = 485.
		grid.Margin = new ScrollableGridComponentsView.Margins { Left = 20, Right = 20, Top = 10, Buttom = 30 };
		Run (Dt);
		var cells = new List<RectTransform> ();
		foreach (Transform t in content)
			cells.Add (Rt (t));
		Assert.Equal (new[] { new Vector2 (35, -25), new Vector2 (350, -25), new Vector2 (665, -25), new Vector2 (35, -240), new Vector2 (350, -240) },
			cells.ConvertAll (c => c.anchoredPosition));
		Assert.Equal (new[] { 0, 1, 2, 3, 4 }, cells.ConvertAll (c => c.GetComponent<Cell> ().Index));
		// Cells are pinned by their top-left corner.
		Assert.Equal (new Vector2 (0, 1), cells [4].pivot);
		Assert.Equal (485, content.sizeDelta.y);
	}

	[Fact]
	public void BlinkImageBlinksForItsDurationThenRestoresItsColour ()
	{
		var image = NewRt ("Bubble").gameObject.AddComponent<Image> ();
		image.color = new Color (1, 0, 0, 1);
		var blink = image.gameObject.AddComponent<BlinkImage> ();
		blink.Alpha = 0.2f;
		blink.BlinkDuration = 1.5f;
		int finished = 0;
		// Before StartBlink is called the image keeps full alpha.
		Run (0.6f);
		Assert.Equal (1, image.color.a);
		blink.StartBlink (() => finished++);
		Run (0.6f);
		Assert.Equal (new Color (1, 0, 0, 0.2f), image.color);
		Run (0.3f);
		Assert.Equal (1, image.color.a);
		Run (0.5f);
		// Still inside the 1.5 s blink, the alpha is back at 0.2 and the callback has not fired
		// yet.
		Assert.Equal (0.2f, image.color.a);
		Assert.Equal (0, finished);
		Run (0.2f);
		// Past the duration the original red at full alpha is restored, and by 2.6 s the callback
		// has counted once.
		Assert.Equal (new Color (1, 0, 0, 1), image.color);
		Run (1);
		Assert.Equal (1, image.color.a);
		Assert.Equal (1, finished);
	}

	[Fact]
	public void RotationComponentSpinsWhileEnabled ()
	{
		var spinner = NewRt ("Spinner").gameObject.AddComponent<RotationComponent> ();
		var rt = Rt (spinner);
		Run (1.25f);
		var z = rt.localEulerAngles.z;
		// The ranges allow for frame stepping; while disabled the angle holds, and turning resumes
		// from it.
		Assert.InRange (z, 265, 270);
		spinner.gameObject.SetActive (false);
		Run (1);
		Assert.Equal (z, rt.localEulerAngles.z);
		spinner.gameObject.SetActive (true);
		Run (1.25f);
		Assert.InRange (rt.localEulerAngles.z, 175, 180);
	}

	[Fact]
	public void TalentMiniImageStopsAndRestartsItsAnimation ()
	{
		// Both talent bundles and the mini animation bundle must be loaded before the component
		// starts.
		AssetBundleManager.StartLoad (new[] { "talent01", "talent02", "talent_mini" });
		Run (0.1f);
		var mini = NewRt ("TalentMiniImage").gameObject.AddComponent<TalentMiniImage> ();
		Run (Dt);
		var animator = mini.GetComponent<Animator> ();
		var sprite = mini.GetComponent<SpriteRenderer> ();
		Assert.Equal ("talent01", sprite.sprite.name);
		Assert.NotNull (animator.runtimeAnimatorController);
		mini.StopAnimation ();
		// StopAnimation removes the controller; StartAnimation sets the sprite and the controller
		// again.
		Assert.Null (animator.runtimeAnimatorController);
		sprite.sprite = null;
		mini.StartAnimation ();
		Assert.Equal ("talent01", sprite.sprite.name);
		Assert.NotNull (animator.runtimeAnimatorController);
		// A talent selected afterwards is what a newly created instance shows.
		TalentData.SelectTalent ("talent02");
		var other = NewRt ("Other").gameObject.AddComponent<TalentMiniImage> ();
		Run (Dt);
		Assert.Equal ("talent02", other.GetComponent<SpriteRenderer> ().sprite.name);
	}
}
