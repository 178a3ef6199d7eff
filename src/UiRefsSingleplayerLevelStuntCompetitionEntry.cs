/*
 * One competitor row in the stunt comparison list: it shows name, formatted score and the score
 * gap to the player, remembers its array position in Index, and lets the panel enable or disable
 * its select button.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class UiRefsSingleplayerLevelStuntCompetitionEntry : UiRefs
{
    [SerializeField] protected TextMeshProUGUI NameLbl;
    [SerializeField] protected TextMeshProUGUI ScoreLbl;
    [SerializeField] protected TextMeshProUGUI ScoreDiffLbl;
    [SerializeField] protected Button SelectBtn;
    [NonSerialized] public int Index;

    public void Update()
    {

    }

    public void SetName(string name)
    {
        NameLbl.text = name;
    }
    public void SetScore(int score)
    {
        ScoreLbl.text = Utils.formatRaceScore(score);
    }
    public void SetScoreDiff(int scoreDiff)
    {
        // The value arrives already signed as competitor minus player, so this method only formats
        // it.
        ScoreDiffLbl.text = Utils.formatRaceScoreDifference(scoreDiff, false);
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
