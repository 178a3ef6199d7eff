using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level's start: joins bike, rider, camera, HUD, input, panels and rewinders, drives the bike
/// from the keyboard, tilt or drag, and handles game over, retry and rewind.
/// </summary>
public class Main : MonoBehaviour, IUiInputReceiver, I2dInputReceiver
{
    public delegate void OnPushToBackButtonStack(string backBtnName);
    public delegate void OnPopFromBackButtonStack();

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
    public int Retries = 3;

    [System.NonSerialized]
    public float LevelTime;
    /// <summary>
    /// Null while riding; set while the rewind panel is shown.
    /// </summary>
    [System.NonSerialized]
    public GameRewindMode? RewindMode;
    [System.NonSerialized]
    public bool GameOver;

    protected Stack<string> backButtonStack = new Stack<string>();
    protected Rewinder[] rewinders;
    protected Vector3 checkpointPosition;
    protected Bike.CheckpointState checkpointState;
    protected List<TouchData> touches;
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
        checkpointPosition = Bike.transform.position;
        checkpointState = Bike.GetCheckpointState();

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
                Cameraman2D.AdditionalZoomOffset = trigger.VectorValue.x;
                Cameraman2D.AdditionalZoomOffsetTimer = trigger.FloatValue;
            });

        Bike.Character.OnGameOverDetected = onGameOverDetected;
        GameOverDetector.OnGameOverDetected = onGameOverDetected;

        rewinders = FindObjectsOfType<Rewinder>();
        foreach (Rewinder rewinder in rewinders)
        {
            rewinder.Init();
        }

        InputController.addInputReceiver(this);
        // No coin balance or ad service here, so rewinding is offered for free.
        UiRefsGame.RewindTimePayment = RewindTimeFor.Free;
    }

    void Update()
    {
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

        if (RewindMode != null)
        {
            updateRewind();
        }
        else if (!GameOver)
        {
            updateRiding();
        }

        UiRefsGame.CurrentTime = LevelTime;
        UiRefsGame.BoosterFuel = Bike.BoosterFuel;
        UiRefsGame.ControlScheme = ControlScheme;
        UiRefsGame.Retries = Retries;
        Cameraman2D.BoostEffectEnabled = RewindMode == null && !GameOver && UiRefsGame.BoostBtnPressed && Bike.BoosterFuel > 0;
    }

    protected void updateRiding()
    {
        UiRefsGame.SpeedBtnPressed = Input.GetKey(KeyCode.UpArrow);
        UiRefsGame.BrakeBtnPressed = Input.GetKey(KeyCode.DownArrow);
        UiRefsGame.TiltLeftBtnPressed = Input.GetKey(KeyCode.LeftArrow);
        UiRefsGame.TiltRightBtnPressed = Input.GetKey(KeyCode.RightArrow);
        UiRefsGame.BoostBtnPressed = Input.GetKey(KeyCode.LeftShift);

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
                if (touch.TouchState == TouchState.Down || touch.TouchState == TouchState.Stay)
                    tilt = touch.TouchPos2D.x < Cameraman2D.GameCamera.transform.position.x ? -1 : 1;
            }
        }
        touches = null;

        if (tilt < 0)
            Bike.TiltLeft(-tilt);
        else if (tilt > 0)
            Bike.TiltRight(tilt);
        else
            Bike.StopTilt();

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
        if (RewindMode == GameRewindMode.Backward)
            LevelTime = Mathf.Max(LevelTime - Time.deltaTime, rewinders[0].GetFirstRecord().TimeInMillisec / 1000f);
        if (RewindMode == GameRewindMode.Forward)
            LevelTime = Mathf.Min(LevelTime + Time.deltaTime, rewinders[0].GetLastRecord().TimeInMillisec / 1000f);

        foreach (Rewinder rewinder in rewinders)
        {
            rewinder.Restore(toMillisec(LevelTime));
        }

        if (countDown > 0)
        {
            countDown -= Time.deltaTime;
            UiRefsGame.UiRefsGameRewind.SetCountDown(Mathf.CeilToInt(countDown));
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

    protected void onGameOverDetected(Collider2D other)
    {
        GameOver = true;
        Bike.DontBoost();
        Bike.DisconnectCharacterFromBike(true);
        Bike.HandleTriggers = false;
        UiRefsGame.Retry = true;
    }

    protected void setRewindMode(GameRewindMode mode)
    {
        RewindMode = mode;
        UiRefsGame.UiRefsGameRewind.SetMode(mode);
    }

    protected int toMillisec(float time)
    {
        return Mathf.RoundToInt(time * 1000f);
    }

    protected void pushToBackButtonStack(string backBtnName)
    {
        backButtonStack.Push(backBtnName);
    }

    protected void popFromBackButtonStack()
    {
        backButtonStack.Pop();
    }

    public void receiveInput2D(List<TouchData> touchDatas)
    {
        touches = touchDatas;
    }

    public void OnPointerDown(GameObject target, Vector2 position)
    {
    }

    public void OnPointerUp(GameObject target, Vector2 position)
    {
        switch (target.name)
        {
            case "InGameRetryFromCheckpointBtn":
                Bike.transform.position = checkpointPosition;
                Bike.transform.rotation = Quaternion.identity;
                Bike.Reset();
                Bike.SetCheckpointState(checkpointState.Clone());
                Bike.HandleTriggers = true;
                GameOverDetector.SendMessage("ResetGameOverTrigger");
                Retries--;
                GameOver = false;
                UiRefsGame.Retry = false;
                break;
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
            case "PlayBtn":
                setRewindMode(GameRewindMode.Stop);
                countDown = 3f;
                break;
        }
    }
}
