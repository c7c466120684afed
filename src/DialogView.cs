/*
 * Serialized UI references for DialogScene; the positive buttons are activated only when their
 * text is supplied.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class DialogView
{
	public RectTransform DialogRT;
	public Button PositiveButton;
	public Text PositiveButtonText;
	public Button SecondPositiveButton;
	public Text SecondPositiveButtonText;
	public Button CloseButton;
	public Text TitleText;
	public Text ContentText;
}
