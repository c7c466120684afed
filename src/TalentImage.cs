/*
 * Shows a character as a body sprite with a face sprite layered over it, each picked from an enum.
 * The whole image switches between two inspector-set position and scale pairs. Change sets both
 * parts and the zoom state together. Enum values can be looked up from lowercase names, and both
 * images fade in or out as one.
 */
using UnityEngine;
using UnityEngine.UI;

public class TalentImage : MonoBehaviour {

    public enum BodyTypes
    {
        None,
        Plain,
        Idle,
    }

    public enum FaceTypes
    {
        None,
        Normal,
        Shy,
        Sad,
    }

    public Vector2 NormalPosition;
    public Vector2 ZoomPosition;

    public float NormalScale;
    public float ZoomScale;

    [SerializeField]
    RectTransform rectTransform;

    [SerializeField]
    Sprite idleBodySprite;
    [SerializeField]
    Sprite plainBodySprite;

    [SerializeField]
    Sprite normalFaceSprite;

    [SerializeField]
    Sprite shyFaceSprite;

    [SerializeField]
    Sprite sadFaceSprite;

    [SerializeField]
    Image bodyImage;
    [SerializeField]
    Image faceImage;

    public BodyTypes BodyType;
    public FaceTypes FaceType;

    bool zoom;
    /// <summary>
    /// The setter applies the position and scale immediately, even when the value has not changed.
    /// </summary>
    public bool Zoom { 
        get
        {
            return zoom;
        }
        set
        {
            if (value)
            {
                zoomIn();
            }
            else
            {
                zoomOut();
            }
            zoom = value;
        }
    }

    void Start()
    {
        // Applies the inspector-chosen body and face, then forces the normal placement.
        Change(BodyType, FaceType, zoom);

        Zoom = false;
    }

    public void Change(BodyTypes bodyType, FaceTypes faceType, bool zoom)
    {
        ChangeBody(bodyType);
        ChangeFace(faceType);
        
        Zoom = zoom;
    }

    //bodyのみ変更
    public void ChangeBody(BodyTypes bodyType)
    {
        // Any value other than Idle or Plain, None included, clears and disables the image so
        // nothing is drawn.
        switch (bodyType)
        {
            case BodyTypes.Idle:
                bodyImage.sprite = idleBodySprite;
                bodyImage.enabled = true;
                break;
            case BodyTypes.Plain:
                bodyImage.sprite = plainBodySprite;
                bodyImage.enabled = true;
                break;
            default:
                bodyImage.sprite = null;
                bodyImage.enabled = false;
                break;
        }
        BodyType = bodyType;
    }

    //faceのみ変更
    public void ChangeFace(FaceTypes faceType)
    {
        switch (faceType)
        {
            case FaceTypes.Normal:
                faceImage.sprite = normalFaceSprite;
                faceImage.enabled = true;
                break;
            case FaceTypes.Shy:
                faceImage.sprite = shyFaceSprite;
                faceImage.enabled = true;
                break;
            case FaceTypes.Sad:
                faceImage.sprite = sadFaceSprite;
                faceImage.enabled = true;
                break;
            default:
                faceImage.sprite = null;
                faceImage.enabled = false;
                break;
        }
        FaceType = faceType;
    }


    void zoomIn()
    {
        rectTransform.anchoredPosition = ZoomPosition;
        // Converting the Vector2 to the Vector3 scale sets z to 0.
        rectTransform.localScale = new Vector2(ZoomScale, ZoomScale);
    }

    void zoomOut()
    {
        rectTransform.anchoredPosition = NormalPosition;
        rectTransform.localScale = new Vector2(NormalScale, NormalScale);
    }

    /*
    * Bodyの型を文字列から返す
    * @param string typeStr
    * @return BodyTypes
    */
    public static BodyTypes GetBodyType(string typeStr)
    {
        // Compares the lowercased enum name exactly, so "idle" matches but "Idle" does not. Any
        // unmatched string, null included, falls back to Idle, while "none" returns None.
        foreach (BodyTypes val in System.Enum.GetValues(typeof(BodyTypes)))
        {
            if (val.ToString().ToLower().Equals(typeStr))
            {
                return val;
            }
        }

        return BodyTypes.Idle;
    }

    public void FadeIn(System.Action onComplete = null)
    {
        // アニメーションでフェードインする
        LeanTween.value(gameObject, t =>
        {
            // Replaces the whole color on each tween step, so any tint on either image resets to
            // white as the alpha changes.
            bodyImage.color = new Color(1, 1, 1, t);
            faceImage.color = new Color(1, 1, 1, t);
        }, 0, 1, 0.2f).setOnComplete(onComplete);
    }

    public void FadeOut(System.Action onComplete = null)
    {
        // アニメーションでフェードアウトする
        LeanTween.value(gameObject, t =>
        {
            // The same as FadeIn, with alpha running from 1 down to 0 over 0.2 seconds before
            // onComplete.
            bodyImage.color = new Color(1, 1, 1, t);
            faceImage.color = new Color(1, 1, 1, t);
        }, 1, 0, 0.2f).setOnComplete(onComplete);
    }

    /*
    * Faceの型を文字列から返す
    * @param string typeStr
    * @return FaceTypes
    */
    public static FaceTypes GetFaceType(string typeStr)
    {
        // The same lookup as GetBodyType, but an unmatched string falls back to Normal.
        foreach (FaceTypes val in System.Enum.GetValues(typeof(FaceTypes)))
        {
            if (val.ToString().ToLower().Equals(typeStr))
            {
                return val;
            }
        }

        return FaceTypes.Normal;
    }
}
