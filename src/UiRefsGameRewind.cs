/*
 * Runs the rewind overlay. Outside code reports the rewind mode through SetMode and the remaining
 * count through SetCountDown, and Update sets the play button's interactable state from them each
 * frame. OnShowMe resets the per-showing state and plays a white flash and a slide-in of the
 * buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Extensions;

public class UiRefsGameRewind : UiRefs {

	public void Update () {

		// Play stays disabled after each show until SetMode has received a mode different from the
		// stored one, and then it is enabled only for Backward, Forward or Stop.
		this.PlayBtn.interactable = this.modeChangedAtLeastOnce && (mode == Main.GameRewindMode.Backward || this.mode == Main.GameRewindMode.Forward || this.mode == Main.GameRewindMode.Stop);
		this.modeChanged = false;
	}
	
	protected Main.GameRewindMode mode;
	protected bool modeChanged;
	protected bool modeChangedAtLeastOnce;
	public void SetMode (Main.GameRewindMode mode)
	{
		if (mode != this.mode)
		{
			this.modeChanged = true;
			this.modeChangedAtLeastOnce = true;
		}
		this.mode = mode;
	}

	protected int previousCountDownValue;
	public void SetCountDown (int count)
	{
		if (count > 0)
		{
			this.CountdownLbl.gameObject.SetActive(true);
			this.CountdownLbl.text = count.ToString();
			{
				this.TitleLbl.gameObject.SetActive(true);
			}

			// Only a new value restarts the pop animation. Every tween tagged rewind-countown is
			// removed first, so a quick change from 3 to 2 does not leave the old fade running on
			// the new digit.
			if (count != this.previousCountDownValue)
			{
				this.previousCountDownValue = count;

				Go.removeTweenWithTag("rewind-countown");

				this.CountdownLbl.transform.localScale = Vector3.one;
				this.CountdownLbl.transform.scaleTo(1, 0.6f).tag = "rewind-countown";
				this.CountdownLbl.GetComponent<CanvasGroup>().alpha = 1;
				this.CountdownLbl.GetComponent<CanvasGroup>().alphaTo(0.7f, 0, false, 0.6f-0.3f ).tag = "rewind-countown";
			}
		}
		else
		{
			this.CountdownLbl.gameObject.SetActive(false);
			this.CountdownLbl.text = string.Empty;
			this.TitleLbl.gameObject.SetActive(false);
		}
	}

	public void ShowBtns (bool show)
	{	
		this.BtnCtn.SetActive(show);
	}
	
	protected override void OnShowMe () {
	
		// Resetting to -1 makes the first count of each showing animate even if it equals the last
		// count of the previous showing.
		this.previousCountDownValue  = -1;
		this.modeChangedAtLeastOnce = false;

		this.WhiteFlashImg.gameObject.SetActive(true);
		this.WhiteFlashImg.SetAlpha(1);
		this.WhiteFlashImg.alphaTo(0.3f, 0);
		var pos = this.BtnCtn.transform.localPosition;
		pos.y = -1000;
		this.BtnCtn.transform.localPositionFrom(0.5f, pos);
		this.gameObjectOfMe.SetActive(true);
		_isShown = true;
	}

	protected override void OnHideMe ()
	{
		this.WhiteFlashImg.gameObject.SetActive(false);
		this.gameObjectOfMe.SetActive(false);
		_isShown = false;
	}

	[SerializeField()]
	protected Image WhiteFlashImg;
	
	[SerializeField()]
	protected Button BackwardBtn;
	[SerializeField()]
	protected Button StopBtn;
	[SerializeField()]
	protected Button ForwardBtn;
	[SerializeField()]
	protected Button PlayBtn;

	[SerializeField()]
	protected GameObject BtnCtn;
	
	[SerializeField()]
	protected TextMeshProUGUI TitleLbl;
	[SerializeField()]
	protected TextMeshProUGUI CountdownLbl;
}
