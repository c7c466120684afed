/*
 * Runs a modal dialog scene, loaded additively and unloaded by name, that spends one fever ticket.
 * The total of free and purchased tickets is held in a reactive model. Its changes update the
 * count text and enable the use button only above zero. Using a ticket spends it, runs the action
 * given through SetUseTicketAction and closes the dialog. The store button hides this dialog until
 * the purchase dialog is destroyed, then re-reads the count.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;




[Serializable]
public class UseTicketDialogView
{
	public Text HasTicketText;

	public Button UseButton;

	public Text UseButtonText;

	public Button CloseButton;

	public Button StoreButton;
}




public class UseTicketDialogModel
{
	public IntReactiveProperty NumberOfTicket = new IntReactiveProperty ();
}




public class UseTicketDialogScene : MonoBehaviour
{

	public UseTicketDialogView View;


	private Action useTicketAction;


    public UseTicketDialogModel Model = new UseTicketDialogModel ();


	void Start ()
	{
		View.UseButton.OnClickAsObservable ()
			.Subscribe (_ =>
				{
                    // When no ticket could be spent, nothing runs and the dialog stays open.
                    if (decreaseTicket())
                    {
                        if (useTicketAction != null)
                        {
                            useTicketAction();
                        }

                        // モーダル閉じる
                        SceneManager.UnloadSceneAsync(GetType().Name);

                        GoogleAnalyticsV4.instance.LogEvent("UseTicket", string.Empty, string.Empty, 0);
                    }
				}
			);

		View.StoreButton.OnClickAsObservable ()
			.Subscribe (_ =>
				{
					gameObject.SetActive (false);
                    // The purchase scene must finish loading before FindObjectOfType can find its
                    // PurchaseDialogScene to watch for destruction.
                    SceneManager.LoadSceneAsync(typeof(PurchaseDialogScene).Name, LoadSceneMode.Additive).AsObservable().Subscribe(__ => {
						FindObjectOfType<PurchaseDialogScene>().OnDestroyAsObservable().Subscribe(___ => {
                            gameObject.SetActive(true);
                            updateTicket();
						});
					});
				}
			);

		View.CloseButton.OnClickAsObservable ()
			.Subscribe (_ =>
                { 
                    SceneManager.UnloadSceneAsync(GetType().Name);
                }
			);

		// A reactive property sends its current value on subscribe, so the view shows 0 with the
		// button off until updateTicket sets the real count.
		Model.NumberOfTicket.Subscribe (val => {
			View.HasTicketText.text = val.ToString();
			View.UseButton.interactable = val > 0;
			if (View.UseButton.interactable)
			{
				View.UseButtonText.text = "スタート";
			}
			else
			{
				View.UseButtonText.text = "<size=\"60\">チケットがありません</size>";
			}
		});

        updateTicket();
	}


	/// <summary>
	/// モーダル終了時、アクション
	/// </summary>
	public void SetUseTicketAction (Action action)
	{
		// This is the action run after a ticket is spent, and it should be set before the use
		// button is clicked; with none set, using a ticket only closes the dialog.
		useTicketAction = action;
	}


    private void updateTicket()
    {
        Model.NumberOfTicket.Value = getNumberOfTicket();
    }


    private int getNumberOfTicket()
    {
        int nPurchase = DataSerializer.GetData(DataKeys.NumberOfFeverTicketPurchase.ToString(), 0);
        int nFree     = DataSerializer.GetData(DataKeys.NumberOfFeverTicketFree.ToString(), 0);

        return nPurchase + nFree;
    }


    private bool decreaseTicket()
    {
        // Free tickets go first: with 1 free and 3 bought, one use leaves 0 and 3, and the next
        // leaves 0 and 2.
        int nFree = DataSerializer.GetData(DataKeys.NumberOfFeverTicketFree.ToString(), 0);
        if (nFree > 0)
        {
            // 無料チケットがあればまず消費
            DataSerializer.SetData(DataKeys.NumberOfFeverTicketFree.ToString(), nFree - 1, true);
            return true;
        }
        else
        {
            int nPurchase = DataSerializer.GetData(DataKeys.NumberOfFeverTicketPurchase.ToString(), 0);
            if (nPurchase > 0)
            {
                // 無料のチケット無ければ購入したチケット消費
                DataSerializer.SetData(DataKeys.NumberOfFeverTicketPurchase.ToString(), nPurchase - 1, true);
                return true;
            }
            else
            {
                return false;
            }
        }
    }

}
