using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The picture of a road tile in the UI (inventory buttons, store, rewards).
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class Tile : MonoBehaviour
{
    [SerializeField]
    Image tileImage;
    [SerializeField]
    SprintUIAnimationScript tileAnimation;

    [System.NonSerialized]
    public GrabTilePieceItem itemRef;
    [System.NonSerialized]
    public string tileID;

    public void Initialise(string thisTileID)
    {
        Initialise(SpeedwayGameManager.Instance.roadTileMan.GetGrabTilePieceForID(thisTileID));
    }

    public void Initialise(GrabTilePieceItem item)
    {
        itemRef = item;
        tileID = item.stringID;
        tileImage.sprite = item.tileSprite;
    }

    public void SetActive(bool isActive)
    {
        gameObject.SetActive(isActive);
    }

    public void SetPosition(Vector2 position)
    {
        ((RectTransform)transform).anchoredPosition = position;
    }

    public void SetScale(Vector3 scale)
    {
        transform.localScale = scale;
    }

    public void PlayAnimation()
    {
        tileAnimation.BeginAnimation();
    }
}
