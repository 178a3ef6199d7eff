using UnityEngine;

/// <summary>
/// Coin page of the store. UiRefsStore shows and hides it through isShown with its page flags.
/// </summary>
public class UiRefsStoreCoins : UiRefs
{
}
