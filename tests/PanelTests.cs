/*
 * Builds menu, store, dialog, region, leaderboard and account panels the way a loaded scene holds
 * them, then drives them only through public properties, delegates, simulated keys, simulated
 * LeanTouch fingers and Host frames. Each test starts with Host.Reset and creates an inactive
 * canvas. It fills and configures its panels first, then activates the canvas, so the panels wake
 * with their references already in place. The carousel helpers put items at a fixed spacing on a
 * content rect at a chosen x, so every expected snap position can be worked out by hand from the
 * spacing and the start offset. Assertions read only active flags, label texts, button
 * interactability, alphas, scales and content positions.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Lean;
using SunsetBiker.Server.Data;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Jobs 20-25: panels built as a loaded scene holds them (under an inactive canvas, LevelScene.Fill),
// then run by their callers' public calls and frames.
public class PanelTests
{
    /// <summary>
    /// The canvas starts inactive so that nothing built beneath it wakes before its references are
    /// filled. Sizing it to 1000 by 600 gives its children a fixed frame.
    /// </summary>
    private static Transform NewCanvas()
    {
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(1000, 600);
        canvas.SetActive(false);
        return canvas.transform;
    }

    /// <summary>
    /// Every panel object gets a RectTransform and a CanvasGroup. Parenting with worldPositionStays
    /// false keeps the child's local position and scale at their defaults instead of adjusting them
    /// for the parent.
    /// </summary>
    private static GameObject Ui(string name, Transform parent)
    {
        GameObject go = new GameObject(name, typeof(RectTransform), typeof(CanvasGroup));
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// The component is added and filled in one step, so callers get it ready to use. Because the
    /// parent is usually still inactive, no Awake or OnEnable runs here.
    /// </summary>
    private static T Build<T>(string name, Transform parent) where T : Component
    {
        T component = Ui(name, parent).AddComponent<T>();
        LevelScene.Fill(component, component.transform, true);
        return component;
    }

    /// <summary>
    /// Items are named after their type plus an index, so a three-item call gives names ending 0, 1
    /// and 2. They sit on one row at i times spacing. With the default spacing of zero they all
    /// share the origin, which suits lists whose layout is not under test.
    /// </summary>
    private static T[] Items<T>(Transform parent, int count, float spacing = 0) where T : Component
    {
        T[] items = new T[count];
        for (int i = 0; i < count; i++)
        {
            items[i] = Build<T>(typeof(T).Name + i, parent);
            items[i].transform.localPosition = new Vector3(i * spacing, 0, 0);
        }
        return items;
    }

    // A carousel's content at x in its scroll rect, holding count items spacing apart.
    private static T[] Carousel<T>(ScrollRect scrollRect, float x, int count, float spacing) where T : Component
    {
        // The new content rect replaces the scroll rect's content, and its x is what X later reads
        // to check where the carousel settled.
        scrollRect.content = (RectTransform)Ui("Content", scrollRect.transform).transform;
        scrollRect.content.localPosition = new Vector3(x, 0, 0);
        return Items<T>(scrollRect.content, count, spacing);
    }

    /// <summary>
    /// activeSelf is read rather than activeInHierarchy, so the answer is the object's own flag
    /// even while an ancestor is inactive. With a child name, a missing child makes Find return
    /// null and the call throws.
    /// </summary>
    private static bool On(Component c, string child = null) => (child == null ? c.transform : c.transform.Find(child)).gameObject.activeSelf;

    private static string Text(Component c, string child) => c.transform.Find(child).GetComponent<TextMeshProUGUI>().text;

    private static bool Interactable(Component c, string child) => c.transform.Find(child).GetComponent<Button>().interactable;

    private static float X(ScrollRect scrollRect) => scrollRect.content.localPosition.x;

    /// <summary>
    /// The key is held for exactly one frame, so a handler sees a single press. The fifteen
    /// released frames that follow give the carousel time to move before the caller asserts.
    /// </summary>
    private static void Press(KeyCode key)
    {
        Host.Keys.Add(key);
        Host.Frame();
        Host.Keys.Remove(key);
        Host.Frames(15);
    }

    // The main menu's carousel: tappable items (UI layer) 400 apart, on content at x.
    private static ScrollViewWithButtons Menu(Transform canvas, int count, float x, out UiRefsMainMenuScrollItem[] items)
    {
        // The view reads taps through an event system, so one is created per menu. Each test
        // builds only one menu after Host.Reset.
        new GameObject("EventSystem", typeof(EventSystem));
        GameObject go = Ui("MenuScrollView", canvas);
        ((RectTransform)go.transform).sizeDelta = new Vector2(1000, 300);
        ScrollViewWithButtons view = go.AddComponent<ScrollViewWithButtons>();
        view.canvas = canvas.GetComponent<Canvas>();
        // The mask holds only the bit for the "UI" layer, which is the layer given to every item
        // below, so taps can hit the items.
        view.ButtonMask = 1 << LayerMask.NameToLayer("UI");
        LevelScene.Fill(view, go.transform, true);
        items = Carousel<UiRefsMainMenuScrollItem>(view.scrollRect, x, count, 400);
        foreach (UiRefsMainMenuScrollItem item in items)
        {
            item.transform.gameObject.layer = LayerMask.NameToLayer("UI");
            // An Image and a Button make each item a tappable graphic for the event system.
            item.transform.gameObject.AddComponent<Image>();
            item.transform.gameObject.AddComponent<Button>();
        }
        // Snap targets follow item order, so index n in snapTargets is items[n].
        view.snapTargets = Array.ConvertAll(items, i => (RectTransform)i.transform);
        return view;
    }

    // The store as Main holds it; its bike carousel has three bikes 300 apart, content at -250.
    private static UiRefsStore Store(out UiRefsStoreBikesScrollItem[] bikes)
    {
        Transform canvas = NewCanvas();
        UiRefsStore store = Build<UiRefsStore>("UiRefsStore", canvas);
        // The store stays inactive after the canvas wakes; tests show it by setting isShown.
        store.transform.gameObject.SetActive(false);
        ScrollViewStoreBikes view = store.UiRefsStoreBikes.ScrollViewStoreBikes;
        view.canvas = canvas.GetComponent<Canvas>();
        // The bikes sit at 0, 300 and 600 on content at -250, so on screen they are at -250, 50
        // and 350. Bike 1 is nearest the centre, and a snap moves the content to -300.
        bikes = Carousel<UiRefsStoreBikesScrollItem>(view.scrollRect, -250, 3, 300);
        view.snapTargets = Array.ConvertAll(bikes, b => (RectTransform)b.transform);
        canvas.gameObject.SetActive(true);
        return store;
    }

    [Fact]
    public void Dialog_ShowsYesNoOrOkRow_RevealsDelayedButtons()
    {
        Host.Reset();
        Transform canvas = NewCanvas();
        UiRefsDialog dialog = Build<UiRefsDialog>("Dialog", canvas);
        dialog.transform.gameObject.SetActive(false);
        canvas.gameObject.SetActive(true);
        // The dialog is shown before any data is set. After twenty frames the first asserts check
        // its default Ok label and its cancelable row at full alpha.
        dialog.isShown = true;
        Host.Frames(20);
        Assert.Equal("Ok", Text(dialog, "OkLbl"));
        Assert.True(On(dialog, "DialogCancelableBtnsCtn") && dialog.GetComponent<CanvasGroup>().alpha == 1f);

        // The last argument, 0.1, delays the confirm row: it is still hidden three frames later
        // and shown after five more. By then the cancelable row is gone and the ok label reads the
        // sixth argument.
        dialog.SetData(new UiRefsDialog.DialogData("rate", false, "Rate us?", "Yes", "No", "Sure", false, 0.1f));
        Host.Frames(3);
        Assert.Equal("Rate us?", Text(dialog, "TextLbl"));
        Assert.False(On(dialog, "DialogConfirmBtnsCtn"));
        Host.Frames(5);
        Assert.True(On(dialog, "DialogConfirmBtnsCtn"));
        Assert.False(On(dialog, "DialogCancelableBtnsCtn"));
        Assert.Equal("Sure", Text(dialog, "OkLbl"));
    }

    [Fact]
    public void Store_ShowsCoinsAndGasUpgrades_BikeCarouselSnapsAndFocuses()
    {
        Host.Reset();
        UiRefsStore store = Store(out UiRefsStoreBikesScrollItem[] bikes);
        var stack = new List<string>();
        GameObject snapped = null;
        // The stack delegates record what the store pushes and clears; showing the store is
        // expected to push exactly "BackBtn".
        store.InitDelegates(o => snapped = o, null, null, stack.Add, () => stack.Clear());
        // With a gas maximum of 10, the first upgrade button is expected to be hidden and its row
        // faded to 0.4 alpha, while the second upgrade button stays visible.
        store.UiRefsStoreGas.SetData(new PlayerData { gasMaxAmount = 10 });
        store.Coins = 12345;
        store.ShowGasStore = true;
        store.isShown = true;
        Host.Frames(2);
        Assert.Equal(new[] { "BackBtn" }, stack);
        // 12345 coins are shown after the sprite tag with a thousands separator.
        Assert.Equal("<sprite=0> 12,345", Text(store, "CoinsLbl"));
        Assert.False(store.MainCtn.activeSelf || On(store.UiRefsStoreGas, "GasUpgrade1BtnCtn"));
        Assert.True(On(store.UiRefsStoreGas, "GasUpgrade2BtnCtn"));
        Assert.Equal(0.4f, store.UiRefsStoreGas.transform.Find("GasUpgrade1Ctn").GetComponent<CanvasGroup>().alpha);

        store.ShowBikeStore = true;
        Host.Frames(20);
        // The snap reports the centred bike through the first delegate, and only that bike shows
        // its name label.
        Assert.Same(bikes[1].transform.gameObject, snapped);
        Assert.Equal(-300f, X(store.UiRefsStoreBikes.ScrollViewStoreBikes.scrollRect), 3);
        Assert.True(On(bikes[1], "BikeNameLbl"));
        Assert.False(On(bikes[0], "BikeNameLbl"));
    }

    [Fact]
    public void Store_PagesAreExclusive_CarouselWaitsForReleaseThenSnaps()
    {
        Host.Reset();
        UiRefsStore store = Store(out UiRefsStoreBikesScrollItem[] bikes);
        int drags = 0;
        store.InitDelegates(null, () => drags++, null, s => { }, () => { });
        // Setting ShowCoinStore must clear ShowMain and ShowBikesOnBackBtnPress at once, before
        // any frame runs, so only one page is ever flagged.
        store.ShowBikesOnBackBtnPress = true;
        store.ShowCoinStore = true;
        Assert.False(store.ShowMain || store.ShowBikesOnBackBtnPress);
        store.isShown = true;
        Host.Frames(2);
        Assert.True(On(store.UiRefsStoreCoins));
        Assert.False(store.MainCtn.activeSelf || On(store.UiRefsStoreBikes));
        // Turning the coin page off leaves no page showing, not even the main container.
        store.ShowCoinStore = false;
        Host.Frame();
        Assert.False(store.MainCtn.activeSelf || On(store.UiRefsStoreCoins));

        store.ShowBikeStore = true;
        Host.Frames(20);
        ScrollRect scrollRect = store.UiRefsStoreBikes.ScrollViewStoreBikes.scrollRect;
        // While a finger is down the carousel must not snap: content dragged to -520 stays there
        // for five frames.
        LeanTouch.RaiseFingerDown(new LeanFinger());
        scrollRect.content.localPosition = new Vector3(-520, 0, 0);
        Host.Frames(5);
        Assert.True(scrollRect.horizontal && X(scrollRect) == -520f);
        // After release the drag delegate runs once and the carousel snaps. At -520 the bikes sit
        // at -520, -220 and 80, so bike 2 is nearest and the content ends at -600.
        LeanTouch.RaiseFingerUp(new LeanFinger());
        Host.Frames(20);
        Assert.Equal(1, drags);
        Assert.Equal(-600f, X(scrollRect), 3);
        // Once the view is destroyed, another finger down must not reach the drag delegate.
        UnityEngine.Object.Destroy(store.UiRefsStoreBikes.ScrollViewStoreBikes);
        LeanTouch.RaiseFingerDown(new LeanFinger());
        Assert.Equal(1, drags);
    }

    [Fact]
    public void MainMenuCarousel_SnapsScalesFadesFocusesAndHidesFarItems()
    {
        Host.Reset();
        Transform canvas = NewCanvas();
        // Five items 400 apart on content at -350 sit at -350, 50, 450, 850 and 1250. Item 1 is
        // nearest the centre, so the snap ends near -400.
        ScrollViewWithButtons view = Menu(canvas, 5, -350f, out UiRefsMainMenuScrollItem[] items);
        view.enableAlphaFade = true;
        view.enableAutoHide = true;
        canvas.gameObject.SetActive(true);
        Host.Frames(20);
        Assert.InRange(X(view.scrollRect), -401f, -399f);
        // The centred item is at full scale. Item 0, 400 from the centre, is expected at about
        // 0.72 scale and about half alpha.
        Assert.InRange(items[1].transform.localScale.x, 0.99f, 1f);
        Assert.InRange(items[0].transform.localScale.x, 0.71f, 0.73f);
        Assert.InRange(items[0].GetComponent<CanvasGroup>().alpha, 0.5f, 0.53f);
        // After the snap, item 3 sits 800 from the centre and stays active, while item 4 at 1200
        // is hidden. Only the centred item's button child is on.
        Assert.True(On(items[1], "button") && On(items[3]));
        Assert.False(On(items[0], "button") || On(items[4]));
    }

    [Fact]
    public void MainMenuCarousel_SnapsToNearestSelectable_KeysStepToActiveItems()
    {
        Host.Reset();
        Transform canvas = NewCanvas();
        // On screen the items sit at -700, -300 and 100. Item 2 is nearest but not selectable, so
        // the snap picks item 1 and the content goes to -400.
        ScrollViewWithButtons view = Menu(canvas, 3, -700f, out UiRefsMainMenuScrollItem[] items);
        items[2].selectable = false;
        var selected = new List<GameObject>();
        view.onButtonSelected = selected.Add;
        canvas.gameObject.SetActive(true);
        Host.Frames(20);
        Assert.InRange(X(view.scrollRect), -401f, -399f);
        // Return selects item 1, and the left arrow then steps to item 0, which puts the content
        // at 0.
        Press(KeyCode.Return);
        Press(KeyCode.LeftArrow);
        Assert.InRange(X(view.scrollRect), -1f, 1f);
        // A second left arrow has no item further left. Then item 1 is made inactive and item 2 is
        // not selectable, so the right arrow has nowhere to go either. The content stays at 0, and
        // Return selects item 0.
        Press(KeyCode.LeftArrow);
        items[1].transform.gameObject.SetActive(false);
        Press(KeyCode.RightArrow);
        Assert.InRange(X(view.scrollRect), -1f, 1f);
        Press(KeyCode.Return);
        Assert.Equal(new[] { items[1].transform, items[0].transform }, selected.ConvertAll(s => s.transform));
    }

    [Fact]
    public void MainMenuCarousel_TapSelectsUnlessSnapping_FastItemBlursAndStretches()
    {
        Host.Reset();
        Transform canvas = NewCanvas();
        ScrollViewWithButtons view = Menu(canvas, 3, -400f, out UiRefsMainMenuScrollItem[] items);
        var selected = new List<GameObject>();
        view.onButtonSelected = selected.Add;
        canvas.gameObject.SetActive(true);
        Host.Frames(20);
        // The finger is placed at item 0's world position, so the tap lands on that item.
        LeanFinger finger = new LeanFinger { ScreenPosition = items[0].transform.position };
        LeanTouch.RaiseFingerDown(finger);
        LeanTouch.RaiseFingerUp(finger);
        LeanTouch.RaiseFingerTap(finger);
        Assert.Same(items[0].transform, Assert.Single(selected).transform);
        // This second tap has a frame between release and tap, and it must not add a selection.
        Host.Frame();
        LeanTouch.RaiseFingerDown(finger);
        LeanTouch.RaiseFingerUp(finger);
        Host.Frame();
        LeanTouch.RaiseFingerTap(finger);
        Assert.Single(selected);

        Host.Frames(20);
        // A movement speed of 10 on the centred item is expected to switch on its blur container,
        // hide its title and stretch it to about 1.5 scale.
        items[1].MovementSpeed = 10;
        Host.Frame();
        Assert.True(On(items[1], "BlurCtn") && !On(items[1], "titleLbl"));
        Assert.InRange(items[1].transform.localScale.x, 1.45f, 1.51f);
        // After the view is destroyed, finger events must select nothing more.
        UnityEngine.Object.Destroy(view);
        LeanTouch.RaiseFingerDown(finger);
        LeanTouch.RaiseFingerTap(finger);
        Assert.Single(selected);
    }

    /// <summary>
    /// Builds a filled region with one level button per entry in singleplayerLevelLocked. Its data
    /// follows each singleplayer level, holding two stars, with a multiplayer level, and the
    /// buttons are expected to map to the singleplayer levels only.
    /// </summary>
    private static UiRefsSingleplayerRegion Region(int nr, bool locked, params bool[] singleplayerLevelLocked)
    {
        Transform canvas = NewCanvas();
        UiRefsSingleplayerRegion region = Build<UiRefsSingleplayerRegion>("Region", canvas);
        region.LevelButtons = Items<UiRefsSingleplayerLevelBtn>(region.transform.Find("ButtonsCtn"), singleplayerLevelLocked.Length);
        var data = new PlayerData.PlayerRegion { nr = nr, locked = locked };
        foreach (bool levelLocked in singleplayerLevelLocked)
        {
            data.levels.Add(new PlayerData.PlayerLevel { locked = levelLocked, stars = 2 });
            data.levels.Add(new PlayerData.PlayerLevel { type = PlayerData.PlayerLevel.LevelType.MULTIPLAYER });
        }
        // StarImgs is not public, so reflection fills it with three images per button; two stars
        // should light the first two.
        FieldInfo starImgs = typeof(UiRefsSingleplayerLevelBtn).GetField("StarImgs", BindingFlags.Instance | BindingFlags.NonPublic);
        Array.ForEach(region.LevelButtons, b => starImgs.SetValue(b, Items<Image>(b.transform, 3)));
        canvas.gameObject.SetActive(true);
        region.SetData(data);
        return region;
    }

    [Fact]
    public void Region_ShowsLevelButtonsLockAndRequirementRows()
    {
        Host.Reset();
        // Region 3 is locked and holds one open level and one locked level.
        UiRefsSingleplayerRegion region = Region(3, true, false, true);
        region.Stars = 40;
        region.Wins = 1;
        Host.Frames(2);
        Assert.Equal("Region 3", Text(region, "RegionWithNrLbl"));
        Assert.True(On(region, "LockedCtn") && On(region, "LockedDetailsCtn"));
        Assert.Equal("<sprite=0> 5,000", Text(region, "CostsLbl"));
        // 40 stars meet the requirement of 35, so that checkmark is on. 1 of 3 multiplayer wins is
        // not met, and no beaten-ghosts row shows.
        Assert.Equal("35 stars (40 / 35)", Text(region, "RequiredStarsLbl"));
        Assert.True(On(region, "RequiredStarsCheckmark"));
        Assert.Equal("3 multiplayer wins (1 / 3)", Text(region, "RequiredWinsLbl"));
        Assert.False(On(region, "RequiredWinsCheckmark") || On(region, "RequiredBeatenGhostsCtn"));
        UiRefsSingleplayerLevelBtn open = region.LevelButtons[0], closed = region.LevelButtons[1];
        // The true argument makes GetComponentsInChildren include inactive children, so the hidden
        // third star image is listed too.
        Assert.Equal(new[] { true, true, false }, Array.ConvertAll(open.GetComponentsInChildren<Image>(true), i => On(i)));
        Assert.True(Interactable(open, "Btn") && On(open, "StarsCtn"));
        Assert.False(Interactable(closed, "Btn") || On(closed, "StarsCtn"));
    }

    [Fact]
    public void Region_RowsOnlyAboveZero_ButtonsWaitForStillness()
    {
        Host.Reset();
        // Region 2 is open and holds one open level.
        UiRefsSingleplayerRegion region = Region(2, false, false);
        region.Stars = 5;
        region.Wins = 9;
        region.BeatenGhosts = 9;
        // A movement speed of 3 is expected to leave the level buttons not interactable.
        region.MovementSpeed = 3;
        Host.Frames(2);
        // 5 stars show the stars row without its checkmark. The wins and ghosts rows stay hidden
        // even though each count is 9.
        Assert.True(On(region, "RequiredStarsCtn"));
        Assert.False(On(region, "RequiredStarsCheckmark") || On(region, "RequiredWinsCtn") || On(region, "RequiredBeatenGhostsCtn"));
        Assert.False(On(region, "LockedCtn") || On(region, "LockedDetailsCtn"));
        Assert.False(Interactable(region.LevelButtons[0], "Btn"));
    }

    [Fact]
    public void Leaderboards_ListTimesAndStuntScoresWithRanksAndDifferences()
    {
        Host.Reset();
        Transform canvas = NewCanvas();
        var globalStunt = Build<UiRefsSingleplayerLevelGlobalStuntCompetition>("GlobalStunt", canvas);
        globalStunt.Entries = Items<UiRefsSingleplayerLevelGlobalStuntEntry>(globalStunt.transform, 3);
        var globalTime = Build<UiRefsSingleplayerLevelGlobalTimeCompetition>("GlobalTime", canvas);
        globalTime.Entries = Items<UiRefsSingleplayerLevelGlobalTimeEntry>(globalTime.transform, 3);
        var stunt = Build<UiRefsSingleplayerLevelStuntCompetition>("Stunt", canvas);
        stunt.Entries = Items<UiRefsSingleplayerLevelStuntCompetitionEntry>(stunt.transform, 3);
        var time = Build<UiRefsSingleplayerLevelTimeCompetition>("Time", canvas);
        time.Entries = Items<UiRefsSingleplayerLevelTimeCompetitionEntry>(time.transform, 3);
        canvas.gameObject.SetActive(true);
        // Two scores fill two of the three entries on each board, so each board's third entry is
        // expected to be hidden.
        var scores = new[] { new HighscoreData { time = 62500, stuntScore = 1500 }, new HighscoreData { time = 65234, stuntScore = 900 } };
        globalStunt.ShowHighscores(scores);
        globalTime.ShowHighscores(scores);
        stunt.ShowHighscores(scores, 1200);
        time.ShowHighscores(scores, 60f);
        Host.Frame();
        Assert.Equal(new[] { "1,500", "900" }, new[] { Text(globalStunt.Entries[0], "ScoreLbl"), Text(globalStunt.Entries[1], "ScoreLbl") });
        Assert.Equal("2", Text(globalStunt.Entries[1], "RankLbl"));
        Assert.False(On(globalStunt.Entries[2]) || On(time.Entries[2]));
        // A time of 65234 is shown as 1:05.234, so times are read as milliseconds.
        Assert.Equal("1:05.234", Text(globalTime.Entries[1], "TimeLbl"));
        // The stunt difference is entry minus reference: 900 - 1200 gives -300.
        Assert.Equal("-300", Text(stunt.Entries[1], "ScoreDiffLbl"));
        // The time difference is in seconds, entry minus reference: 62.5 - 60 gives +2.50, shown
        // with two decimals in brackets.
        Assert.Equal("(+2.50)", Text(time.Entries[0], "TimeDiffLbl"));
    }

    [Fact]
    public void AccountOverlay_CleansName_AutoHidesLoadingText_ShowsStats()
    {
        Host.Reset();
        Transform canvas = NewCanvas();
        var overlay = Build<UiRefsManageAccountOverlay>("UiRefsManageAccountOverlay", canvas);
        overlay.transform.gameObject.SetActive(false);
        canvas.gameObject.SetActive(true);
        string edited = null;
        var stack = new List<string>();
        overlay.InitDelegates(n => edited = n, stack.Add, () => stack.Clear());
        overlay.isShown = true;
        Host.Frame();
        // Ending an edit whose text is wrapped in tabs, spaces and a line break must pass only the
        // trimmed name to the edit delegate.
        overlay.transform.Find("NameInput").GetComponent<InputField>().onEndEdit.Invoke("\t Ann Lee\r\n");
        overlay.SetStats(12, 3, 1);
        // A loading text with a 0.5 duration is still on after twenty frames and off ten frames
        // later; one given no duration stays on after fifty.
        overlay.ShowLoadingText("Saving...", 0.5f);
        Host.Frames(20);
        Assert.Equal("Ann Lee", edited);
        Assert.Equal(new[] { "BackBtn" }, stack);
        Assert.True(On(overlay, "LoadingCtn"));
        Assert.Equal(new[] { "12", "3", "1" }, new[] { Text(overlay, "SessionsPlayedLbl"), Text(overlay, "DaysPlayedLbl"), Text(overlay, "CrashesLbl") });
        Host.Frames(10);
        Assert.False(On(overlay, "LoadingCtn"));

        overlay.ShowLoadingText("Loading...");
        Host.Frames(50);
        Assert.True(On(overlay, "LoadingCtn"));
        // Hiding the overlay clears the stack, hides the loading text and deactivates the overlay
        // itself.
        overlay.isShown = false;
        Host.Frames(15);
        Assert.Empty(stack);
        Assert.False(On(overlay, "LoadingCtn") || On(overlay));
    }
}
