/*
 * Fills a global stunt leaderboard panel from server highscore data and shows or hides a loading
 * overlay. ShowHighscores walks the serialized Entries rows in order, giving each row the matching
 * HighscoreData and hiding rows that have no data, while ShowLoadingText and HideLoadingText
 * toggle the overlay on their own.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using SunsetBiker.Server.Data;

public class UiRefsSingleplayerLevelGlobalStuntCompetition : UiRefs
{
    [SerializeField] protected TextMeshProUGUI LoadingLbl;
    [SerializeField] protected GameObject LoadingCtn;

    [NonSerialized] public string PlayerName;

    public UiRefsSingleplayerLevelGlobalStuntEntry[] Entries;

    public void Update()
    {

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

    /// <summary>
    /// Rank comes only from array position, so the caller's order decides it; with 5 rows and 2
    /// scores, rows 0 and 1 show ranks 1 and 2 and rows 2 to 4 are hidden, and any scores beyond
    /// the row count are dropped.
    /// </summary>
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
                Entries[i].SetScore(highscores[i].stuntScore);
                Entries[i].isShown = true;
            }
            else
            {
                // Hide empty one
                Entries[i].isShown = false;
            }
        }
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
