/*
 * Shows the player's own stunt result next to a list of competitor rows, each with its score and
 * the gap to the player's score, plus an Improve button and a loading overlay. Callers fill the
 * rows through ShowHighscores and then use UpdateButtonInteractability to disable whichever button
 * is the current selection.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using SunsetBiker.Server.Data;

public class UiRefsSingleplayerLevelStuntCompetition : UiRefs
{
    [SerializeField] protected TextMeshProUGUI LoadingLbl;
    [SerializeField] protected GameObject LoadingCtn;
    [SerializeField] protected TextMeshProUGUI YourNameLbl;
    [SerializeField] protected TextMeshProUGUI YourScoreLbl;
    [SerializeField] protected Button ImproveBtn;
    [SerializeField] protected TextMeshProUGUI ImproveBtnLbl;

    public UiRefsSingleplayerLevelStuntCompetitionEntry[] Entries;

    public void Update()
    {

    }

    public void ShowPlayerName(string name)
    {
        YourNameLbl.text = name;
    }

    public void ShowPlayerScore(int score)
    {
        YourScoreLbl.text = Utils.formatRaceScore(score);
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

    public void ShowHighscores(HighscoreData[] highscores, int playerScore)
    {
        for (int i = 0; i < (int)Entries.Length; ++i)
        {
            if (i < highscores.Length)
            {
                // Show result
                Entries[i].SetIndex(i);
                Entries[i].SetName(highscores[i].drivername);
                Entries[i].SetScore(highscores[i].stuntScore);
                // Positive means that driver scored more than the player: 1200 against a player
                // score of 1000 gives 200.
                Entries[i].SetScoreDiff(highscores[i].stuntScore - playerScore);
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
    /// Disables the selected button and enables the others; when the Improve button is selected the
    /// index is forced to -1 so every row stays enabled. For example (false, 2) enables Improve and
    /// disables only row 2, while the default -1 or an index past the last row leaves all rows
    /// enabled.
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
