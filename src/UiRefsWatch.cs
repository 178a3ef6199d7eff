/*
 * A stopwatch view that other code drives by writing the public Time, TimeTotal and overlay flags,
 * which Update copies into the labels and overlays every frame. The pause button container is
 * visible only while none of the start, pause or end overlays is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UiRefsWatch : UiRefs
{
    [SerializeField] protected TMPro.TextMeshProUGUI TimeLbl;
    [SerializeField] protected TMPro.TextMeshProUGUI TimeTotalLbl;
    [SerializeField] protected GameObject StartOverlay;
    [SerializeField] protected GameObject PauseOverlay;
    [SerializeField] protected GameObject EndOverlay;
    [SerializeField] protected GameObject WatchPauseBtnCtn;
    [SerializeField] protected GameObject TimeCtn;

    [System.NonSerialized] public bool ShowStartOverlay = false;
    [System.NonSerialized] public bool ShowPauseOverlay = false;
    [System.NonSerialized] public bool ShowEndOverlay = false;
    [System.NonSerialized] public float Time = 0;
    [System.NonSerialized] public float TimeTotal = 0;

    public UiRefsWatch()
    {
    }

    private void Start()
    {
    }

    private void Update()
    {
        // Both labels take the same format flag derived from TimeTotal, e.g. TimeTotal 75 and Time
        // 30 both pass true.
        TimeLbl.text = Utils.formatRaceTime(Time, (TimeTotal > 60 ? true : false));
        TimeTotalLbl.text = Utils.formatRaceTime(TimeTotal, (TimeTotal > 60 ? true : false));

        StartOverlay.SetActive(ShowStartOverlay);
        PauseOverlay.SetActive(ShowPauseOverlay);
        EndOverlay.SetActive(ShowEndOverlay);
        WatchPauseBtnCtn.SetActive(!ShowStartOverlay && !ShowEndOverlay && !ShowPauseOverlay);
    }

    /// <summary>
    /// Shows and hides instantly, with no animation, matching the base class behaviour.
    /// </summary>
    protected override void OnShowMe()
    {
        gameObjectOfMe.SetActive(true);
        _isShown = true;
    }

    protected override void OnHideMe()
    {
        gameObjectOfMe.SetActive(false);
        _isShown = false;
    }
}
