/*
 * One competitor row in the race time comparison list: it shows name, formatted time and the
 * bracketed time gap to the player, remembers its array position in Index, and lets the panel
 * toggle its select button.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class UiRefsSingleplayerLevelTimeCompetitionEntry : UiRefs
{
    [SerializeField] protected TextMeshProUGUI NameLbl;
    [SerializeField] protected TextMeshProUGUI TimeLbl;
    [SerializeField] protected TextMeshProUGUI TimeDiffLbl;
    [SerializeField] protected Button SelectBtn;
    [NonSerialized] public int Index;

    public void Update()
    {

    }
    public void SetName(string name)
    {
        NameLbl.text = name;
    }
    public void SetTime(float time)
    {
        TimeLbl.text = Utils.formatRaceTime(time, false);
    }
    public void SetTimeDiff(float timeDiff)
    {
        // The panel has already computed the gap as competitor time minus player time, so here it
        // is only formatted and wrapped in brackets.
        TimeDiffLbl.text = "(" + Utils.formatRaceTimeDifference(timeDiff, true) + ")";
    }
    public void SetIndex(int index)
    {
        Index = index;
    }
    public void SetSelectBtnInteractable(bool interactable)
    {
        SelectBtn.interactable = interactable;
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
