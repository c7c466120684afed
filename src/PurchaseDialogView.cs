using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Serialized view holder for the purchase dialog.
/// </summary>
[System.Serializable]
public class PurchaseDialogView
{
	public Text HasTicketText;
	public Button CloseButton;
	public RectTransform DialogRT;
	public RectTransform ItemListRT;
	public GameObject IndicatorPanel;
	public Button Debug_ClearButton;
}
