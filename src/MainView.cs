/*
 * Serializable set of references to the main screen's panels, buttons, texts, gauges and fever
 * effects, so a component that holds it can have them assigned in the Unity inspector. It has no
 * behavior of its own.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[System.Serializable]
public class MainView
{
	public RectTransform PanelRT;
	public RectTransform HeartsRT;
	public EventSystem EventSystem;
	public RectTransform BodyPanelRT;
	public Button HeartButton;
	public Button FeverButton;
	public Button RecoveryButton;
	public Button StageChangeButton;
	public Button ShopButton;
	public Button RouletteButton;
	public Button AlbumButton;
	public Text BudgetValueText;
	public Text RecoveryTimeText;
	public RectTransform BudgetGageFrontRT;
	public RectTransform TvGageFrontRT;
	public Transform FeverLogoParticleGroupTR;
	public Transform[] FeverLogoParticleTRs;
	public Transform FeverBGParticleTR;
	public RectTransform FeverTextImageRT;
	public RectTransform FeverHeartRT;
	public TalentMiniImage TalentMiniImage;
	/// <summary>
	/// The Debug_ entries form a separate group of controls from the play buttons above.
	/// </summary>
	public GameObject Debug_GroupGO;
	public Button Debug_Button;
	public Button Debug_DataClearButton;
	public Button Debug_X10Button;
}
