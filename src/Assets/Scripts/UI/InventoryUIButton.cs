/*
 * Drives one inventory slot button. Pointer events are forwarded to the parent ScrollRect so the
 * list still scrolls, while a mostly vertical drag past a height threshold takes a tile out,
 * either into edit placement or into the upgrade drag tile. UpdateItemCount keeps the count text
 * and the visible tile pieces in step with the stored count. The slide coroutine moves the button
 * when the list rearranges and can destroy it at the end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class InventoryUIButton : MonoBehaviour, IPointerDownHandler, IDragHandler, IEndDragHandler
{
    public ScrollRect scrollRect;

    public GrabTileInventory inventory;
    public InventoryUI inventoryUI;
    public GrabTileSurfaceTypes surfType;
    public GrabTileRoadTypes roadType;
    [SerializeField]
    Tile[] tiles;
    [SerializeField]
    TextMeshProUGUI numText;

    bool isClicked;
    public bool isInteractive = true;
    public float bottomScreenPercentage_Inventory = 0.225f;
    public float bottomScreenPercentage_Upgrader = 0.1f;
    public float xDistToReleaseButton = 100;

    Vector3 startPos;

    public SprintUIAnimationScript returnObjAnimation;

    [Space]
    public Color dirtTileBGColour;
    public Color asphaltTileBGColour;
    public Color concreteTileBGColour;
    public Color goldTileBGColor;

    [Space]
    public RectTransform buttonRT;
    Vector2 lastButtonPos;
    Vector2 nextButtonPos;
    public GameObject newTileNotifier;

    GrabTilePieceItem localItemRef;

    int itemCount; //current number of stored tiles shown by this button


    public void OnPointerDown(PointerEventData data)
    {
        MetaMapManager.Instance.metaCam.DisableCameraMover_SoftUI();

        scrollRect.OnBeginDrag(data);

        // A press only arms grabbing when the button is interactive and the player is not already
        // holding a tile; startPos is kept to measure sideways drift.
        if (isInteractive && !MetaMapManager.Instance.playerClicker.holdingTile)
        {
            isClicked = true;
            startPos = Input.mousePosition;
        }
    }

    public void OnDrag(PointerEventData data)
    {
        scrollRect.OnDrag(data);

        if(isClicked)
        {
            float reduceSize;

            // In portrait, width / 0.5625 is the height a 9:16 screen of that width would have,
            // e.g. width 1080 gives 1920; in landscape the real height is used.
            if (Screen.width < Screen.height)
            {
                reduceSize = Screen.width / 0.5625f; //float management of the aspect ratio of our current device
            }
            else
            {
                reduceSize = Screen.height;
            }

            float dragPositionToFlickItemOffscreen;

            if (inventoryUI.inUpgradeView)
            {
                // Screen.height / 2 is integer division. Worked example with height 1920 and
                // reduceSize 1920: upgrade view gives 960 - 960 * 0.1 = 864 px from the bottom,
                // and inventory view gives 960 - 216 = 744 px.
                dragPositionToFlickItemOffscreen = (Screen.height / 2) - ((reduceSize / 2) * bottomScreenPercentage_Upgrader);
            }
            else
            {
                dragPositionToFlickItemOffscreen = (Screen.height / 2) - ((reduceSize / 2) * bottomScreenPercentage_Inventory);
            }

            float xDragDistance = Mathf.Abs(Input.mousePosition.x - startPos.x);

            // Sideways drift is checked first, so a horizontal swipe beyond xDistToReleaseButton
            // disarms the grab and stays a plain scroll even if the pointer also rose high enough.
            if (xDragDistance > xDistToReleaseButton)
            {
                isClicked = false;
            }
            else if (Input.mousePosition.y >= dragPositionToFlickItemOffscreen)
            {
                // If neither edit nor upgrade view is active, nothing is taken out, but the button
                // is still disarmed and scrolling stopped.
                if (inventoryUI.inEditView)
                {
                    inventoryUI.InventoryItemGrabbed();
                    inventory.GrabTileFromInventory(roadType, surfType);
                }
                else if (inventoryUI.inUpgradeView)
                {
                    inventoryUI.InventoryItemGrabbed();
                    inventoryUI.upgradeDragTile.CreateUpgradeTile(localItemRef);
                    MetaMapManager.Instance.playerClicker.holdingTile = true;

                    // remove tile from the inventory
                    inventory.RemoveTileFromInventory(roadType, surfType);
                }

                isClicked = false;
                // Ending the scroll drag and stopping its inertia keeps the list from sliding on
                // while the tile is held.
                scrollRect.OnEndDrag(data);
                scrollRect.StopMovement();
            }

            // This runs on every drag while armed, even before the grab threshold is reached, so
            // the new-tile notifier clears as soon as the item is dragged.
            if (localItemRef != null)
            {
                localItemRef.hasNewTiles = false; //we're holding the item, so we don't need to tutorialise this one anymore.
                newTileNotifier.SetActive(false);
            }
        }
    }

    public void OnEndDrag(PointerEventData data)
    {
        scrollRect.OnEndDrag(data);
        isClicked = false;
    }

    public void MakeInteractive()
    {
        isInteractive = true;
    }

    public void MakeNonInteractive()
    {
        isInteractive = false;
    }

    //derive tile values from the attached itemRef and initialise the displayed tiles
    public void SetupInventoryItem(GrabTilePieceItem itemRef)
    {
        localItemRef = itemRef; //set this to the local Ref
        surfType = itemRef.thisSurfType;
        roadType = itemRef.thisRoadType;
        numText.text = itemRef.numberOfStoredTiles.ToString();
        

        for (int t = 0; t < tiles.Length; t++)
        {
            tiles[t].Initialise(itemRef);
        }

        if(itemRef.hasNewTiles)
        {
            newTileNotifier.SetActive(true);
        }
        else
        {
            newTileNotifier.SetActive(false);
        }

        // This also rewrites numText and sets itemCount, which SubtractItem and AddItem count
        // from.
        UpdateItemCount(itemRef.numberOfStoredTiles);
    }

    public void UpdateItemCount(int count)
    {
        itemCount = count;

        numText.text = count.ToString();

        for (int i = 0; i < tiles.Length; i++)
        {
            // Tile piece i shows when count ≥ i + 1. With three pieces, a count of 2 shows the
            // first two, a count of 0 or less hides all, and any count above three shows all.
            tiles[i].SetActive(count >= i + 1);
        }
    }

    public void SubtractItem()
    {
        itemCount--;
        UpdateItemCount(itemCount);
    }

    public void AddItem()
    {
        itemCount++;
        UpdateItemCount(itemCount);
    }

    /// <summary>
    /// Only the first piece is toggled and itemCount is left unchanged, so the next UpdateItemCount
    /// overrides this.
    /// </summary>
    public void MakeEmpty()
    {
        tiles[0].SetActive(false);
    }

    public void FillWithObject()
    {
        tiles[0].SetActive(true);
    }

    public void ObjectReturns()
    {
        tiles[0].SetActive(true);
        if (returnObjAnimation != null)
        {
            returnObjAnimation.BeginAnimation();
        }
    }

    public void InventoryReturned(Vector3 lastScreenPos)
    {
        // The return animation starts from the current pointer position, with z set to 1.
        Vector3 currentObjPos = Input.mousePosition;
        currentObjPos.z = 1;

        inventoryUI.tileReturnScript.ActivateReturnToInventory(this, currentObjPos, localItemRef);
    }

    public void SlideToNextPosition(Vector2 pos)
    {
        lastButtonPos = buttonRT.anchoredPosition;
        nextButtonPos = pos;

        // When the button is inactive, the target is stored but no slide runs.
        if (gameObject.activeInHierarchy)
        {
            // Stopping earlier coroutines lets a new slide replace one in progress, starting from
            // wherever the button currently sits.
            StopAllCoroutines();
            StartCoroutine(SlideButtonToPos(false));
        }
    }

    public void SlideAndDestroyButton(Vector2 pos)
    {
        lastButtonPos = buttonRT.anchoredPosition;
        nextButtonPos = pos;
        MakeEmpty();

        if (gameObject.activeInHierarchy)
        {
            StopAllCoroutines();
            StartCoroutine(SlideButtonToPos(true));
        }
    }

    IEnumerator SlideButtonToPos(bool destroyOnComplete)
    {
        float slideTime = 0.35f;
        float slideTimer = 0;

        while (slideTimer < slideTime)
        {
            slideTimer += Time.deltaTime;
            // Vector2.Lerp clamps its t value, so the final frame, where slideTimer overshoots
            // 0.35, lands exactly on nextButtonPos.
            buttonRT.anchoredPosition = Vector2.Lerp(lastButtonPos, nextButtonPos, (slideTimer / slideTime));
            yield return null;
        }

        if (destroyOnComplete)
        {
            Destroy(gameObject);
        }
    }
}
