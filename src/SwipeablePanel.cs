/*
 * Turns the direct children of a RectTransform into pages that the user drags between
 * horizontally, and can optionally fling off-screen vertically. Drag events from the EventSystem
 * move the group's anchored position directly. On release the panel flicks one page, snaps to the
 * nearest page, or leaves or returns vertically. Every animated move goes through moveTo, which
 * keeps a single easing coroutine, so a new move cancels the one before it. To show a page, the
 * group sits at that child's negated anchored position. The moving flag and direction are reset in
 * OnBeginDrag and latched as the drag proceeds, and Start must run before any Slide call because
 * it builds the page list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SwipeablePanel : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Minimum pointer travel in screen pixels from the press point before a drag moves the panel,
    /// so small jitter during a tap is ignored.
    /// </summary>
    const float moveStartThreshold = 2f;
    /// <summary>
    /// Seconds of real time: a release within this long after the drag began counts as a flick and
    /// moves a whole page, whatever the distance.
    /// </summary>
    const float fastSwipeThreshold = 0.2f;
    /// <summary>
    /// Easing durations in seconds, one for page moves and one for vertical swipe-outs.
    /// </summary>
    const float moveDurationH = 0.2f;
    const float moveDurationV = 0.3f;

    /// <summary>
    /// When false, every drag is locked to the x axis and only paging is possible.
    /// </summary>
    public bool EnableVerticalSwipeOut = false;
    /// <summary>
    /// Controls overscroll past the first or last page: true lets the drag continue with damped
    /// movement, false stops it at the edge.
    /// </summary>
    public bool EnableBounceBack = true;
    /// <summary>
    /// Optional image whose alpha fades with vertical drag distance; null skips the fade.
    /// </summary>
    public Image CanvasImage;

    /// <summary>
    /// This object's RectTransform; the group moves while its children stay fixed inside it.
    /// </summary>
    RectTransform swipeGroup;
    RectTransform[] swipeComponents;
    Vector2 canvasSize;
    Vector2 prevPosition = Vector2.zero;
    /// <summary>
    /// Snapshot of the child positions taken at each drag start, used for the edge limits and for
    /// nearest-page snapping.
    /// </summary>
    List<Vector2> panelPositionList = new List<Vector2>();

    enum Direction
    {
        None,
        Horizontal,
        Vertical
    }

    /// <summary>
    /// Index of the shown page, set in the inspector for the first page and updated by the slide
    /// methods.
    /// </summary>
    public int CurrentIndex;
    /// <summary>
    /// Set once a drag passes the threshold and cleared when a move animation ends; Update fades
    /// the canvas only while it is set.
    /// </summary>
    bool moving = false;
    /// <summary>
    /// Chosen on the first moving drag event and kept until the next OnBeginDrag.
    /// </summary>
    Direction direction;
    float beginDragTime;

    public System.Action SwipeOutCallback;
    public System.Action SlideEndCallback;

    /// <summary>
    /// The running easing coroutine, or null when no move is animating.
    /// </summary>
    Coroutine coroutine;

    void Start()
    {
        swipeGroup = GetComponent<RectTransform>();
        initSwipeComponents();

        canvasSize = swipeGroup.rect.size;
        // An out-of-range CurrentIndex throws here.
        swipeGroup.anchoredPosition = -swipeComponents[CurrentIndex].anchoredPosition;
    }

    void Update()
    {
        if (moving)
        {
            if (direction == Direction.Vertical)
            {
                // Alpha falls linearly with vertical distance: for a canvas height of 1000 and y =
                // 250, rate is 0.25 and alpha is 0.75. At a full height or beyond, which the
                // swipe-outs reach, alpha is 0.
                var rate = Mathf.Min(Mathf.Abs(swipeGroup.anchoredPosition.y) / canvasSize.y, 1f);
                var alpha = 1f - rate;
                setCanvasAlpha(alpha);
            }
        }
    }

    void initSwipeComponents()
    {
        var components = new List<RectTransform>();

        // Iterating a Transform yields only its direct children, in hierarchy order, and that
        // order becomes the page order.
        foreach(Transform t in transform)
        {
            components.Add(t.GetComponent<RectTransform>());
        }

        swipeComponents = components.ToArray();
    }

    /// <summary>
    /// Latches moving once horizontal travel from the press point reaches the threshold, or
    /// vertical travel does when vertical swipe-out is enabled. After that it returns true for the
    /// rest of the drag.
    /// </summary>
    bool enableDrag(PointerEventData eventData)
    {
        if (!moving)
        {
            if (Mathf.Abs(eventData.position.x - eventData.pressPosition.x) >= moveStartThreshold)
            {
                moving = true;
                return true;
            }
            else if (EnableVerticalSwipeOut)
            {
                if (Mathf.Abs(eventData.position.y - eventData.pressPosition.y) >= moveStartThreshold)
                {
                    moving = true;
                    return true;
                }
            }
        }
        else
        {
            return true;
        }

        return false;
    }

    Vector2 calcDiffPositionOnCanvas(PointerEventData eventData)
    {
        // Scales the delta for this event into canvas units: with a screen width of 1080 and a
        // canvas width of 720, a 30-pixel move becomes 20 units.
        var screenPos = eventData.position - prevPosition;
        var canvasPos = new Vector2(
            canvasSize.x * (screenPos.x / Screen.width),
            canvasSize.y * (screenPos.y / Screen.height));

        if (EnableVerticalSwipeOut)
        {
            // The axis is picked once from total travel since the press, and the other component
            // is then zeroed on every later event.
            if (direction == Direction.None)
            {
                if (Mathf.Abs(eventData.position.x - eventData.pressPosition.x) > Mathf.Abs(eventData.position.y - eventData.pressPosition.y))
                    direction = Direction.Horizontal;
                else
                    direction = Direction.Vertical;
            }

            if (direction == Direction.Horizontal)
                canvasPos.y = 0;
            else if (direction == Direction.Vertical)
                canvasPos.x = 0;
        }
        else
        {
            direction = Direction.Horizontal;
            canvasPos.y = 0;
        }

        if (direction == Direction.Horizontal)
        {
            var next = swipeGroup.anchoredPosition.x + canvasPos.x;
            // Moving past the first page: bounce-back damps the movement, otherwise it is blocked.
            if (next > panelPositionList[0].x)
            {
                if (EnableBounceBack)
                {
                    // Damping grows with the overscroll already made: at a quarter canvas width,
                    // rate 0.25 gives easeOutCubic of about 0.58, so about 42% of the finger
                    // movement is applied; at a full width, none is.
                    var rate = Mathf.Min((swipeGroup.anchoredPosition.x - panelPositionList[0].x) / canvasSize.x, 1f);
                    canvasPos.x *= (1f - easeOutCubic(rate, 0, 1f, 1f));
                }
                else
                {
                    canvasPos.x = 0;
                }
            }
            else if (next < -panelPositionList[swipeComponents.Length - 1].x)
            {
                if (EnableBounceBack)
                {
                    var rate = Mathf.Min((Mathf.Abs(swipeGroup.anchoredPosition.x) - panelPositionList[swipeComponents.Length - 1].x) / canvasSize.x, 1f);
                    canvasPos.x *= (1f - easeOutCubic(rate, 0, 1f, 1f));
                }
                else
                {
                    canvasPos.x = 0;
                }
            }
         }
                
        return canvasPos;
    }

    bool fastSwipeMove(PointerEventData eventData)
    {
        // Uses real time since the drag began, so the flick test ignores Time.timeScale.
        if (Time.realtimeSinceStartup - beginDragTime > fastSwipeThreshold)
            return false;

        if (direction == Direction.Horizontal)
        {
            // A rightward flick reveals the previous page; at an edge the slide returns false and
            // the release falls through to snapping.
            if (eventData.position.x > eventData.pressPosition.x)
            {
                if (SlideLeft())
                        return true;
                }
                else if (eventData.position.x < eventData.pressPosition.x)
                {
                    if (SlideRight())
                        return true;
                }
            }
        else if (direction == Direction.Vertical)
        {
            // Vertical flicks always take effect, sending the group off-screen in the direction of
            // the flick.
            if (eventData.position.y > eventData.pressPosition.y)
            {
                SlideTop();
                return true;
            }
            else if (eventData.position.y < eventData.pressPosition.y)
            {
                SlideBottom();
                return true;
            }
        }

        return false;
    }

    void setCanvasAlpha(float alpha)
    {
        if (CanvasImage == null)
            return;

        var color = CanvasImage.color;
        color.a = alpha;
        CanvasImage.color = color;
    }


    void Destroy()
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
    }

    /// <summary>
    /// Eases the group a full canvas height up while keeping x; completion clears moving and raises
    /// SwipeOutCallback, and CurrentIndex is left unchanged.
    /// </summary>
    public void SlideTop()
    {
        var toPosition = new Vector2(swipeGroup.anchoredPosition.x, canvasSize.y);
        moveTo(toPosition, moveDurationV, (vec2, end) =>
        {
            swipeGroup.anchoredPosition = vec2;
            if (end)
            {
                moving = false;
                // スワイプで非表示になったときのコールバック
                if (SwipeOutCallback != null)
                    SwipeOutCallback();
            }
        });
    }

    /// <summary>
    /// 下方向に画面外に移動
    /// </summary>
    public void SlideBottom()
    {
        // Mirror of SlideTop, toward negative y.
        var toPosition = new Vector2(swipeGroup.anchoredPosition.x, -canvasSize.y);
        moveTo(toPosition, moveDurationV, (vec2, end) =>
        {
            swipeGroup.anchoredPosition = vec2;
            if (end)
            {
                moving = false;
                // スワイプで非表示になったときのコールバック
                if (SwipeOutCallback != null)
                    SwipeOutCallback();
            }
        });
    }

    /// <summary>
    /// Returns false without moving on the last page. CurrentIndex changes at once, before the
    /// animation ends, so a second call during the animation targets the page after.
    /// </summary>
    public bool SlideRight()
    {
        if (CurrentIndex >= swipeComponents.Length - 1)
            return false;
        
        // 右へスワイプ
        var nextPosition = -swipeComponents[CurrentIndex + 1].anchoredPosition;
        moveTo(nextPosition, moveDurationH, (vec2, end) =>
        {
            swipeGroup.anchoredPosition = vec2;
            if (end)
            {
                moving = false;
                if (SlideEndCallback != null)
                    SlideEndCallback();
            }
        });
        this.CurrentIndex += 1;

        return true;
    }

    /// <summary>
    /// Mirror of SlideRight; returns false on the first page.
    /// </summary>
    public bool SlideLeft()
    {
        if (CurrentIndex <= 0)
            return false;
        
        // 左へスワイプ
        var nextPosition = -swipeComponents[CurrentIndex - 1].anchoredPosition;
        moveTo(nextPosition, moveDurationH, (vec2, end) =>
        {
            swipeGroup.anchoredPosition = vec2;
            if (end)
            {
                moving = false;
                if (SlideEndCallback != null)
                    SlideEndCallback();
            }
        });
        this.CurrentIndex -= 1;

        return true;
    }

    /// <summary>
    /// Animates to any valid page but leaves CurrentIndex and moving as they were.
    /// </summary>
    public bool Slide(int index)
    {
        if (index < 0 || index >= swipeComponents.Length)
                return false;

        var nextPosition = -swipeComponents[index].anchoredPosition;
        moveTo(nextPosition, 0.2f, (vec2, end) =>
        {
            swipeGroup.anchoredPosition = vec2;
            if (end && SlideEndCallback != null)
            {
                SlideEndCallback();
            }
        });
        return true;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Seeds the first per-event delta in OnDrag.
        prevPosition = eventData.position;
        direction = Direction.None;
        moving = false;

        // Child positions are re-read at every drag start, so layout changes made between drags
        // are picked up.
        panelPositionList.Clear();
        swipeComponents.ToList().ForEach(rt => panelPositionList.Add(rt.anchoredPosition));
        beginDragTime = Time.realtimeSinceStartup;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // A release that never passed the move threshold counts as a tap and does nothing.
        if (!enableDrag(eventData))
            return;

        if (fastSwipeMove(eventData))
            return;

        if (direction == Direction.Horizontal)
        {
            // Picks the page whose position is closest to the negated group x. With pages at 0,
            // 720 and 1440 and the group at -900, the distances are 900, 180 and 540, so index 1
            // wins. Ties go to the lower index because OrderBy is stable, and First throws if
            // there are no children.
            var toIndex = panelPositionList
                .Select((pos, idx) => {
                    var diffX = Mathf.Abs(-swipeGroup.anchoredPosition.x - pos.x);
                    return new { idx, diffX };
                })
                .OrderBy(d => d.diffX)
                .First().idx;

            CurrentIndex = toIndex;
            // Targets both axes, so any vertical drift is removed too.
            var toPos = (-panelPositionList[toIndex] );
            moveTo(toPos, moveDurationH, (vec2, end) =>
            {
                swipeGroup.anchoredPosition = vec2;
                if (end)
                {
                    moving = false;
                    if (SlideEndCallback != null)
                        SlideEndCallback();
                }
            });

        }
        else if (direction == Direction.Vertical)
        {
            // 上に戻す or 下に戻す
            if (swipeGroup.anchoredPosition.y > canvasSize.y / 2f)
            {
                // 上に移動
                SlideTop();
            }
            else if (swipeGroup.anchoredPosition.y < -canvasSize.y / 2f)
            {
                // 下に移動
                SlideBottom();
            }
            else
            {
                // 元に戻す
                var toPosition = new Vector2(swipeGroup.anchoredPosition.x, 0);
                // Reached when the release is within half a canvas height of 0, for example y =
                // 400 with a height of 1000. The group then eases back to y 0 with the horizontal
                // duration.
                moveTo(toPosition, moveDurationH, (vec2, end) =>
                {
                    swipeGroup.anchoredPosition = vec2;
                    swipeGroup.anchoredPosition = vec2;
                    if (end)
                    {
                        moving = false;
                        if (SlideEndCallback != null)
                            SlideEndCallback();
                    }
                });
            }
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Below the threshold, prevPosition still follows the pointer, so the travel made under
        // the threshold is not applied as a jump once movement starts.
        if (!enableDrag(eventData))
        {
            prevPosition = eventData.position;
            return;
        }

        var canvasPos = calcDiffPositionOnCanvas(eventData);
        swipeGroup.anchoredPosition += canvasPos;

        prevPosition = eventData.position;
    }

    void moveTo(Vector2 toPos, float duration, System.Action<Vector2, bool> updateHandler)
    {
        // Stopping the earlier coroutine means its end callback never runs, so a superseded move
        // neither clears moving nor fires its callback.
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        coroutine = StartCoroutine(easingCoroutine(swipeGroup.anchoredPosition, toPos, duration, (vec2, end) =>
        {
            // Cleared before the handler runs, so a handler that starts another move keeps the new
            // coroutine's reference.
            if (end)
                coroutine = null;
            updateHandler(vec2, end);
        }));
    }

    IEnumerator easingCoroutine(Vector2 fromPos, Vector2 toPos, float duration, System.Action<Vector2, bool> updateHandler)
    {
        var currentTime = 0f;

        // Advances by Time.deltaTime after each end of frame, so the move follows scaled time. The
        // last call passes exactly toPos with end true; a duration of 0 gives only that call.
        while(currentTime < duration)
        {
            var vec2 = easeOutCubic(currentTime, fromPos, toPos, duration);
            updateHandler(vec2, false);

            yield return new WaitForEndOfFrame();
            currentTime += Time.deltaTime;
        }
        updateHandler(toPos, true);
    }

    /// <summary>
    /// よりゆっくりと変化していく速度のイージング関数です
    /// </summary>
    /// <param name="currentTime">経過時間</param>
    /// <param name="start">始点</param>
    /// <param name="end">終点</param>
    /// <param name="duration">何秒で始点から終点にいくか</param>
    Vector2 easeOutCubic(float currentTime, Vector2 start, Vector2 end, float duration)
    {
        // Maps t = currentTime / duration through (t - 1)^3 + 1, which rises fast and then
        // flattens: at half the duration the value is already 87.5% of the way.
        currentTime = currentTime / duration; // 経過時間 を 移動が完了するまでにかかる時間 で割る
        currentTime--;
        return (end - start) * (currentTime * currentTime * currentTime + 1) + start;
    }
    float easeOutCubic(float currentTime, float start, float end, float duration)
    {
        // Scalar form of the same curve, used by the overscroll damping with start 0, end 1 and
        // duration 1.
        currentTime = currentTime / duration; // 経過時間 を 移動が完了するまでにかかる時間 で割る
        currentTime--;
        return (end - start) * (currentTime * currentTime * currentTime + 1) + start;
    }
}
