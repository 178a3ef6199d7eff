/*
 * A purchase overlay whose text can be set from outside. It appears through an animated dialog
 * helper, and when hidden it is reset to a localized in-progress message.
 */
using System;
using RTLTMPro;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiRefsPurchaseOverlay : UiRefs {

	[SerializeField]
	protected TextMeshProUGUI TextLbl;
	
	[NonSerialized]
	public float ValueX = 100;

	
	public void Update() {
    }

	public void SetText(string text) {
		TextLbl.text = text;
	}

	protected override void OnShowMe() {
		Utils.ShowAnimatedDialogStyle(this, 0.3f, GetComponent<CanvasGroup>(), null, -100);
		this.gameObjectOfMe.SetActive(true);
		this._isShown = true;
	}


	protected override void OnHideMe() {
		// The text reset and deactivation wait for the hide animation's callback, but the shown
		// flag is cleared at once.
		Utils.HideAnimatedDialogStyle(this, 0.2f, GetComponent<CanvasGroup>(), delegate() {
			this.TextLbl.text = Utils.Localize("purchaseInProgress");
			this.gameObjectOfMe.SetActive(false);
		});
		this._isShown = false;
	}
}
