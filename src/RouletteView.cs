/*
 * Inspector-assigned references that RouletteScene drives: layout rects for the slide and banner
 * offset, the wheel, the start banner, buttons, result panel parts and reward labels.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[System.Serializable]
public class RouletteView
{
	public RectTransform PanelRT;
	public RectTransform BodyRT;
	public GameObject LoadingPanelGO;
	public Image RouretteImage;
	public GameObject StartGO;
	public RectTransform StartImageRT;
	public Button StartButton;
	public Button NoRouletteButton;
	public Button CloseButton;
	public GameObject ResultPanelGO;
	public AssetBundleImage ResultImage;
	public RectTransform ResultIconFrameImageRT;
	public AssetBundleImage ResultIconImage;
	public Text ResultText;
	public GameObject RouletteItemTextPhotoGO;
	public GameObject RouletteItemTextTicketGO;
	/// <summary>
	/// RouletteScene disables this to block taps during slides, spins and the first half second of
	/// a result.
	/// </summary>
	public EventSystem EventSystem;
	public Dropdown Debug_IdxDropdown;
}
