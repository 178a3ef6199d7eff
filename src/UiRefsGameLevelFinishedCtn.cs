using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Level-finished overlay: the finish time, the best time, a new-best mark with the beaten time,
/// the stars earned by this run, restart and retries, refreshed every frame from the public fields
/// UiRefsGame sets.
/// </summary>
public class UiRefsGameLevelFinishedCtn : UiRefs {

	public void Update () {
		TimeLbl.text = Utils.formatRaceTime(Currentime);
		BestTimeLbl.text = hasTime(BestTime) ? Utils.formatRaceTime((float)BestTime) : string.Empty;

		// The beaten time only shows with a new best and a real old one.
		NewBestTimeCtn.SetActive(NewBestTime);
		OldBestTimeLbl.gameObject.SetActive(NewBestTime && hasTime(OldBestTime));
		OldBestTimeLbl.text = hasTime(OldBestTime) ? Utils.formatRaceTime((float)OldBestTime) : string.Empty;

		// A star is earned when this run's time is at or under its target.
		setStar(Star0Img, Star0TimeLbl, StarTime0);
		setStar(Star1Img, Star1TimeLbl, StarTime1);
		setStar(Star2Img, Star2TimeLbl, StarTime2);

		// As in the pause panel: no restart button without retries, and the count only with more
		// than one retry, past level 3, outside premium.
		RestartBtnCtn.SetActive(Retries > 0);
		if (Retries > 1 && Level > 3 && !Config.IS_PREMIUM) {
			RetriesLbl.text = Retries.ToString();
		} else {
			RetriesLbl.text = string.Empty;
		}

		Utils.SetKeyboardHintsActive(KeyboardHints);
	}

	// A time of about 999 stands for "no real best yet", as in UiRefsGame.
	protected bool hasTime (float? time) {
		return time != null && !Mathf.Approximately((float)time, 999f);
	}

	protected void setStar (Image starImg, TextMeshProUGUI starTimeLbl, float? starTime) {
		starImg.gameObject.SetActive(starTime != null && Currentime <= starTime);
		starTimeLbl.text = starTime != null ? Utils.formatRaceTime((float)starTime) : string.Empty;
	}

	protected override void OnShowMe () {
		Utils.ShowAnimatedDialogStyle(this, 0.3f, GetComponent<CanvasGroup>(), null);

		gameObjectOfMe.SetActive(true);
		_isShown = true;
	}

	protected override void OnHideMe () {
		// The object is deactivated when the fade completes, while the shown flag drops at once.
		Utils.HideAnimatedDialogStyle(this, 0.2f, GetComponent<CanvasGroup>(), delegate () {
			gameObjectOfMe.SetActive(false);
		});
		_isShown = false;
	}

	[SerializeField()]
	protected TextMeshProUGUI TimeLbl;
	[SerializeField()]
	protected TextMeshProUGUI BestTimeLbl;
	[SerializeField()]
	protected GameObject NewBestTimeCtn;
	[SerializeField()]
	protected TextMeshProUGUI OldBestTimeLbl;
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
	[SerializeField()]
	protected GameObject[] KeyboardHints;

	[System.NonSerialized()]
	public int Retries = -1;
	[System.NonSerialized()]
	public int Level = -1;
	[System.NonSerialized()]
	public float Currentime;
	[System.NonSerialized()]
	public float? BestTime;
	[System.NonSerialized()]
	public float? OldBestTime;
	[System.NonSerialized()]
	public bool NewBestTime;
	[System.NonSerialized()]
	public float? StarTime0;
	[System.NonSerialized()]
	public float? StarTime1;
	[System.NonSerialized()]
	public float? StarTime2;
}
