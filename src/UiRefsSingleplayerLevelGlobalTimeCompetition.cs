/*
 * Drives the global time leaderboard panel: it fills rows with driver names and race times from
 * server highscores, toggles a loading overlay, switches the ad icon on every row plus a watch-all
 * icon, and animates a hint each frame from the ShowWatchAllHint flag. Rows are filled by
 * position, so the order of the highscore array sets the ranks.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Extensions;
using SunsetBiker.Server.Data;

public class UiRefsSingleplayerLevelGlobalTimeCompetition : UiRefs
{
    [SerializeField] protected TextMeshProUGUI LoadingLbl;
    [SerializeField] protected TextMeshProUGUI LastUpdateLbl;
    [SerializeField] protected GameObject LoadingCtn;
    [SerializeField] protected GameObject WatchAllAtOnceAdIcon;
    [SerializeField] protected GameObject NewWatchAllHintCtn;

    [NonSerialized] public float PlayerTime;

    public UiRefsSingleplayerLevelGlobalTimeEntry[] Entries;

    public bool ShowWatchAllHint;

    public void Start()
    {
        // The label is built once, from the local clock at Start minus one day and two hours, so
        // it does not change while the panel stays alive.
        LastUpdateLbl.text = Utils.Localize("lastUpdate") + DateTime.Now.AddDays(-1.0).AddHours(-2.0).ToString("yyyy-MM-dd H:mm");
    }

    public void Update()
    {
        // The hint pulsates only when it goes from hidden to shown, since the tween is started
        // while the container is still inactive and the SetActive below then activates it;
        // clearing the flag removes the tween by its tag, which differs from the tag used by
        // UiRefsSingleplayerLevelTimeCompetition.
        if (NewWatchAllHintCtn != null)
        {
            if (!NewWatchAllHintCtn.activeSelf && ShowWatchAllHint)
            {
                this.NewWatchAllHintCtn.pulsate(1f, 1.2f, 20, GoEaseType.QuadOut, false, 0f).tag = "NewWatchAllHintCtnB";
            }
            else if (!ShowWatchAllHint)
            {
                Go.removeTweenWithTag("NewWatchAllHintCtnB");
            }
            NewWatchAllHintCtn.SetActive(ShowWatchAllHint);
        }

    }

    public void ShowLoadingText(string text)
    {
        LoadingCtn.SetActive(true);
        LoadingLbl.text = text;
    }
    public void HideLoadingText()
    {
        LoadingCtn.SetActive(false);
    }

    public void ShowHighscores(HighscoreData[] highscores)
    {
        for (int i = 0; i < (int)Entries.Length; ++i)
        {
            if (i < highscores.Length)
            {
                // Show result
                Entries[i].SetIndex(i);
                Entries[i].SetRank(i + 1);
                Entries[i].SetName(highscores[i].drivername);
                Entries[i].SetTime(highscores[i].GetTimeAsFloat());
                Entries[i].isShown = true;
            }
            else
            {
                // Hide empty one
                Entries[i].isShown = false;
            }
        }
    }

    public void SetAdIconsActive(bool active)
    {
        for (int i = 0; i < (int)Entries.Length; ++i)
        {
            Entries[i].SetAddIconActive(active);
        }
        this.WatchAllAtOnceAdIcon.SetActive(active);
    }
    #region "UI internals"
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
    #endregion
}
