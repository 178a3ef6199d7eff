/*
 * Drives a whole level scene through the Host frame loop to check game flow end to end: crashing
 * and the retry panel, retrying from a checkpoint or from the start, rewinding, pausing,
 * restarting, finishing, and the HUD and camera that follow the rider. Each test starts with
 * Host.Reset and builds a fresh LevelScene. It then feeds keys, trigger touches and button clicks
 * between frame steps and asserts on the scene's components. The static helpers bundle the
 * sequences that recur: building a grounded level, holding keys for some frames, crashing,
 * finishing and clicking a named button. The timing assertions count one frame as 0.02 s of level
 * time, so 5 frames of riding give 0.1 s.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameFlowTests
{
    /// <summary>
    /// Builds the scene and lets one frame pass before putting it on ground, then runs another
    /// frame so the grounded state has been seen before a test starts riding.
    /// </summary>
    static LevelScene Level()
    {
        LevelScene scene = new LevelScene();
        Host.Frame();
        scene.SetGround(true);
        Host.Frame();
        return scene;
    }

    /// <summary>
    /// Keys stay held for exactly the given number of frames; the Clear afterwards releases every
    /// key, including ones a test added to Host.Keys directly.
    /// </summary>
    static void Ride(int frames, params KeyCode[] keys)
    {
        Host.Keys.UnionWith(keys);
        Host.Frames(frames);
        Host.Keys.Clear();
    }

    // Spikes under bike and rider, then off them again while the retry panel fades in.
    static void Crash(LevelScene scene)
    {
        scene.Touch("Spikes", true);
        Host.Frame();
        scene.Touch("Spikes", false);
        Host.Frames(45);
    }

    /// <summary>
    /// The button is found by its GameObject name in the scene, so names must match the UI
    /// hierarchy; frames sets how long the test waits after the click, 1 by default.
    /// </summary>
    static void Click(LevelScene scene, string name, int frames = 1)
    {
        Host.Click(scene.Find<Transform>(name).gameObject);
        Host.Frames(frames);
    }

    /// <summary>
    /// Returns the recorded history of the component's transform rewinder, which tests use to check
    /// how many states were recorded and at which times.
    /// </summary>
    static List<Rewinder.Record> Records(Component c)
    {
        return c.GetComponent<RewinderForTransform>().GetAllRecords();
    }

    [Fact]
    public void GameOver_RiderOnSpikes_ShowsRetryPanel()
    {
        Host.Reset();
        LevelScene scene = Level();
        Assert.False(scene.Hud.UiRefsGameRetryCtn.isShown);

        scene.Touch("Spikes", true);
        Host.Frame();

        Assert.True(scene.Main.GameOver);
        Assert.True(scene.Rider.GameOverTriggered);
        Assert.True(scene.Hud.UiRefsGameRetryCtn.isShown);
        Assert.False(scene.Bike.HandleTriggers);
        // With the game over, level time stays frozen even while throttle is held for 10 frames.
        float time = scene.Main.LevelTime;
        Ride(10, KeyCode.UpArrow);
        Assert.Equal(time, scene.Main.LevelTime);
    }

    [Fact]
    public void Retry_FromCheckpoint_RestoresItsPositionAndFuel()
    {
        Host.Reset();
        LevelScene scene = Level();
        // Collecting boost and then reaching the checkpoint saves the checkpoint with the fuel it
        // had then, which the retry must give back as 0.5.
        scene.Touch("BoostItem", true);
        Host.Frame();
        scene.Touch("Checkpoint", true);
        Host.Frame();
        Ride(20, KeyCode.UpArrow, KeyCode.LeftShift);
        // Twenty frames of boosting must burn fuel below 0.45, so the 0.5 after the retry can only
        // come from the checkpoint.
        Assert.True(scene.Bike.BoosterFuel < 0.45f);
        Crash(scene);

        Click(scene, "InGameRetryFromCheckpointBtn");

        Assert.False(scene.Main.GameOver);
        Assert.False(scene.Hud.UiRefsGameRetryCtn.isShown);
        Assert.Equal(new Vector3(40, 2, 0), scene.Bike.transform.position);
        Assert.Equal(0.5f, scene.Bike.BoosterFuel, 3);
        // A fresh level starts with 3 retries, so one retry leaves 2.
        Assert.Equal(2, scene.Hud.Retries);
        Assert.True(scene.Bike.HandleTriggers);
        Assert.False(scene.Rider.GameOverTriggered);
    }

    [Fact]
    public void Camera_LeadsZoomsOffsetsAndShakesWhileBoosting()
    {
        Host.Reset();
        LevelScene scene = Level();
        Camera cam = scene.Camera;
        Host.Frames(100);
        float torsoX = scene.Rider.Torso.transform.position.x;
        // On ground the camera sits 6 units ahead of the torso at orthographic size 10.
        Assert.Equal(torsoX + 6f, cam.transform.position.x, 1);
        Assert.Equal(10f, cam.orthographicSize, 1);

        scene.SetGround(false);
        Host.Frames(200);
        // In the air the camera zooms out to 11.5 and the lead grows in proportion: 6 × 11.5 / 10
        // = 6.9.
        Assert.Equal(11.5f, cam.orthographicSize, 1);
        Assert.Equal(torsoX + 6.9f, cam.transform.position.x, 1);

        // The camera offset zone shifts the view further ahead of the torso and above it.
        scene.Touch("CameraOffset", true);
        Host.Frames(50);
        Assert.True(cam.transform.position.x > torsoX + 7.5f);
        Assert.True(cam.transform.position.y > scene.Rider.Torso.transform.position.y + 0.5f);

        scene.Touch("BoostItem", true);
        Ride(10, KeyCode.LeftShift);
        Assert.True(scene.Cameraman2D.BoostEffectEnabled);
        // While boosting, the camera roll is not zero but stays within 0.2 degrees either way and
        // the background is tinted; 60 frames later the roll is back to zero and the background is
        // white.
        Assert.NotEqual(0f, Mathf.DeltaAngle(0, cam.transform.eulerAngles.z));
        Assert.True(Mathf.Abs(Mathf.DeltaAngle(0, cam.transform.eulerAngles.z)) <= 0.201f);
        Assert.True(scene.Cameraman2D.BackgroundSprite.color.g < 0.95f);
        Host.Frames(60);
        Assert.Equal(0f, cam.transform.eulerAngles.z);
        Assert.Equal(Color.white, scene.Cameraman2D.BackgroundSprite.color);
    }

    [Fact]
    public void Rewind_BackwardRestoresEarlierStateAndPlayResumes()
    {
        Host.Reset();
        LevelScene scene = Level();
        // Free payment lets the rewind start without coins.
        scene.Hud.RewindTimePayment = RewindTimeFor.Free;
        Ride(15, KeyCode.UpArrow);
        scene.Touch("BoostItem", true);
        Host.Frame();
        Ride(20, KeyCode.UpArrow, KeyCode.LeftShift);
        Crash(scene);
        Click(scene, "InGameStartRewindWithForFreeBtn");
        Assert.True(scene.Hud.UiRefsGameRewind.isShown);
        Assert.False(scene.Hud.UiRefsGameRetryCtn.isShown);

        Click(scene, "BackwardBtn", 100);
        // Holding backward for 100 frames runs back to the first record, taken at 0.02 s, which
        // brings back the start position, empty fuel and the boost item.
        Assert.Equal(0.02f, scene.Main.LevelTime, 3);
        Assert.Equal(new Vector3(0, 2, 0), scene.Bike.transform.position);
        Assert.Equal(0f, scene.Bike.BoosterFuel);
        Assert.True(scene.BoostItem.gameObject.activeSelf);

        Click(scene, "ForwardBtn", 10);
        // Ten frames forward from 0.02 s: 0.02 + 10 × 0.02 = 0.22.
        Assert.Equal(0.22f, scene.Main.LevelTime, 3);
        Vector3 pos = scene.Bike.transform.position;
        Click(scene, "StopBtn", 10);
        // Stop freezes the rewound state in place.
        Assert.Equal(pos, scene.Bike.transform.position);
        float rewoundMotorSpeed = scene.Bike.BackWheelJoint.motor.motorSpeed;

        // Throttle held through the countdown carries on from the rewound motor speed.
        Host.Keys.Add(KeyCode.UpArrow);
        Click(scene, "PlayBtn", 155);
        Host.Keys.Clear();
        Assert.True(scene.Bike.BackWheelJoint.motor.motorSpeed <= rewoundMotorSpeed);
        // After the countdown the rewind mode is cleared and the level plays on, so another 10
        // frames of riding push level time past 0.4.
        Assert.Null(scene.Main.RewindMode);
        Assert.False(scene.Main.GameOver);
        Assert.False(scene.Hud.UiRefsGameRewind.isShown);
        Assert.False(scene.Rider.GameOverTriggered);
        Ride(10, KeyCode.UpArrow);
        Assert.True(scene.Main.LevelTime > 0.4f);
    }

    [Fact]
    public void Hud_ShowsTimeOneStarTimeFuelAndButtonColours()
    {
        Host.Reset();
        LevelScene scene = Level();
        UiRefsGame hud = scene.Hud;
        scene.Touch("BoostItem", true);
        Ride(10, KeyCode.UpArrow);
        // Only the Buttons2 control scheme's set is checked: its speed button background shows the
        // plain highlight while throttling and the boost highlight once shift is added.
        UiRefsGame.UiRefsGameButtonSet set = Array.Find(hud.ButtonSets, s => s.ControlScheme == ControlScheme.Buttons2);
        Assert.Equal((Color)Config.COLOR_IN_GAME_BTN_HIGHLIGHTED, set.InGameSpeedBtnBgImg.color);
        Ride(1, KeyCode.UpArrow, KeyCode.LeftShift);
        Assert.Equal((Color)Config.COLOR_IN_GAME_BTN_BOOST_HIGHLIGHTED, set.InGameSpeedBtnBgImg.color);
        Assert.Equal(Utils.formatRaceTime(scene.Main.LevelTime), scene.TimeLbl.text);
        // With the default star times, the label shows the one-star time.
        Assert.Equal("One star: 1:00.000", scene.BestTimeLbl.text);
        // The booster bar's fill follows the bike's fuel value.
        Assert.Equal(scene.Bike.BoosterFuel, scene.Find<Image>("BoosterBarImg").fillAmount);
        Assert.True(scene.Find<Transform>("BoosterBarCtn").gameObject.activeSelf);
    }

    [Fact]
    public void GameOverDetector_FollowsBikeX_ReportsFirstContactOnly_UntilRetry()
    {
        Host.Reset();
        LevelScene scene = Level();
        GameOverDetector detector = scene.GameOverDetector;
        scene.Touch("BoostItem", true);
        Ride(20, KeyCode.UpArrow, KeyCode.LeftShift);
        // After 20 boosted frames the detector trails the bike by at most one unit along x and
        // keeps its fixed height of -30.
        Assert.InRange(scene.Bike.transform.position.x - detector.transform.position.x, 0f, 1f);
        Assert.True(detector.transform.position.x > 3f);
        Assert.Equal(-30f, detector.transform.position.y);

        // The rider's trigger ignores a checkpoint (not ground or spikes).
        scene.Touch("Checkpoint", true);
        Host.Frame();
        Assert.False(scene.Main.GameOver);

        // The detector's callback is wrapped so each report is counted and still passed on to the
        // original handler, so the game over still happens.
        int reports = 0;
        OnGameOverDetected main = detector.OnGameOverDetected;
        detector.OnGameOverDetected = other => { reports++; main(other); };
        Collider2D zone = detector.GetComponent<Collider2D>();
        // The bike and the head both enter the zone, yet only the first contact is reported.
        Host.Enter(scene.Bike.GetComponent<Collider2D>(), zone);
        Host.Frame();
        Host.Enter(scene.Rider.Head.GetComponent<Collider2D>(), zone);
        Host.Frames(45);
        Assert.Equal(1, reports);
        Assert.True(scene.Hud.UiRefsGameRetryCtn.isShown);

        Click(scene, "InGameRetryFromCheckpointBtn");
        // After a retry the detector is armed again and reports the next contact.
        Host.Enter(scene.Bike.GetComponent<Collider2D>(), zone);
        Host.Frame();
        Assert.Equal(2, reports);
        Assert.True(scene.Main.GameOver);
    }

    [Fact]
    public void Retry_WithoutCheckpoint_StartsOver_AndNoRetryLeftShowsOutOfRetries()
    {
        Host.Reset();
        LevelScene scene = Level();
        // With one retry left, the first crash can still be retried but the second cannot.
        scene.Main.Retries = 1;
        scene.Touch("BoostItem", true);
        Ride(20, KeyCode.UpArrow, KeyCode.LeftShift);
        Crash(scene);
        Assert.False(scene.Hud.UiRefsGameOutOfRetriesCtn.isShown);
        Click(scene, "InGameRetryFromCheckpointBtn");
        // Without a checkpoint, the retry starts over at the start position with no fuel.
        Assert.Equal(new Vector3(0, 2, 0), scene.Bike.transform.position);
        Assert.Equal(0f, scene.Bike.BoosterFuel);
        Assert.Equal(0, scene.Hud.Retries);
        Assert.False(scene.Find<Transform>("InGameRestartBtnCtn").gameObject.activeSelf);

        Crash(scene);
        // The extra 20 frames let the out-of-retries panel appear over the retry panel.
        Host.Frames(20);
        Assert.True(scene.Hud.UiRefsGameRetryCtn.isShown && scene.Hud.UiRefsGameOutOfRetriesCtn.isShown);
        Assert.False(scene.Hud.ShowControls);
        Assert.False(scene.Find<Transform>("InGameRetryFromCheckpointBtn").gameObject.activeSelf);
        Assert.False(scene.Find<Transform>("RewindButtonsCtn").gameObject.activeSelf);
        // The retry button is hidden now, so clicking it leaves the game over.
        Click(scene, "InGameRetryFromCheckpointBtn");
        Assert.True(scene.Main.GameOver);
    }

    [Fact]
    public void Rewind_ForwardStopsAtLastRecord_PlayCountsDownAndDropsLaterRecords()
    {
        Host.Reset();
        LevelScene scene = Level();
        scene.Hud.RewindTimePayment = RewindTimeFor.Free;
        Ride(20, KeyCode.UpArrow);
        Crash(scene);
        Click(scene, "InGameStartRewindWithForFreeBtn", 2);
        Button play = scene.Find<Button>("PlayBtn");
        // Right after the rewind opens, the state is at the last record, where play is not
        // offered.
        Assert.False(play.interactable);
        // Converts the time of the bike's last record from milliseconds to seconds.
        float end = Records(scene.Bike)[^1].TimeInMillisec / 1000f;

        Click(scene, "BackwardBtn", 10);
        Assert.True(play.interactable);
        // Ten frames backward move 0.2 s before the end.
        Assert.Equal(end - 0.2f, scene.Main.LevelTime, 3);
        Click(scene, "ForwardBtn", 30);
        // Thirty forward frames would cover 0.6 s, but forward stops at the last record, only 0.2
        // s away.
        Assert.Equal(end, scene.Main.LevelTime, 3);

        Click(scene, "BackwardBtn", 10);
        Click(scene, "PlayBtn");
        TextMeshProUGUI countdown = scene.Find<TextMeshProUGUI>("CountdownLbl");
        // Play starts a countdown from 3 instead of resuming at once.
        Assert.Equal("3", countdown.text);
        Host.Frames(160);
        Assert.False(countdown.gameObject.activeSelf);
        Assert.Null(scene.Main.RewindMode);
        // Once play resumes, the records must still rise strictly in time and end at the current
        // level time, so records past the resume point were dropped.
        List<Rewinder.Record> records = Records(scene.Bike);
        for (int i = 1; i < records.Count; i++)
        {
            Assert.True(records[i].TimeInMillisec > records[i - 1].TimeInMillisec);
        }
        Assert.Equal(Mathf.RoundToInt(scene.Main.LevelTime * 1000), records[^1].TimeInMillisec);
    }

    [Fact]
    public void Camera_ZoomsOutWithSpeedUpToItsCap()
    {
        Host.Reset();
        LevelScene scene = Level();
        // Setting only the torso's velocity drives the zoom.
        scene.Rider.TorsoBody.velocity = new Vector2(35.5f, 0);
        Host.Frames(300);
        // At 35.5 units per second the zoom settles between 17.4 and 17.5, and the background is
        // scaled by size / 10 to keep covering the view.
        Assert.InRange(scene.Camera.orthographicSize, 17.4f, 17.5f);
        Assert.Equal(scene.Camera.orthographicSize / 10f, scene.Cameraman2D.CameraBackground.transform.localScale.x, 4);
        scene.Rider.TorsoBody.velocity = new Vector2(200, 0);
        Host.Frames(300);
        // At 200 units per second the zoom stops at its cap of 25.
        Assert.InRange(scene.Camera.orthographicSize, 24.9f, 25f);
    }

    [Fact]
    public void Hud_TakesTheLevelsNumberAndStarTimesFromMain()
    {
        Host.Reset();
        // The level number and star times are set on Main before the first frame, so the HUD reads
        // them when the scene starts.
        LevelScene scene = new LevelScene();
        scene.Main.Level = 4;
        scene.Main.Star2Time = 0.01f;
        scene.Main.Star0Time = 100f;
        Host.Frame();
        Ride(2, KeyCode.UpArrow);
        Host.Frame();
        UiRefsGame hud = scene.Hud;
        Transform ui = hud.transform;
        UiRefsGame.UiRefsGameButtonSet set = Array.Find(hud.ButtonSets, s => s.ControlScheme == ControlScheme.Buttons2);
        Assert.Equal((4, 4), (hud.Level, hud.LastUnlockedLevel));
        Assert.Equal("3", ui.Find("RetriesLbl").GetComponent<TextMeshProUGUI>().text);
        // The speed button background is at alpha 85 of 255.
        Assert.Equal(85, ((Color32)set.InGameSpeedBtnBgImg.color).a);
        Assert.False(ui.Find("ControlSchemeButtons2TabletCtn").gameObject.activeSelf);
        // The first star image is dimmed to 0.2 alpha and the third is fully shown.
        Assert.Equal(0.2f, ui.Find("Star1Img").GetComponent<Image>().color.a, 3);
        Assert.Equal(1f, ui.Find("Star3Img").GetComponent<Image>().color.a, 3);
        // The Star0Time of 100 s appears in the third star's label as 1 minute 40 seconds.
        Assert.Equal("1:40.000", ui.Find("Star3TimeTMProLbl").GetComponent<TextMeshProUGUI>().text);
        hud.LastUnlockedLevel = 8;
        Host.Frame();
        // Raising the last unlocked level to 8 makes the speed and brake labels show.
        Assert.True(set.InGameSpeedLbl.gameObject.activeSelf && set.InGameBrakeLbl.gameObject.activeSelf);

        // With the platform reported as mobile, the HUD switches on the tablet layout container on
        // the next frame.
        Application.isMobilePlatform = true;
        Host.Frame();
        Assert.True(ui.Find("ControlSchemeButtons2TabletCtn").gameObject.activeSelf);
    }

    [Fact]
    public void StartOverlay_HoldsTheLevelUntilTheFirstThrottle()
    {
        Host.Reset();
        LevelScene scene = Level();
        Host.Frames(10);
        // Before any throttle, the start overlay and the controls show, level time stays at zero
        // and nothing is recorded.
        Assert.True(scene.Find<Transform>("StartOverlayCtn").gameObject.activeSelf);
        Assert.True(scene.Hud.ShowControls);
        Assert.Equal(0f, scene.Main.LevelTime);
        Assert.Empty(Records(scene.Bike));

        Ride(5, KeyCode.UpArrow);
        Assert.False(scene.Find<Transform>("StartOverlayCtn").gameObject.activeSelf);
        Assert.Equal(0.1f, scene.Main.LevelTime, 3);
        // The first throttle hides the overlay; five frames give 0.1 s and one record per frame.
        Assert.Equal(5, Records(scene.Bike).Count);
    }

    [Fact]
    public void OnScreenButtons_HoldTheirControlFromDownToUp()
    {
        Host.Reset();
        LevelScene scene = Level();
        scene.Touch("BoostItem", true);
        GameObject speed = scene.Find<Transform>("InGameSpeedBtn").gameObject;
        // A pointer held down on the on-screen speed button drives the back wheel motor until the
        // pointer is released.
        Host.PointerDown(speed, Vector2.zero);
        Host.Frames(10);
        Assert.True(scene.Hud.SpeedBtnPressed);
        Assert.NotEqual(0f, scene.Bike.BackWheelJoint.motor.motorSpeed);
        Host.PointerUp(speed, Vector2.zero);
        Host.Frame();
        Assert.False(scene.Hud.SpeedBtnPressed);

        GameObject booster = scene.Find<Transform>("BoosterBtn").gameObject;
        float fuel = scene.Bike.BoosterFuel;
        Host.PointerDown(booster, Vector2.zero);
        Host.Frames(5);
        // The booster button burns fuel while it is held.
        Assert.True(scene.Hud.BoostBtnPressed && scene.Bike.BoosterFuel < fuel);
        Host.PointerUp(booster, Vector2.zero);
        Host.Frame();
        Assert.False(scene.Hud.BoostBtnPressed);
    }

    [Fact]
    public void Pause_StandsTheLevelStill_ResumesAtTheTimeScaleBefore()
    {
        Host.Reset();
        LevelScene scene = Level();
        Ride(5, KeyCode.UpArrow);
        // The slow motion area sets the time scale to 0.5 before the pause, and the set velocity
        // makes the movement after resuming visible.
        scene.Touch("SlowMotionArea", true);
        scene.Bike.BikeBody.velocity = new Vector2(10, 0);
        Host.Frame();
        Click(scene, "InGamePauseBtn", 20);
        Assert.True(scene.Hud.UiRefsGamePauseCtn.isShown);
        Assert.Equal(1f, scene.Hud.UiRefsGamePauseCtn.GetComponent<CanvasGroup>().alpha);
        Assert.False(scene.Hud.ShowControls);
        float time = scene.Main.LevelTime;
        Vector3 position = scene.Bike.transform.position;
        Ride(10, KeyCode.UpArrow);
        // While paused, time and position stay fixed despite the throttle.
        Assert.Equal(time, scene.Main.LevelTime);
        Assert.Equal(position, scene.Bike.transform.position);

        Click(scene, "InGamePauseBtn", 2);
        // Unpausing goes back to the 0.5 scale from before the pause, not to 1.
        Assert.Equal(0.5f, Time.timeScale);
        Assert.False(scene.Hud.UiRefsGamePauseCtn.isShown);
        Assert.True(scene.Bike.transform.position.x > position.x);
    }

    [Fact]
    public void Restart_FromThePausePanel_PutsTheBikeBackAtTheStart()
    {
        Host.Reset();
        LevelScene scene = Level();
        scene.Touch("BoostItem", true);
        Ride(20, KeyCode.UpArrow, KeyCode.LeftShift);
        Click(scene, "InGamePauseBtn", 20);
        Click(scene, "RestartBtn", 2);
        Assert.Equal(new Vector3(0, 2, 0), scene.Bike.transform.position);
        // Restart uses one of the three retries, clears fuel, time and records, reopens the start
        // overlay and resets the time scale to 1; the boost item collected earlier stays inactive.
        Assert.Equal((0f, 0f, 2), (scene.Bike.BoosterFuel, scene.Main.LevelTime, scene.Hud.Retries));
        Assert.Empty(Records(scene.Bike));
        Assert.True(scene.Hud.StartOverlay);
        Assert.False(scene.Hud.UiRefsGamePauseCtn.isShown);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(scene.BoostItem.gameObject.activeSelf);
    }

    /// <summary>
    /// Holds contact with the goal for 20 frames so the finish panel can appear, then leaves it.
    /// </summary>
    static void Finish(LevelScene scene)
    {
        scene.Touch("Goal", true);
        Host.Frames(20);
        scene.Touch("Goal", false);
    }

    [Fact]
    public void Finish_ShowsThePanel_KeepsTheBestTime_MarksANewBest()
    {
        Host.Reset();
        LevelScene scene = Level();
        UiRefsGame hud = scene.Hud;
        Ride(30, KeyCode.UpArrow);
        Finish(scene);
        float first = scene.Main.LevelTime;
        // 30 frames at 0.02 s give a first finish time of 0.6.
        Assert.Equal(0.6f, first, 3);
        Assert.True(hud.UiRefsGameLevelFinishedCtn.isShown && hud.NewBestTime);
        Assert.Equal(first, hud.BestTime);
        Assert.False(hud.ShowControls);

        Click(scene, "RestartBtn");
        Assert.False(hud.UiRefsGameLevelFinishedCtn.isShown);
        Ride(10, KeyCode.UpArrow);
        Finish(scene);
        // The second run of 10 frames finishes in 0.2, a new best, and the old best is kept as
        // 0.6.
        Assert.True(hud.NewBestTime);
        Assert.Equal((first, scene.Main.LevelTime), (hud.OldBestTime, hud.BestTime));

        Click(scene, "InGameRestartBtn");
        Ride(20, KeyCode.UpArrow);
        Finish(scene);
        // The third run of 20 frames, 0.4 s, is slower, so the best time stays 0.2.
        Assert.False(hud.NewBestTime);
        Assert.Equal(0.2f, (float)hud.BestTime, 3);
    }

    [Fact]
    public void Rewind_CostsCoins_TheCoinButtonOpensTheCoinStore()
    {
        Host.Reset();
        LevelScene scene = Level();
        Ride(5, KeyCode.UpArrow);
        Crash(scene);
        // Rewind is paid by default, so the free button is hidden.
        Assert.False(scene.Find<Transform>("InGameStartRewindWithForFreeBtn").gameObject.activeSelf);
        Click(scene, "InGameStartRewindWithCoinsBtn");
        // The coins button opens the coin store set to close on the back button, and the rewind
        // does not start.
        Assert.True(scene.Store.isShown && scene.Store.ShowCoinStore && scene.Store.CloseOnBackBtnPress);
        Assert.Null(scene.Main.RewindMode);
        Assert.True(scene.Main.GameOver);
        // Switching the store to bikes shows the bike panel after 20 frames.
        scene.Store.ShowBikeStore = true;
        Host.Frames(20);
        Assert.True(scene.Store.UiRefsStoreBikes.isShown);
    }
}
