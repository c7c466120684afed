/*
 * Holds the main screen's state as reactive properties, so views can subscribe to budget, viewing
 * rate, fever state and timers. It also keeps a plain dictionary of the hearts placed on the
 * stage, keyed by number. CopyFrom writes values into this instance's existing properties, so
 * subscriptions made on it keep receiving updates, and DisposeAll ends those properties' streams.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;

using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// MainModel.cs
/// メイン画面全体をまとめるモデルクラス
/// </summary>
[Serializable]
public class MainModel
{
  /// <summary>
  /// ネイティブ広告を許可するかどうか
  /// </summary>
  public bool EnableNativeAd = false;

  /// <summary>
  /// 予算度
  /// </summary>
  public IntReactiveProperty BudgetPercent = new IntReactiveProperty (Constants.PercentValueMax);

  /// <summary>
  /// 視聴率
  /// </summary>
  public IntReactiveProperty TvViewingPercent = new IntReactiveProperty (0);

  /// <summary>
  /// フィーバー状態かどうか
  /// </summary>
  public BoolReactiveProperty IsFever = new BoolReactiveProperty(false);

  public IntReactiveProperty RemainingSec = new IntReactiveProperty ();

  /// <summary>
  /// 現在時刻Tick
  /// </summary>
  public LongReactiveProperty CurrentTicks = new LongReactiveProperty (DateTime.UtcNow.Ticks);

  /// <summary>
  /// フィーバー継続秒数
  /// </summary>
  public IntReactiveProperty FeverRemainingSec = new IntReactiveProperty();

  // ハートの位置と、ゴールドかどうか
  [Serializable]
  public class HeartInfo {
    public float x;
    public float y;
    public bool isGold;
    public HeartInfo(float x, float y, bool isGold) {
      this.x = x;
      this.y = y;
      this.isGold = isGold;
    }
    public Vector2 ToVector2() {
      return new Vector2(x, y);
    }
  }

  // ハートが Stage 上にある時、その位置を保存する
  public Dictionary<long, HeartInfo> HeartPositionDict = new Dictionary<long, HeartInfo>();

  // 何個ハートが置かれているかを保存する
  public IntReactiveProperty NumberOfHeart = new IntReactiveProperty();

  /// <summary>
  /// RemainingSec and NumberOfHeart are not copied, so they keep this instance's values, and a null
  /// source changes nothing.
  /// </summary>
  public void CopyFrom(MainModel model)
  {
    if (model == null) return;

    BudgetPercent.Value = model.BudgetPercent.Value;
    TvViewingPercent.Value = model.TvViewingPercent.Value;
    CurrentTicks.Value = model.CurrentTicks.Value;
    IsFever.Value = model.IsFever.Value;
    FeverRemainingSec.Value = model.FeverRemainingSec.Value;
    // The dictionary is shared by reference, so later changes made through either model affect
    // both.
    HeartPositionDict = model.HeartPositionDict;
    EnableNativeAd = model.EnableNativeAd;
  }

  /// <summary>
  /// Call this only once the model is no longer used; RemainingSec and NumberOfHeart are left
  /// undisposed here.
  /// </summary>
  public void DisposeAll()
  {
    BudgetPercent.Dispose();
    TvViewingPercent.Dispose();
    CurrentTicks.Dispose();
    IsFever.Dispose();
    FeverRemainingSec.Dispose();
  }
}
