/*
 * A ScrollRect that can jump or glide its content to a given child, treating children as stacked
 * by height. Indexes are queued with SetScrollFromToIndexes and applied in Update, the instant
 * jump before the smooth scroll. Positions are offsets from the content's local position captured
 * in Start, so Start must run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectWithControl : ScrollRect
{
    private RectTransform contentRectTransform;
    private Vector3 contentInitialLocalPosition;
    /// <summary>
    /// -1 means no request is pending.
    /// </summary>
    private int scrollFromIndex = -1;
    private int scrollToIndex = -1;
    private HorizontalOrVerticalLayoutGroup contentLayout;

    protected override void Start()
    {
        base.Start();
        contentRectTransform = content.GetComponent<RectTransform>();
        contentLayout = content.GetComponent<HorizontalOrVerticalLayoutGroup>();
        contentInitialLocalPosition = contentRectTransform.localPosition;
    }

    public void SetScrollFromToIndexes(int indexFrom = -1, int indexTo = -1)
    {
        scrollFromIndex = indexFrom;
        scrollToIndex = indexTo;
    }

    public Vector3 GetPositionAtIndex(int index)
    {
        // Out-of-range indexes clamp to the first or last child.
        index = Mathf.Clamp(index, 0, contentRectTransform.childCount - 1);
        var newY = 0F;
        // Example: heights 100 and 120, index 2, bottom padding 10 gives an offset of 230 below
        // the start position.
        for (var i = 0; i < index; ++i)
        {
            var child = content.GetChild(i);
            var childRectTransform = child.GetComponent<RectTransform>();
            newY += childRectTransform.rect.height;
        }
        // The padding is added once for any index above 0, not per child.
        newY += index > 0 ? contentLayout.padding.bottom : 0;
        var newPosition = new Vector3(
            contentInitialLocalPosition.x,
            contentInitialLocalPosition.y - newY,
            contentInitialLocalPosition.z
            );
        return newPosition;
    }

    public void ScrollFromIndex(int index)
    {
        var newPosition = GetPositionAtIndex(index);
        contentRectTransform.localPosition = newPosition;
    }

    public void ScrollToIndex(int index)
    {
        var newPosition = GetPositionAtIndex(index);

        // Do smooth scroll if positions changed
        if (Vector3.Distance(newPosition, content.transform.localPosition) > 100f)
        {
            // The ScrollRect is disabled while the tween runs so its own movement does not fight
            // it, and re-enabled on completion; moves of 100 units or less snap instead.
            enabled = false;
            LeanTween.move(content, newPosition, 2f).setMoveLocal().setEaseInOutCubic().setOnComplete(() => enabled = true);
        }
        else
        {
            content.transform.localPosition = newPosition;
        }
    }

    void Update()
    {
        if (scrollFromIndex > -1)
        {
            ScrollFromIndex(scrollFromIndex);
            // Each request is reset after use so it runs only once.
            scrollFromIndex = -1;
        }
        if (scrollToIndex > -1)
        {
            ScrollToIndex(scrollToIndex);
            scrollToIndex = -1;
        }
    }
}
