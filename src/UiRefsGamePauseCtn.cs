/*
 * Drives the pause dialog. Each frame, Update rewrites the three star target times and lights each
 * star whose target the best time meets. It also picks which retry controls to show from Retries,
 * Level, the premium flag and ShowWatchAdButton. The public non-serialized fields are inputs set
 * from outside, and OnShowMe and OnHideMe run the animated show and hide.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UiRefsGamePauseCtn : UiRefs {

	public void Update () {

		// The (float) casts need StarTime0, StarTime1 and StarTime2 to hold values before the
		// first frame. A null BestTime makes every comparison false, so no star shows; with
		// BestTime 42.0 and StarTime1 45.0, star 1 lights.
		Star0TimeLbl.text = Utils.formatRaceTime((float)this.StarTime0);
		Star0Img.gameObject.SetActive(this.BestTime != null && BestTime <= StarTime0);
		Star1TimeLbl.text = Utils.formatRaceTime((float)this.StarTime1);
		Star1Img.gameObject.SetActive(this.BestTime != null && BestTime <= StarTime1);
		Star2TimeLbl.text = Utils.formatRaceTime((float)this.StarTime2);
		Star2Img.gameObject.SetActive(this.BestTime != null && BestTime <= StarTime2);

		// if out of restarts, don't show the restart button
		this.RestartBtnCtn.gameObject.SetActive(Retries > 0);

		// The count label shows only for more than one retry after level 3 on non-premium builds,
		// so Retries 1 gives an empty label while the restart button stays visible.
		if (Retries > 1 && Level > 3 && !Config.IS_PREMIUM) {
			RetriesLbl.text = this.Retries.ToString();
		} else {
			RetriesLbl.text = string.Empty;
		}

		// if no restarts left, show watch an ad button
		RetryWatchAdBtnCtn.SetActive(Retries < 1 && ShowWatchAdButton);

		// if no restarts left, show the extra retries button
		RetryPlusSmallBtnCtn.SetActive(Retries < 1 && !ShowWatchAdButton);

		Utils.SetKeyboardHintsActive(this.KeyboardHints);
	}

	protected override void OnShowMe () {
		
		Utils.ShowAnimatedDialogStyle(this, 0.3f, GetComponent<CanvasGroup>(), null);
		
		gameObjectOfMe.SetActive(true);
		_isShown = true;
	}

	protected override void OnHideMe () {
	
		// _isShown turns false at once, but the game object is deactivated only from the hide
		// callback, after the 0.01 second animation.
		Utils.HideAnimatedDialogStyle(this, 0.01f, GetComponent<CanvasGroup>(), delegate () {
			gameObjectOfMe.SetActive (false);
		});
		_isShown = false;
	}
	
	[SerializeField()]
	protected Image Star0Img;
	[SerializeField()]
	protected TextMeshProUGUI Star0TimeLbl;
	[SerializeField()]
	protected Image Star1Img;
	[SerializeField()]
	protected TextMeshProUGUI Star1TimeLbl;
	[SerializeField()]
	protected Image Star2Img;
	[SerializeField()]
	protected TextMeshProUGUI Star2TimeLbl;
	[SerializeField()]
	protected TextMeshProUGUI RetriesLbl;
	[SerializeField()]
	protected GameObject RestartBtnCtn;
	[System.NonSerialized()]
	public int Retries = -1;
	[System.NonSerialized()]
	public int Level = -1;
	[System.NonSerialized()]
	public float? BestTime;
	[System.NonSerialized()]
	public bool ShowStar0;
	[System.NonSerialized()]
	public float? StarTime0;
	[System.NonSerialized()]
	public bool ShowStar1;
	[System.NonSerialized()]
	public float? StarTime1;
	[System.NonSerialized()]
	public bool ShowStar2;
	[System.NonSerialized()]
	public float? StarTime2;

	[SerializeField()]
	protected GameObject RetryWatchAdBtnCtn;

	[SerializeField()]
	protected GameObject RetryPlusSmallBtnCtn;
	[System.NonSerialized()]
	public bool ShowWatchAdButton;

	[SerializeField()]
	protected GameObject[] KeyboardHints;
}
