/*
 * Every frame, this copies game-state fields into the in-game UI: header widgets, touch-control
 * containers, booster bar, stunt banner and star times. Other game code writes the public
 * non-serialized fields, and Update only reads them, except that it consumes Stunt and clears a
 * true LevelFinishedWithNewHighscore. Update also forwards values into the pause, retry, rewind
 * and level-finished child components through their isShown and data fields. It picks the active
 * button widgets from ButtonSets by control scheme, screen shape and tablet flag, then tints them
 * and hides them according to level progress. OnShowMe and OnHideMe toggle the root object and
 * reset the keyboard booster hint.
 */
using UnityEngine;
using Extensions;
using TMPro;
using UnityEngine.UI;

public class UiRefsGame : UiRefs
{
	//UI elements.
	[SerializeField]
	protected GameObject InGameCtn;
	/// <summary>
	/// Child containers get their isShown flag and their display data written by Update on every
	/// frame, not once.
	/// </summary>
	public UiRefsGamePauseCtn UiRefsGamePauseCtn;
	public UiRefsGameRetryCtn UiRefsGameRetryCtn;
	public UiRefsGameLevelFinishedCtn UiRefsGameLevelFinishedCtn;
	public UiRefsGameOutOfRetriesCtn UiRefsGameOutOfRetriesCtn;
	public UiRefsGameRewind UiRefsGameRewind;
	[SerializeField]
	protected TextMeshProUGUI TimeLbl;
	[SerializeField]
	protected GameObject TimeCtn;
	[SerializeField]
	protected TextMeshProUGUI BestTimeLbl;
    [SerializeField]
    protected TextMeshProUGUI RetriesLbl;
	[SerializeField]
	protected GameObject BoosterBarCtn;
	[SerializeField]
	protected Image BoosterBarImg;

	[SerializeField]
	protected GameObject InGamePauseBtnCtn;
	[SerializeField]
	protected GameObject InGameRestartBtnCtn;
    /// <summary>
    /// Not serialized: Update reassigns it from whichever button set matches the current scheme and
    /// device.
    /// </summary>
    protected Button BoosterBtn;
	[SerializeField]
	protected GameObject ControlSchemeTiltToRotateCtn;
    [SerializeField]
    protected GameObject ControlSchemeDragToRotateCtn;
	[SerializeField]
	protected GameObject ControlSchemeButtons1Ctn;
	[SerializeField]
	protected GameObject ControlSchemeRotateAutomaticallyCtn;
	[SerializeField]
	protected GameObject ControlSchemeButtons2Ctn;
	[SerializeField]
	protected GameObject ControlSchemeButtons2SquareCtn;
    [SerializeField]
    protected GameObject ControlSchemeButtons2TabletCtn;

	[SerializeField]
	protected GameObject StartOverlayCtn;

	[SerializeField]
	protected GameObject StuntCtn;
	[SerializeField]
	protected TextMeshProUGUI StuntTextLbl;

    [SerializeField]
    protected GameObject LeftShiftKey;

    /// <summary>
    /// Update scans all entries and copies widget references from each one that matches, so if
    /// several match, the last one in the array wins.
    /// </summary>
    public UiRefsGameButtonSet[] ButtonSets;

    [System.Serializable]
    public class UiRefsGameButtonSet
    {
        public ControlScheme ControlScheme;
        /// <summary>
        /// 0 matches any screen, 1 matches only non-square screens and 2 only square ones. For
        /// example, Square = 2 on a wide screen compares 2 with 1 and the set is skipped.
        /// </summary>
        public int Square;
        /// <summary>
        /// Same encoding as Square, checked against the cached isTablet: 0 matches any device, 1
        /// non-tablets, 2 tablets.
        /// </summary>
        public int Tablet;
        public Button BoosterBtn;
        public Image InGameSpeedBtnBgImg;
        public Image InGameBrakeBtnBgImg;
        public Image InGameTiltLeftBtnBgImg;
        public Image InGameTiltRightBtnBgImg;
        public TextMeshProUGUI InGameSpeedLbl;
        public TextMeshProUGUI InGameBrakeLbl;
        public TextMeshProUGUI InGameRotationLbl;
    }

	[SerializeField]
	protected GameObject StarsCtn;
	[SerializeField]
	protected Image Star1Img;
	[SerializeField]
	protected Image Star2Img;
	[SerializeField]
	protected Image Star3Img;
	[SerializeField]
	protected TextMeshProUGUI Star1TimeTMProLbl;
	[SerializeField]
	protected TextMeshProUGUI Star2TimeTMProLbl;
	[SerializeField]
	protected TextMeshProUGUI Star3TimeTMProLbl;

    [SerializeField]
    protected GameObject[] KeyboardHints;

	//Inner properties.
    protected Image InGameSpeedBtnBgImg;
	protected Image InGameBrakeBtnBgImg;
	protected Image InGameTiltLeftBtnBgImg;
	protected Image InGameTiltRightBtnBgImg;
    protected TextMeshProUGUI InGameSpeedLbl;
    protected TextMeshProUGUI InGameBrakeLbl;
    protected TextMeshProUGUI InGameRotationLbl;

    protected UiRefsGameButtonSet currentButtonSet;

    //General game properties.
    [System.NonSerialized]
	public ControlScheme ControlScheme = ControlScheme.Buttons2;
	[System.NonSerialized]
	public bool ShowHeader = true;
	[System.NonSerialized]
	public bool StartOverlay = false;
	[System.NonSerialized]
	public bool Paused = false;
	[System.NonSerialized]
	public bool Retry = false;
	[System.NonSerialized]
	public bool Rewind = false;
	[System.NonSerialized]
	public bool LevelFinished = false;
    [System.NonSerialized]
    public bool? LevelFinishedWithNewHighscore = false;
    [System.NonSerialized]
	public float CurrentTime = 0;
	[System.NonSerialized]
	public float? BestTime = null;
	[System.NonSerialized]
	public float? OldBestTime = null;
	[System.NonSerialized]
	public bool NewBestTime = false;
	[System.NonSerialized]
	public int Level = -1;
	[System.NonSerialized]
	public int Retries = -1;
	[System.NonSerialized]
	public int RewindTimeCoinCosts = 50;
	[System.NonSerialized]
	public RewindTimeFor RewindTimePayment = RewindTimeFor.Coins;
	[System.NonSerialized]
	public float BoosterFuel = 0;
	/// <summary>
	/// Holds the BoosterFuel seen on the last frame where it changed, so Update can tell a refill
	/// from consumption.
	/// </summary>
	protected float _boosterFuelPrevValue = 0;
	[System.NonSerialized]
	public float Star0Time = 0;
	[System.NonSerialized]
	public float Star1Time = 0;
	[System.NonSerialized]
	public float Star2Time = 0;
	[System.NonSerialized]
	public bool ShowControls = false;
	/// <summary>
	/// A one-shot request: Update shows the matching banner text and sets this back to null in the
	/// same frame.
	/// </summary>
	[System.NonSerialized]
	public Bike.Stunt? Stunt = null;
	/// <summary>
	/// Keeps the stunt container active while its fade runs, after Stunt has been cleared. The
	/// fade's completion handler resets it.
	/// </summary>
	protected bool StuntMsgIsShown = false;
	[System.NonSerialized]
	public bool SpeedBtnPressed = false;
	[System.NonSerialized]
	public bool BoostBtnPressed = false;
	[System.NonSerialized]
	public bool BrakeBtnPressed = false;
	[System.NonSerialized]
	public bool TiltLeftBtnPressed = false;
	[System.NonSerialized]
	public bool TiltRightBtnPressed = false;
	[System.NonSerialized]
	public int LastUnlockedLevel;

	[System.NonSerialized]
	public bool ShowRetryAds = false;

	protected bool isTablet;
	/// <summary>
	/// Reset in OnShowMe, so the first refill after showing the UI pulses the shift-key hint again.
	/// </summary>
	protected bool _leftShiftBoosterHintShown;
	
	//Initialize the Script by initializing variables etc.
	void Start()
	{
		// Cached once for the button-set filter. The Buttons2 container branch in Update calls
		// Utils.isTablet() again on each frame instead.
		this.isTablet = Utils.isTablet();
	}
	
	//Update the script every frame and update content.
	void Update()
	{
		//Toggle main in game controls UI.
		this.InGameCtn.SetActive(this.ShowHeader || this.ShowControls);
		// The restart button is set again further down from Retries, and that later call is the
		// one that holds for the frame.
		InGameRestartBtnCtn.SetActive(ShowHeader);
        TimeCtn.SetActive(ShowHeader);
        // Likewise overridden further down by the fuel and controls check.
        BoosterBarCtn.SetActive(ShowHeader);
		InGamePauseBtnCtn.SetActive(ShowHeader);
        
        foreach (var buttonSet in ButtonSets)
        {
            if(buttonSet.ControlScheme == ControlScheme)
            {
                // The device codes are 2 for a square screen and 1 for any other, compared against
                // the set's Square value unless it is 0.
                if(buttonSet.Square != 0 && buttonSet.Square != (Utils.isSquareScreen() ? 2 : 1)) continue;
                if(buttonSet.Tablet != 0 && buttonSet.Tablet != (this.isTablet ? 2 : 1)) continue;

                BoosterBtn = buttonSet.BoosterBtn;
                this.InGameSpeedBtnBgImg = buttonSet.InGameSpeedBtnBgImg;
                this.InGameBrakeBtnBgImg = buttonSet.InGameBrakeBtnBgImg;
                this.InGameTiltLeftBtnBgImg = buttonSet.InGameTiltLeftBtnBgImg;
                this.InGameTiltRightBtnBgImg = buttonSet.InGameTiltRightBtnBgImg;
                this.InGameSpeedLbl = buttonSet.InGameSpeedLbl; 
                this.InGameBrakeLbl = buttonSet.InGameBrakeLbl; 
                this.InGameRotationLbl = buttonSet.InGameRotationLbl; 
            }
        }

        //reset value
        if(LevelFinishedWithNewHighscore == true) LevelFinishedWithNewHighscore = null;

		//Lbl Time - take BestTime into account how many decimal places we show in the time
		TimeLbl.text = Utils.formatRaceTime(CurrentTime, BestTime != null && (float)BestTime > 60 && (float)BestTime < 600);

        //Lbl BestTime
        if(BestTime != null && !Mathf.Approximately((float)BestTime, 999f))
        {
            BestTimeLbl.text = string.Format(Utils.Localize("gameBestTime"), Utils.formatRaceTime((float)BestTime, false));
        }
        else
        {
            BestTimeLbl.text = string.Format(Utils.Localize("gameOneStarTime"), Utils.formatRaceTime(Star0Time, false));
        }
		
		//Toggle start overlay
		StartOverlayCtn.SetActive(StartOverlay);
		
		//Booster bar
		BoosterBarCtn.SetActive(BoosterFuel > 0.01f && ShowControls);
        BoosterBtn.gameObject.SetActive(BoosterFuel > 0.01f && ShowControls && !Retry);
		BoosterBarImg.fillAmount = BoosterFuel;

        // Restored to full size on every frame, so the 80% shrink below lasts only on frames where
        // fuel actually dropped, that is, while boosting keeps draining it.
        LeftShiftKey.transform.localScale = Vector3.one;
        
        // Exact float comparison: any change at all counts, and a constant value skips the hint
        // logic.
        if (_boosterFuelPrevValue != BoosterFuel)
		{
            if(_boosterFuelPrevValue < BoosterFuel)
            {
                if(ShowControls && Utils.isKeyboardConnected())
                {
                    // Below level 8 every refill pulses the key. From level 8 on, only the first
                    // refill since the last OnShowMe does.
                    if (!_leftShiftBoosterHintShown || this.Level < 8)
                    {
                        _leftShiftBoosterHintShown = true;
                        LeftShiftKey.pulsate(0.7f,2.5f,1,GoEaseType.QuadOut).tag = "LeftShiftPulsate";
                    }
                }
            }
            else
            {
                if(ShowControls && Utils.isKeyboardConnected())
                {
                    // Stops the pulse by its tag before shrinking, so the tween does not keep
                    // driving the key's scale.
                    Go.removeTweenWithTag("LeftShiftPulsate");
                    LeftShiftKey.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
                }
            }

            _boosterFuelPrevValue = BoosterFuel;
		}
        
        // With a hardware keyboard connected, all touch-control containers are hidden. The
        // buttons' tinting further down still runs on the hidden widgets.
        bool showControls = this.ShowControls;
        if(Utils.isKeyboardConnected())
            showControls = false;

        ControlSchemeTiltToRotateCtn.SetActive(this.ControlScheme == ControlScheme.TiltToRotate && showControls && !this.Retry);
        ControlSchemeDragToRotateCtn.SetActive(this.ControlScheme == ControlScheme.DragToRotate && showControls && !this.Retry);
        ControlSchemeButtons1Ctn.SetActive(this.ControlScheme == ControlScheme.Buttons1 && showControls && !this.Retry);
        ControlSchemeRotateAutomaticallyCtn.SetActive(this.ControlScheme == ControlScheme.RotateAutomatically && showControls && !this.Retry);
        // On a square screen only the square container is toggled. The tablet and regular Buttons2
        // containers keep whatever state they last had.
        if(Utils.isSquareScreen())
        {
            ControlSchemeButtons2SquareCtn.SetActive(this.ControlScheme == ControlScheme.Buttons2 && showControls && !this.Retry);
        }
        else if(Utils.isTablet())
        {
            ControlSchemeButtons2TabletCtn.SetActive(this.ControlScheme == ControlScheme.Buttons2 && showControls && !this.Retry);
            ControlSchemeButtons2Ctn.SetActive(false);
        }
        else
        {
            ControlSchemeButtons2TabletCtn.SetActive(false);
            ControlSchemeButtons2Ctn.SetActive(this.ControlScheme == ControlScheme.Buttons2 && showControls && !this.Retry);
        }

		//Retry ctn
        this.UiRefsGameRetryCtn.isShown = Retry;
        this.UiRefsGameRetryCtn.RewindTimeCoinCosts = RewindTimeCoinCosts;
        this.UiRefsGameRetryCtn.RewindTimePayment = RewindTimePayment;
        
		//Rewind ctn
        this.UiRefsGameRewind.isShown = Rewind;
				
		//Pause ctn
        this.UiRefsGamePauseCtn.isShown = Paused;
        // Star times reach the pause container only while it is shown. BestTime for the
        // level-finished container, in contrast, is pushed every frame.
        if (Paused)
        {
            this.UiRefsGamePauseCtn.StarTime0 = Star0Time;
            this.UiRefsGamePauseCtn.StarTime1 = Star1Time;
            this.UiRefsGamePauseCtn.StarTime2 = Star2Time;
            this.UiRefsGamePauseCtn.BestTime = BestTime;
        }

		//LevelFinished ctn
        this.UiRefsGameLevelFinishedCtn.isShown = LevelFinished;
        this.UiRefsGameLevelFinishedCtn.BestTime = BestTime;
        this.UiRefsGameLevelFinishedCtn.OldBestTime = OldBestTime;
        this.UiRefsGameLevelFinishedCtn.NewBestTime = NewBestTime;
        if (LevelFinished)
        {
            this.UiRefsGameLevelFinishedCtn.StarTime0 = Star0Time;
            this.UiRefsGameLevelFinishedCtn.StarTime1 = Star1Time;
            this.UiRefsGameLevelFinishedCtn.StarTime2 = Star2Time;

            this.UiRefsGameLevelFinishedCtn.Currentime = CurrentTime;
        }

		//Show a stunt message.
		StuntCtn.SetActive(Stunt != null || StuntMsgIsShown);
		if (Stunt != null)
		{
			StuntMsgIsShown = true;
			// Each new stunt restarts the banner at full opacity and replaces any running fade,
			// found by its tag, so fades never stack.
			StuntCtn.GetComponent<CanvasGroup>().alpha = 1;
			Go.removeTweenWithTag("ingame_stunt");
            GoTween stuntTween = StuntCtn.GetComponent<CanvasGroup>().alphaTo(2f, 0f);
            stuntTween.tag = "ingame_stunt";
            stuntTween.setOnCompleteHandler(tr =>
            {
                StuntMsgIsShown = false;
            });
			// A stunt value without a case here leaves the previous banner text in place.
			switch((Bike.Stunt)Stunt)
			{
				case Bike.Stunt.Wheelie:
					StuntTextLbl.text = Utils.Localize("gameWheelie");
					break;
				case Bike.Stunt.Frontflip:
					StuntTextLbl.text = Utils.Localize("gameFrontFlip");
					break;
				case Bike.Stunt.DoubleFrontflip:
					StuntTextLbl.text = Utils.Localize("gameDoubleFrontFlip");
					break;
				case Bike.Stunt.Backflip:
					StuntTextLbl.text = Utils.Localize("gameBackFlip");
					break;
				case Bike.Stunt.DoubleBackflip:
                    StuntTextLbl.text = Utils.Localize("gameDoubleBlackFlip");
					break;
			}
			Stunt = null;
		}
		
        //Colorize btns, fade out btns in higher levels
        Color32 bgColor = Config.COLOR_IN_GAME_BTN_DEFAULT;
        Color32 bgColorHighlight = Config.COLOR_IN_GAME_BTN_HIGHLIGHTED;
        float multiplier = 1;
        // Fading starts above level 3 and reaches zero at level 10. For example, level 5 gives 1 -
        // 2/7 ≈ 0.714, and an alpha of 200 becomes floor(142.9) = 142. Highlighted colors are not
        // faded.
        if(Level > 3)
        {
            multiplier = Mathf.Max(0f,1f-(((float)Level - 3f)/7f));
            bgColor.a = (byte)Mathf.FloorToInt(bgColor.a * multiplier);
        }

        // Boost highlighting takes priority over the plain speed highlight, but only while fuel
        // remains above 0.01.
        if(this.BoostBtnPressed && this.BoosterFuel > 0.01f)
            InGameSpeedBtnBgImg.color = Config.COLOR_IN_GAME_BTN_BOOST_HIGHLIGHTED;
        else if (this.SpeedBtnPressed)
            InGameSpeedBtnBgImg.color = bgColorHighlight;
        else
            InGameSpeedBtnBgImg.color = bgColor;

        InGameBrakeBtnBgImg.color = this.BrakeBtnPressed ? bgColorHighlight : bgColor ;
        InGameTiltLeftBtnBgImg.color = this.TiltLeftBtnPressed ? bgColorHighlight : bgColor ;
        InGameTiltRightBtnBgImg.color = this.TiltRightBtnPressed ? bgColorHighlight : bgColor ;

		this.UiRefsGamePauseCtn.Retries = Retries;
		this.UiRefsGamePauseCtn.Level = Level;
		this.UiRefsGameRetryCtn.Retries = Retries;
		this.UiRefsGameRetryCtn.Level = Level;
		this.UiRefsGameLevelFinishedCtn.Retries = Retries;
		this.UiRefsGameLevelFinishedCtn.Level = Level;

        // Final say on the restart button: it needs at least one retry and a visible header.
        InGameRestartBtnCtn.SetActive(this.Retries > 0 && ShowHeader);

        // The count is shown only from 2 retries, above level 3 and in non-premium builds.
        // Otherwise the label is emptied.
        if(this.Retries > 1 && this.Level > 3 && !Config.IS_PREMIUM) 
        {
            this.RetriesLbl.text = this.Retries.ToString();
        }
        else
        {
            this.RetriesLbl.text = string.Empty;
        }

        // if app start fresh and savegame was deleted
        if(LastUnlockedLevel <= 1)
        {
            this.InGameBrakeBtnBgImg.gameObject.SetActive(false);
            this.InGameTiltLeftBtnBgImg.gameObject.SetActive(false);
            this.InGameTiltRightBtnBgImg.gameObject.SetActive(false);
            if(this.InGameSpeedLbl != null)
            {
                this.InGameSpeedLbl.gameObject.SetActive(true);
                this.InGameBrakeLbl.gameObject.SetActive(false);
                this.InGameRotationLbl.gameObject.SetActive(false);
            }
        }
        else if(LastUnlockedLevel == 2)
        {
            this.InGameBrakeBtnBgImg.gameObject.SetActive(false);
            this.InGameTiltLeftBtnBgImg.gameObject.SetActive(true);
            this.InGameTiltRightBtnBgImg.gameObject.SetActive(true);
            if(this.InGameSpeedLbl != null)
            {
                this.InGameSpeedLbl.gameObject.SetActive(false);
                this.InGameBrakeLbl.gameObject.SetActive(false);
                this.InGameRotationLbl.gameObject.SetActive(true);
            }
        }
        else if(LastUnlockedLevel == 3)
        {
            this.InGameBrakeBtnBgImg.gameObject.SetActive(true);
            this.InGameTiltLeftBtnBgImg.gameObject.SetActive(true);
            this.InGameTiltRightBtnBgImg.gameObject.SetActive(true);
            if(this.InGameSpeedLbl != null)
            {
                this.InGameSpeedLbl.gameObject.SetActive(false);
                this.InGameBrakeLbl.gameObject.SetActive(true);
                this.InGameRotationLbl.gameObject.SetActive(false);
            }
        }
        else if(LastUnlockedLevel == 8)
        {
            this.InGameBrakeBtnBgImg.gameObject.SetActive(true);
            this.InGameTiltLeftBtnBgImg.gameObject.SetActive(true);
            this.InGameTiltRightBtnBgImg.gameObject.SetActive(true);
            if(this.InGameSpeedLbl != null)
            {
                this.InGameSpeedLbl.gameObject.SetActive(true);
                this.InGameBrakeLbl.gameObject.SetActive(true);
                this.InGameRotationLbl.gameObject.SetActive(false);
            }
        }
        else
        {
            this.InGameBrakeBtnBgImg.gameObject.SetActive(true);
            this.InGameTiltLeftBtnBgImg.gameObject.SetActive(true);
            this.InGameTiltRightBtnBgImg.gameObject.SetActive(true);
            if(this.InGameSpeedLbl != null)
            {
                this.InGameSpeedLbl.gameObject.SetActive(false);
                this.InGameBrakeLbl.gameObject.SetActive(false);
                this.InGameRotationLbl.gameObject.SetActive(false);
            }
        }

        // For any value above 3 except 8, the three labels end hidden.
        if(LastUnlockedLevel > 3 && LastUnlockedLevel != 8 && this.InGameSpeedLbl != null)
        {
            this.InGameSpeedLbl.gameObject.SetActive(false);
            this.InGameBrakeLbl.gameObject.SetActive(false);
            this.InGameRotationLbl.gameObject.SetActive(false);
        }

        // The star widgets take their times in reverse order: Star1 shows Star2Time and Star3
        // shows Star0Time.
        setStarState(Star1TimeTMProLbl, Star1Img, Star2Time, CurrentTime);
        setStarState(Star2TimeTMProLbl, Star2Img, Star1Time, CurrentTime);
        setStarState(Star3TimeTMProLbl, Star3Img, Star0Time, CurrentTime);

        this.UiRefsGameOutOfRetriesCtn.ShowWatchAdButton = ShowRetryAds;
        this.UiRefsGamePauseCtn.ShowWatchAdButton = ShowRetryAds;

        Utils.SetKeyboardHintsActive(this.KeyboardHints);
	}

	/// <summary>
	/// Dims a star once the current time passes its threshold. For example, a threshold of 30 and a
	/// current time of 31.2 give text alpha 0.5 and image alpha 0.2. An equal time keeps both at
	/// full opacity. The label always shows the threshold, not the current time.
	/// </summary>
	protected void setStarState(TextMeshProUGUI textfield, Image image, float time, float currentTime)
	{
		Color starImageColor = image.color;
		Color starTextfieldColor = textfield.color;
		
		if (currentTime > time) {
			starTextfieldColor.a = 0.5f;
			starImageColor.a = 0.2f;
		} else {
			starTextfieldColor.a = 1f;
			starImageColor.a = 1f;
		}

		textfield.color = starTextfieldColor;
		image.color = starImageColor;
		textfield.text = Utils.formatRaceTime(time, false);
	}
    
    /// <summary>
    /// Clearing the hint flag here makes the first refill after showing pulse the shift key even at
    /// level 8 or later.
    /// </summary>
    protected override void OnShowMe(){
        _leftShiftBoosterHintShown = false;
        gameObjectOfMe.SetActive(true);
        _isShown = true;
	}

	protected override void OnHideMe(){
		gameObjectOfMe.SetActive(false);
		_isShown = false;
	}
}
