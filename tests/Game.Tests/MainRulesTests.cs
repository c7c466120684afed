/*
 * Checks the main screen's rules at their edges: a rating milestone counts only when a heart's
 * points carry the rating across it from below, and 1000 opens the story event. It also checks
 * that the budget refills by the wall clock, that fifty hearts is the cap, and that fever's timer
 * holds while a dialog is open. Each test boots to the main screen and sets model values directly
 * before acting.
 */
using UnityEngine;
using Xunit;

public class MainRulesTests : MainScreenTest
{
	[Fact]
	public void ThresholdCountsOnlyWhenCrossedFromBelow ()
	{
		var main = BootToMain ();
		// 500 already sits on a milestone, so the normal heart's 5 points (500 to 505) cross
		// nothing and the page stays Main.
		main.Model.TvViewingPercent.Value = 500;
		MakeHeart ();
		Tap (Normal);
		Run (1);
		Assert.Equal (505, main.Model.TvViewingPercent.Value);
		Assert.Equal (TalentData.Page.Main, TalentData.GetData ().CurrentPage);
		Assert.NotNull (FindScene<MainScene> ());
		// From 495 a gold heart's 10 points give 505, crossing 500 from below, so the page turns
		// to Achieve.
		main.Model.TvViewingPercent.Value = 495;
		MakeGoldHeart (main);
		Tap (Gold);
		Assert.Equal (505, main.Model.TvViewingPercent.Value);
		Assert.Equal (TalentData.Page.Achieve, TalentData.GetData ().CurrentPage);
	}

	[Fact]
	public void RatingOf1000OpensStoryEvent ()
	{
		var main = BootToMain ();
		// 995 plus one normal heart's 5 is exactly 1000.
		main.Model.TvViewingPercent.Value = 995;
		MakeHeart ();
		Tap (Normal);
		Run (4);
		Assert.Equal (TalentData.Page.Event, TalentData.GetData ().CurrentPage);
		Assert.NotNull (FindScene<EventScene> ());
		Assert.Null (FindScene<MainScene> ());
	}

	[Fact]
	public void BudgetAndCountdownArithmetic ()
	{
		var main = BootToMain ();
		// Budget is kept in tenths of a percent and shown as the whole percent, so 995 reads 99%.
		// A full refill from 0 takes 25:00, which is 1500 s or 1.5 s per unit, so the 5 missing
		// units read 00:07.
		main.Model.BudgetPercent.Value = 995;
		Assert.Equal ("99%", TextOf ("BudgetValueText"));
		Assert.Equal ("00:07", TextOf ("RecoveryTimeText"));
		Assert.True (On ("RecoveryButton"));
		main.Model.BudgetPercent.Value = 0;
		Assert.Equal ("0%", TextOf ("BudgetValueText"));
		Assert.Equal ("25:00", TextOf ("RecoveryTimeText"));
		Elapse (main, 0.5);
		Assert.Equal (1500, main.Model.RemainingSec.Value);
		Elapse (main, 0.6);
		Assert.Equal ("24:59", TextOf ("RecoveryTimeText"));
		Assert.Equal (0, main.Model.BudgetPercent.Value);
		// 151.6 s have passed in all; the budget reads 100, shown as 10%, and the 900 units still
		// missing read 22:30 at 1.5 s each.
		Elapse (main, 150.5);
		Assert.Equal (100, main.Model.BudgetPercent.Value);
		Assert.Equal ("10%", TextOf ("BudgetValueText"));
		Assert.Equal ("22:30", TextOf ("RecoveryTimeText"));
		// Far past the full refill time the budget stops at 1000 and the recovery button turns
		// off.
		Elapse (main, 3000);
		Assert.Equal (1000, main.Model.BudgetPercent.Value);
		Assert.Equal ("00:00", TextOf ("RecoveryTimeText"));
		Assert.False (On ("RecoveryButton"));
	}

	[Fact]
	public void FiftyHeartsTurnHeartButtonOffAndStopFeverHearts ()
	{
		var main = BootToMain ();
		for (int i = 0; i < 50; i++)
			MakeHeart ();
		Assert.NotNull (Find (Normal, 50));
		Assert.False (On ("HeartButton"));
		// With the heart button off this tap pair spends nothing: 50 hearts at 10 units each
		// already left 500.
		MakeHeart ();
		Assert.Equal (500, main.Model.BudgetPercent.Value);
		Assert.Null (Find (Normal, 51));
		Tap (Normal);
		Assert.True (On ("HeartButton"));
		MakeGoldHeart (main);
		Run (1);
		Assert.Equal (50, main.Model.NumberOfHeart.Value);
		Assert.NotNull (Find (Gold));
		Assert.Null (Find (Gold, 2));
	}

	[Fact]
	public void FeverEndsAtZeroAndItsTimersStopDuringDialogs ()
	{
		var main = BootToMain ();
		main.Model.BudgetPercent.Value = 500;
		main.Model.FeverRemainingSec.Value = 2;
		AdSwitcherInterstitial.VideoAvailable = false;
		Tap ("RecoveryButton");
		Run (1.5f);
		Assert.Equal (2, main.Model.FeverRemainingSec.Value);
		Assert.Null (Find (Gold));
		Tap ("DialogScene/CloseButton");
		Run (1);
		Assert.NotNull (Find (Gold));
		Assert.Equal (1, main.Model.FeverRemainingSec.Value);
		Assert.True (main.Model.IsFever.Value);
		AdSwitcherInterstitial.VideoAvailable = true;
		Tap ("RecoveryButton");
		Run (1.5f);
		Assert.Equal (1, main.Model.FeverRemainingSec.Value);
		Tap ("DialogScene/CloseButton");
		Run (1);
		Assert.False (main.Model.IsFever.Value);
		Assert.True (On ("FeverButton"));
		Assert.NotNull (Find ("HeartButton"));
		Assert.Contains ("BGM: bgm_game", EnginePlayer.DescribeScreen ());
	}
}
