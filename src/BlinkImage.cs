/*
 * While started, toggles an Image between its original color and one with alpha set to Alpha,
 * holding each state for DisplayInterval or HideInterval seconds. After BlinkDuration seconds it
 * restores the color, stops and runs the optional callback. StartBlink begins the cycle, and
 * OnEnable resets it to the shown phase.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class BlinkImage : MonoBehaviour
{
	public float DisplayInterval = 0.5f;

	public float HideInterval = 0.3f;

	public float Alpha;

	public float BlinkDuration;

	private float tmpTime;

	private float duration;

	private Image image;

	private bool isDisplayImage = false;

	private Color baseColor;

	private Action blinkFinishCallback;

	private bool isStarted = false;

	void Awake ()
	{
		image = GetComponent<Image> ();
		baseColor = image.color;
	}

	void Update ()
	{
		if (!isStarted) {
			return;
		}

		// A BlinkDuration of zero or less means the image blinks until disabled or destroyed.
		if (BlinkDuration > 0	 && duration >= BlinkDuration) {
			image.color = baseColor;
			isStarted = false;
			if (blinkFinishCallback != null) {
				blinkFinishCallback ();
			}
			return;
		}

		tmpTime += Time.deltaTime;
		duration += Time.deltaTime;
		float interval = (isDisplayImage)? DisplayInterval : HideInterval;
		if (tmpTime >= interval) {
			isDisplayImage = !isDisplayImage;
			tmpTime = 0;

			var color = baseColor;
			if (!isDisplayImage) {
				color.a = Alpha;
			}
			image.color = color;
		}
	}

	void OnEnable ()
	{
		tmpTime = 0;
		isDisplayImage = true;
		image.color = baseColor;
	}

	public void StartBlink (Action callback = null)
	{
		isStarted = true;
		duration = 0;
		blinkFinishCallback = callback;
	}
}
