/*
 * Drives a bug-report dialog with a main form, a support-request form and a loading or message
 * panel. Callers set the three public Show flags, and Update applies them to the containers each
 * frame. The result and error methods write into the loading label, show that panel, and schedule
 * a reset that hides it and restores the loading text. OnShowMe clears the inputs and returns to
 * the main form. OnShowMe and OnHideMe push to and pop from the back-button stack through
 * delegates that InitDelegates must supply first.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;


public class UiRefsBugReportCtn : UiRefs {
  
  /// <summary>
  /// Error codes that ShowError compares against; the last two share one localized message.
  /// </summary>
  protected const string ERROR_INVALID_EMAIL = "invalidEmail";
  protected const string ERROR_INVALID_DETAILS = "invalidDetails";
  protected const string ERROR_NO_FIX_AVAIALBLE = "noFixAvailable";
  protected const string ERROR_INVALID_SUPPORT_REQUEST_ID = "invalidSupportRequestId";
  
  [SerializeField]
  protected GameObject MainCtn;
  [SerializeField]
  protected Button MainBackBtn;
  [SerializeField]
  protected GameObject SupportRequestCtn;
  [SerializeField]
  protected Button SupportRequestBackBtn;
  [SerializeField]
  protected InputField EmailInput;
  [SerializeField]
  protected InputField DescriptionInput;
  [SerializeField]
  protected GameObject LoadingCtn;
  [SerializeField]
  protected TextMeshProUGUI LoadingTextLbl;
  [SerializeField]
  protected InputField RequestIdInput;

  [NonSerialized]
  public bool ShowMain = true;
  [NonSerialized]
  public bool ShowLoading = false;
  [NonSerialized]
  public bool ShowSupportRequest = false;



  public void Update()
  {
    MainCtn.SetActive(ShowMain);
    LoadingCtn.SetActive(ShowLoading);
    SupportRequestCtn.SetActive(ShowSupportRequest);
  }
  
  #region delegates
  
  protected Main.OnPushToBackButtonStack onPushToBackButtonStack;
  protected Main.OnPopFromBackButtonStack onPopFromBackButtonStack;

  /// <summary>
  /// Must run before OnShowMe or OnHideMe, which call these delegates without null checks.
  /// </summary>
  public void InitDelegates(Main.OnPushToBackButtonStack onPushToBackButtonStack, Main.OnPopFromBackButtonStack onPopFromBackButtonStack)
  {
    this.onPushToBackButtonStack = onPushToBackButtonStack;
    this.onPopFromBackButtonStack = onPopFromBackButtonStack;
  }
  
  #endregion



  public string GetSupportRequestId () {
    // Returns the text with every "sb9" removed, or an empty string if it has none: "sb9123" gives
    // "123" and "123" gives "". ShowSendRequestSuccess adds the same prefix to the ids it shows.
    if(RequestIdInput.text.Contains("sb9"))
    {
      return RequestIdInput.text.Replace("sb9", string.Empty);
    }
    return string.Empty;
  }

  public string GetEmail () {
    return EmailInput.text;
  }
  
  public string GetDescription () {
    return DescriptionInput.text;
  }



  /// <summary>
  /// Sets only the label text; whether the panel shows depends on ShowLoading.
  /// </summary>
  public void ShowLoadingMessage () {
    LoadingTextLbl.text = Utils.Localize("loading");
  }

  public void ShowSendRequestSuccess (string requestId) {
    ShowLoading = true;
    // The localized text serves as a format string that receives the prefixed id; the reset goes
    // through Utils.ExecuteDelayed with 5.0 and the tag shared by the other result messages.
    LoadingTextLbl.text = string.Format(Utils.Localize("bugReportSupportSuccessText"), "sb9" + requestId);
    Utils.ExecuteDelayed(this, () => {
      ShowLoading = false;
      ShowLoadingMessage();
    }, 5.0f, "bugreport-result");
  }

  public void ShowCheckRequestSuccess () {
    ShowLoading = true;
    LoadingTextLbl.text = Utils.Localize("bugReportFixDownloadSuccessText");
    Utils.ExecuteDelayed(this, () => {
      ShowLoading = false;
      ShowLoadingMessage();
    }, 4.0f, "bugreport-result");
  }

  public void ShowError(string error) {
    string errorMsg = "Unknown error:\n" + error;
    
    switch (error) {
      case ERROR_INVALID_EMAIL:
        errorMsg = Utils.Localize("bugReportSupportErrorEmail");
        break;
      case ERROR_INVALID_DETAILS:
        errorMsg = Utils.Localize("bugReportSupportErrorText");
        break;
      case ERROR_NO_FIX_AVAIALBLE:
      case ERROR_INVALID_SUPPORT_REQUEST_ID:
        errorMsg = Utils.Localize("bugReportNoFixAvailable");
        break;
      default:
        // Codes not listed are shown raw after "Error: ".
        errorMsg = "Error: " + error;
        break;
    }
    LoadingTextLbl.text = errorMsg;

    ShowLoading = true;
    Utils.ExecuteDelayed(this, () => {
      ShowLoading = false;
      ShowLoadingMessage();
    }, 4.0f, "bugreport-result");
  }
  
  protected override void OnShowMe()
  {
    // _isShown keeps repeated shows from pushing the back button twice, and OnHideMe pops only
    // while shown, so pushes and pops stay paired.
    if(!_isShown) {
      onPushToBackButtonStack(MainBackBtn.name);
    }
    // These flags reach the containers on the next Update.
    ShowMain = true;
    ShowLoading = false;
    ShowSupportRequest = false;
        
    EmailInput.text = string.Empty;
    DescriptionInput.text = string.Empty;
    RequestIdInput.text = string.Empty;


    Utils.ShowAnimatedDialogStyle(this, 0.3f, GetComponent<CanvasGroup>());


    gameObjectOfMe.SetActive(true);
    _isShown = true;
  }
  
  protected override void OnHideMe()
  {
    if(_isShown) {
      onPopFromBackButtonStack();
    }

    Utils.HideAnimatedDialogStyle(this, 0.2f, GetComponent<CanvasGroup>(), () => {
      // Deactivation waits for the hide animation's callback, while _isShown becomes false at
      // once.
      gameObjectOfMe.SetActive(false);
    });
    _isShown = false;
  }
}
