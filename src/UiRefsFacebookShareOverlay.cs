/*
 * An overlay that picks a story image when it is shown, using StoryBikeNr or StoryStarLevels,
 * which must be set beforehand. Like the controls panel, it pushes its back button's name onto the
 * back-button stack on the first show and pops it on hide. Both actions go through delegates that
 * InitDelegates must supply first. Showing and hiding fade the panel through its CanvasGroup.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;

public class UiRefsFacebookShareOverlay : UiRefs
{
    #region "Public vars"
    [SerializeField]
    protected GameObject BackBtn;

    [SerializeField]
    protected Image StoryImage;
    [SerializeField]
    protected Sprite[] StoryBikeImages;
    [SerializeField]
    protected Sprite[] StoryStarsImages;

    [NonSerialized]
    public int StoryBikeNr;
    [NonSerialized]
    public int StoryStarLevels;

    protected Main.OnPushToBackButtonStack onPushToBackButtonStack;
    protected Main.OnPopFromBackButtonStack onPopFromBackButtonStack;
    #endregion

    #region "Unity funcs"
    public void Update(){
      #region "Preconditions"
      #endregion  
    }
    #endregion
    #region "Public funcs"
    public void InitDelegates(Main.OnPushToBackButtonStack onPushToBackButtonStack,Main.OnPopFromBackButtonStack onPopFromBackButtonStack){
      this.onPushToBackButtonStack = onPushToBackButtonStack;
      this.onPopFromBackButtonStack = onPopFromBackButtonStack;  
    }
    #endregion
    
    #region "Protected base overrides"
    protected override void OnShowMe(){
      if(!_isShown){
        onPushToBackButtonStack(BackBtn.name);
      }

      // Bike numbers start at 2 for the first sprite: StoryBikeNr 2 maps to index 0 and 3 maps to
      // index 1. A value of 1 or less leaves the current sprite unchanged.
      if(StoryBikeNr > 1){
        StoryImage.sprite = StoryBikeImages[StoryBikeNr - 2];
      }
      // The star image runs after the bike image, so it wins when both apply. It applies only at
      // multiples of ten from 10. For example, 30 becomes 3 through integer division, which gives
      // index 2.
      if(StoryStarLevels > 9 && StoryStarLevels % 10 == 0){
        StoryImage.sprite = StoryStarsImages[Mathf.RoundToInt(StoryStarLevels / 10) - 1];
      }

      Utils.ShowAnimatedDialogStyle(this,0.3f,this.GetComponent<CanvasGroup>());

      gameObjectOfMe.SetActive(true);
      _isShown = true;
    }
    protected override void OnHideMe(){
      if(_isShown){
        onPopFromBackButtonStack();
      }

      Utils.HideAnimatedDialogStyle(this,0.2f,this.GetComponent<CanvasGroup>(),()=>{
        gameObjectOfMe.SetActive(false);
      });

      _isShown = false;
    }
    #endregion
}
