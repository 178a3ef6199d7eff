/*
 * A reusable dialog that asks yes/no or shows a single ok. SetData stores the content, and Update
 * copies it into the labels every frame. When showNoBtn is true, the cancelable yes/no buttons
 * show; otherwise only the ok button shows. Both stay hidden while showButtons is false. The
 * buttons can also be delayed: with showButtons false and a non-negative showButtonsAfter, a timer
 * adds frame time until it reaches that many seconds, then turns them on. Id is copied from the
 * data and is public for other code to read.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using System;


public class UiRefsDialog : UiRefs
{
    /// <summary>
    /// The constructor defaults to showing the buttons at once (showButtons true, showButtonsAfter
    /// -1). Passing showButtons false with the default -1 hides the buttons with no automatic
    /// reveal.
    /// </summary>
    public struct DialogData {
        public string Id;

        public bool ShowNoBtn;
        
        public string Text;

        public string YesText;
        public string NoText;
        public string OkText;

        public bool ShowButtons;
        public float ShowButtonsAfter;

        public DialogData(
            string id,
            bool showNoBtn,
            string text,
            string yesText,
            string noText,
            string okText,
            bool showButtons = true,
            float showButtonsAfter = -1f
        ){
            this.Id = id;
            this.ShowNoBtn = showNoBtn;

            this.Text = text;

            this.YesText = yesText;
            this.NoText = noText;
            this.OkText = okText;

            this.ShowButtons = showButtons;
            this.ShowButtonsAfter = showButtonsAfter;
        }
    }
    #region "Public vars"
    [NonSerialized]
    public string Id;
    #endregion
    #region "Private vars"
    protected bool showNoBtn = true;
    protected string text = string.Empty;
    protected string yesText = "Yes";
    protected string noText = "No";
    protected string okText = "Ok";
    protected bool showButtons = true;
    /// <summary>
    /// A negative value turns off the delayed reveal in Update.
    /// </summary>
    protected float showButtonsAfter = -1f;

    protected float _showButtonsAfterTimer;

    [SerializeField]
    protected GameObject WrapperCtn;

    [SerializeField]
    protected TextMeshProUGUI TextLbl;
    [SerializeField]
    protected TextMeshProUGUI YesLbl;
    [SerializeField]
    protected TextMeshProUGUI NoLbl;
    [SerializeField]
    protected TextMeshProUGUI OkLbl;

    [SerializeField]
    protected GameObject DialogConfirmBtnsCtn;
    [SerializeField]
    protected GameObject DialogCancelableBtnsCtn;
    
    [SerializeField]
    protected GameObject[] KeyboardHints;

    #endregion

    #region "Unity funcs"
    public void Update(){
      #region "Preconditions"
      #endregion  
      
      TextLbl.text = this.text;
      YesLbl.text = this.yesText;
      NoLbl.text = this.noText;
      OkLbl.text = this.okText;

      DialogCancelableBtnsCtn.SetActive(this.showNoBtn && this.showButtons);
      DialogConfirmBtnsCtn.SetActive(!this.showNoBtn && this.showButtons);

      // For example, showButtonsAfter 2 reveals the buttons after about two seconds of frames.
      // Time.deltaTime is scaled time, so a timeScale of 0 stops the countdown.
      if(!this.showButtons && this.showButtonsAfter >= 0f){
        _showButtonsAfterTimer += Time.deltaTime;
        if(_showButtonsAfterTimer >= this.showButtonsAfter){
          this.showButtons = true;
        }
      }

      Utils.SetKeyboardHintsActive(KeyboardHints);
    }
    #endregion

    #region "Public funcs"

    public void SetData(DialogData data){
      this.Id = data.Id;

      this.showNoBtn = data.ShowNoBtn;
      
      this.text = data.Text;

      this.yesText = data.YesText;
      this.noText = data.NoText;
      this.okText = data.OkText;

      this.showButtons = data.ShowButtons;
      this.showButtonsAfter = data.ShowButtonsAfter;
      // The timer is reset so a reused dialog does not carry time left over from the previous
      // data.
      this._showButtonsAfterTimer = 0f;
    }
    #endregion
    #region "Protected base overrides"
    protected override void OnShowMe(){
      gameObjectOfMe.SetActive(true);

      Utils.ShowAnimatedDialogStyle(this,0.3f,this.GetComponent<CanvasGroup>(),WrapperCtn);

      _isShown = true;
    }
    protected override void OnHideMe(){
      // The GameObject is deactivated only after the 0.1s fade ends. _isShown drops immediately.
      Utils.HideAnimatedDialogStyle(this,0.1f,this.GetComponent<CanvasGroup>(),()=>{
        gameObjectOfMe.SetActive(false);
      });

      _isShown = false;
    }
    #endregion
}
