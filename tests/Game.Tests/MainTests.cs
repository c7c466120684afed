/*
 * Shared helpers for main-screen tests, and tests of the screen's basic loop. Two taps make a
 * heart for 1% of the budget, touching hearts raises the rating, and the budget refills from the
 * wall clock or at once after a video. Fever tickets start a 30-second fever. Elapse moves the
 * model's stored clock reading back instead of waiting, so a refill can be checked within one
 * frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public abstract class MainScreenTest : GameTest
{
	/// <summary>
	/// Paths of the spawned normal and gold heart clones under HeartsRT.
	/// </summary>
	protected const string Normal = "HeartsRT/Image_HeartNormal(Clone)", Gold = "HeartsRT/Image_HeartFever(Clone)";

	/// <summary>
	/// The first tap makes no heart; only the second does, spending 10 of the 1000 budget units.
	/// </summary>
	protected static void MakeHeart ()
	{
		Tap ("HeartButton");
		Tap ("HeartButton");
	}

	// Starts fever without a ticket and waits for the first gold heart.
	protected static void MakeGoldHeart (MainScene main)
	{
		// Setting the fever time above zero is enough to turn IsFever on; 0.4 s covers the spawn
		// of the first gold heart.
		main.Model.FeverRemainingSec.Value = 30;
		Run (0.4f);
	}

	// The wall clock moves on: the refill's last reading is put back by the given seconds.
	protected static void Elapse (MainScene main, double seconds)
	{
		// TicksPerSecond is 10,000,000, so 15.5 s moves the reading back 155,000,000 ticks; the
		// following frame lets the model see the gap.
		main.Model.CurrentTicks.Value -= (long)(seconds * TimeSpan.TicksPerSecond);
		Run (Dt);
	}
}

public class MainTests : MainScreenTest
{
	[Fact]
	public void TwoHeartTapsMakeAHeartAndSpendBudgetBelowTenOpensRecovery ()
	{
		var main = BootToMain ();
		Tap ("HeartButton");
		Assert.Null (Find (Normal));
		Assert.Equal (1000, main.Model.BudgetPercent.Value);
		Tap ("HeartButton");
		Assert.NotNull (Find (Normal));
		Assert.Equal (990, main.Model.BudgetPercent.Value);
		Assert.Equal ("99%", TextOf ("BudgetValueText"));
		Assert.Contains ("SE: se_appearance_heart", Log);
		// 9 units is below one heart's cost of 10, so the tap opens the no-budget dialog instead
		// of making a heart.
		main.Model.BudgetPercent.Value = 9;
		Tap ("HeartButton");
		Run (Dt);
		Assert.Null (Find (Normal, 2));
		Assert.Equal ("予算がありません", TextOf ("DialogScene/TitleText"));
	}

	[Fact]
	public void TouchingHeartsRaisesRatingAndCrossing250OpensAchieveEvent ()
	{
		var main = BootToMain ();
		MakeHeart ();
		Tap (Normal);
		Assert.Null (Find (Normal));
		Assert.Equal (5, main.Model.TvViewingPercent.Value);
		Assert.Contains ("SE: se_swipe_heart", Log);
		// A gold heart gives 10 where a normal one gives 5: from 240 it reaches 250, crossing the
		// 250 milestone.
		main.Model.TvViewingPercent.Value = 240;
		MakeGoldHeart (main);
		Assert.True (EnginePlayer.PointerEnter (Gold));
		Run (Dt);
		Assert.Equal (250, main.Model.TvViewingPercent.Value);
		Run (3);
		Assert.Equal (TalentData.Page.Achieve, TalentData.GetData ().CurrentPage);
		Assert.Equal (250, TalentData.GetData ().TvViewingPercent);
		Assert.NotNull (FindScene<EventScene> ());
		Assert.True (Find ("SelectButtonsRT").activeSelf);
	}

	[Fact]
	public void BudgetRefillsByWallClockWithCountdown ()
	{
		var main = BootToMain ();
		// Two hearts leave 980: the 20 missing units at 1.5 s each read 00:30.
		MakeHeart ();
		MakeHeart ();
		Assert.Equal ("00:30", TextOf ("RecoveryTimeText"));
		// 15.5 s bring one 1% step back, giving 990, with 00:15 left.
		Elapse (main, 15.5);
		Assert.Equal (990, main.Model.BudgetPercent.Value);
		Assert.Equal ("00:15", TextOf ("RecoveryTimeText"));
		Elapse (main, 15);
		Assert.Equal ("100%", TextOf ("BudgetValueText"));
		Assert.Equal ("00:00", TextOf ("RecoveryTimeText"));
		Assert.False (On ("RecoveryButton"));
	}

	[Fact]
	public void RecoveryDialogVideoFillsBudgetWithoutVideoShowsError ()
	{
		var main = BootToMain ();
		main.Model.BudgetPercent.Value = 300;
		Tap ("RecoveryButton");
		Run (Dt);
		Assert.Equal ("予算回復", TextOf ("DialogScene/TitleText"));
		Assert.Equal ("回復する", TextOf ("PositiveButtonText"));
		Tap ("PositiveButton");
		Assert.Contains ("AdSwitcher: video playing", Log);
		// Sound stays muted while the video plays and comes back once the video closes.
		Assert.True (AudioManager.Mute);
		Run (0.5f);
		Assert.Contains ("AdSwitcher: video closed", Log);
		Assert.Null (FindScene<DialogScene> ());
		Assert.Equal (1000, main.Model.BudgetPercent.Value);
		Assert.Equal ("100%", TextOf ("BudgetValueText"));
		Assert.False (AudioManager.Mute);
		main.Model.BudgetPercent.Value = 300;
		// Without a video the dialog offers only closing, and the budget stays at 300.
		AdSwitcherInterstitial.VideoAvailable = false;
		Tap ("RecoveryButton");
		Run (Dt);
		Assert.Equal ("動画が再生できません", TextOf ("DialogScene/TitleText"));
		Assert.Null (Find ("PositiveButton"));
		Tap ("DialogScene/CloseButton");
		Run (Dt);
		Assert.Null (FindScene<DialogScene> ());
		Assert.Equal (300, main.Model.BudgetPercent.Value);
	}

	[Fact]
	public void TicketStartsFeverFreeTicketFirstNoTicketTurnsUseOff ()
	{
		var main = BootToMain ();
		Tap ("FeverButton");
		Run (Dt);
		Assert.Equal ("0", TextOf ("HasTicketText"));
		Assert.False (On ("UseButton"));
		Tap ("UseTicketDialogScene/CloseButton");
		Run (Dt);
		Assert.Null (FindScene<UseTicketDialogScene> ());
		// Free and purchased tickets are counted together, and a use takes the free one first.
		DataSerializer.SetData (DataKeys.NumberOfFeverTicketFree.ToString (), 1);
		DataSerializer.SetData (DataKeys.NumberOfFeverTicketPurchase.ToString (), 1);
		Tap ("FeverButton");
		Run (Dt);
		Assert.Equal ("2", TextOf ("HasTicketText"));
		Assert.Equal ("スタート", TextOf ("UseButtonText"));
		Tap ("UseButton");
		Run (Dt);
		Assert.Null (FindScene<UseTicketDialogScene> ());
		Assert.Equal (0, Count (DataKeys.NumberOfFeverTicketFree));
		Assert.Equal (1, Count (DataKeys.NumberOfFeverTicketPurchase));
		Assert.Equal (30, main.Model.FeverRemainingSec.Value);
		Assert.True (main.Model.IsFever.Value);
		// During fever the heart button is removed and only gold hearts appear.
		Assert.False (On ("FeverButton"));
		Assert.Null (Find ("HeartButton"));
		Run (0.4f);
		Assert.NotNull (Find (Gold));
		Assert.Null (Find (Normal));
		Assert.Contains ("BGM: bgm_fever", EnginePlayer.DescribeScreen ());
	}
}
