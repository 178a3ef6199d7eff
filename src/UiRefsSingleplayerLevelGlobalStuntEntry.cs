/*
 * One row of the global stunt leaderboard: setters write the rank, driver name and formatted stunt
 * score into their labels, and the show and hide overrides switch the row's GameObject together
 * with its _isShown flag.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class UiRefsSingleplayerLevelGlobalStuntEntry : UiRefs
{
    [SerializeField] protected TextMeshProUGUI RankLbl;
    [SerializeField] protected TextMeshProUGUI NameLbl;
    [SerializeField] protected TextMeshProUGUI ScoreLbl;
    [SerializeField] protected Button WatchBtn;
    /// <summary>
    /// Position of this row's HighscoreData in the array last passed to ShowHighscores; set at
    /// runtime only and not saved with the scene.
    /// </summary>
    [NonSerialized] public int Index;

    public void Update()
    {

    }

    public void SetRank(int rank)
    {
        RankLbl.text = rank.ToString();
    }
    public void SetName(string name)
    {
        NameLbl.text = name;
    }
    public void SetScore(int score)
    {
        ScoreLbl.text = Utils.formatRaceScore(score);
    }
    public void SetIndex(int index)
    {
        Index = index;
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
