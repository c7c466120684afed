/*
 * Tweens the Image's alpha from 0 to 1 over 0.5 s, keeping the RGB it had when FadeIn was called.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Imageをフェードインさせる
/// </summary>
public class FadeImage : MonoBehaviour
{
	private const float fadeTime = 0.5f;

	public void FadeIn ()
	{
		var image = GetComponent<Image> ();
		var color = image.color;
		LeanTween.value (gameObject, (float a) => {
			color.a = a;
			image.color = color;
		}, 0f, 1f, fadeTime);
	}
}
