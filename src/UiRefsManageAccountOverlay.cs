/*
 * Runs an account overlay showing the player's name field, session, day and crash counts, and a
 * loading message that can hide itself after a delay. The name field's listener is attached on the
 * first Update; each finished edit is cleaned, cached in nameInputText and passed to the callback
 * from InitDelegates. Showing and hiding push and pop the back button on the shared back-button
 * stack, and hiding also stops any pending auto-hide and closes the loading message.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

public class UiRefsManageAccountOverlay : UiRefs
{
    public delegate void OnNameEditEndDelegate(string name);

    [SerializeField] protected InputField NameInput;
    [SerializeField] protected GameObject LoadingCtn;
    [SerializeField] protected TextMeshProUGUI LoadingLbl;
    [SerializeField] protected TextMeshProUGUI SessionsPlayedLbl;
    [SerializeField] protected TextMeshProUGUI DaysPlayedLbl;
    [SerializeField] protected TextMeshProUGUI CrashesLbl;
    [SerializeField] protected GameObject BackBtn;

    // Cached strings (to show error or success messages)
    [System.NonSerialized] protected string nameInputText;

    // Delegates / Callbacks
    private OnNameEditEndDelegate onNameEditEnd;
    protected Main.OnPushToBackButtonStack onPushToBackButtonStack;
    protected Main.OnPopFromBackButtonStack onPopFromBackButtonStack;

    // Privates
    protected bool _nameInputInitialized = false;
    protected IEnumerator _hideLoadingCoroutine;

    public void InitDelegates(OnNameEditEndDelegate onNameEditEnd, Main.OnPushToBackButtonStack onPushToBackButtonStack, Main.OnPopFromBackButtonStack onPopFromBackButtonStack)
    {
        this.onNameEditEnd = onNameEditEnd;
        this.onPushToBackButtonStack = onPushToBackButtonStack;
        this.onPopFromBackButtonStack = onPopFromBackButtonStack;
    }

    public void Update()
    {
        // Runs once, so the input field gets a single listener however many frames pass.
        if (_nameInputInitialized == false)
        {
            _nameInputInitialized = true;
            NameInput.characterLimit = 127;

            NameInput.onEndEdit.AddListener((string text) =>
            {
                // Removes carriage returns, line feeds and tabs anywhere in the text, then trims
                // the ends, so " ab\n " becomes "ab"; an entry made only of whitespace becomes an
                // empty string.
                text = text.Replace("\r", string.Empty);
                text = text.Replace("\n", string.Empty);
                text = text.Replace("\t", string.Empty);
                text = text.Trim();
                nameInputText = text;

                // Translate event to upper class
                if (onNameEditEnd != null)
                {
                    onNameEditEnd(text);
                }
            });
        }
    }

    /// <summary>
    /// Shows the loding text.
    /// </summary>
    /// <param name="text">Text.</param>
    /// <param name="autoHideDelay">Auto hide delay, in seconds.</param>
    public void ShowLoadingText(string text, float? autoHideDelay = null)
    {
        LoadingCtn.SetActive(true);
        LoadingLbl.text = text;

        // Stop hide-coroutine, if it is running
        if (_hideLoadingCoroutine != null)
        {
            // Stopping the earlier timer first keeps an older delay from hiding this newer message
            // too soon.
            StopCoroutine(_hideLoadingCoroutine);
            _hideLoadingCoroutine = null;
        }

        // Without a delay, the message stays until HideLoadingText or OnHideMe closes it.
        if (autoHideDelay != null)
        {
            _hideLoadingCoroutine = HideLoadingTextCoroutine((float) autoHideDelay);
            StartCoroutine(_hideLoadingCoroutine);
        }
    }

    public void HideLoadingText()
    {
        LoadingCtn.SetActive(false);
    }

    protected IEnumerator HideLoadingTextCoroutine(float delayInSec)
    {
        yield return new WaitForSeconds(delayInSec);
        HideLoadingText();
    }

    public void SetStats(int sessions, int days, int crashes)
    {
        SessionsPlayedLbl.text = sessions.ToString();
        DaysPlayedLbl.text = days.ToString();
        CrashesLbl.text = crashes.ToString();
    }

    /// <summary>
    /// Stores the given name as it is in both the field and the cache, without the cleaning the
    /// edit listener applies.
    /// </summary>
    public void SetName(string name)
    {
        NameInput.text = name;
        nameInputText = name;
    }

    /// <summary>
    /// Returns the last cleaned edit or the last SetName value, and null before either has
    /// happened.
    /// </summary>
    public string GetName()
    {
        return nameInputText;
    }

    protected override void OnShowMe()
    {
        // Only the hidden-to-shown change pushes, so calling show again keeps one back-stack entry
        // for the back button.
        if (_isShown == false)
        {
            onPushToBackButtonStack(BackBtn.name);
        }
        Utils.ShowAnimatedDialogStyle(this, 0.3f, GetComponent<CanvasGroup>(), null, -100);
        gameObjectOfMe.SetActive(true);
        _isShown = true;
    }

    protected override void OnHideMe()
    {
        if (_isShown == true)
        {
            onPopFromBackButtonStack();
        }
        Utils.HideAnimatedDialogStyle(this, 0.2f, GetComponent<CanvasGroup>(), () => { gameObjectOfMe.SetActive(false); });
        _isShown = false;

        // Stop hide-coroutine, if it is running
        if (_hideLoadingCoroutine != null)
        {
            StopCoroutine(_hideLoadingCoroutine);
            _hideLoadingCoroutine = null;
        }
        HideLoadingText(); // Cached LoadingCtn seem to survice when overlay is closed
    }
}
