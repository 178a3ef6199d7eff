/*
 * One row of the global time leaderboard: it writes rank, driver name and a formatted race time
 * into labels, keeps the row's array position in Index, and can show or hide its own ad icon.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class UiRefsSingleplayerLevelGlobalTimeEntry : UiRefs
{
    [SerializeField] protected TextMeshProUGUI RankLbl;
    [SerializeField] protected TextMeshProUGUI NameLbl;
    [SerializeField] protected TextMeshProUGUI TimeLbl;
    [SerializeField] protected Button WatchBtn;
    [NonSerialized] public int Index;
    [SerializeField] protected GameObject AdIcon;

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
    public void SetTime(float time)
    {
        TimeLbl.text = Utils.formatRaceTime(time, false);
    }
    public void SetIndex(int index)
    {
        Index = index;
    }

    /// <summary>
    /// Rows built without an ad icon leave AdIcon unassigned, and the null check lets
    /// SetAdIconsActive loop over every row regardless.
    /// </summary>
    public void SetAddIconActive(bool active)
    {
        if(this.AdIcon != null) 
        {
            this.AdIcon.SetActive(active);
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
