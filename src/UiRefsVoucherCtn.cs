/*
 * A voucher entry dialog that reads the typed code, shows a localized status message and registers
 * itself on a back-button stack while open. The owner must call InitDelegates before the dialog is
 * shown or hidden, because OnShowMe and OnHideMe invoke those delegates. Each SetState call
 * schedules the status label to be cleared after 4 seconds under the key "voucher-state", and
 * showing the dialog cancels that pending clear and resets the input and label.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiRefsVoucherCtn : UiRefs
{
    [SerializeField] protected GameObject ContentCtn;
    [SerializeField] protected Button BackBtn;
    [SerializeField] protected InputField VoucherInput;
    [SerializeField] protected TMPro.TextMeshProUGUI StatusTextLbl;
    protected Main.OnPushToBackButtonStack onPushToBackButtonStack;
    protected Main.OnPopFromBackButtonStack onPopFromBackButtonStack;

    public UiRefsVoucherCtn()
    {
    }

    public void InitDelegates(Main.OnPushToBackButtonStack onPushToBackButtonStack, Main.OnPopFromBackButtonStack onPopFromBackButtonStack)
    {
        this.onPushToBackButtonStack = onPushToBackButtonStack;
        this.onPopFromBackButtonStack = onPopFromBackButtonStack;
    }

    public void Update()
    {
    }

    public string GetVoucherCode()
    {
        // Surrounding whitespace is stripped, so "  AB12 " yields "AB12".
        return VoucherInput.text.Trim();
    }

    public void SetState(string stateOrError)
    {
        string newStatusText = "Unknown error:\n" + stateOrError;
        // Known keys map to localized texts and an empty string clears the label; any other key is
        // shown raw, e.g. "timeout" becomes "Error: timeout".
        switch (stateOrError)
        {
            case "":
                newStatusText = "";
                break;
            case "loading":
                newStatusText = Utils.Localize("loading");
                break;
            case "invalidMessageId":
                newStatusText = Utils.Localize("voucherInvalid");
                break;
            case "messageAlreadyConsumed":
                newStatusText = Utils.Localize("voucherAlreadyConsumed");
                break;
            case "success":
                newStatusText = Utils.Localize("voucherSuccess");
                break;
            default:
                newStatusText = "Error: " + stateOrError;
                break;
        }
        StatusTextLbl.text = newStatusText;

        // Passing the same key on each call lets OnShowMe cancel this clear through
        // Utils.CancelDelayedExecution.
        Utils.ExecuteDelayed(this, delegate {
            StatusTextLbl.text = "";
        }, 4f, "voucher-state", true);
    }

    protected override void OnShowMe()
    {
        // Pushing only on a hidden-to-shown change keeps the back-button stack from getting a
        // duplicate entry.
        if (!_isShown)
            onPushToBackButtonStack(BackBtn.name);

        Utils.CancelDelayedExecution("voucher-state");
        VoucherInput.text = "";
        StatusTextLbl.text = "";
        Utils.ShowAnimatedDialogStyle(this, 0.3f, GetComponent<CanvasGroup>(), null, -100);
        gameObjectOfMe.SetActive(true);
        _isShown = true;
    }

    protected override void OnHideMe()
    {
        if (_isShown)
            onPopFromBackButtonStack();

        Utils.HideAnimatedDialogStyle(this, 0.2f, GetComponent<CanvasGroup>(), delegate
        {
            // The object is deactivated only once the hide animation completes, while _isShown
            // turns false at once.
            gameObjectOfMe.SetActive(false);
        });
        _isShown = false;
    }
}
