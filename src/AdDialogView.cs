/*
 * Serialized UI references for the ad dialog, assigned in the Inspector and read by AdDialogScene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class AdDialogView
{
	public Text CommentText;
	public RectTransform AdPanelRT;
	public Image AdImage;
	public Text AdText;
	public Button AdButton;
	public Button CloseButton;
}
