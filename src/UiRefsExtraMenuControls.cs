/*
 * The controls subpanel of the extra menu. It is shown and hidden instantly by toggling its
 * GameObject, with _isShown kept in step. Its Update does no work.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class UiRefsExtraMenuControls : UiRefs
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
  /// No animation or back-button handling happens here, unlike the dialog-style panels.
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
