using UnityEngine;

/// <summary>
/// Bike page of the store: holds the bike carousel. UiRefsStore shows and hides it through isShown
/// and hands the carousel's delegates to it through InitDelegates.
/// </summary>
public class UiRefsStoreBikes : UiRefs
{
    public ScrollViewStoreBikes ScrollViewStoreBikes;

    /// <summary>
    /// Passes both delegates to the carousel, which calls them when an item snaps to the centre
    /// and when a drag starts.
    /// </summary>
    public void InitDelegates(ScrollViewStoreBikes.OnObjectSnappedDelegate onObjectSnapped, ScrollViewStoreBikes.OnScrollStartDelegate onScrollStart)
    {
        ScrollViewStoreBikes.OnObjectSnapped = onObjectSnapped;
        ScrollViewStoreBikes.OnScrollStart = onScrollStart;
    }
}
