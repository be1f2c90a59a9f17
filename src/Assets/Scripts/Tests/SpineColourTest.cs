/*
 * Test component for a SkeletonAnimation on the same object. On Start it sets the non-looping
 * animation "pleased", puts avatar_accessory_6 in the avatar_accessory slot, and tints the
 * avatar_hair slot with newColor.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class SpineColourTest : MonoBehaviour {

    public Color newColor;

    public string propertyName;

    public Attachment someAttachment;

    Skin customSkin;

	void Start ()
    {
        SkeletonAnimation skeletonAnimation;
        skeletonAnimation = GetComponent<SkeletonAnimation>();
        Skeleton skeleton = skeletonAnimation.Skeleton;

        skeletonAnimation.AnimationName = "pleased";
        skeletonAnimation.loop = false;

        GenerateSkin();
        SwapColor();
    }

    void SwapColor()
    {
        SkeletonAnimation skeletonAnimation;
        skeletonAnimation = GetComponent<SkeletonAnimation>();
        Skeleton skeleton = skeletonAnimation.Skeleton;

        // FindSlot returns null for an unknown name, so the skeleton needs an avatar_hair slot.
        Slot someSlot = skeleton.FindSlot("avatar_hair");
        someSlot.SetColor(newColor);
    }

    void GenerateSkin()
    {
        SkeletonAnimation skeletonAnimation;
        skeletonAnimation = GetComponent<SkeletonAnimation>();
        Skeleton skeleton = skeletonAnimation.Skeleton;

        skeleton.SetAttachment("avatar_accessory", "avatar_accessory_6");
    }
	
	
}
