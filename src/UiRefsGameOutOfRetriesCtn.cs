using UnityEngine;

/// <summary>
/// Out-of-retries overlay. Its watch-ad button container follows ShowWatchAdButton, which UiRefsGame
/// sets every frame.
/// </summary>
public class UiRefsGameOutOfRetriesCtn : UiRefs {

	public void Update () {
		WatchAdBtnCtn.SetActive(ShowWatchAdButton);
	}

	[SerializeField()]
	protected GameObject WatchAdBtnCtn;

	[System.NonSerialized()]
	public bool ShowWatchAdButton;
}
