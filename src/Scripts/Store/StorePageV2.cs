using UnityEngine;

/// <summary>
/// The store page: on opening it sets up every section of the store (StoreUIV2: special offer bundle, daily deals,
/// boxes, tile packs, soft and hard currency) and lays out the scroll content; it scrolls to the top or to the boxes.
/// </summary>
public class StorePageV2 : SprintUIScreen
{
    public MetaMapUIManager mapUIMan;
    public StoreUIV2 m_tileStoreRef;
    public RectTransform contentParent;

    public override void EnableUIScreen()
    {
        base.EnableUIScreen();

        m_tileStoreRef.SetupStoreBundles();
        m_tileStoreRef.SetupDailyDealsStore();
        m_tileStoreRef.SetupBoxesStore();
        m_tileStoreRef.SetupTilePackStore();
        m_tileStoreRef.SpawnSoftCurrencyStore();
        m_tileStoreRef.SpawnHardCurrencyStore();
        m_tileStoreRef.UpdateScrollRectSize();
    }

    public void GoToStoreTop()
    {
        StopAllCoroutines();
        contentParent.anchoredPosition = new Vector2(contentParent.anchoredPosition.x, 0f);
    }

    /// <summary>Scrolls the store down to its boxes.</summary>
    public void GoToBoxStore()
    {
        float boxesY = (m_tileStoreRef.scrollPanelContentRT.sizeDelta.y / 2f) - m_tileStoreRef.boxesStorePlacementParent.anchoredPosition.y - m_tileStoreRef.firstStoreItemStartY;
        StartCoroutine(m_tileStoreRef.ContentsScroller(boxesY));
    }
}
