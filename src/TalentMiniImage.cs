/*
 * Shows a small animated sprite for the talent returned by TalentData.GetData(null). The sprite
 * comes from Resources for the default id and from the "talent_mini" asset bundle otherwise, and
 * an animator controller is attached if one loads.
 */
using UnityEngine;

public class TalentMiniImage : MonoBehaviour {

    Animator animator;
    Sprite defaultSprite;

    SpriteRenderer spriteRenderer;
    TalentData talentData;
    RuntimeAnimatorController animatorController;

    void Start()
    {
        talentData = TalentData.GetData(null);
        animator = GetComponent<Animator>();
        
        if (talentData.Id == Constants.DefaultTalentId)
        {
            defaultSprite = Resources.Load<Sprite>("TalentMini/" + talentData.Id);
        }
        else
        {
            // If no texture is found, defaultSprite stays null and StartAnimation leaves the
            // renderer without a sprite.
            var texture = AssetBundleManager.LoadAsset<Texture2D>("talent_mini", talentData.Id);
            if (texture != null)
            {
                // The sprite covers the whole texture with a centered pivot.
                defaultSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f);
            }
        }

        spriteRenderer = GetComponent<SpriteRenderer>();

        // Loaded from a bundle named by the talent id; when it is missing, StartAnimation only
        // sets the sprite.
        animatorController = AssetBundleManager.LoadAsset<RuntimeAnimatorController>(talentData.Id, "AnimatorController");
        StartAnimation();
    }

    public void StopAnimation()
    {
        // Clearing the controller keeps the animation from resuming; StartAnimation restores the
        // sprite and reattaches the loaded controller.
        animator.Stop();
        animator.runtimeAnimatorController = null;
    }

    public void StartAnimation()
    {
        spriteRenderer.sprite = defaultSprite;
        if (animatorController != null)
        {
            animator.runtimeAnimatorController = animatorController;
        }
    }

}
