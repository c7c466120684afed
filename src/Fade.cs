/*
 * Covers the screen with a coloured Image on an object that is kept across scene loads. Alpha
 * rises to 1 over the first half of fadeTime, the target scene loads, alpha falls back to 0 over
 * the second half, and then the object destroys itself. LoadScene creates it; the chained setters
 * take effect from its next Update.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// 画面を指定色にフェードさせてシーンを切り替える。
/// 時間はLeanTweenを使わず自前で数える（各シーンが破棄時にLeanTween.cancelAllを呼ぶため）
/// </summary>
public class Fade : MonoBehaviour
{
	private string sceneName;
	private float fadeTime = 1f;
	private Color color = Color.black;
	private Image image;
	private float time;
	private bool isLoaded;

	public static Fade LoadScene (string sceneName)
	{
		var go = new GameObject ("Fade");
		DontDestroyOnLoad (go);
		var fade = go.AddComponent<Fade> ();
		fade.sceneName = sceneName;
		return fade;
	}

	public Fade SetFadeTime (float seconds)
	{
		fadeTime = seconds;
		return this;
	}

	public Fade SetColor (Color color)
	{
		this.color = color;
		return this;
	}

	void Awake ()
	{
		// 画面全体を覆う
		image = gameObject.AddComponent<Image> ();
		GetComponent<RectTransform> ().sizeDelta = new Vector2 (Screen.width, Screen.height);
		image.color = new Color (color.r, color.g, color.b, 0);
	}

	void Update ()
	{
		time += Time.deltaTime;
		float half = fadeTime / 2;
		if (!isLoaded && time >= half) {
			// 切り替えの後、残り半分で戻す
			isLoaded = true;
			// Resetting to half drops this frame's overshoot, so the second half starts from full
			// alpha.
			time = half;
			SceneManager.LoadScene (sceneName);
		} else if (isLoaded && time >= fadeTime) {
			Destroy (gameObject);
		}
		// With fadeTime 1, alpha is 0.5 and rising at time 0.25; after the load, at 0.75 it is (1
		// - 0.75) / 0.5 = 0.5 and falling. A zero fadeTime keeps alpha at 0.
		float alpha = (half > 0) ? Mathf.Clamp01 (isLoaded ? (fadeTime - time) / half : time / half) : 0;
		image.color = new Color (color.r, color.g, color.b, alpha);
	}
}
