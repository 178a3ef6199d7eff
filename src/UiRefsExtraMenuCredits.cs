/*
 * The credits subpanel of the extra menu. It is shown and hidden instantly by toggling its
 * GameObject, and _isShown always matches that state. Its Update is empty.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class UiRefsExtraMenuCredits : UiRefs
{
    #region "Public vars"
    [NonSerialized]
    public float ValueX = 100f;
    #endregion
    #region "Private vars"
    [SerializeField]
    protected TextMeshProUGUI someTextTMProLbl;
    #endregion

    #region "Unity funcs"
    public void Update(){
      #region "Preconditions"
      #endregion  
    }
    #endregion

    #region "Protected base overrides"
    /// <summary>
    /// The parent menu toggles this panel through isShown on every frame.
    /// </summary>
    protected override void OnShowMe(){
      gameObjectOfMe.SetActive(true);
      _isShown = true;
    }
    protected override void OnHideMe(){
      gameObjectOfMe.SetActive(false);
      _isShown = false;
    }
    #endregion
}
