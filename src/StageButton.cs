/*
 * Shows one talent's stage on the stage select screen with its image, name, description and event
 * progress, and opens the stage when clicked. Awake reads the data for TalentId, so TalentId must
 * be set before Awake runs. A cleared stage gets a disabled button and the complete marker.
 * Clicking the stage already in play goes straight back to the main scene, and any other stage
 * first asks for confirmation in an additive dialog.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;




public class StageButton : MonoBehaviour
{
	public string TalentId;

	[SerializeField]
	private RectTransform ProgressImageRT;

	[SerializeField]
	private RectTransform ProgressMaskRT;

	[SerializeField]
	private Button button;

	[SerializeField]
	private GameObject completeGO;

	[SerializeField]
	private AssetBundleImage talentImage;

	[SerializeField]
	private Text nameText;

	[SerializeField]
	private Text descriptionText;


	private TalentData talentData;


	void Awake ()
	{
		talentData = TalentData.GetData (TalentId);
		talentImage.SetImage ("ui_common", talentData.Id, true);
		nameText.text = talentData.Name;
		descriptionText.text = talentData.Description;

		// クリア済みの場合はボタンを無効にする
		if (talentData.Cleared) {
			button.interactable = false;
		}

		// This puts events already passed on a 0 to 1000 scale: at event 7, 6 / 13 * 1000 = 461.5,
		// floored to 461.
		setProgress (Mathf.FloorToInt ((float) (talentData.CurrentEventNumber - 1) / Constants.MaxEventNumber * Constants.PercentValueMax));

		button.OnClickAsObservable ()
			.Subscribe (_ =>
				{
					// 現在プレイ中の場合は元のデータを残す
					if (TalentData.GetData (null).Id == TalentId) {
						Fade.LoadScene (typeof(MainScene).Name).SetFadeTime (0.5f);
					} else {
						// DialogScene reads this static Param, so it is filled in before the
						// dialog scene is loaded.
						DialogScene.Param = new DialogScene.Parameter () 
						{
							TitleText = Messages.StageSelectConfirmTitle,
							ContentText = string.Format (Messages.StageSelectConfirmMessage, TalentData.GetData (TalentId).Description, TalentData.GetData (TalentId).Name),
							PositiveButtonText = Messages.StageSelectButtonCaption,
							PositiveButtonAction = () =>
							{
								TalentData.SelectTalent (TalentId);
								Fade.LoadScene (typeof(MainScene).Name).SetFadeTime (0.5f);

								GoogleAnalyticsV4.instance.LogEvent ("StageSelect", TalentId, string.Empty, 0);
							},
							DialogHeight = 1500f
						};
						SceneManager.LoadScene (typeof(DialogScene).Name, LoadSceneMode.Additive);
					}
				}
			);
	}


	/// <summary>
	/// 進捗キャラ設定
	/// </summary>
	private void setProgress (int progressValue)
	{
		// クリア済みの場合
		if (talentData.Cleared) {
			completeGO.SetActive (true);
			return;
		}
			
		float progressRate = (float) progressValue / Constants.PercentValueMax;
		float w = ProgressImageRT.sizeDelta.x;
		// The mask height grows with progress: a rate of 0.461 on an image 200 high gives 92.2,
		// while the width stays the full image width.
		float h = ProgressImageRT.sizeDelta.y * progressRate;

		ProgressMaskRT.sizeDelta = new Vector2 (w, h);
	}


}
