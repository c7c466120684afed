/*
 * Holds fallback values for tunable gameplay and ad timing settings, keyed by the string names of
 * the Keys enum.
 */
using System.Collections.Generic;

public static class RemoteConfig
{
    /// <summary>
    /// Each member's ToString() result is its dictionary key, so renaming a member changes the key
    /// its default is stored under.
    /// </summary>
    public enum Keys
    {
        BudgetReduceUnit,
        BudgetRecoverySec,
        TvGageIncreaseUnit,
        TvGageIncreaseUnitForGold,
        FeverTimeDurationSec,
        CreateHeartIntarvalInFever,
        HeartTapBuffer,
        HeartLimit,
        AddHeartSecOnResume,
        AutoHeartAppearIntervalSec,
        InterstitialAdIntervalSec,
    }

    /// <summary>
    /// Values mix int and double (the fever heart interval is 0.4), so a reader must convert each
    /// value by key rather than assume one numeric type.
    /// </summary>
    public static Dictionary<string, object> DefaultValues = new Dictionary<string, object>
        {
            {Keys.BudgetReduceUnit.ToString(), 10},
            {Keys.BudgetRecoverySec.ToString(), 3},
            {Keys.TvGageIncreaseUnit.ToString(), 5},
            {Keys.TvGageIncreaseUnitForGold.ToString(), 10},
            {Keys.FeverTimeDurationSec.ToString(), 30},
            {Keys.CreateHeartIntarvalInFever.ToString(), 0.4},
            {Keys.HeartTapBuffer.ToString(), 3},
            {Keys.HeartLimit.ToString(), 30},
            {Keys.AddHeartSecOnResume.ToString(), 300},
            {Keys.AutoHeartAppearIntervalSec.ToString(), 10},
            {Keys.InterstitialAdIntervalSec.ToString(), 60},
        };
}
