/*
 * Flies one copy of a bought tile from the store toward its matching inventory button, then
 * credits that button when the flight ends. CollectStoreItem finds the button, works out a target
 * point and starts the animation. LocalAnimation waits out the animation, then calls AddItem and
 * ObjectReturns on the button and hides this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class SingleStoreTileMoveStuff : MonoBehaviour
{
    public Canvas canvasObj;
    public InventoryUI inventoryUIRef;
    public RectTransform scrollRectRT;
    public RectTransform scrollPanelRT;
    private InventoryUIButton inventoryButtonRef;
    public SprintUIAnimationScript collectTileAnimation;
    [SerializeField]
    private Tile tile;

    public void CollectStoreItem(GrabTilePieceItem itemRef)
    {
        inventoryButtonRef = inventoryUIRef.GetButtonOfTypes(itemRef.thisSurfType, itemRef.thisRoadType);
       
        gameObject.SetActive(true);

        tile.Initialise(itemRef);

        RectTransform rt = inventoryButtonRef.GetComponent<RectTransform>();

        Vector2 pos = rt.anchoredPosition;
        pos += new Vector2(-20f, 0);

        float scrollPos = scrollPanelRT.anchoredPosition.x;

        // The target X is the button X - 20 + the scroll panel X + 80, with Y fixed at -50. For
        // example, a button at 300 with the panel scrolled to -200 gives 160, which is then
        // pixel-adjusted and clamped to -150..1150.
        Vector2 convert = new Vector2(pos.x + scrollPos + 80, -50);

        Vector2 adjustedPoint = RectTransformUtility.PixelAdjustPoint(convert, inventoryButtonRef.transform, canvasObj);

        adjustedPoint.x = Mathf.Clamp(adjustedPoint.x, -150, 1150);

        collectTileAnimation.toPos = adjustedPoint;
        collectTileAnimation.BeginAnimation();

        StartCoroutine(LocalAnimation());
    }

    private IEnumerator LocalAnimation()
    {
        // Counts down the animation length plus its current delay by frame time, so the button is
        // credited only after the tile lands.
        float timer = collectTileAnimation.animationTimer + collectTileAnimation.currentDelayTimer;

        while (timer > 0)
        {
            timer -= Time.deltaTime;
            yield return null;
        }
        inventoryButtonRef.AddItem();
        inventoryButtonRef.ObjectReturns();
        gameObject.SetActive(false);

    }

}
