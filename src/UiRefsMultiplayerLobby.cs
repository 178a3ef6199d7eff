/*
 * Shows and hides a lobby panel by switching its own game object on or off and keeping the shown
 * flag in step.
 */
using System;
using RTLTMPro;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiRefsMultiplayerLobby : UiRefs {

	[SerializeField] 
	protected TextMeshProUGUI someTextTMProLbl;
	
	[NonSerialized]
	public float ValueX = 100;

	
	public void Update() {
    }

    protected override void OnShowMe() {
	    this.gameObjectOfMe.SetActive(true);
	    this._isShown = true;
    }


    protected override void OnHideMe() {
	    this.gameObjectOfMe.SetActive(false);
	    this._isShown = false;
    }
}
