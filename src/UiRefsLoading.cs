/*
 * Drives a loading screen with a spinner and a logo, plus an optional transition. In the
 * transition, a bike graphic rides off to the right while the content slides out to the left and
 * particles play. Setting ShowTransition makes Update turn on the overlay and particles, start the
 * transition once, and spin the wheels each frame. Hiding either fades the canvas out or, during a
 * transition, waits for it to end. The tag "hide" plus the object name lets a later show cancel a
 * pending hide.
 */
using UnityEngine;
using UnityEngine.UI;
using Extensions;

public class UiRefsLoading : UiRefs
{
    [SerializeField] protected Image LoadingIcon;
    [SerializeField] protected GameObject LogoIcon;
    [SerializeField] protected GameObject ContentCtn;
    [SerializeField] protected GameObject TransitionOverlayCtn;
    [SerializeField] protected GameObject BikeFrontWheel;
    [SerializeField] protected GameObject BikeBackWheel;
    [SerializeField] protected GameObject Bike;
    [SerializeField] protected ParticleSystem Particles;

    [System.NonSerialized] public bool ShowTransition;
    /// <summary>
    /// Makes startTransition run once per transition; it goes back to false only when a hide
    /// completes.
    /// </summary>
    protected bool _transitionStarted = false;



    public void Update()
    {
        TransitionOverlayCtn.SetActive(ShowTransition);
        Particles.gameObject.SetActive(ShowTransition);
        if (ShowTransition)
        {
            if (!_transitionStarted)
            {
                _transitionStarted = true;
                startTransition();
            }

            // Both wheels get the front wheel's angle minus 10 degrees, so they turn together by
            // 10 degrees per frame rather than per second.
            Vector3 rot = BikeFrontWheel.transform.localEulerAngles;
            rot.z -= 10;
            BikeFrontWheel.transform.localEulerAngles = rot;
            BikeBackWheel.transform.localEulerAngles = rot;
        }
    }

    protected override void OnShowMe()
    {
        GetComponent<CanvasGroup>().interactable = true;
        GetComponent<CanvasGroup>().blocksRaycasts = true;

        Bike.gameObject.SetActive(true);
        (Bike.transform as RectTransform).anchoredPosition = Vector2.zero;
        (ContentCtn.transform as RectTransform).anchoredPosition = Vector2.zero;

        OnShowMeAnimated();
        _isShown = true;
    }

    protected void startTransition()
    {
        (Bike.transform as RectTransform).anchoredPosition = Vector2.zero;
        // The bike moves to (1750, 220) over 1 second with quad-in easing and is deactivated when
        // it arrives. The content starts its slide 0.5 seconds later and takes 1.5 seconds, so
        // both tweens end at 2 seconds.
        var config = new GoTweenConfig().anchoredPosition(new Vector2(1750, 220), false).setDelay(0);
        config.easeType = GoEaseType.QuadIn;
        config.onCompleteHandler = (a) =>
        {
            Bike.gameObject.SetActive(false);
        };
        Go.to(Bike.transform, 1, config);

        Particles.Play();

        (ContentCtn.transform as RectTransform).anchoredPosition = Vector2.zero;
        config = new GoTweenConfig().anchoredPosition(new Vector2(-4000, 0), false).setDelay(0.5f);
        config.easeType = GoEaseType.QuadIn;
        Go.to(ContentCtn.transform, 1.5f, config);

        // At 2.1 seconds, just after both tweens end, the transition flag, overlay and particles
        // are switched off.
        Utils.ExecuteDelayed(this, () =>
            {
                ShowTransition = false;
                TransitionOverlayCtn.SetActive(false);
                Particles.Stop();
                Particles.gameObject.SetActive(false);
            }, 2.1f);
    }

    protected override void OnHideMe()
    {
        GetComponent<CanvasGroup>().interactable = false;
        GetComponent<CanvasGroup>().blocksRaycasts = false;

        OnHideMeAnimated();
        _isShown = false;
    }
    
	protected void OnShowMeAnimated()
	{
		LoadingIcon.gameObject.SetActive(true);
		LogoIcon.SetActive(true);
		
		// stop any delayed "hide" actions and tweens
		Utils.CancelDelayedExecution("hide" + name);
		Go.removeTweenWithTag("hide" + name);
		
		GetComponent<CanvasGroup>().alpha = 1;
		gameObjectOfMe.SetActive(true);
	}
	
	/// <summary>
	/// Each animated hide clears this flag, so only the first hide after it is set animates; later
	/// hides deactivate at once until something sets it back to true.
	/// </summary>
	[System.NonSerialized] public bool HideSlowlyNextTime = true;
	protected void OnHideMeAnimated()
	{
		LoadingIcon.gameObject.SetActive(false);
		LogoIcon.SetActive(false);
		
		if(HideSlowlyNextTime)
		{
			HideSlowlyNextTime = false;
			float animationDuration = 0.5f;
			if (ShowTransition)
			{
			    if (!_transitionStarted)
			    {
			        _transitionStarted = true;
			        startTransition();
			    }
                // 2.2 seconds outlasts the 2.1-second transition cleanup, so the screen
                // deactivates only after the transition has finished.
                animationDuration = 2.2f;
			}
			else
			{
			    GetComponent<CanvasGroup>().alphaTo(animationDuration, 0).tag = "hide" + name;
            }

		    Utils.ExecuteDelayed(this, () =>
		        {
		            gameObjectOfMe.SetActive(false);
		            _transitionStarted = false;
		        }, animationDuration, "hide" + name);
        }
        else
		{
			Utils.CancelDelayedExecution("hide" + name);
			Go.removeTweenWithTag("hide" + name);
			gameObjectOfMe.SetActive(false);
		    _transitionStarted = false;
        }
	}
}
