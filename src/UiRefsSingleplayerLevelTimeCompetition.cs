/*
 * Shows the player's own race time next to competitor rows with their times and the gap to the
 * player, plus an Improve button, a loading overlay and a pulsing watch-all hint driven each frame
 * by ShowWatchAllHint. ShowHighscores fills the rows by array position, and
 * UpdateButtonInteractability then disables whichever button is currently selected.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Extensions;
using SunsetBiker.Server.Data;

public class UiRefsSingleplayerLevelTimeCompetition : UiRefs
{
    [SerializeField] protected TextMeshProUGUI LoadingLbl;
    [SerializeField] protected GameObject LoadingCtn;
    [SerializeField] protected TextMeshProUGUI YourNameLbl;
    [SerializeField] protected TextMeshProUGUI YourTimeLbl;
    [SerializeField] protected Button ImproveBtn;
    [SerializeField] protected TextMeshProUGUI ImproveBtnLbl;
    [SerializeField] protected GameObject NewWatchAllHintCtn;

    /// <summary>
    /// Not saved with the scene; Update reads it every frame and makes the hint container's active
    /// state follow it.
    /// </summary>
    [NonSerialized] public bool ShowWatchAllHint;

    public UiRefsSingleplayerLevelTimeCompetitionEntry[] Entries;

    public void Update()
    {
        // The pulse starts only on the frame the hint turns from hidden to shown, because
        // SetActive below activates it right after; its tag differs from the global time panel's,
        // so removing one tween leaves the other running.
        if (NewWatchAllHintCtn != null)
        {
            if (!NewWatchAllHintCtn.activeSelf && ShowWatchAllHint)
            {
                NewWatchAllHintCtn.pulsate(1f, 1.2f, 20, GoEaseType.QuadOut, false, 0f).tag = "NewWatchAllHintCtnA";
            }
            else if (!ShowWatchAllHint)
            {
                Go.removeTweenWithTag("NewWatchAllHintCtnA");
            }
            NewWatchAllHintCtn.SetActive(ShowWatchAllHint);
        }
    }

    public void ShowPlayerName(string name)
    {
        YourNameLbl.text = name;
    }

    public void ShowLoadingText(string text)
    {
        LoadingCtn.SetActive(true);
        LoadingLbl.text = text;
    }
    public void ShowPlayerTime(float time)
    {
        YourTimeLbl.text = Utils.formatRaceTime(time, false);
    }
    public void HideLoadingText()
    {
        LoadingCtn.SetActive(false);
    }

    public void ShowHighscores(HighscoreData[] highscores, float playerTime)
    {
        for (int i = 0; i < (int)Entries.Length; ++i)
        {
            if (i < highscores.Length)
            {
                // Show result
                Entries[i].SetIndex(i);
                Entries[i].SetName(highscores[i].drivername);
                Entries[i].SetTime(highscores[i].GetTimeAsFloat());
                // Negative means that driver was faster than the player: 41.5 against a player
                // time of 43.0 gives -1.5.
                Entries[i].SetTimeDiff(highscores[i].GetTimeAsFloat() - playerTime);
                Entries[i].isShown = true;
            }
            else
            {
                // Hide empty one
                Entries[i].isShown = false;
            }
        }
    }


    /// <summary>
    /// Same rule as the stunt panel: a selected Improve button forces the index to -1 so all rows
    /// stay enabled, otherwise only the row at the given index is disabled.
    /// </summary>
    public void UpdateButtonInteractability(bool IsImproveBtnSelected, int IsEntryBtnAtIndexSelected = -1)
    {
        ImproveBtn.interactable = !IsImproveBtnSelected;
        if (IsImproveBtnSelected)
        {
            IsEntryBtnAtIndexSelected = -1;
        }

        for (int i = 0; i < Entries.Length; ++i)
        {
            Entries[i].SetSelectBtnInteractable(i != IsEntryBtnAtIndexSelected);
        }
    }


    public void SetImproveBtnText(string text)
    {
        ImproveBtnLbl.text = text;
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
