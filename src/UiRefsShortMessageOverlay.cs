/*
 * Shows a short message overlay that hides itself after a delay. ShowMessage sets the text and the
 * error background, cancels any slide-out or pending hide, and then starts a new delay coroutine.
 * When the delay ends, HideMessage slides the content out, and its callback deactivates the
 * overlay and drops the coroutine reference.
 */
using System.Collections;
using RTLTMPro;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiRefsShortMessageOverlay : UiRefs {

	[SerializeField]
	protected TextMeshProUGUI TextLbl;
	
	[SerializeField]
	protected GameObject ContentCtn;
	
	[SerializeField]
	protected GameObject BgBCtn;
	
	/// <summary>
	/// Holds the pending auto-hide so that a new message or a hide can stop it; it is null when
	/// none is running.
	/// </summary>
	protected IEnumerator _hideCoroutine = null;

	
	public void Update() {
    }

	public void ShowMessage(string text, bool isError = false, float autoHideDelay = 3.0f) {
		this.TextLbl.text = text;
		// The background container is shown only for error messages.
		this.BgBCtn.SetActive(isError);
		this.isShown = true;
		// A sliding-out message is put back in place, so its end does not hide this one.
		Utils.stopSlide("message_animation", this.ContentCtn.transform);

		// A running auto-hide is stopped, so the new message gets its full delay.
		if (this._hideCoroutine != null) {
			this.StopCoroutine(this._hideCoroutine);
			this._hideCoroutine = null;
		}
		this._hideCoroutine = this.HideMessageCoroutine(autoHideDelay);
		this.StartCoroutine(this._hideCoroutine);
	}

	protected IEnumerator HideMessageCoroutine(float delayInSec) {
		yield return new WaitForSeconds(delayInSec);
		this.HideMessage();
	}

	public void HideMessage() {
		Utils.AnimateHideVertically(this.ContentCtn, "message_animation", 120, 0.3f, delegate(AbstractGoTween tween) {
			this.OnHideMe();
		});
	}

	protected override void OnShowMe() {
		this.gameObjectOfMe.SetActive(true);
		this._isShown = true;
	}


	protected override void OnHideMe() {
		this.gameObjectOfMe.SetActive(false);
		this._isShown = false;
		if (this._hideCoroutine != null) {
			this.StopCoroutine(this._hideCoroutine);
			this._hideCoroutine = null;
		}
	}
}
