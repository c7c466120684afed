/*
 * Plays event scripts and the stage select screen through the GameTest helpers, and also calls
 * TalentData and EventScriptData directly. Most tests set the current talent's page and number
 * before Boot, so the game opens on that event. They step through the message window with Tap and
 * Advance, then check texts, the talent image's body, face and zoom framing, sound-effect entries
 * in the Log, and the saved talent afterwards. The last two tests don't boot. The very last one
 * writes its own script files into a throwaway Resources folder and deletes it in finally.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EventStageTests : GameTest
{
	/// <summary>
	/// Name of the message window object; tapping it drives the typing and the line changes.
	/// </summary>
	const string Window = "MessageWindowRT";

	/// <summary>
	/// Changes the current talent in place (event number first, then page) and returns it, so
	/// callers can change it further before booting.
	/// </summary>
	static TalentData At (TalentData.Page page, int eventNumber)
	{
		var talent = TalentData.GetData ();
		talent.CurrentEventNumber = eventNumber;
		talent.CurrentPage = page;
		return talent;
	}

	// Finishes the typing if it still runs, then a tap moves to the next line.
	static void Advance ()
	{
		// The arrow shows only once a line is fully typed, as the first test asserts, so its
		// absence means one extra tap is needed to finish the typing.
		if (Find ("MessageArrowImage") == null)
			Tap (Window);
		Tap (Window);
		Run (0.5f);
	}

	/// <summary>
	/// The talent image's inner RectTransform. Its localScale and anchoredPosition show whether the
	/// zoom framing is on.
	/// </summary>
	static RectTransform Framing => (RectTransform)Find ("TalentImage(Clone)/rectTransform").transform;

	/// <summary>
	/// The choice captions can sit on either side, so this picks the button by the left caption and
	/// takes the right one for any other caption.
	/// </summary>
	static string ButtonWith (string caption) => TextOf ("SelectButtonLeftText") == caption ? "SelectButtonLeft" : "SelectButtonRight";

	[Fact]
	public void StoryEventTypesTapFinishesThenAdvancesAndEndsOnMainWithTheNextNumber ()
	{
		// The rating that opened this event, saved by the main screen it left.
		TalentData.GetData ().TvViewingPercent = 1000;
		// A MainModel is saved so that the main screen this event returns to has a model to reset.
		DataSerializer.SetData (DataKeys.MainModel.ToString (), new MainModel ());
		Boot (1);
		var view = FindScene<EventScene> ().View;
		const string first = "はじめまして！春野ひかりです";
		// The arguments are swapped on purpose: the shown text must be a prefix of the full line,
		// and the length check makes it a strict, non-empty prefix, so typing is still running.
		Assert.StartsWith (TextOf ("MessageText"), first);
		Assert.InRange (TextOf ("MessageText").Length, 1, first.Length - 1);
		Assert.Null (Find ("MessageArrowImage"));
		Assert.Equal ("bg_room", view.BackgroundAssetBundleImage.AssetName);
		Assert.Equal ("bg_room", Find ("BackgroundAssetBundleImage").GetComponent<Image> ().sprite.name);
		Assert.Equal ((TalentImage.BodyTypes.Idle, TalentImage.FaceTypes.Normal), (view.TalentImage.BodyType, view.TalentImage.FaceType));
		Assert.Equal (1.5f, Framing.localScale.x);
		// The first tap only completes the line: the arrow appears and no scroll sound plays. The
		// second tap plays se_scroll_text and moves on to the next line, whose face is Shy.
		Tap (Window);
		Assert.Equal (first, TextOf ("MessageText"));
		Assert.NotNull (Find ("MessageArrowImage"));
		Assert.DoesNotContain ("se_scroll_text", Log);
		Tap (Window);
		Assert.Contains ("SE: se_scroll_text", Log);
		Assert.Equal (TalentImage.FaceTypes.Shy, view.TalentImage.FaceType);
		Run (1);
		Assert.Equal ("笑顔なら誰にも負けないよ！", TextOf ("MessageText"));
		Advance ();
		Assert.True (view.TalentImage.Zoom);
		// On the zoom line, the framing moves to (0, -600) and its scale goes from 1.5 to 2.
		Assert.Equal (new Vector2 (0, -600), Framing.anchoredPosition);
		Assert.Equal (2f, Framing.localScale.x);
		Advance ();
		Run (2);
		// The 1000 rating saved before the event reads 0 on main afterwards, and the event number
		// advances from 1 to 2.
		Assert.Equal (0, FindScene<MainScene> ().Model.TvViewingPercent.Value);
		Assert.Equal ((2, TalentData.Page.Main), (TalentData.GetData ().CurrentEventNumber, TalentData.GetData ().CurrentPage));
	}

	[Fact]
	public void AchieveChoicesShowTheirReactionFaceAndEffectThenReturnToMain ()
	{
		At (TalentData.Page.Achieve, 2);
		Boot ();
		var view = FindScene<EventScene> ().View;
		Assert.Equal ("振り付け覚えたよ 見てて！", TextOf ("MessageText"));
		Assert.NotNull (Find ("SelectButtonsRT"));
		// A tap on the window while choices are up doesn't move past the question.
		Tap (Window);
		Assert.Equal ("振り付け覚えたよ 見てて！", TextOf ("MessageText"));
		Assert.Equal ("ステップが違う", TextOf (ButtonWith ("完璧だね") == "SelectButtonLeft" ? "SelectButtonRightText" : "SelectButtonLeftText"));
		Tap (ButtonWith ("完璧だね"));
		Assert.Equal (TalentImage.FaceTypes.Shy, view.TalentImage.FaceType);
		Assert.NotNull (Find ("GoodEffectImage"));
		Assert.Null (Find ("BadEffectImage"));
		Assert.Contains ("SE: se_reaction_positive", Log);
		// After a pick, both buttons are disabled, so a second choice can't be made during the
		// reaction.
		Assert.False (view.SelectButtonLeft.interactable || view.SelectButtonRight.interactable);
		Run (1);
		Assert.Equal ("やった！練習したかいがあった", TextOf ("MessageText"));
		Assert.Equal (0, view.GoodEffectImage.anchoredPosition.y);
		Advance ();
		Assert.Equal ("25%突破！", TextOf ("MessageText"));
		Advance ();
		Run (0.5f);
		Assert.NotNull (FindScene<MainScene> ());
		var talent = TalentData.GetData ();
		// The achieve ends back on the main page; the event number stays 2.
		Assert.Equal ((2, 2, TalentData.Page.Main), (talent.CurrentAchieveNumber, talent.CurrentEventNumber, talent.CurrentPage));
		EnginePlayer.Quit ();
		// The game is restarted on the same achieve, so the other choice can be tried.
		At (TalentData.Page.Achieve, 2);
		Boot (1.5f);
		view = FindScene<EventScene> ().View;
		Tap (ButtonWith ("今は忙しい"));
		Assert.Equal (TalentImage.FaceTypes.Sad, view.TalentImage.FaceType);
		Assert.NotNull (Find ("BadEffectImage"));
		Assert.Null (Find ("GoodEffectImage"));
		Assert.Contains ("SE: se_reaction_negative", Log);
		Run (1);
		Assert.Equal ("…そうだよね", TextOf ("MessageText"));
	}

	[Fact]
	public void StageClearAfterEvent13ClearsTheTalentAndOpensStageSelect ()
	{
		At (TalentData.Page.Event, 13);
		Boot ();
		Advance ();
		Advance ();
		// Cleared is set only by the third advance, the one that ends event 13, and the fin panel
		// then shows.
		Assert.False (TalentData.GetData ().Cleared);
		Advance ();
		Assert.True (TalentData.GetData ().Cleared);
		Assert.NotNull (Find ("FinPanelRT"));
		Run (8.5f);
		Assert.NotNull (FindScene<StageSelectScene> ());
		// After 8.5 seconds, stage select opens with talent01 marked complete. Its button and the
		// back button are off, and the event number stays 13.
		Assert.Equal (13, TalentData.GetData ().CurrentEventNumber);
		Assert.NotNull (Find ("talent01/completeGO"));
		Assert.False (On ("talent01/button"));
		Assert.False (On ("BackButton"));
	}

	[Fact]
	public void StageSelectShowsProgressAsksBeforeSwitchingAndTheCurrentTalentGoesStraightBack ()
	{
		At (TalentData.Page.Main, 7);
		// A saved Finished review status keeps the review request from coming up at boot.
		DataSerializer.SetData (DataKeys.ReviewStatus.ToString (), new ReviewManager.ReviewStatus { State = ReviewManager.ReviewStatus.Status.Finished });
		Boot ();
		Tap ("StageChangeButton");
		Run (1);
		// At event 7, talent01's progress mask is partly filled (46.1 to three decimals), while
		// talent02's is empty.
		Assert.Equal (46.1f, Find ("talent01/ProgressMaskRT").GetComponent<RectTransform> ().sizeDelta.y, 3);
		Assert.Equal (0, Find ("talent02/ProgressMaskRT").GetComponent<RectTransform> ().sizeDelta.y);
		Assert.Equal ("月島しずく", TextOf ("talent02/nameText"));
		Assert.True (On ("BackButton"));
		// Choosing the current talent goes straight back to main, without a dialog.
		Tap ("talent01/button");
		Run (1);
		Assert.Null (FindScene<DialogScene> ());
		Assert.NotNull (FindScene<MainScene> ());
		Tap ("StageChangeButton");
		Run (1);
		Tap ("talent02/button");
		Run (Dt);
		Assert.Equal ("ステージ選択", TextOf ("DialogScene/TitleText"));
		Assert.Contains ("「月島しずく」", TextOf ("DialogScene/ContentText"));
		// Choosing another talent asks first, and the current Id stays talent01 until
		// PositiveButton is tapped.
		Assert.Equal ("talent01", TalentData.GetData ().Id);
		Tap ("PositiveButton");
		Run (4);
		Assert.Equal ("talent02", TalentData.GetData ().Id);
		Assert.Equal ("しずく", TextOf ("NameText"));
		// After the switch, talent01's saved copy still holds event 7.
		Assert.Equal (7, TalentData.GetData ("talent01").CurrentEventNumber);
	}

	[Fact]
	public void TalentNumberFollowsThePageAndTheSavedCopyKeepsPageNumbersAndFlags ()
	{
		var talent = At (TalentData.Page.Event, 4);
		// CurrentNumber writes to the number of the current page. At(Event, 4) and then 5 gives
		// event 5; on Achieve, 7 gives achieve 7; on Main, the write of 9 is not kept and the
		// value reads 0.
		talent.CurrentNumber = 5;
		talent.CurrentPage = TalentData.Page.Achieve;
		talent.CurrentNumber = 7;
		Assert.Equal (5, talent.CurrentEventNumber);
		Assert.Equal (7, talent.CurrentAchieveNumber);
		talent.CurrentPage = TalentData.Page.Main;
		talent.CurrentNumber = 9;
		Assert.Equal (0, talent.CurrentNumber);
		talent.Cleared = true;
		talent.EventFinishFlag = true;
		talent.TvViewingPercent = 300;
		// GetData with an id returns a separate saved copy that already holds every value set
		// above.
		var copy = TalentData.GetData ("talent01");
		Assert.NotSame (talent, copy);
		Assert.Equal (TalentData.Page.Main, copy.CurrentPage);
		Assert.Equal (new[] { 5, 7, 300 }, new[] { copy.CurrentEventNumber, copy.CurrentAchieveNumber, copy.TvViewingPercent });
		Assert.True (copy.Cleared && copy.EventFinishFlag);
		// SelectTalent makes talent02 current and returns it, and talent01's saved Cleared flag
		// survives the switch.
		Assert.Equal ("talent02", TalentData.SelectTalent ("talent02").Id);
		Assert.Equal ("talent02", TalentData.GetData ().Id);
		Assert.True (TalentData.GetData ("talent01").Cleared);
	}

	[Fact]
	public void EventScriptLinesKeepTheirFieldsLowerCaseTypesZoomAndChoicesAndSkipBlankLines ()
	{
		// A talent of the test's own in the Resources folder, read the way the game reads talent01's.
		var id = "t" + Guid.NewGuid ().ToString ("N");
		var dir = Path.Combine (AppContext.BaseDirectory, "Resources", id);
		Directory.CreateDirectory (Path.Combine (dir, "Event"));
		try {
			File.Copy (Path.Combine (AppContext.BaseDirectory, "Resources", "talent01", "TalentProperties.json"), Path.Combine (dir, "TalentProperties.json"), true);
			// A second event file whose line never turns up among the lines read.
			File.WriteAllText (Path.Combine (dir, "Event", "event02.txt"), "skipped,not this number\n");
			File.WriteAllText (Path.Combine (dir, "Event", "event01.txt"),
				" A , Hello ,Plain/Sad,bg_a\r\n\r\n   \nB,Two,plain/sad/ZOOM,bg_b\nC,Three,shy\nD,Four,idle/shy/far,bg_c, good , yes ,bad,no\nE,Five,idle,bg_d,half,choice\n");
			var script = new EventScriptData (id);
			// Before the first NextLine there is no current line.
			Assert.Null (script.CurrentLine ());
			var a = script.NextLine ();
			Assert.Same (a, script.CurrentLine ());
			Assert.Equal (new[] { "A", "Hello", "bg_a" }, new[] { a.TalentName, a.Text, a.BackgroundImageName });
			Assert.Equal ((TalentImage.BodyTypes.Idle, TalentImage.FaceTypes.Normal, false), (a.TalentBodyType, a.TalentFaceType, a.Zoom));
			Assert.Null (a.SelectDataGood);
			var b = script.NextLine ();
			Assert.Equal ("Two", b.Text);
			Assert.Equal ((TalentImage.BodyTypes.Plain, TalentImage.FaceTypes.Sad, true), (b.TalentBodyType, b.TalentFaceType, b.Zoom));
			var c = script.NextLine ();
			Assert.Equal (TalentImage.BodyTypes.None, c.TalentBodyType);
			Assert.Null (c.BackgroundImageName);
			var d = script.NextLine ();
			Assert.Equal (TalentImage.FaceTypes.Shy, d.TalentFaceType);
			Assert.False (d.Zoom);
			Assert.Equal (new[] { " good ", " yes ", "bad", "no" },
				new[] { d.SelectDataGood.Caption, d.SelectDataGood.ReAction, d.SelectDataBad.Caption, d.SelectDataBad.ReAction });
			// A choice needs all four of its fields; with fewer the line has none.
			var e = script.NextLine ();
			Assert.Equal (("Five", null), (e.Text, e.SelectDataGood));
			// Past the end, NextLine gives null, but CurrentLine still returns the last line.
			Assert.Null (script.NextLine ());
			Assert.Same (e, script.CurrentLine ());
		} finally {
			Directory.Delete (dir, true);
		}
	}
}
