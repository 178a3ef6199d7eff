/*
 * Shows a controls help panel and picks every frame which hints to show. Keyboard hints appear
 * whenever a keyboard is detected. Otherwise the touch or tilt hints appear, depending on
 * ControlScheme. The button for switching to tilt appears only on devices that report an
 * accelerometer. InitDelegates must run before the first show, because showing pushes the back
 * button onto a shared back-button stack and hiding pops it. The _isShown checks keep each push
 * paired with one pop when show or hide is called twice in a row.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UiRefsControlsCtn : UiRefs
{
    #region "Public vars"
    public ControlScheme ControlScheme = ControlScheme.Buttons2;
    #endregion
  #region "Private vars"
    [SerializeField]
    protected GameObject KeyboardCtn;
    [SerializeField]
    protected GameObject TouchCtn;
    [SerializeField]
    protected GameObject TouchTiltCtn;
    [SerializeField]
    protected Button ControlsBackBtn;
    
    [SerializeField]
    protected GameObject SwitchToTiltBtnCtn;

    protected Main.OnPushToBackButtonStack onPushToBackButtonStack;
    protected Main.OnPopFromBackButtonStack onPopFromBackButtonStack;
        #endregion

    #region "Unity functions"
    public void Update(){
      #region "Preconditions"
      #endregion

      bool isKeyboardConnected = Utils.isKeyboardConnected();
      KeyboardCtn.SetActive(isKeyboardConnected);

      // The touch and tilt containers both yield to the keyboard one. If ControlScheme is neither
      // Buttons2 nor TiltToRotate, both stay hidden.
      TouchCtn.SetActive(!isKeyboardConnected && this.ControlScheme == ControlScheme.Buttons2);
      TouchTiltCtn.SetActive(!isKeyboardConnected && this.ControlScheme == ControlScheme.TiltToRotate);

      SwitchToTiltBtnCtn.SetActive(SystemInfo.supportsAccelerometer);
    }
    #endregion
    #region "Public functions"
    public void InitDelegates(Main.OnPushToBackButtonStack onPushToBackButtonStack,Main.OnPopFromBackButtonStack onPopFromBackButtonStack){
      this.onPushToBackButtonStack = onPushToBackButtonStack;
      this.onPopFromBackButtonStack = onPopFromBackButtonStack;  
    }
    #endregion

    #region "Protected base overrides"
    protected override void OnShowMe(){
      if(!_isShown){
        // The push happens only on the first show, so a repeated show does not stack the same
        // button name twice.
        onPushToBackButtonStack(ControlsBackBtn.name);
      }

      Utils.ShowAnimatedDialogStyle(this,0.3f,this.GetComponent<CanvasGroup>());

      gameObjectOfMe.SetActive(true);
      _isShown = true;
    }
    protected override void OnHideMe(){
      if(_isShown){
        onPopFromBackButtonStack();
      }

      // Deactivation waits for the fade-out callback so the animation stays visible, but _isShown
      // turns false at once.
      Utils.HideAnimatedDialogStyle(this,0.2f,this.GetComponent<CanvasGroup>(),()=>{
        gameObjectOfMe.SetActive(false);
      });

      _isShown = false;
    }
    #endregion
}
