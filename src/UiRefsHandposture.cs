/*
 * Shows a hand-posture instruction dialog. At start it picks the square-screen image or the
 * regular image, and it picks keyboard or non-keyboard content. Showing the dialog pushes its OK
 * button onto the shared back-button stack, and hiding it pops that entry, so InitDelegates must
 * run before the first show or hide.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiRefsHandposture : UiRefs
{
    [SerializeField] protected Image Handposture;
    [SerializeField] protected Image HandpostureSquare;
    [SerializeField] protected Image HandpostureWindows;
    [SerializeField] protected GameObject ContentCtn;
    [SerializeField] protected GameObject ContentKeyboardCtn;
    [SerializeField] protected GameObject OkBtn;
    [SerializeField] protected GameObject[] KeyboardHints;

    protected Main.OnPushToBackButtonStack onPushToBackButtonStack;
    protected Main.OnPopFromBackButtonStack onPopFromBackButtonStack;

    /// <summary>
    /// Stores the back-button stack callbacks, which OnShowMe and OnHideMe call without checking
    /// them for null.
    /// </summary>
    public void InitDelegates(Main.OnPushToBackButtonStack onPushToBackButtonStack, Main.OnPopFromBackButtonStack onPopFromBackButtonStack)
    {
        this.onPushToBackButtonStack = onPushToBackButtonStack;
        this.onPopFromBackButtonStack = onPopFromBackButtonStack;
    }


    public void Start()
    {
        bool square = true;
        HandpostureSquare.gameObject.SetActive(Utils.isSquareScreen() == square);
        Handposture.gameObject.SetActive(!Utils.isSquareScreen());
        HandpostureWindows.gameObject.SetActive(false);

        bool windowsOnly = false;

        // When a keyboard is detected, the keyboard variant replaces the regular content and its
        // hint objects are turned on; otherwise the regular content shows and the hints stay off.
        if (Utils.isKeyboardConnected() && !windowsOnly)
        {
            ContentKeyboardCtn.SetActive(true);
            ContentCtn.SetActive(false);
            Utils.SetActive(KeyboardHints, Utils.isKeyboardConnected());
        }
        else
        {
            ContentKeyboardCtn.SetActive(false);
            ContentCtn.SetActive(true);
            Utils.SetActive(KeyboardHints, false);
        }
    }



    protected override void OnShowMe()
    {
        // Only the hidden-to-shown change pushes, so calling show again leaves a single stack
        // entry for the OK button.
        if (!_isShown)
        {
            onPushToBackButtonStack(OkBtn.name);
        }

        Utils.ShowAnimatedDialogStyle(this, 0.3f, GetComponent<CanvasGroup>(), gameObjectOfMe, -100);
        gameObjectOfMe.SetActive(true);
        _isShown = true;
    }

    protected override void OnHideMe()
    {
        if (_isShown)
        {
            onPopFromBackButtonStack();
        }

        Utils.HideAnimatedDialogStyle(this, 0.2f, GetComponent<CanvasGroup>(), () => { gameObjectOfMe.SetActive(false); });
        _isShown = false;
    }
}
