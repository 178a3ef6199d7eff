/*
 * Drives the in-race retry dialog. OnShowMe hides the checkpoint button and the rewind choices,
 * then fades and slides each in after a delay. Every frame, Update refreshes the retry count and,
 * once a fade has started or finished, shows the controls that Retries, Level and
 * RewindTimePayment allow. OnHideMe cancels the pending delays by the same keys OnShowMe used, so
 * a closed dialog is not switched back on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Extensions;

public class UiRefsGameRetryCtn : UiRefs {

	public void Update ()
	{
		
		// This text is overwritten below once the checkpoint button has fully faded in; until then
		// the count shows whatever Retries holds.
		this.RetriesLbl.text = string.Format(Utils.Localize("nRetriesLeft"), Retries);
		
		// Reading alpha keeps Update from touching the button during OnShowMe's fade; only above
		// 0.99 does Retries decide whether the button and its label stay active.
		if (InGameRetryFromCheckpointBtn.GetComponent<CanvasGroup>().alpha > 0.99f) {
			
			this.InGameRetryFromCheckpointBtn.SetActive(Retries > 0);
			this.FromLastCheckpointLbl.gameObject.SetActive(Retries > 0);
			
			if (Retries > 1 && Level > 3 && !Config.IS_PREMIUM) {
				RetriesLbl.text = string.Format(Utils.Localize("nRetriesLeft"), Retries);
			} else {
				RetriesLbl.text = string.Empty;
			}
		}
		
		// Zero or negative retries, including the unset default of -1, hide every rewind choice.
		// Otherwise the choices wait until OnShowMe's delayed entrance has begun to fade them in.
		if (Retries <= 0)
		{
			this.RewindButtonsCtn.SetActive(false);
		}
		else if (this.RewindButtonsCtn.GetComponent<CanvasGroup>().alpha > 0f)
		{
			this.RewindButtonsCtn.SetActive(true);
			// The three payment buttons match exclusive enum values, so at most one is active; the
			// defaults, Coins and a cost of 50, show the coins button with its cost filled into
			// the localized costs format.
			this.InGameStartRewindWithForFreeBtn.SetActive(RewindTimePayment == RewindTimeFor.Free);
			this.InGameStartRewindWithCoinsBtn.SetActive(RewindTimePayment == RewindTimeFor.Coins);
			this.InGameStartRewindWithCoinsCostsTMProLbl.text = string.Format (Utils.Localize("costs"), this.RewindTimeCoinCosts) ;
			this.InGameStartRewindWithAdsBtn.SetActive(RewindTimePayment == RewindTimeFor.Ads);
		}

		Utils.SetKeyboardHintsActive(this.KeyboardHints);
	}

	protected override void OnShowMe ()
	{
		this.gameObjectOfMe.SetActive(true);
		_isShown = true;

		this.RewindButtonsCtn.SetActive(false);
		this.RewindButtonsCtn.GetComponent<CanvasGroup>().alpha = 0;
		// Keys are built from the object name so they match OnHideMe's cancel calls. The rewind
		// choices start at 0.8 seconds, after the checkpoint button at 0.6, and each rises from
		// 200 units below its place over 0.2 seconds while its alpha goes to 1 over 0.3.
		Utils.ExecuteDelayed (this, () =>
		{
			this.RewindButtonsCtn.SetActive(true);

			this.RewindButtonsCtn.GetComponent<CanvasGroup>().alphaTo(0.3f, 1);

			var pos = this.RewindButtonsCtn.transform.localPosition;
			pos.y-=200;
			this.RewindButtonsCtn.transform.localPositionFrom(0.2f, pos);

		}, 0.8f, this.name+"RewindButtonsCtn");

		this.InGameRetryFromCheckpointBtn.SetActive(false);
		this.InGameRetryFromCheckpointBtn.GetComponent<CanvasGroup>().alpha = 0;
		Utils.ExecuteDelayed (this, () =>
		{
			this.InGameRetryFromCheckpointBtn.SetActive(true);

			this.InGameRetryFromCheckpointBtn.GetComponent<CanvasGroup>().alphaTo(0.3f, 1);

			var pos = this.InGameRetryFromCheckpointBtn.transform.localPosition;
			pos.y-=200;
			this.InGameRetryFromCheckpointBtn.transform.localPositionFrom(0.2f, pos);

		}, 0.6f, this.name+"InGameRetryFromCheckpointBtn");
	}

	protected override void OnHideMe ()
	{
		Utils.CancelDelayedExecution(new string[]{this.name+"RewindButtonsCtn"});
		this.RewindButtonsCtn.SetActive(false);

		Utils.CancelDelayedExecution(new string[]{this.name+"InGameRetryFromCheckpointBtn"});
		this.InGameRetryFromCheckpointBtn.SetActive(false);

		this.gameObjectOfMe.SetActive(false);
		_isShown = false;
	}

	[SerializeField()]
	protected TextMeshProUGUI RetriesLbl;
	[SerializeField()]
	protected TextMeshProUGUI FromLastCheckpointLbl;

	// Rewind related stuff
	[SerializeField()]
	protected GameObject RewindButtonsCtn;
	[SerializeField()]
	protected GameObject InGameRetryFromCheckpointBtn;
	[SerializeField()]
	protected GameObject InGameStartRewindWithCoinsBtn;
	[SerializeField()]
	protected TextMeshProUGUI InGameStartRewindWithCoinsCostsTMProLbl;
	[SerializeField()]
	protected GameObject InGameStartRewindWithAdsBtn;
	[SerializeField()]
	protected GameObject InGameStartRewindWithForFreeBtn;

	[SerializeField()]
	protected Image InGameRetryButtonBgImg;
	[SerializeField()]
	protected TextMeshProUGUI InGameCrashTMProLbl;
	[SerializeField()]
	protected Image InGameCrashTextBgImg;

	[SerializeField()]
	protected GameObject[] KeyboardHints;
	
	[System.NonSerialized()]
	public int Retries = -1;
	[System.NonSerialized()]
	public int Level = -1;
	[System.NonSerialized()]
	public int RewindTimeCoinCosts = 50;
	[System.NonSerialized()]
	public RewindTimeFor RewindTimePayment = RewindTimeFor.Coins;
}
