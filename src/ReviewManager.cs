/*
 * Controls a one-time store-rating prompt. Initialize asks a server, keyed by the app's version
 * name, and enables the prompt only if it answers "1" within 3 s. ShowDialog shows it from event 3
 * on while the saved status is WaitForReview. Either answer marks it Finished with the current
 * version, and accepting also grants one free fever ticket, opens the store page and shows a
 * thank-you dialog.
 */
using UnityEngine;
using JsonFx.Json;
using System;
using UniRx;
using UnityEngine.SceneManagement;

public static class ReviewManager
{
	[Serializable]
	public class ReviewStatus
	{
		public enum Status
		{
			WaitForReview,
			Finished
		}
		public Status State;
		public string Version;
	}

	private static string reviewStatusUrl = "https://review.getter.example/getter/review_status/";

	/// <summary>
	/// Stays false on an error, a timeout or any other answer, so the prompt is off unless the
	/// server enables it.
	/// </summary>
	private static bool enableReviewDialog = false;

	public static void Initialize ()
	{
		string url = reviewStatusUrl + NativeUtilsPlugin.GetVersionName ();
		ObservableWWW.GetWWW (url)
			.Timeout (TimeSpan.FromSeconds (3))
			.Where (www => (www.error == null))
			.Where (www => (www.text.Trim () == "1"))
			.Subscribe (www => {

				enableReviewDialog = true;

			});
	}

	/// <summary>
	/// Returns true only when the dialog was opened, and then callback runs when that dialog is
	/// destroyed; on false the callback is never used.
	/// </summary>
	public static bool ShowDialog (System.Action callback)
	{
		if (!enableReviewDialog) {
			return false;
		}
		if (TalentData.GetData ().CurrentEventNumber < 3) {
			return false;
		}
		ReviewStatus status = DataSerializer.GetData<ReviewStatus> (DataKeys.ReviewStatus.ToString (), new ReviewStatus ());
		if (status.State == ReviewStatus.Status.WaitForReview) {
			showReviewDialog (status, callback);
			return true;
		}
		return false;
	}

	private static void showReviewDialog (ReviewStatus reviewStatus, System.Action callback)
	{
		DialogScene.Param = new DialogScene.Parameter () {
			TitleText = Messages.ReviewDialogTitle,
			ContentText = Messages.ReviewDialogMessage,
			PositiveButtonText = Messages.ReviewDialogButtonCaption,
			DialogHeight = 1400,
			PositiveButtonAction = () => {
				// Reads the stored free-ticket count and saves it plus one, e.g. 2 becomes 3.
				int numberOfTicket = DataSerializer.GetData<int> (DataKeys.NumberOfFeverTicketFree.ToString (), 0);
				DataSerializer.SetData (DataKeys.NumberOfFeverTicketFree.ToString (), ++numberOfTicket);

				// Finished with the version saved means ShowDialog never shows the prompt again.
				reviewStatus.State = ReviewStatus.Status.Finished;
				reviewStatus.Version = NativeUtilsPlugin.GetVersionName ();
				DataSerializer.SetData (DataKeys.ReviewStatus.ToString (), reviewStatus);
				Application.OpenURL ("https://play.google.com/store/apps/details?id=com.example.idolgetter");

				showGainIncentive ();
				GoogleAnalyticsV4.instance.LogEvent("Review", "Yes", string.Empty, 0);
			},
			NegativeButtonAction = () => {
				reviewStatus.State = ReviewStatus.Status.Finished;
				reviewStatus.Version = NativeUtilsPlugin.GetVersionName ();
				DataSerializer.SetData (DataKeys.ReviewStatus.ToString (), reviewStatus);
				GoogleAnalyticsV4.instance.LogEvent("Review", "No", string.Empty, 0);
			},
			Callback = callback
		};
		SceneManager.LoadScene (typeof(DialogScene).Name, LoadSceneMode.Additive);
	}

	private static void showGainIncentive ()
	{
		DialogScene.Param = new DialogScene.Parameter () {
			TitleText = Messages.ReviewIncentiveDialogTitle,
			ContentText = Messages.ReviewIncentiveDialogMessage,
			DialogHeight = 1000,
		};
		SceneManager.LoadScene (typeof(DialogScene).Name, LoadSceneMode.Additive);
	}
}
