/*
 * Generic dialog configured through the static Param, which Start reads and then clears. Each
 * positive button appears only when its text is non-null. Every button runs its optional action
 * and then unloads the scene, and Param.Callback runs when the scene is destroyed.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

using UniRx;
using UniRx.Triggers;

public class DialogScene : MonoBehaviour
{
	public class Parameter
	{
		public string TitleText;
		public string ContentText;

		public string PositiveButtonText;
		public System.Action PositiveButtonAction;

		public string SecondPositiveButtonText;
		public System.Action SecondPositiveButtonAction;

		public System.Action NegativeButtonAction;
		public System.Action Callback;

		public float DialogHeight;
	}

	public DialogView View;

	public static Parameter Param;

	void Awake ()
	{
		
	}

	void Start ()
	{
		// Param must be set before this scene loads, because it is read here and nulled at the end
		// of Start.
		setPositiveButton (Param.PositiveButtonText);
		setSecondPositiveButton (Param.SecondPositiveButtonText);

		View.TitleText.text = Param.TitleText;
		View.ContentText.text = Param.ContentText;

		// Heights of 1 or less, including the default 0, keep the prefab's height.
		if (Param.DialogHeight > 1) {
			View.DialogRT.sizeDelta = new Vector2 (View.DialogRT.sizeDelta.x, Param.DialogHeight);
		}

		registerTriggers ();

		Param = null;
	}

	private void setPositiveButton (string positiveButtonText)
	{
		if (positiveButtonText == null) {
			return;
		}

		var cRT = View.ContentText.GetComponent<RectTransform> ();
		var offsetMin = cRT.offsetMin;
		// Raises the content text's bottom edge to 680 to leave room for the positive button.
		offsetMin.y = 680;
		cRT.offsetMin = offsetMin;

		View.PositiveButton.gameObject.SetActive (true);
		View.PositiveButtonText.text = positiveButtonText;
	}

	private void setSecondPositiveButton (string positiveButtonText)
	{
		if (positiveButtonText == null) {
			return;
		}
		var bRT = View.PositiveButton.GetComponent<RectTransform> ();
		// A second button pushes the first one up by 260 so both fit.
		bRT.anchoredPosition = new Vector2 (bRT.anchoredPosition.x, bRT.anchoredPosition.y + 260);

		View.SecondPositiveButton.gameObject.SetActive (true);
		View.SecondPositiveButtonText.text = positiveButtonText;
	}

	private void registerTriggers ()
	{
		// The actions are copied into locals because Param is nulled as soon as Start finishes.
		var onPositiveAction = Param.PositiveButtonAction;
		var onSecondPositiveAction = Param.SecondPositiveButtonAction;
		var onNegativeAction = Param.NegativeButtonAction;
		var callback = Param.Callback;
		View.PositiveButton.OnClickAsObservable ()
			.Subscribe (_ => {
				if (onPositiveAction != null) {
					onPositiveAction ();
				}
				SceneManager.UnloadSceneAsync (this.GetType ().Name);
			});

		View.SecondPositiveButton.OnClickAsObservable ()
			.Subscribe (_ => {
				if (onSecondPositiveAction != null) {
					onSecondPositiveAction ();
				}
				SceneManager.UnloadSceneAsync (this.GetType ().Name);
			});

		View.CloseButton.OnClickAsObservable ()
			.Subscribe (_ => {
				if (onNegativeAction != null) {
					onNegativeAction ();
				}
				SceneManager.UnloadSceneAsync (this.GetType ().Name);
			});

		this.OnDestroyAsObservable ()
			.Where (_ => callback != null)
			.Subscribe (_ => {
				callback ();
			});
	}
}
