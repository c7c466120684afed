/*
 * Publishes this heart to subscribers through one subject when it is pressed or dragged onto, so
 * they can read its Number and gold flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;
using UniRx.Triggers;
using UnityEngine.SceneManagement;

// ハートのオブジェクトのクリックで押し判定をするスクリプト
public class Heart : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler {
  public long        Number;
  private bool       isGold = false;
  public  bool  IsGold {
    get {
      return isGold;
    }
    set {
      isGold = value;
    }
  }

  private readonly Subject<Heart> touchOverSubject = new Subject<Heart> ();
  public IObservable<Heart>       OnTouchOverObservable () {
    return touchOverSubject.AsObservable ();
  }

  public void OnPointerEnter(PointerEventData eventData) {
    // Entering counts only while the left button is held, so sweeping a held press across several
    // hearts reports each one.
    if (Input.GetMouseButton(0)) {
      touchOverSubject.OnNext(this);
    }
  }

  public void OnPointerDown(PointerEventData eventData) {
      touchOverSubject.OnNext(this);
  }
}
