using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using Extensions;

/// <summary>
/// Shared helpers of the scripts: English texts, device queries, number and time formatting,
/// panel animations, delayed execution by key and UI/interface look-ups.
/// </summary>
public static class Utils
{
    #region "Localisation"

    /// <summary>
    /// The English texts, holding exactly the keys the scripts ask for. Texts used with
    /// string.Format keep their {0}.
    /// </summary>
    private static readonly Dictionary<string, string> _strings = new Dictionary<string, string>
    {
        { "loading", "Loading..." },
        { "voucherInvalid", "This voucher code is invalid." },
        { "voucherAlreadyConsumed", "This voucher has already been used." },
        { "voucherSuccess", "Voucher redeemed!" },
        { "lastUpdate", "Last update: " },
        { "useBoostNow", "Use your boost now!" },
        { "useBoostNowKeyboardHint", "Press Left Shift to boost." },
        { "bugReportSupportSuccessText", "Your request was sent. Request id: {0}" },
        { "bugReportFixDownloadSuccessText", "A fix was downloaded and applied." },
        { "bugReportSupportErrorEmail", "Please enter a valid e-mail address." },
        { "bugReportSupportErrorText", "Please describe the problem." },
        { "bugReportNoFixAvailable", "No fix is available for this request id." },
        { "gameBestTime", "Best: {0}" },
        { "gameOneStarTime", "One star: {0}" },
        { "gameWheelie", "Wheelie!" },
        { "gameFrontFlip", "Frontflip!" },
        { "gameDoubleFrontFlip", "Double frontflip!" },
        { "gameBackFlip", "Backflip!" },
        { "gameDoubleBlackFlip", "Double backflip!" },
        { "nRetriesLeft", "{0} retries left" },
        { "costs", "Costs {0}" },
        { "purchaseInProgress", "Purchase in progress..." },
        { "regionWithNr", "Region {0}" },
        { "stars", "stars" },
        { "multiplayerWins", "multiplayer wins" },
        { "highscores", "highscores" },
    };

    /// <summary>
    /// The English text for key; an unknown key gives the key back.
    /// </summary>
    public static string Localize(string key)
    {
        string text;
        return _strings.TryGetValue(key, out text) ? text : key;
    }

    #endregion

    #region "Device"

    public static bool isKeyboardConnected()
    {
        return !Application.isMobilePlatform;
    }

    /// <summary>
    /// True when the long screen side is under 1.5 times the short side (e.g. 4:3).
    /// </summary>
    public static bool isSquareScreen()
    {
        float longSide = Mathf.Max(Screen.width, Screen.height);
        float shortSide = Mathf.Min(Screen.width, Screen.height);
        return longSide < shortSide * 1.5f;
    }

    /// <summary>
    /// True for a screen diagonal of 7 inches or more. Unity reports a dpi of 0 when unknown, which
    /// counts as no tablet.
    /// </summary>
    public static bool isTablet()
    {
        if (Screen.dpi <= 0f)
        {
            return false;
        }
        float w = Screen.width / Screen.dpi;
        float h = Screen.height / Screen.dpi;
        return Mathf.Sqrt(w * w + h * h) >= 7f;
    }

    #endregion

    #region "Formatting"

    /// <summary>
    /// "m:ss.fff", e.g. 65.234 gives "1:05.234". fewerDecimals (passed for times between one and
    /// ten minutes) gives hundredths: "1:05.23".
    /// </summary>
    public static string formatRaceTime(float seconds, bool fewerDecimals = false)
    {
        string sign = seconds < 0f ? "-" : "";
        return sign + formatTime(Math.Abs(seconds), fewerDecimals, true);
    }

    /// <summary>
    /// Signed difference, e.g. "+0.500" or "-1:02.250"; minutes only show from one minute on.
    /// fewerDecimals gives hundredths.
    /// </summary>
    public static string formatRaceTimeDifference(float seconds, bool fewerDecimals)
    {
        string sign = seconds < 0f ? "-" : "+";
        return sign + formatTime(Math.Abs(seconds), fewerDecimals, false);
    }

    /// <summary>
    /// Signed, thousands separated: "+1,200", "-350", "+0". Scores have no decimals, so
    /// fewerDecimals changes nothing.
    /// </summary>
    public static string formatRaceScoreDifference(int score, bool fewerDecimals)
    {
        return (score < 0 ? "-" : "+") + formatNumber(Math.Abs(score));
    }

    public static string formatRaceScore(int score)
    {
        return formatNumber(score);
    }

    /// <summary>
    /// Thousands separated with the invariant culture, e.g. 12345 gives "12,345"; null gives "".
    /// </summary>
    public static string formatNumber(int? number)
    {
        if (number == null)
        {
            return "";
        }
        return ((int)number).ToString("N0", CultureInfo.InvariantCulture);
    }

    // Rounds to whole thousandths (or hundredths) first, so carries reach the seconds and minutes.
    private static string formatTime(float seconds, bool fewerDecimals, bool alwaysMinutes)
    {
        int unitsPerSecond = fewerDecimals ? 100 : 1000;
        long units = (long)Math.Round((double)seconds * unitsPerSecond, MidpointRounding.AwayFromZero);
        long minutes = units / (60L * unitsPerSecond);
        long secs = (units / unitsPerSecond) % 60;
        long fraction = units % unitsPerSecond;
        string fractionText = fraction.ToString(fewerDecimals ? "00" : "000", CultureInfo.InvariantCulture);

        if (minutes == 0 && !alwaysMinutes)
        {
            return secs.ToString(CultureInfo.InvariantCulture) + "." + fractionText;
        }
        return minutes.ToString(CultureInfo.InvariantCulture) + ":" + secs.ToString("00", CultureInfo.InvariantCulture) + "." + fractionText;
    }

    #endregion

    #region "Animations"

    // Resting positions of objects whose slide tween is running, by tween tag, so a tween that is
    // cut short can put its object back first.
    private static readonly Dictionary<string, Vector3> _slideHomes = new Dictionary<string, Vector3>();

    /// <summary>
    /// Fades canvasGroup in from 0 over duration. With movedObject, that object also slides in from
    /// offsetY below (or above, for a positive offset) its place. A running show or hide of the same
    /// owner is removed first, so a pending hide cannot deactivate the panel afterwards.
    /// </summary>
    public static void ShowAnimatedDialogStyle(MonoBehaviour owner, float duration, CanvasGroup canvasGroup, GameObject movedObject = null, float offsetY = -100f)
    {
        string tag = dialogTag(owner);
        Go.removeTweenWithTag(tag);
        canvasGroup.alpha = 0f;
        // Time-scale independent, so a dialog also fades in while the game is paused.
        Go.to(canvasGroup, duration, new GoTweenConfig().floatProp("alpha", 1f).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)).tag = tag;

        if (movedObject != null)
        {
            string moveTag = tag + "-move";
            Transform target = movedObject.transform;
            Vector3 home = stopSlide(moveTag, target);
            target.localPosition = home + new Vector3(0f, offsetY, 0f);
            _slideHomes[moveTag] = home;

            GoTweenConfig config = new GoTweenConfig().localPosition(home, false);
            config.easeType = GoEaseType.QuadOut;
            GoTween slide = Go.to(target, duration, config);
            slide.tag = moveTag;
            slide.setOnCompleteHandler(tween => _slideHomes.Remove(moveTag));
        }
    }

    /// <summary>
    /// Fades canvasGroup out to 0 over duration, then calls onComplete (callers deactivate there).
    /// </summary>
    public static void HideAnimatedDialogStyle(MonoBehaviour owner, float duration, CanvasGroup canvasGroup, Action onComplete)
    {
        string tag = dialogTag(owner);
        Go.removeTweenWithTag(tag);
        GoTween fade = canvasGroup.alphaTo(duration, 0f);
        fade.tag = tag;
        fade.setOnCompleteHandler(tween => onComplete());
    }

    /// <summary>
    /// Slides target up by distance over duration with a tween tagged tag (a running one with that
    /// tag is removed first). When it completes, the target is put back in its place for its next
    /// showing and onComplete is called.
    /// </summary>
    public static void AnimateHideVertically(GameObject target, string tag, float distance, float duration, Action<AbstractGoTween> onComplete)
    {
        Transform t = target.transform;
        Vector3 home = stopSlide(tag, t);
        _slideHomes[tag] = home;

        GoTweenConfig config = new GoTweenConfig().localPosition(home + new Vector3(0f, distance, 0f), false);
        config.easeType = GoEaseType.QuadIn;
        GoTween slide = Go.to(t, duration, config);
        slide.tag = tag;
        slide.setOnCompleteHandler(tween =>
        {
            _slideHomes.Remove(tag);
            t.localPosition = home;
            onComplete(tween);
        });
    }

    private static string dialogTag(MonoBehaviour owner)
    {
        return "dialog-style-" + owner.GetHashCode();
    }

    // Removes the slide tagged tag and returns the target's resting position (putting it there if
    // a slide was cut short).
    public static Vector3 stopSlide(string tag, Transform target)
    {
        Go.removeTweenWithTag(tag);
        Vector3 home;
        if (_slideHomes.TryGetValue(tag, out home))
        {
            _slideHomes.Remove(tag);
            target.localPosition = home;
            return home;
        }
        return target.localPosition;
    }

    #endregion

    #region "Delayed execution"

    private class DelayedExecution
    {
        public MonoBehaviour Owner;
        public IEnumerator Routine;
    }

    // Pending executions by key; several may wait under one key unless replaced.
    private static readonly Dictionary<string, List<DelayedExecution>> _delayed = new Dictionary<string, List<DelayedExecution>>();

    /// <summary>
    /// Runs action after delay seconds (scaled time) on owner's coroutines. A key lets it be
    /// queried and cancelled; with replace, pending ones under that key are cancelled first.
    /// </summary>
    public static void ExecuteDelayed(MonoBehaviour owner, Action action, float delay, string key = null, bool replace = false)
    {
        if (key == null)
        {
            owner.StartCoroutine(delayedRoutine(action, delay, null, null));
            return;
        }

        if (replace)
        {
            CancelDelayedExecution(key);
        }

        DelayedExecution entry = new DelayedExecution();
        entry.Owner = owner;
        entry.Routine = delayedRoutine(action, delay, key, entry);

        List<DelayedExecution> entries;
        if (!_delayed.TryGetValue(key, out entries))
        {
            entries = new List<DelayedExecution>();
            _delayed[key] = entries;
        }
        entries.Add(entry);
        owner.StartCoroutine(entry.Routine);
    }

    public static void CancelDelayedExecution(string key)
    {
        List<DelayedExecution> entries;
        if (!_delayed.TryGetValue(key, out entries))
        {
            return;
        }
        _delayed.Remove(key);
        foreach (DelayedExecution entry in entries)
        {
            if (entry.Owner != null)
            {
                entry.Owner.StopCoroutine(entry.Routine);
            }
        }
    }

    public static void CancelDelayedExecution(string[] keys)
    {
        foreach (string key in keys)
        {
            CancelDelayedExecution(key);
        }
    }

    /// <summary>
    /// True while an execution under key waits. As in Unity, a coroutine ends when its owner is
    /// destroyed or its object deactivated, so such entries no longer count.
    /// </summary>
    public static bool IsDelayedExecutionRunning(string key)
    {
        List<DelayedExecution> entries;
        if (!_delayed.TryGetValue(key, out entries))
        {
            return false;
        }
        entries.RemoveAll(entry => entry.Owner == null || !entry.Owner.gameObject.activeInHierarchy);
        if (entries.Count == 0)
        {
            _delayed.Remove(key);
            return false;
        }
        return true;
    }

    private static IEnumerator delayedRoutine(Action action, float delay, string key, DelayedExecution entry)
    {
        yield return new WaitForSeconds(delay);
        if (key != null)
        {
            List<DelayedExecution> entries;
            if (_delayed.TryGetValue(key, out entries))
            {
                entries.Remove(entry);
                if (entries.Count == 0)
                {
                    _delayed.Remove(key);
                }
            }
        }
        action();
    }

    #endregion

    #region "Objects and UI"

    /// <summary>
    /// Every MonoBehaviour of objectToSearch that implements T. Always gives a list, empty (after a
    /// warning) when the object is null.
    /// </summary>
    public static void GetScriptsWithInterface<T>(out List<T> resultList, GameObject objectToSearch) where T : class
    {
        resultList = new List<T>();

        if (objectToSearch != null)
        {
            MonoBehaviour[] monoBehaviours = objectToSearch.GetComponents<MonoBehaviour>();
            foreach (MonoBehaviour mono in monoBehaviours)
            {
                if (mono is T)
                {
                    resultList.Add((T)(System.Object)mono);
                }
            }
        }
        else
        {
            Debug.LogWarning("Utils.GetScriptsWithInterface() - objectToSearch is null.");
        }
    }

    /// <summary>
    /// The first UI object under screenPos (topmost first) whose layer is in layerMask, or null.
    /// With hitAreaToParent an object named "hitarea" (any case) stands in for its parent.
    /// </summary>
    public static GameObject GetFirstUiAtPos(Vector2 screenPos, int layerMask, bool hitAreaToParent)
    {
        PointerEventData pe = new PointerEventData(EventSystem.current);
        pe.position = screenPos;

        List<RaycastResult> hits = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pe, hits);

        foreach (RaycastResult hit in hits)
        {
            GameObject go = hit.gameObject;
            if (hitAreaToParent && go.name.ToLower() == "hitarea" && go.transform.parent != null)
            {
                go = go.transform.parent.gameObject;
            }
            if ((layerMask & (1 << go.layer)) != 0)
            {
                return go;
            }
        }
        return null;
    }

    /// <summary>
    /// Sets every object of objects active or inactive.
    /// </summary>
    public static void SetActive(GameObject[] objects, bool active)
    {
        foreach (GameObject go in objects)
        {
            go.SetActive(active);
        }
    }

    /// <summary>
    /// Keyboard hints show only while a keyboard is connected.
    /// </summary>
    public static void SetKeyboardHintsActive(GameObject[] keyboardHints)
    {
        SetActive(keyboardHints, isKeyboardConnected());
    }

    #endregion
}
