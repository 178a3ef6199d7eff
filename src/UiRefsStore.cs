/*
 * A store screen that switches between a main view and three sub-stores: gas, bikes and coins. The
 * four Show* properties act as a selector, where setting one true clears the others and the
 * back-button flags. Update pushes the current selection into MainCtn and the sub-panels on each
 * frame, and also refreshes the coin label, the rewarded-video button and the Facebook prompt.
 * InitDelegates must run before the first show or hide, because both call the back-button
 * delegates it stores.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class UiRefsStore : UiRefs {

    [SerializeField] public GameObject MainCtn;
    [SerializeField] protected GameObject CoinsCtn;
    [SerializeField] protected TextMeshProUGUI CoinsLbl;
    public UiRefsStoreGas UiRefsStoreGas;
    public UiRefsStoreBikes UiRefsStoreBikes;
    public UiRefsStoreCoins UiRefsStoreCoins;
    [SerializeField] protected GameObject RewardedVideoBtnCtn;
    [SerializeField] protected GameObject BackBtn;
    [SerializeField] protected GameObject FacewbookWrapper;
    /// <summary>
    /// Supplied by InitDelegates: push receives the back button's name on show, and pop runs on
    /// hide.
    /// </summary>
    protected Main.OnPushToBackButtonStack onPushToBackButtonStack = null;
    protected Main.OnPopFromBackButtonStack onPopFromBackButtonStack = null;

    [NonSerialized] public int? Coins = null;
    protected bool _showMain = true;
    protected bool _showGasStore = false;
    protected bool _showBikeStore = false;
    protected bool _showCoinStore = false;
    [NonSerialized] public bool CloseOnBackBtnPress = false;
    [NonSerialized] public bool ShowBikesOnBackBtnPress = false;
    [NonSerialized] public bool ShowGasOnBackBtnPress = false;
    [NonSerialized] public bool ShowRewardedVideoAds = false;
    public OnStoreShownDeleagte OnStoreShown;
    public delegate void OnStoreShownDeleagte();

    /// <summary>
    /// Setting this true clears the three sub-stores and CloseOnBackBtnPress but leaves
    /// ShowBikesOnBackBtnPress and ShowGasOnBackBtnPress as they were, unlike the other three
    /// setters. Setting any of these properties false changes only its own flag, so all four views
    /// can end up hidden.
    /// </summary>
    public bool ShowMain {
        get {
            return _showMain;
        }
        set {
            _showMain = value;
            if(value) {
                _showGasStore = false;
                _showBikeStore = false;
                _showCoinStore = false;
                CloseOnBackBtnPress = false;
            }
        }
    }
    public bool ShowGasStore {
        get {
            return _showGasStore;
        }
        set {
            _showGasStore = value;
            if(value) {
                _showMain = false;
                _showBikeStore = false;
                _showCoinStore = false;
                CloseOnBackBtnPress = false;
                ShowBikesOnBackBtnPress = false;
                ShowGasOnBackBtnPress = false;
            }
        }
    }
    public bool ShowBikeStore {
        get {
            return _showBikeStore;
        }
        set {
            _showBikeStore = value;
            if(value) {
                _showMain = false;
                _showGasStore = false;
                _showCoinStore = false;
                CloseOnBackBtnPress = false;
                ShowBikesOnBackBtnPress = false;
                ShowGasOnBackBtnPress = false;
            }
        }
    }
    public bool ShowCoinStore {
        get {
            return _showCoinStore;
        }
        set {
            _showCoinStore = value;
            if(value) {
                _showMain = false;
                _showGasStore = false;
                _showBikeStore = false;
                CloseOnBackBtnPress = false;
                ShowBikesOnBackBtnPress = false;
                ShowGasOnBackBtnPress = false;
            }
        }
    }

    public void Update() {
        // Sub-panels are shown through their isShown flags rather than by direct activation, so
        // they run their own show and hide handling.
        MainCtn.SetActive(ShowMain);
        UiRefsStoreGas.isShown = ShowGasStore;
        UiRefsStoreBikes.isShown = ShowBikeStore;
        UiRefsStoreCoins.isShown = ShowCoinStore;
        // While Coins is null, the label keeps its previous text.
        if(Coins != null) {
            CoinsLbl.text = String.Format("{0} {1}", "<sprite=0>", Utils.formatNumber(Coins));
        }
        RewardedVideoBtnCtn.SetActive(ShowRewardedVideoAds);
        // The Facebook row is visible only when login is available and the user is not yet logged
        // in.
        FacewbookWrapper.SetActive(FacebookHelper.IsFacebookLoginAvailable() && !FacebookHelper.IsLoggedIn());
    }

    public void InitDelegates(ScrollViewStoreBikes.OnObjectSnappedDelegate onObjectSnapped, ScrollViewStoreBikes.OnScrollStartDelegate onScrollStart, OnStoreShownDeleagte onStoreShown, Main.OnPushToBackButtonStack onPushToBackButtonStack, Main.OnPopFromBackButtonStack onPopFromBackButtonStack) {
        UiRefsStoreBikes.InitDelegates(onObjectSnapped, onScrollStart);
        OnStoreShown = onStoreShown;
        this.onPushToBackButtonStack = onPushToBackButtonStack;
        this.onPopFromBackButtonStack = onPopFromBackButtonStack;
    }

    protected override void OnShowMe() {
        // Pushing only when not yet shown, and popping only when shown, keeps repeated show or
        // hide calls from unbalancing the back-button stack.
        if(!_isShown) {
            onPushToBackButtonStack(BackBtn.name);
        }
        // Animates in over 0.3 s through the panel's CanvasGroup.
        Utils.ShowAnimatedDialogStyle(this, 0.3f, GetComponent<CanvasGroup>(), null, -100f);
        gameObjectOfMe.SetActive(true);
        _isShown = true;
        // Fires on every show, including a repeated show while already visible.
        if(OnStoreShown != null) OnStoreShown();
    }

    protected override void OnHideMe() {
        if(_isShown) {
            onPopFromBackButtonStack();
        }
        // Deactivation waits for the 0.2 s hide animation to finish, but _isShown is cleared at
        // once, so the panel reads as hidden while it is still fading out.
        Utils.HideAnimatedDialogStyle(this, 0.2f, GetComponent<CanvasGroup>(), delegate() {
            gameObjectOfMe.SetActive(false);
        });
        _isShown = false;
    }

}
