using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Turns a horizontal drag of at least MinSwipe pixels into a left or right swipe.
/// </summary>
public class DragHandler : MonoBehaviour, IDragHandler, IEndDragHandler
{
    private const int MinSwipe = 50;

    public Action OnLeftSwipe;
    public Action OnRightSwipe;

    private Vector2 _swipeDir;

    public void OnDrag(PointerEventData eventData)
    {
        _swipeDir += eventData.delta;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        int swipe = (int)_swipeDir.x / MinSwipe;
        if (swipe < 0)
            OnLeftSwipe.SafeInvoke();
        else if (swipe > 0)
            OnRightSwipe.SafeInvoke();
        _swipeDir = Vector2.zero;
    }
}
