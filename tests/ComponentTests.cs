using System.Collections.Generic;
using System.Reflection;
using Extensions;
using Reign;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ComponentTests
{
    /// <summary>
    /// Target for intTo in the tween test, which names the Coins property by string, so the
    /// property must keep that name and stay public.
    /// </summary>
    public class Counter : MonoBehaviour
    {
        public int Coins { get; set; }
    }

    // The store's answers the stand-in never gives: a failed init and failed product info.
    public class FlakyStorePurchasing : Purchasing
    {
        public void StoreFailsInit() { onInAppPurchaseCreated(false); }
        public void StoreFailsProductInfo() { onProductInfosReceived(null, false); }
    }

    // A panel under a canvas, its serialized references filled as its prefab holds them.
    static T Panel<T>(bool shown = false) where T : UiRefs
    {
        var canvas = new GameObject("Canvas", typeof(RectTransform));
        canvas.AddComponent<Canvas>();
        var go = new GameObject(typeof(T).Name, typeof(RectTransform));
        go.SetActive(false);
        go.transform.SetParent(canvas.transform, false);
        go.AddComponent<CanvasGroup>();
        T panel = go.AddComponent<T>();
        LevelScene.Fill(panel, go.transform, true);
        go.SetActive(shown);
        return panel;
    }

    static GameObject Ui(string name, Transform parent)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Transform.Find gives null for a path that is not there, so a wrong name ends in a
    /// NullReferenceException here rather than a failed assertion.
    /// </summary>
    static T Part<T>(UiRefs panel, string name) where T : Component => panel.transform.Find(name).GetComponent<T>();

    static string Text(UiRefs panel, string name) => Part<TextMeshProUGUI>(panel, name).text;

    static bool Active(UiRefs panel, string name) => panel.transform.Find(name).gameObject.activeSelf;

    /// <summary>
    /// GetField with these flags sees only non-public instance fields visible on the runtime type,
    /// not private ones declared on a base class. A misspelt name gives null and the SetValue call
    /// throws NullReferenceException.
    /// </summary>
    static void Serialized(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);

    [Fact]
    public void BugReport_ShowsTheRequestIdThenResetsToLoading()
    {
        Host.Reset();
        var scene = new LevelScene();
        Host.Frame();
        var bug = scene.BugReport;
        bug.isShown = true;
        // The panel keeps only what follows the sb9 prefix: sb9123 gives 123. The other bug-report
        // test shows that an id without the prefix gives an empty string.
        Part<InputField>(bug, "RequestIdInput").text = "sb9123";
        Assert.Equal("123", bug.GetSupportRequestId());
        // The success text puts the prefix back, so 77 shows as sb977. It is still up 245 frames
        // later and is gone by 255, with the default Loading... text restored.
        bug.ShowSendRequestSuccess("77");
        Host.Frames(245);
        Assert.True(Active(bug, "LoadingCtn"));
        Assert.Equal("Your request was sent. Request id: sb977", Text(bug, "LoadingTextLbl"));
        Host.Frames(10);
        Assert.False(Active(bug, "LoadingCtn"));
        Assert.Equal("Loading...", Text(bug, "LoadingTextLbl"));
    }

    [Fact]
    public void BugReport_ErrorTextsByCodeResetAfterFourSeconds()
    {
        Host.Reset();
        var bug = Panel<UiRefsBugReportCtn>(true);
        // Known error codes map to their own messages; the unknown code timeout is shown as Error:
        // followed by the code.
        bug.ShowError("invalidEmail");
        Assert.Equal("Please enter a valid e-mail address.", Text(bug, "LoadingTextLbl"));
        bug.ShowError("invalidSupportRequestId");
        Assert.Equal("No fix is available for this request id.", Text(bug, "LoadingTextLbl"));
        bug.ShowError("timeout");
        // The reset is timed from the last ShowError: the text is still up at 195 frames and reset
        // by 205.
        Host.Frames(195);
        Assert.True(Active(bug, "LoadingCtn"));
        Assert.Equal("Error: timeout", Text(bug, "LoadingTextLbl"));
        Host.Frames(10);
        Assert.False(Active(bug, "LoadingCtn"));
        Assert.Equal("Loading...", Text(bug, "LoadingTextLbl"));
        Part<InputField>(bug, "RequestIdInput").text = "123";
        Assert.Equal("", bug.GetSupportRequestId());
    }

    [Fact]
    public void Voucher_StatusTextClearsAfterFourSeconds()
    {
        Host.Reset();
        var scene = new LevelScene();
        Host.Frame();
        var voucher = scene.Voucher;
        voucher.isShown = true;
        Host.Frames(20);
        // Spaces around the entered code are trimmed before it is returned.
        Part<InputField>(voucher, "VoucherInput").text = " SUMMER21 ";
        Assert.Equal("SUMMER21", voucher.GetVoucherCode());
        voucher.SetState("success");
        Host.Frames(195);
        Assert.Equal("Voucher redeemed!", Text(voucher, "StatusTextLbl"));
        Host.Frames(10);
        Assert.Equal("", Text(voucher, "StatusTextLbl"));
    }

    [Fact]
    public void Voucher_ErrorTextsAndANewStateRestartsTheClear()
    {
        Host.Reset();
        var voucher = Panel<UiRefsVoucherCtn>(true);
        // Known state codes map to fixed messages; an unknown one such as serverDown shows as
        // Error: plus the code.
        voucher.SetState("invalidMessageId");
        Assert.Equal("This voucher code is invalid.", Text(voucher, "StatusTextLbl"));
        voucher.SetState("messageAlreadyConsumed");
        Assert.Equal("This voucher has already been used.", Text(voucher, "StatusTextLbl"));
        // A new state restarts the clear. loading is set at frame 0 and serverDown at 150. Without
        // a restart the text would clear near 200, but it is still there at 300 and gone by 355,
        // about 200 frames after serverDown.
        voucher.SetState("loading");
        Host.Frames(150);
        voucher.SetState("serverDown");
        Host.Frames(150);
        Assert.Equal("Error: serverDown", Text(voucher, "StatusTextLbl"));
        Host.Frames(55);
        Assert.Equal("", Text(voucher, "StatusTextLbl"));
    }

    [Fact]
    public void Overlays_ShortMessageShowsThenHidesItself()
    {
        Host.Reset();
        var message = Panel<UiRefsShortMessageOverlay>();
        // The second argument decides whether BgBCtn is shown: true here, false for the next
        // message.
        message.ShowMessage("No connection", true, 1f);
        Host.Frames(55);
        Assert.True(Active(message, "BgBCtn"));
        // A new message while one is up takes over at once, and ContentCtn's local y is 0 right
        // after the call.
        message.ShowMessage("Saved", false, 1f);
        Assert.Equal(0f, message.transform.Find("ContentCtn").localPosition.y);
        Host.Frames(41);
        Assert.True(message.transform.gameObject.activeSelf);
        Assert.Equal("Saved", Text(message, "TextLbl"));
        Assert.False(Active(message, "BgBCtn"));
        // 71 frames after the second message the overlay has hidden itself and deactivated its
        // object.
        Host.Frames(30);
        Assert.False(message.isShown);
        Assert.False(message.transform.gameObject.activeSelf);
    }

    [Fact]
    public void Overlays_ShowWhatTheirCallersSet()
    {
        Host.Reset();
        // These platform values are set before the panels are made. The controls assertions expect
        // the tilt containers of a mobile device with an accelerometer.
        Application.isMobilePlatform = true;
        SystemInfo.supportsAccelerometer = true;
        Screen.width = 1024;
        Screen.height = 768;
        var controls = Panel<UiRefsControlsCtn>();
        // Do-nothing callbacks are enough, since the test only checks which parts are shown.
        controls.InitDelegates(name => { }, () => { });
        controls.ControlScheme = ControlScheme.TiltToRotate;
        controls.isShown = true;
        var extra = Panel<UiRefsExtraMenu>(true);
        extra.ShowMain = false;
        extra.ShowCredits = true;
        var hand = Panel<UiRefsHandposture>(true);
        var watch = Panel<UiRefsWatch>(true);
        // Time 30 is asserted as 0:30.00 in TimeLbl, and the pause overlay replaces the pause
        // button.
        watch.Time = 30;
        watch.TimeTotal = 90;
        watch.ShowPauseOverlay = true;
        Host.Frames(2);
        Assert.True(Active(controls, "TouchTiltCtn"));
        Assert.False(Active(controls, "TouchCtn") || Active(controls, "KeyboardCtn"));
        Assert.True(Active(controls, "SwitchToTiltBtnCtn"));
        Assert.False(Active(extra, "MainCtn"));
        Assert.True(extra.UiRefsExtraMenuCredits.isShown);
        Assert.False(extra.UiRefsExtraMenuControls.isShown);
        Assert.True(Active(hand, "HandpostureSquare") && Active(hand, "ContentCtn"));
        Assert.False(Active(hand, "Handposture") || Active(hand, "ContentKeyboardCtn"));
        Assert.Equal("0:30.00", Text(watch, "TimeLbl"));
        Assert.True(Active(watch, "PauseOverlay"));
        Assert.False(Active(watch, "WatchPauseBtnCtn"));
    }

    [Fact]
    public void Overlays_SharePictureLoadingTransitionAndPurchaseOverlay()
    {
        Host.Reset();
        var share = Panel<UiRefsFacebookShareOverlay>();
        // Slot 0 of each array is null and slot 1 holds the expected sprite, so the Same
        // assertions prove slot 1 was picked. For bike 3 at 15 star levels it is the bike picture;
        // at 20 star levels it is the stars picture.
        Sprite[] bikes = { null, LevelScene.NewSprite("Bike3") }, stars = { null, LevelScene.NewSprite("Stars20") };
        Serialized(share, "StoryBikeImages", bikes);
        Serialized(share, "StoryStarsImages", stars);
        share.InitDelegates(name => { }, () => { });
        share.StoryBikeNr = 3;
        share.StoryStarLevels = 15;
        share.isShown = true;
        Assert.Same(bikes[1], Part<Image>(share, "StoryImage").sprite);
        share.isShown = false;
        Host.Frames(15);
        share.StoryStarLevels = 20;
        share.isShown = true;
        Assert.Same(stars[1], Part<Image>(share, "StoryImage").sprite);

        var loading = Panel<UiRefsLoading>();
        GameObject bike = loading.transform.Find("Bike").gameObject;
        // Adding a RectTransform swaps the child's Transform for one, which the cast of
        // content.transform below depends on.
        bike.AddComponent<RectTransform>();
        GameObject content = loading.transform.Find("ContentCtn").gameObject;
        content.AddComponent<RectTransform>();
        loading.isShown = true;
        Host.Frame();
        // ShowTransition is set before hiding, so hiding runs the transition. After 60 frames Bike
        // is off, the overlay is on and its particles play. 55 frames later ContentCtn sits at x
        // -4000 to one decimal, and both the flag and the panel are off.
        loading.ShowTransition = true;
        loading.isShown = false;
        Host.Frames(60);
        Assert.False(bike.activeSelf);
        Assert.True(Active(loading, "TransitionOverlayCtn") && Part<ParticleSystem>(loading, "Particles").isPlaying);
        Host.Frames(55);
        Assert.Equal(-4000f, ((RectTransform)content.transform).anchoredPosition.x, 1);
        Assert.False(loading.ShowTransition || loading.transform.gameObject.activeSelf);

        var purchase = Panel<UiRefsPurchaseOverlay>();
        purchase.isShown = true;
        purchase.SetText("Buying 500 coins");
        Host.Frames(20);
        Assert.Equal("Buying 500 coins", Text(purchase, "TextLbl"));
        // Hiding restores the default text: 12 frames later the label reads Purchase in
        // progress... and the object is inactive.
        purchase.isShown = false;
        Host.Frames(12);
        Assert.Equal("Purchase in progress...", Text(purchase, "TextLbl"));
        Assert.False(purchase.transform.gameObject.activeSelf);
    }

    [Fact]
    public void Purchasing_ReportsPricesUnpaidFailurePaidPurchaseAndRestore()
    {
        Host.Reset();
        var shop = new GameObject("Purchasing").AddComponent<Purchasing>();
        var prices = new Dictionary<string, string>();
        var results = new List<string>();
        shop.OnProductInfo = (sku, price) => prices[sku] = price;
        shop.OnConsume = sku => results.Add("consumed " + sku);
        shop.OnPurchaseFailed = (sku, info) => results.Add("failed " + sku + " " + info);
        shop.OnRestore = sku => results.Add("restored " + sku);
        // The first argument is the number of items Init waits for, as the next test shows, so
        // both items are added before Init.
        shop.Configure(2, true, "key", "secret");
        shop.AddItem("coins_small", 0.99f);
        shop.AddItem("premium", 2.49f, false);
        shop.Init();
        // Init reports each price as a dollar sign and two decimals.
        Assert.Equal("$0.99", prices["coins_small"]);
        Assert.Equal("$2.49", prices["premium"]);
        // coins_small is bought unpaid and reported as failed with info buy. premium is first
        // marked paid on the store and is then consumed. Restore adds nothing to results in this
        // test, so OnRestore does not fire for these items.
        shop.Buy("coins_small");
        InAppPurchaseManager.MainInAppAPI.TestMarkPaid("premium");
        shop.Buy("premium");
        shop.Restore();
        Assert.Equal(new[] { "failed coins_small buy", "consumed premium" }, results);
    }

    [Fact]
    public void Purchasing_NeedsItsConfiguredCountAndRetriesInitOnceAndInfoTwice()
    {
        Host.Reset();
        InAppPurchaseManager.MainInAppAPI = null;
        var shop = new GameObject("Purchasing").AddComponent<FlakyStorePurchasing>();
        int infos = 0;
        shop.OnProductInfo = (sku, price) => infos++;
        // Init before Configure, and Init with one of the two configured items, both leave
        // MainInAppAPI unset.
        shop.Init();
        shop.Configure(2, false, "", "");
        shop.AddItem("a", 1f);
        shop.Init();
        Assert.Null(InAppPurchaseManager.MainInAppAPI);
        shop.AddItem("b", 2f);
        shop.Init();
        // With both items added, Init reports one price per item: 2.
        Assert.Equal(2, infos);
        // A failed store init is retried: no new infos at 195 frames, and both items reported
        // again by 205, making 4.
        shop.StoreFailsInit();
        Host.Frames(195);
        Assert.Equal(2, infos);
        Host.Frames(10);
        Assert.Equal(4, infos);
        // After a second init failure and an info failure, two more infos arrive within 155
        // frames, making 6. A further info failure adds none in 250 frames.
        shop.StoreFailsInit();
        shop.StoreFailsProductInfo();
        Host.Frames(155);
        Assert.Equal(6, infos);
        shop.StoreFailsProductInfo();
        Host.Frames(250);
        Assert.Equal(6, infos);
    }

    [Fact]
    public void Caches_KeepOneHighscoreFromARecordingAndOneRecordingPerLevel()
    {
        Host.Reset();
        var cache = ScriptableObject.CreateInstance<PlayerDataInitialDataCache>();
        // Entries for the same level replace each other. The second 1-1 entry overwrites the
        // first, leaving two entries, for 1-1 and 1-2.
        cache.AddGlobalHighscoreDataFromRecording("Driver", new PlayerData.Recording { id = "1-1", time = 10f });
        cache.GlobalHighscores[0].publicUniqueId = "server-id";
        cache.AddGlobalHighscoreDataFromRecording("Ann", new PlayerData.Recording { id = "1-1", bikeNr = 3, playerName = "A", time = 12.3456f });
        cache.AddGlobalHighscoreDataFromRecording("Driver", new PlayerData.Recording { id = "1-2", time = 5f });
        Assert.Equal(2, cache.GlobalHighscores.Count);
        var highscore = cache.GetGlobalHighscoreForLevel("1-1");
        // The time is kept in thousandths, rounded: 12.3456 s gives 12346. The bike number becomes
        // a string, and the publicUniqueId set on the replaced entry is not carried over.
        Assert.Equal((12346, "3", "Ann", "A", ""), (highscore.time, highscore.bike, highscore.drivername, highscore.highscorename, highscore.publicUniqueId));
        Assert.Null(cache.GetGlobalHighscoreForLevel("2-1"));
        var recordings = ScriptableObject.CreateInstance<PlayerDataRecordings>();
        recordings.Init();
        var older = new PlayerData.RecordingSteps { id = "1-1" };
        var other = new PlayerData.RecordingSteps { id = "1-2" };
        var newer = new PlayerData.RecordingSteps { id = "1-1" };
        recordings.AddRecordingsObject(older);
        recordings.AddRecordingsObject(other);
        recordings.AddRecordingsObject(newer);
        // Adding steps with an existing id drops the older object and appends the new one, so
        // newer ends up after other.
        Assert.Equal(new[] { other, newer }, recordings.recordingStepsObjects);
        recordings.RemoveRecordingsObject("1-2");
        Assert.Equal(new[] { newer }, recordings.recordingStepsObjects);
    }

    [Fact]
    public void Extensions_TweensReachTheirTargetsOverFrames()
    {
        Host.Reset();
        var canvas = new GameObject("Canvas", typeof(RectTransform)).transform;
        var image = Ui("Image", canvas).AddComponent<Image>();
        image.color = new Color(1f, 0.5f, 0f, 1f);
        // The second argument is the target: once the tween ends, alpha is 0.2 and the other
        // channels are unchanged.
        image.alphaTo(0.5f, 0.2f);
        var faded = Ui("Faded", canvas).AddComponent<Image>();
        faded.color = new Color(1f, 0.5f, 0f, 1f);
        // With true the target is relative: -0.25 added to alpha 1 ends at 0.75.
        faded.alphaTo(0.5f, -0.25f, true);
        image.fillAmountTo(0.5f, 0.25f);
        RectTransform rect = image.rectTransform;
        rect.anchoredPosition = new Vector2(10, 20);
        // Only x moves, from 10 to 100; y stays 20.
        rect.anchoredPositionXTo(0.5f, 100);
        RectTransform relative = Ui("Relative", canvas).GetComponent<RectTransform>();
        relative.anchoredPosition = new Vector2(3, 4);
        // Relative again: y 4 minus 50 ends at -46.
        relative.anchoredPositionYTo(0.5f, -50, true);
        rect.anchorsTo(0.5f, new Rect(0, 0, 1, 1));
        var counter = Ui("Counter", canvas).AddComponent<Counter>();
        counter.intTo("Coins", 0.5f, 40);
        GameObject ball = Ui("Ball", canvas);
        // bounce and pulsate return to their start. After 12 frames the ball is above 5 and the
        // star's scale above 1.5; after 32 frames y is 0 and the scale is 1.
        ball.bounce(0.25f, new Vector3(0, 10, 0));
        GameObject star = Ui("Star", canvas);
        star.pulsate(0.25f, 2f);
        Host.Frames(12);
        Assert.True(ball.transform.localPosition.y > 5 && star.transform.localScale.x > 1.5f);
        Host.Frames(20);
        Assert.Equal(0.2f, image.color.a, 3);
        Assert.Equal(0.5f, image.color.g, 3);
        Assert.Equal(new Color(1f, 0.5f, 0f, 0.75f), faded.color);
        Assert.Equal(0.25f, image.fillAmount, 3);
        Assert.Equal((100f, 20f), (rect.anchoredPosition.x, rect.anchoredPosition.y));
        Assert.Equal((3f, -46f), (relative.anchoredPosition.x, relative.anchoredPosition.y));
        Assert.Equal((0f, 1f), (rect.anchorMin.x, rect.anchorMax.y));
        Assert.Equal(40, counter.Coins);
        Assert.Equal(0f, ball.transform.localPosition.y, 3);
        Assert.Equal(1f, star.transform.localScale.x, 3);
    }

    [Fact]
    public void Extensions_AnchorOffsetAndColourHelpers()
    {
        Host.Reset();
        var parent = new GameObject("Parent", typeof(RectTransform));
        // The parent's 200 by 100 size is what the anchor conversions below divide by.
        parent.GetRectTransform().sizeDelta = new Vector2(200, 100);
        GameObject child = Ui("Child", parent.transform);
        RectTransform rect = child.GetRectTransform();
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        // Only x changes here: the scale becomes (2, 1, 1).
        rect.SetLocalScale(2f);
        Assert.Equal(new Vector3(2f, 1f, 1f), rect.localScale);
        // The arguments map in reverse order: the fourth and third give offsetMin (50, 30), and
        // the second and first give offsetMax (-20, -10).
        rect.SetOffset(-10, -20, 30, 50);
        Assert.Equal((50f, 30f, -20f, -10f), (rect.offsetMin.x, rect.offsetMin.y, rect.offsetMax.x, rect.offsetMax.y));
        // Offsets become anchors relative to the parent size, and the offsets are zeroed.
        // anchorMin.x is 50 / 200 = 0.25 and anchorMax.x is 1 - 20 / 200 = 0.9.
        child.AnchorsToCorners();
        Assert.Equal(0.25f, rect.anchorMin.x, 4);
        Assert.Equal(0.9f, rect.anchorMax.x, 4);
        Assert.Equal(Vector2.zero, rect.offsetMin);
        // The anchor box keeps its width of 0.9 - 0.25 = 0.65 and centres on 0.5, so anchorMin.x =
        // 0.5 - 0.65 / 2 = 0.175.
        rect.SetAnchorBasedPos(new Vector2(0.5f, 0.5f));
        Assert.Equal(0.175f, rect.anchorMin.x, 4);
        Assert.Equal(0.65f, rect.GetAnchorBasedWidth(), 4);
        Image image = child.AddComponent<Image>();
        image.color = new Color(0.2f, 0.4f, 0.6f, 1f);
        // SetAlpha and SetRed each change one channel and keep the others.
        image.SetAlpha(0.5f);
        image.SetRed(1f);
        Assert.Equal(new Color(1f, 0.4f, 0.6f, 0.5f), image.color);
    }

    [Fact]
    public void SmallParts_LevelHelperGoesKeptObjectsStayImaginaryTakesRaycasts()
    {
        Host.Reset();
        var helper = new GameObject("LevelHelper");
        // Adding LevelHelper destroys its GameObject with no frame in between. The engine-style ==
        // then reports the destroyed object equal to null.
        helper.AddComponent<LevelHelper>();
        Assert.True(helper == null);
        var music = new GameObject("Music");
        // DontDestroyOnLoad on the child Track keeps its root Music alive through UnloadScene.
        // Level has no such component and is destroyed.
        Ui("Track", music.transform).AddComponent<Norrarix.Helpers.DontDestroyOnLoad>();
        var level = new GameObject("Level");
        Host.UnloadScene();
        Assert.False(music == null);
        Assert.True(level == null);

        var events = new GameObject("EventSystem").AddComponent<EventSystem>();
        var canvas = new GameObject("Canvas", typeof(RectTransform));
        canvas.AddComponent<Canvas>();
        GameObject text = Ui("Text", canvas.transform);
        text.AddComponent<TextMeshProUGUI>();
        GameObject field = Ui("InputOverlay", canvas.transform);
        // The Imaginary overlay is added after the text yet comes first in the hits, so the later
        // sibling is reported first.
        field.AddComponent<Imaginary>();
        var hits = new List<RaycastResult>();
        // Both calls reuse the hits list, so the empty result of the second call depends on
        // RaycastAll clearing the list first.
        events.RaycastAll(new PointerEventData(events) { position = new Vector2(10, 10) }, hits);
        Assert.Equal(new[] { field, text }, hits.ConvertAll(hit => hit.gameObject));
        events.RaycastAll(new PointerEventData(events) { position = new Vector2(300, 10) }, hits);
        Assert.Empty(hits);
    }
}
