/*
 * Loads the asset bundles a target scene needs, shows a small talent image meanwhile, then fades
 * into that scene. Callers may set the static Param before this scene starts; otherwise Start
 * builds one from the saved current page. Once every listed bundle is loaded, closeLoadingScene
 * fades to ReturnScene and queues commonly used bundles in the background. OnDestroy clears Param
 * so the next visit starts fresh.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScene : MonoBehaviour {
  public static Parameter Param;

  public LoadingView View;

  void Start () {
    var talent = TalentData.GetData ().Id;
    if (Param == null) {
      var data = TalentData.GetData ();
      // Main needs the most bundles; Achieve adds ui_common to the Event set, and both of those
      // pages return to EventScene.
      switch (data.CurrentPage) {
      case TalentData.Page.Main :
        Param = new Parameter {
          AssetBundleNames = new string[] {
          talent,
          "ui_main",
          "ui_common",
          "talent_mini",
          data.Id
          },
          ReturnScene = typeof(MainScene)
        };
        break;
      case TalentData.Page.Event :
        Param = new Parameter {
          AssetBundleNames = new string[] {
          talent,
          "ui_event",
          data.Id
          },
          ReturnScene = typeof(EventScene)
        };
        break;
      case TalentData.Page.Achieve :
        Param = new Parameter {
          AssetBundleNames = new string[] {
          talent,
          "ui_event",
          "ui_common",
          data.Id
          },
          ReturnScene = typeof(EventScene)
        };
        break;
      }
    }

    // The default talent, or a talent_mini bundle that is not loaded yet, falls back to the
    // built-in Resources sprite instead of the bundle image.
    if (talent == Constants.DefaultTalentId || !AssetBundleManager.IsLoaded("talent_mini")) {
      View.TalentMiniImage.sprite = Resources.Load<Sprite>("TalentMini/talent01");
    } else {
      View.TalentMiniAssetBundleImage.SetImage ("talent_mini", talent);
    }

    // If every bundle is already loaded, the scene closes at once without waiting for a load
    // callback.
    if (Param.AssetBundleNames.All (n => AssetBundleManager.IsLoaded (n))) {
      // Sceneを閉じる（メインへ遷移）
      closeLoadingScene();
    } else {
      // アセットバンドルのロードが完了したら、Sceneを閉じる
      AssetBundleManager.StartLoad (Param.AssetBundleNames, () => {
        closeLoadingScene();
      });
    }
  }

  void OnDestroy () {
    Param = null;
  }

  void closeLoadingScene() {
      // Sceneを閉じる（Param.ReturnSceneのメインへ遷移）
      Fade.LoadScene(Param.ReturnScene.Name)
        .SetFadeTime(0.5f);

      // メイン遷移したその先でよく使われる画像データのダウンロード開始
      AssetBundleManager.StartLoad(new string[]{
          "ui_common",
          "ui_main",
          "ui_roulette",
          "ui_album",
          "photos_sm",
          "talent_mini"
      });
  }

  public class Parameter {
    public string[] AssetBundleNames;
    public Type ReturnScene;
  }
}

[Serializable]
public class LoadingView {
  public RectTransform PanelRT;
  public Image TalentMiniImage;
  public AssetBundleImage TalentMiniAssetBundleImage;
}
