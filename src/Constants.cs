/// <summary>
/// Holds game-wide tuning values for budget, TV gauge, fever time, hearts, interstitial ad spacing,
/// counts of events, photos and talents, the default talent id and the store address.
/// PercentValueMax is the full scale of 1000 that StageButton uses for stage progress, measured
/// against MaxEventNumber events.
/// </summary>
public static class Constants
{
	public const int PercentValueMax = 1000;
    
	public const int BudgetReduceUnit = 10;

	public const float BudgetRecoverySec = 15f;


	public const int TvGageIncreaseUnit = 5;

	public const int TvGageIncreaseUnitForGold = 10;


	public const int FeverTimeDurationSec = 30;


	public const float CreateHeartIntarvalInFever = 0.33f;

	public const int HeartTapBuffer = 2;


	public const int HeartLimit = 50;


	public const int InterstitialAdIntervalSec = 60;


	public const int MaxEventNumber = 13;


	public const int NumberOfPhoto = 2;


    public const int NumberOfTalents = 6;



	public const string DefaultTalentId = "talent01";


	public const string AppStoreUrl = "https://play.google.com/store/apps/details?id=jp.garlaren.idolgetter";

}
