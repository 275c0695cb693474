// Stand-in for the community ScrollSnapRect script (the game's modified copy): a paged horizontal scroll view over a
// ScrollRect whose content's children are the pages; it snaps to a page, lerps to another, reads MenuLeft / MenuRight
// and turns a page for a swipe.
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Pages side by side, each the view's width: page i sits at content x = -i * width. OnPageChanged gets the new page
/// each time the page changes (and at SetAllSettings); scene setups wire it as the inspector would.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class ScrollSnapRect : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    public class PageEvent : UnityEvent<int>
    {
    }

    private const float LerpSpeed = 10f;
    private const float SnapDistance = 0.25f;

    /// <summary>Screen pixels a drag must cover to turn the page.</summary>
    private const float SwipeDistance = 100f;

    public int startingPage;

    public UnityEvent<int> OnPageChanged = new PageEvent();

    private readonly List<Vector2> _pagePositions = new List<Vector2>();
    private ScrollRect _scrollRect;
    private bool _lerping;
    private Vector2 _lerpTo;
    private Vector2 _dragStart;

    public int CurrentPage { get; set; }

    /// <summary>While false, MenuLeft / MenuRight and NextScreen / PreviousScreen do not turn the page.</summary>
    public bool ControlsEnabled { get; set; } = true;

    private void Start()
    {
        SetAllSettings();
    }

    /// <summary>Reads the content's children as the pages and shows startingPage at once.</summary>
    public void SetAllSettings()
    {
        _scrollRect = GetComponent<ScrollRect>();
        var content = _scrollRect.content;
        var view = _scrollRect.viewport != null ? _scrollRect.viewport : (RectTransform)transform;
        var width = view.rect.width;
        _pagePositions.Clear();
        for (var i = 0; i < content.childCount; i++)
        {
            _pagePositions.Add(new Vector2(-i * width, content.anchoredPosition.y));
        }

        _lerping = false;
        if (_pagePositions.Count == 0)
        {
            return;
        }

        var page = Mathf.Clamp(startingPage, 0, _pagePositions.Count - 1);
        content.anchoredPosition = _pagePositions[page];
        CurrentPage = page;
        OnPageChanged.Invoke(page);
    }

    /// <summary>Moves to the page over the next frames; CurrentPage is the new page at once.</summary>
    public void LerpToPage(int aPageIndex)
    {
        if (_pagePositions.Count == 0)
        {
            return;
        }

        var page = Mathf.Clamp(aPageIndex, 0, _pagePositions.Count - 1);
        _lerpTo = _pagePositions[page];
        _lerping = true;
        if (page != CurrentPage)
        {
            CurrentPage = page;
            OnPageChanged.Invoke(page);
        }
    }

    /// <summary>The next page, for a next button's onClick.</summary>
    public void NextScreen()
    {
        if (ControlsEnabled && CurrentPage < _pagePositions.Count - 1)
        {
            LerpToPage(CurrentPage + 1);
        }
    }

    /// <summary>The previous page, for a previous button's onClick.</summary>
    public void PreviousScreen()
    {
        if (ControlsEnabled && CurrentPage > 0)
        {
            LerpToPage(CurrentPage - 1);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        _dragStart = eventData.position;
    }

    /// <summary>A drag past the swipe distance turns one page: to the next when the finger went left.</summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        var distance = eventData.position.x - _dragStart.x;
        if (distance < -SwipeDistance)
        {
            NextScreen();
        }
        else if (distance > SwipeDistance)
        {
            PreviousScreen();
        }
    }

    private void Update()
    {
        if (_lerping)
        {
            var content = _scrollRect.content;
            content.anchoredPosition = Vector2.Lerp(content.anchoredPosition, _lerpTo, LerpSpeed * Time.deltaTime);
            if (Vector2.Distance(content.anchoredPosition, _lerpTo) < SnapDistance)
            {
                content.anchoredPosition = _lerpTo;
                _lerping = false;
            }
        }

        var player = ReInput.players.GetPlayer(0);
        if (player.GetButtonDown("MenuRight"))
        {
            NextScreen();
        }
        else if (player.GetButtonDown("MenuLeft"))
        {
            PreviousScreen();
        }
    }
}
