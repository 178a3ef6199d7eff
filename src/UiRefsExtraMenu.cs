/*
 * A container menu driven by public flags that Update reads every frame. ShowMain switches the
 * main container on and off directly. ShowControls and ShowCredits are passed to the controls and
 * credits subpanels through their isShown member. Showing and hiding the menu itself only toggles
 * its GameObject, with no animation.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UiRefsExtraMenu : UiRefs
{
    #region "Public vars"
    public UiRefsExtraMenuControls UiRefsExtraMenuControls;
    public UiRefsExtraMenuCredits UiRefsExtraMenuCredits;

    [NonSerialized]
    public bool ShowBugReporting;
    [NonSerialized]
    public bool ShowControls;
    [NonSerialized]
    public bool ShowCredits;
    [NonSerialized]
    public bool ShowMain = true;
    #endregion
    #region "Private vars"
    [SerializeField]
    protected GameObject MainCtn;
    #endregion

    #region "Unity funcs"
    public void Update(){
      #region "Preconditions"
      #endregion  

      MainCtn.SetActive(ShowMain);
      // The subpanels are driven through isShown on every frame, so they follow the flags rather
      // than being activated here.
      UiRefsExtraMenuControls.isShown = ShowControls;
      UiRefsExtraMenuCredits.isShown = ShowCredits;

    }
    #endregion

    #region "Protected base overrides"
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
