/*
 * Serialized UI references for EventScene. TalentImage may be left empty, and EventScene then
 * instantiates one under TalentPanelRT. Each select button is paired with its text and blink
 * bubble, and the good and bad effect images slide in when a choice is made.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[Serializable]
public class EventView
{
	public RectTransform PanelRT;
	public CanvasScaler CanvasScaler;

	public RectTransform TalentPanelRT;
	public RectTransform MessageWindowRT;

	public RectTransform SelectButtonsRT;
	public Button SelectButtonLeft;
	public Text SelectButtonLeftText;
	public BlinkImage SelectButtonLeftBlinkImage;
	public Button SelectButtonRight;
	public Text SelectButtonRightText;
	public BlinkImage SelectButtonRightBlinkImage;

	public TalentImage TalentImage;
	public AssetBundleImage BackgroundAssetBundleImage;
	public FadeImage BackgroundFadeImage;

	public EventSystem EventSystem;

	public RectTransform GoodEffectImage;
	public RectTransform BadEffectImage;

	public RectTransform FinPanelRT;
	public RectTransform FinImageRT;


	public Button Debug_DataClearButton;
}
