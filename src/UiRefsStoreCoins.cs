using UnityEngine;

/// <summary>
/// Coin page of the store. UiRefsStore shows and hides it through isShown with its page flags.
/// </summary>
public class UiRefsStoreCoins : UiRefs
{
    protected override void OnShowMe()
    {
        gameObjectOfMe.SetActive(true);
        _isShown = true;
    }

    protected override void OnHideMe()
    {
        gameObjectOfMe.SetActive(false);
        _isShown = false;
    }
}
