/*
 * Shows and hides a multiplayer panel by toggling its game object, and every frame mirrors a
 * public flag onto the rewarded-video button.
 */
using System;
using RTLTMPro;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UiRefsMultiplayer : UiRefs {

	[SerializeField] 
	protected TextMeshProUGUI someTextTMProLbl;
	
	
	[SerializeField]
	protected GameObject RewardedVideoBtnCtn;

	[NonSerialized]
	public bool ShowRewardedVideoAds = false;
	
	[NonSerialized]
	public float ValueX = 100;

	
	public void Update() {
		// Since this runs every frame, setting ShowRewardedVideoAds is enough to show or hide the
		// button.
		RewardedVideoBtnCtn.SetActive(ShowRewardedVideoAds);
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
