/*
 * Runs one level. Start wires the panels' back-button delegates and the bike's callbacks, stores
 * the start as the first checkpoint, initialises every Rewinder and registers for touch input.
 * Each frame, Update either rewinds when RewindMode is set or rides when there is no game over,
 * pause or finish, and then copies the state into the HUD. Riding turns keys, held on-screen
 * buttons, tilt or drag into bike commands and saves every rewinder at the level time. Game over,
 * the finish trigger and button releases in OnPointerUp switch modes through the shared flags
 * GameOver, RewindMode and UiRefsGame's Paused and LevelFinished.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level's start: joins bike, rider, camera, HUD, input, panels and rewinders, drives the bike
/// from the keyboard, on-screen buttons, tilt or drag, and handles the start, pause, game over, retry,
/// restart, rewind and finish.
/// </summary>
public class Main : MonoBehaviour, IUiInputReceiver, I2dInputReceiver, ITriggerInLevelReceiver
{
    /// <summary>
    /// Shapes of the back-button callbacks; pushToBackButtonStack and popFromBackButtonStack match
    /// them.
    /// </summary>
    public delegate void OnPushToBackButtonStack(string backBtnName);
    public delegate void OnPopFromBackButtonStack();

    /// <summary>
    /// Stop holds the level time, while Backward and Forward move it by Time.deltaTime each frame
    /// in updateRewind, clamped to the first rewinder's records.
    /// </summary>
    public enum GameRewindMode
    {
        Stop,
        Backward,
        Forward
    }

    public Bike Bike;
    public Cameraman2D Cameraman2D;
    public UiRefsGame UiRefsGame;
    public InputController InputController;
    public AccelerationInput AccelerationInput;
    public GameOverDetector GameOverDetector;

    public UiRefsStore UiRefsStore;
    public UiRefsVoucherCtn UiRefsVoucherCtn;
    public UiRefsControlsCtn UiRefsControlsCtn;
    public UiRefsFacebookShareOverlay UiRefsFacebookShareOverlay;
    public UiRefsHandposture UiRefsHandposture;
    public UiRefsBugReportCtn UiRefsBugReportCtn;
    public UiRefsManageAccountOverlay UiRefsManageAccountOverlay;

    public ControlScheme ControlScheme = ControlScheme.Buttons2;
    /// <summary>
    /// Each retryFrom, a restart included, spends one; onGameOverDetected shows the out-of-retries
    /// panel once this is 0 or less.
    /// </summary>
    public int Retries = 3;
    /// <summary>
    /// The level's data, set by its scene: its number, its finish and its star times (Star0Time is
    /// the one-star time, the longest).
    /// </summary>
    public int Level;
    public TriggerInLevel FinishTrigger;
    public float Star0Time;
    public float Star1Time;
    public float Star2Time;

    [System.NonSerialized]
    public float LevelTime;
    /// <summary>
    /// Null while riding; set while the rewind panel is shown.
    /// </summary>
    [System.NonSerialized]
    public GameRewindMode? RewindMode;
    [System.NonSerialized]
    public bool GameOver;

    /// <summary>
    /// Names of the buttons Escape should press. The panels push and pop them through the
    /// delegates, and Escape clicks the topmost.
    /// </summary>
    protected Stack<string> backButtonStack = new Stack<string>();
    protected Rewinder[] rewinders;
    /// <summary>
    /// Where and in which state a retry puts the bike: the checkpoint pair moves with each
    /// checkpoint callback, while the start pair keeps what Start stored.
    /// </summary>
    protected Vector3 checkpointPosition;
    protected Bike.CheckpointState checkpointState;
    protected Vector3 startPosition;
    protected Bike.CheckpointState startState;
    /// <summary>
    /// Restored on unpause, so a time scale set by a bike callback survives a pause.
    /// </summary>
    protected float timeScaleBeforePause;
    /// <summary>
    /// Names of the on-screen buttons held down.
    /// </summary>
    protected HashSet<string> heldButtons = new HashSet<string>();
    /// <summary>
    /// Set by receiveInput2D and read once by updateRiding, which then clears it.
    /// </summary>
    protected List<TouchData> touches;
    /// <summary>
    /// Seconds left of the countdown after Play; 0 or less means no countdown runs.
    /// </summary>
    protected float countDown;

    void Start()
    {
        UiRefsStore.InitDelegates(null, null, null, pushToBackButtonStack, popFromBackButtonStack);
        UiRefsVoucherCtn.InitDelegates(pushToBackButtonStack, popFromBackButtonStack);
        UiRefsControlsCtn.InitDelegates(pushToBackButtonStack, popFromBackButtonStack);
        UiRefsFacebookShareOverlay.InitDelegates(pushToBackButtonStack, popFromBackButtonStack);
        UiRefsHandposture.InitDelegates(pushToBackButtonStack, popFromBackButtonStack);
        UiRefsBugReportCtn.InitDelegates(pushToBackButtonStack, popFromBackButtonStack);
        UiRefsManageAccountOverlay.InitDelegates(null, pushToBackButtonStack, popFromBackButtonStack);

        // The rider's Awake leaves its bodies unsimulated; Reset then pins it to this bike.
        Bike.EnablePhysics();
        Bike.Reset();
        Bike.HandleTriggers = true;
        // The start doubles as the first checkpoint until a checkpoint callback moves it.
        checkpointPosition = startPosition = Bike.transform.position;
        checkpointState = startState = Bike.GetCheckpointState();

        Bike.InitDelegates(
            item => { },
            timeScale => Time.timeScale = timeScale,
            () => Time.timeScale = 1f,
            trigger =>
            {
                checkpointPosition = trigger.transform.position;
                checkpointState = Bike.GetCheckpointState();
            },
            stunt => UiRefsGame.Stunt = stunt,
            trigger =>
            {
                Cameraman2D.AdditionalOffset = trigger.VectorValue;
                Cameraman2D.AdditionalOffsetTimer = trigger.FloatValue;
            },
            trigger =>
            {
                // Only the x of VectorValue is used as the zoom offset.
                Cameraman2D.AdditionalZoomOffset = trigger.VectorValue.x;
                Cameraman2D.AdditionalZoomOffsetTimer = trigger.FloatValue;
            });

        // The rider and the detector both end the ride through the same handler.
        Bike.Character.OnGameOverDetected = onGameOverDetected;
        GameOverDetector.OnGameOverDetected = onGameOverDetected;

        // Collected once, so a Rewinder created after Start is never saved or restored.
        rewinders = FindObjectsOfType<Rewinder>();
        foreach (Rewinder rewinder in rewinders)
        {
            rewinder.Init();
        }

        InputController.addInputReceiver(this);
        UiRefsGame.StartOverlay = true;
        UiRefsGame.Level = UiRefsGame.LastUnlockedLevel = Level;
        UiRefsGame.Star0Time = Star0Time;
        UiRefsGame.Star1Time = Star1Time;
        UiRefsGame.Star2Time = Star2Time;
    }

    void Update()
    {
        // A rewinder destroyed after Start (as a platform moved by position does) is left out.
        rewinders = System.Array.FindAll(rewinders, rewinder => rewinder != null);

        // Clicks the first Button whose name equals the top of the stack. FindObjectsOfType
        // returns only active objects, so a hidden panel's button is not pressed.
        if (Input.GetKeyDown(KeyCode.Escape) && backButtonStack.Count > 0)
        {
            foreach (Button button in FindObjectsOfType<Button>())
            {
                if (button.name == backButtonStack.Peek())
                {
                    button.onClick.Invoke();
                    break;
                }
            }
        }

        // Rewinding takes precedence over riding; with a game over, pause or finish and no rewind,
        // nothing is driven and the level time stands still.
        if (RewindMode != null)
        {
            updateRewind();
        }
        else if (!GameOver && !UiRefsGame.Paused && !UiRefsGame.LevelFinished)
        {
            updateRiding();
        }

        UiRefsGame.CurrentTime = LevelTime;
        UiRefsGame.BoosterFuel = Bike.BoosterFuel;
        UiRefsGame.ControlScheme = ControlScheme;
        UiRefsGame.Retries = Retries;
        UiRefsGame.ShowControls = RewindMode == null && !GameOver && !UiRefsGame.Paused && !UiRefsGame.LevelFinished;
        Cameraman2D.BoostEffectEnabled = RewindMode == null && !GameOver && UiRefsGame.BoostBtnPressed && Bike.BoosterFuel > 0;
    }

    protected void updateRiding()
    {
        // A key or a held on-screen button counts as pressed; the on-screen buttons are tracked by
        // name in heldButtons.
        UiRefsGame.SpeedBtnPressed = Input.GetKey(KeyCode.UpArrow) || heldButtons.Contains("InGameSpeedBtn");
        UiRefsGame.BrakeBtnPressed = Input.GetKey(KeyCode.DownArrow) || heldButtons.Contains("InGameBrakeBtn");
        UiRefsGame.TiltLeftBtnPressed = Input.GetKey(KeyCode.LeftArrow) || heldButtons.Contains("InGameTiltLeftBtn");
        UiRefsGame.TiltRightBtnPressed = Input.GetKey(KeyCode.RightArrow) || heldButtons.Contains("InGameTiltRightBtn");
        UiRefsGame.BoostBtnPressed = Input.GetKey(KeyCode.LeftShift) || heldButtons.Contains("BoosterBtn");

        // The start overlay stays, and nothing is driven, until the first throttle.
        if (UiRefsGame.StartOverlay && !UiRefsGame.SpeedBtnPressed)
            return;
        UiRefsGame.StartOverlay = false;

        if (UiRefsGame.SpeedBtnPressed)
            Bike.SpeedUp();
        else
            Bike.SlowDown();

        if (UiRefsGame.BrakeBtnPressed)
            Bike.Brake();
        else
            Bike.DontBrake();

        if (UiRefsGame.BoostBtnPressed)
            Bike.Boost();
        else
            Bike.DontBoost();

        // A negative tilt leans left: keys first, then the accelerometer or the drag side.
        float tilt = 0;
        if (UiRefsGame.TiltLeftBtnPressed)
            tilt = -1;
        else if (UiRefsGame.TiltRightBtnPressed)
            tilt = 1;
        else if (ControlScheme == ControlScheme.TiltToRotate)
            tilt = AccelerationInput.Value;
        else if (ControlScheme == ControlScheme.DragToRotate && touches != null)
        {
            foreach (TouchData touch in touches)
            {
                // The last touch that is down or held wins: left of the camera's x leans left, at
                // or right of it leans right.
                if (touch.TouchState == TouchState.Down || touch.TouchState == TouchState.Stay)
                    tilt = touch.TouchPos2D.x < Cameraman2D.GameCamera.transform.position.x ? -1 : 1;
            }
        }
        // Cleared so the same list is not read again in a later frame unless receiveInput2D sets
        // it anew.
        touches = null;

        // Keys and drag give a strength of 1, while TiltToRotate passes the accelerometer value's
        // size on as it is.
        if (tilt < 0)
            Bike.TiltLeft(-tilt);
        else if (tilt > 0)
            Bike.TiltRight(tilt);
        else
            Bike.StopTilt();

        // The time advances only while riding. Each rewinder saves at the rounded millisecond,
        // e.g. 12.3456 s is saved at 12346.
        LevelTime += Time.deltaTime;
        foreach (Rewinder rewinder in rewinders)
        {
            rewinder.Save(toMillisec(LevelTime));
        }
    }

    /// <summary>
    /// Moves the level time within the records, restores every rewinder there and runs the 3-2-1
    /// countdown after Play.
    /// </summary>
    protected void updateRewind()
    {
        // rewinders[0] sets the range for all, e.g. at 0.5 s with a first record at 200 ms, a 0.4
        // s frame lands at 0.2 s, not 0.1 s.
        if (RewindMode == GameRewindMode.Backward)
            LevelTime = Mathf.Max(LevelTime - Time.deltaTime, rewinders[0].GetFirstRecord().TimeInMillisec / 1000f);
        if (RewindMode == GameRewindMode.Forward)
            LevelTime = Mathf.Min(LevelTime + Time.deltaTime, rewinders[0].GetLastRecord().TimeInMillisec / 1000f);

        // Restored every frame, Stop included, so the scene matches LevelTime while the rewind
        // panel is shown.
        foreach (Rewinder rewinder in rewinders)
        {
            rewinder.Restore(toMillisec(LevelTime));
        }

        if (countDown > 0)
        {
            countDown -= Time.deltaTime;
            // CeilToInt shows 3, 2, 1, e.g. 2.4 s left shows 3 and 0.1 s shows 1.
            UiRefsGame.UiRefsGameRewind.SetCountDown(Mathf.CeilToInt(countDown));
            // When the countdown ends, records after the current time are dropped so that riding
            // saves on from here, the rider is connected to the bike again and riding resumes.
            if (countDown <= 0)
            {
                foreach (Rewinder rewinder in rewinders)
                {
                    rewinder.RemoveAllRecordsAfter(toMillisec(LevelTime));
                }
                Bike.Character.ConnectToBike(Bike);
                GameOverDetector.SendMessage("ResetGameOverTrigger");
                UiRefsGame.Rewind = false;
                RewindMode = null;
                GameOver = false;
            }
        }
    }

    /// <summary>
    /// Stops boosting, detaches the rider and turns off trigger handling, then offers a retry.
    /// </summary>
    protected void onGameOverDetected(Collider2D other)
    {
        GameOver = true;
        Bike.DontBoost();
        Bike.DisconnectCharacterFromBike(true);
        Bike.HandleTriggers = false;
        UiRefsGame.Retry = true;
        UiRefsGame.UiRefsGameOutOfRetriesCtn.isShown = Retries <= 0;
    }

    public void TriggerExecuted(TriggerInLevel triggerInLevel)
    {
        // Only the finish trigger counts, and only once per run while riding.
        if (triggerInLevel != FinishTrigger || GameOver || RewindMode != null || UiRefsGame.LevelFinished)
            return;

        UiRefsGame.LevelFinished = true;
        Bike.SlowDown();
        Bike.DontBoost();
        UiRefsGame.OldBestTime = UiRefsGame.BestTime;
        // A null BestTime means no best yet and always counts as new; a comparison with null is
        // false in C#, so the null check decides that case.
        UiRefsGame.NewBestTime = UiRefsGame.BestTime == null || LevelTime < UiRefsGame.BestTime;
        UiRefsGame.LevelFinishedWithNewHighscore = UiRefsGame.NewBestTime;
        if (UiRefsGame.NewBestTime)
            UiRefsGame.BestTime = LevelTime;
    }

    /// <summary>
    /// Puts the bike back at position with a copy of state and uses a retry.
    /// </summary>
    protected void retryFrom(Vector3 position, Bike.CheckpointState state)
    {
        // Rotation is zeroed before Reset, and the stored checkpoint state is then applied through
        // its Clone.
        Bike.transform.position = position;
        Bike.transform.rotation = Quaternion.identity;
        Bike.Reset();
        Bike.SetCheckpointState(state.Clone());
        Bike.HandleTriggers = true;
        // SendMessage calls ResetGameOverTrigger on the detector's object by name.
        GameOverDetector.SendMessage("ResetGameOverTrigger");
        Retries--;
        GameOver = false;
        UiRefsGame.Retry = false;
    }

    protected void setRewindMode(GameRewindMode mode)
    {
        RewindMode = mode;
        UiRefsGame.UiRefsGameRewind.SetMode(mode);
    }

    protected int toMillisec(float time)
    {
        // Rounds to the nearest millisecond, e.g. 1.0004 s gives 1000 and 1.0005 s gives 1001.
        return Mathf.RoundToInt(time * 1000f);
    }

    protected void pushToBackButtonStack(string backBtnName)
    {
        backButtonStack.Push(backBtnName);
    }

    protected void popFromBackButtonStack()
    {
        // Pairs with a push made by the same panel.
        backButtonStack.Pop();
    }

    public void receiveInput2D(List<TouchData> touchDatas)
    {
        touches = touchDatas;
    }

    public void OnPointerDown(GameObject target, Vector2 position)
    {
        // The name is the key, so two held objects with the same name count as one until either is
        // released.
        heldButtons.Add(target.name);
    }

    public void OnPointerUp(GameObject target, Vector2 position)
    {
        heldButtons.Remove(target.name);
        // Button actions run on release; the held state was cleared just before.
        switch (target.name)
        {
            case "InGameRetryFromCheckpointBtn":
                retryFrom(checkpointPosition, checkpointState);
                break;
            case "InGameRestartBtn":
            // A restart also clears the records, re-arms the finish, resets the time scale and
            // shows the start overlay again.
            case "RestartBtn":
                retryFrom(startPosition, startState);
                LevelTime = 0;
                foreach (Rewinder rewinder in rewinders)
                {
                    rewinder.ResetRecords();
                }
                // The finish trigger deactivates its Trigger2D's object when it fires, so it is
                // reactivated here.
                FinishTrigger.Trigger2D.gameObject.SetActive(true);
                Time.timeScale = 1f;
                RewindMode = null;
                UiRefsGame.Rewind = false;
                UiRefsGame.Paused = false;
                UiRefsGame.LevelFinished = false;
                UiRefsGame.StartOverlay = true;
                break;
            case "InGamePauseBtn":
                // Pausing stores the current time scale and sets it to 0; unpausing puts the
                // stored scale back.
                UiRefsGame.Paused = !UiRefsGame.Paused;
                if (UiRefsGame.Paused)
                    timeScaleBeforePause = Time.timeScale;
                Time.timeScale = UiRefsGame.Paused ? 0f : timeScaleBeforePause;
                break;
            // Rewinding for coins only opens the coin store here; Escape closes it through the
            // back-button stack.
            case "InGameStartRewindWithCoinsBtn":
                UiRefsStore.ShowCoinStore = true;
                UiRefsStore.CloseOnBackBtnPress = true;
                UiRefsStore.isShown = true;
                break;
            // The free rewind swaps the retry panel for the rewind panel and starts with the time
            // held.
            case "InGameStartRewindWithForFreeBtn":
                UiRefsGame.Retry = false;
                UiRefsGame.Rewind = true;
                setRewindMode(GameRewindMode.Stop);
                break;
            case "BackwardBtn":
                setRewindMode(GameRewindMode.Backward);
                break;
            case "StopBtn":
                setRewindMode(GameRewindMode.Stop);
                break;
            case "ForwardBtn":
                setRewindMode(GameRewindMode.Forward);
                break;
            // Play holds the time and starts the 3-second countdown; updateRewind resumes riding
            // when it ends.
            case "PlayBtn":
                setRewindMode(GameRewindMode.Stop);
                countDown = 3f;
                break;
        }
    }
}
