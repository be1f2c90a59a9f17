using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A horizontal scroll of pages (the children of Container) that snaps to one page at a time, with a page
/// indicator per page. For bases the pages are shown starting from the current page.
/// </summary>
public class ScrollSnapRect : MonoBehaviour
{
    public RectTransform Container;
    public ScrollRect scrollRect;
    public float pageWidth = 1080f;
    public float lerpSpeed = 10f;
    public bool isABase = true;

    [Header("Page indicators")]
    public Transform pageIndicatorParent;
    public Image pageIndicatorPrefab;
    public Color selectedIndicatorColor = Color.white;
    public Color unselectedIndicatorColor = new Color(1f, 1f, 1f, 0.4f);

    List<RectTransform> displayOrder = new List<RectTransform>();
    List<Image> pageIndicators = new List<Image>();
    int currentPage;
    bool lerping;
    Vector2 lerpTo;
    RectTransform copyPanel;

    public List<RectTransform> GetDisOrd { get { return displayOrder; } }

    public int GetCurrentPage
    {
        get { return currentPage; }
        set { currentPage = value; }
    }

    public bool IsABase { get { return isABase; } }

    public ScrollRect GetScrollRect { get { return scrollRect; } }

    void Update()
    {
        if (lerping)
        {
            Container.anchoredPosition = Vector2.Lerp(Container.anchoredPosition, lerpTo, lerpSpeed * Time.deltaTime);

            if (Vector2.Distance(Container.anchoredPosition, lerpTo) < 0.25f)
            {
                Container.anchoredPosition = lerpTo;
                lerping = false;
            }
        }
    }

    /// <summary>Lays the pages side by side, the current page first for bases, makes one indicator per page and
    /// shows the current page.</summary>
    public void SetupScrollRect()
    {
        List<RectTransform> pages = new List<RectTransform>();
        for (int i = 0; i < Container.childCount; i++)
        {
            RectTransform page = Container.GetChild(i) as RectTransform;
            if (page != null && page.gameObject.activeSelf)
            {
                pages.Add(page);
            }
        }

        displayOrder.Clear();
        int first = isABase && pages.Count > 0 ? Mathf.Clamp(currentPage, 0, pages.Count - 1) : 0;
        for (int i = 0; i < pages.Count; i++)
        {
            displayOrder.Add(pages[(first + i) % pages.Count]);
        }

        for (int i = 0; i < displayOrder.Count; i++)
        {
            displayOrder[i].anchoredPosition = new Vector2(i * pageWidth, displayOrder[i].anchoredPosition.y);
        }

        for (int i = 0; i < pageIndicators.Count; i++)
        {
            Destroy(pageIndicators[i].gameObject);
        }
        pageIndicators.Clear();

        for (int i = 0; i < displayOrder.Count; i++)
        {
            Image indicator = Instantiate(pageIndicatorPrefab, pageIndicatorParent);
            indicator.gameObject.SetActive(displayOrder.Count > 1);
            pageIndicators.Add(indicator);
        }

        SetPage(isABase ? 0 : currentPage);
    }

    Vector2 PagePosition(int page)
    {
        return new Vector2(-page * pageWidth, Container.anchoredPosition.y);
    }

    /// <summary>Shows the page at once.</summary>
    public void SetPage(int page)
    {
        currentPage = Mathf.Clamp(page, 0, Mathf.Max(0, displayOrder.Count - 1));
        lerping = false;
        Container.anchoredPosition = PagePosition(currentPage);
        UpdateIndicators();
    }

    /// <summary>Slides to the page.</summary>
    public void LerpToPage(int page)
    {
        currentPage = Mathf.Clamp(page, 0, Mathf.Max(0, displayOrder.Count - 1));
        lerpTo = PagePosition(currentPage);
        lerping = true;
    }

    public void NextScreen()
    {
        if (currentPage < displayOrder.Count - 1)
        {
            LerpToPage(currentPage + 1);
        }
        UpdateIndicators();
    }

    public void PreviousScreen()
    {
        if (currentPage > 0)
        {
            LerpToPage(currentPage - 1);
        }
        UpdateIndicators();
    }

    public void UpdateIndicators()
    {
        for (int i = 0; i < pageIndicators.Count; i++)
        {
            pageIndicators[i].color = i == currentPage ? selectedIndicatorColor : unselectedIndicatorColor;
        }
    }

    /// <summary>Puts a copy of the first page after the last one, so that going on from the last page comes round
    /// to the first.</summary>
    public void AddCopyPanel()
    {
        if (displayOrder.Count == 0 || copyPanel != null)
        {
            return;
        }

        copyPanel = Instantiate(displayOrder[0], Container);
        copyPanel.anchoredPosition = new Vector2(displayOrder.Count * pageWidth, displayOrder[0].anchoredPosition.y);
    }

    /// <summary>After the last page: slides onto the copy of the first page, then shows the first page itself
    /// and removes the copy.</summary>
    public IEnumerator EndOfCollect()
    {
        if (copyPanel != null)
        {
            lerpTo = new Vector2(-displayOrder.Count * pageWidth, Container.anchoredPosition.y);
            lerping = true;

            while (lerping)
            {
                yield return null;
            }

            Destroy(copyPanel.gameObject);
            copyPanel = null;
        }

        SetPage(0);
    }
}
