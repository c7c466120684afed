/*
 * Spins the RectTransform one full turn every five seconds, endlessly, while enabled; disabling
 * cancels its tweens.
 */
using UnityEngine;
using UniRx;
using UnityEngine.EventSystems;

public class RotationComponent : MonoBehaviour
{
  void OnEnable()
  {
    var rt = GetComponent<RectTransform>();

    LeanTween.rotateAroundLocal(rt, Vector3.back, 360.0f, 5.0f).setRepeat(-1);
  }

  void OnDisable()
  {
    LeanTween.cancel(gameObject);
  }
}
