/*
 * Initialises the audio, purchase and review managers, then loads the scene named after the
 * LoadingScene class.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 起動時に最初に読まれるシーン
/// </summary>
public class BootScene : MonoBehaviour
{
	void Start ()
	{
		AudioManager.Initialize ();
		IAPManager.Initialize ();
		ReviewManager.Initialize ();
		// 現在のページに合わせてLoadingSceneがバンドルと遷移先を決める
		SceneManager.LoadScene (typeof(LoadingScene).Name);
	}
}
