/*
 * Creates a playable level in code and exposes its parts for driving it. The constructor builds
 * under an inactive root in this order: bike (AddBike, Wheel), rider (AddRider, Limb), camera,
 * input, game-over strip, then BuildUi (Panel, EventButton, BackButton) and BuildLevelObjects
 * (Trigger, Trigger2DChild). Last it hands Main its references. Fill uses reflection to give every
 * still-null serialized reference a named child, recursing into the game's own scripts; later
 * lookups by name depend on those children. After construction, SetGround and Touch feed simulated
 * contacts to Host through Contact, and Find locates objects by name under Root.
 */
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the level scene Unity would load: Main, bike and rider, camera, HUD and menu panels,
/// level objects and rewinders. Everything is built under an inactive root that is activated at
/// the end, so every Awake sees its references set, as after a scene load.
/// </summary>
public class LevelScene
{
    /// <summary>
    /// Parent of every object built here; Find searches under it, inactive objects included.
    /// </summary>
    public GameObject Root;
    /// <summary>
    /// Receives all of its references at the end of the constructor, after BuildUi and
    /// BuildLevelObjects have created them.
    /// </summary>
    public Main Main;

    public Bike Bike;
    public Character Rider;
    /// <summary>
    /// The same component as Rider.GameOverTrigger; it sits on a child of the head, so it moves
    /// with the head.
    /// </summary>
    public GameOverTrigger RiderGameOverTrigger;
    public Camera Camera;
    public Cameraman2D Cameraman2D;
    public InputController InputController;
    public AccelerationInput AccelerationInput;
    public GameOverDetector GameOverDetector;

    public Canvas Canvas;
    public EventSystem EventSystem;
    public InputUiManager InputUiManager;
    public UiRefsGame Hud;
    public TextMeshProUGUI TimeLbl;
    public TextMeshProUGUI BestTimeLbl;
    public TextMeshProUGUI StuntTextLbl;
    public GameObject StuntCtn;
    public GameDebug GameDebug;
    public UiRefsDebug UiRefsDebug;

    public UiRefsStore Store;
    public UiRefsVoucherCtn Voucher;
    public UiRefsControlsCtn Controls;
    public UiRefsFacebookShareOverlay FacebookShare;
    public UiRefsHandposture Handposture;
    public UiRefsBugReportCtn BugReport;
    public UiRefsManageAccountOverlay ManageAccount;

    /// <summary>
    /// The collider that SetGround pairs with the bike's ground triggers.
    /// </summary>
    public Collider2D Ground;
    /// <summary>
    /// A bare trigger box with no script; Touch("Spikes", ...) is the only way it is contacted.
    /// </summary>
    public Collider2D Spikes;
    public ItemInLevel BoostItem;
    public TriggerInLevel Checkpoint;
    public TriggerInLevel CameraOffsetTrigger;
    public TriggerAreaInLevel SlowMotionArea;
    public InGameTutorialSign TutorialSign;
    public ObstacleSquare Obstacle;
    public ExplosiveBarrel Barrel;
    public GoalBreaker Goal;

    public LevelScene()
    {
        Root = new GameObject("Level");
        Root.SetActive(false);
        // Reused for the wheels and for every trigger mask in BuildLevelObjects, as 1 <<
        // bikeLayer.
        int bikeLayer = LayerMask.NameToLayer("Bike");

        Main = Child("Main", Root).AddComponent<Main>();

        // Bike: body with wheels on wheel joints, ground triggers and sprites.
        GameObject bikeGo = Child("Bike", Root, bikeLayer);
        // Wheels sit 1 below the body and have radius 1, so their bottoms reach y 2 - 1 - 1 = 0.
        // That is the top of the ground box (centre -1, height 2).
        bikeGo.transform.position = new Vector3(0, 2, 0);
        Bike = AddBike(bikeGo);
        Rider = AddRider(Child("Rider", Root, LayerMask.NameToLayer("Character")));
        // Limbs are placed by local offsets, so they land relative to the bike.
        Rider.transform.position = bikeGo.transform.position;
        // This is set before Fill, because Fill skips non-null fields. Fill then only adds
        // children for Bike's remaining unset references.
        Bike.Character = Rider;
        Fill(Bike, bikeGo.transform, false);

        // Camera following the rider.
        GameObject cameraGo = Child("Camera", Root);
        Camera = cameraGo.AddComponent<Camera>();
        Camera.orthographicSize = 10;
        Cameraman2D = cameraGo.AddComponent<Cameraman2D>();
        Cameraman2D.GameCamera = Camera;
        Cameraman2D.Character = Rider;
        Cameraman2D.Bike = Bike;
        // A child of the camera, so the background moves with it.
        Cameraman2D.CameraBackground = Child("CameraBackground", cameraGo);
        Cameraman2D.BackgroundSprite = Cameraman2D.CameraBackground.AddComponent<SpriteRenderer>();
        // The camera has no Rigidbody2D, so it gets only the transform and script rewinders.
        Rewinders(cameraGo, Cameraman2D);

        GameObject inputGo = Child("Input", Root);
        InputController = inputGo.AddComponent<InputController>();
        InputController.Camera = Camera;
        AccelerationInput = inputGo.AddComponent<AccelerationInput>();
        GameObject detectorGo = Child("GameOverDetector", Root);
        // Centre y -30, width 1000 and height 2: a trigger strip well below the ground, from x
        // -500 to 500.
        detectorGo.transform.position = new Vector3(0, -30, 0);
        Box(detectorGo, 1000, 2);
        GameOverDetector = detectorGo.AddComponent<GameOverDetector>();
        GameOverDetector.Bike = Bike;

        // BuildUi reads Main (GameDebug, InputUiManager receivers). BuildLevelObjects reads Bike
        // and Main (barrel receivers, finish trigger). Both must run after those exist and before
        // Main is wired below.
        BuildUi();
        BuildLevelObjects(bikeLayer);

        Main.Bike = Bike;
        Main.Cameraman2D = Cameraman2D;
        Main.UiRefsGame = Hud;
        Main.InputController = InputController;
        Main.AccelerationInput = AccelerationInput;
        Main.GameOverDetector = GameOverDetector;
        Main.UiRefsStore = Store;
        Main.UiRefsVoucherCtn = Voucher;
        Main.UiRefsControlsCtn = Controls;
        Main.UiRefsFacebookShareOverlay = FacebookShare;
        Main.UiRefsHandposture = Handposture;
        Main.UiRefsBugReportCtn = BugReport;
        Main.UiRefsManageAccountOverlay = ManageAccount;
        // Star times fall as the stars rise: 60, 45, 30.
        Main.Level = 5;
        Main.Star0Time = 60;
        Main.Star1Time = 45;
        Main.Star2Time = 30;

        Root.SetActive(true);
    }

    /// <summary>
    /// The body is a mass-20 rigidbody with a solid 4×2 box. Each wheel is a separate rigidbody,
    /// tied to the body by a WheelJoint2D on the body object.
    /// </summary>
    protected Bike AddBike(GameObject go)
    {
        Rigidbody2D body = go.AddComponent<Rigidbody2D>();
        body.mass = 20;
        // Box always creates a trigger, so the body's box is turned solid afterwards.
        Box(go, 4, 2).isTrigger = false;
        BikeDefaultSprites sprites = go.AddComponent<BikeDefaultSprites>();
        sprites.Body = Child("BodySprite", go).AddComponent<SpriteRenderer>();
        sprites.Back = Child("BackSprite", go).AddComponent<SpriteRenderer>();
        sprites.FrontWheel = Child("FrontWheelSprite", go).AddComponent<SpriteRenderer>();
        sprites.BackWheel = Child("BackWheelSprite", go).AddComponent<SpriteRenderer>();
        // One placeholder sprite per array, normal and popped wheels alike.
        sprites.BodySprites = new[] { NewSprite("Body") };
        sprites.FrontWheelNormalSprites = new[] { NewSprite("FrontWheel") };
        sprites.FrontWheelPoppedSprites = new[] { NewSprite("FrontWheelPopped") };
        sprites.BackWheelNormalSprites = new[] { NewSprite("BackWheel") };
        sprites.BackWheelPoppedSprites = new[] { NewSprite("BackWheelPopped") };

        Bike bike = go.AddComponent<Bike>();
        bike.BikeBody = body;
        bike.CenterOfMass = Child("CenterOfMass", go);
        // The centre-of-mass marker sits half a unit below the body centre.
        bike.CenterOfMass.transform.localPosition = new Vector3(0, -0.5f, 0);
        // Wheel writes the wheel's body and inner trigger straight into the bike's fields through
        // out. The front wheel is at x +2, the back at x -2.
        bike.FrontWheel = Wheel("FrontWheel", go, new Vector3(2, -1, 0), out bike.FrontWheelBody, out bike.FrontWheelInnerGroundTouchTrigger);
        bike.BackWheel = Wheel("BackWheel", go, new Vector3(-2, -1, 0), out bike.BackWheelBody, out bike.BackWheelInnerGroundTouchTrigger);
        // Both joints live on the body object; connectedBody is the only setting given, which
        // links each joint to its wheel.
        bike.FrontWheelJoint = go.AddComponent<WheelJoint2D>();
        bike.FrontWheelJoint.connectedBody = bike.FrontWheelBody;
        bike.BackWheelJoint = go.AddComponent<WheelJoint2D>();
        bike.BackWheelJoint.connectedBody = bike.BackWheelBody;
        GameObject groundTrigger = Child("GroundTouchTrigger", go);
        // 5×3, larger than the 4×2 body, so it reaches past the body on every side.
        Box(groundTrigger, 5, 3);
        bike.GroundTouchTrigger = groundTrigger.AddComponent<GroundTouchTrigger>();
        // The body has a Rigidbody2D, so the bike gets transform, rigidbody and script rewinders.
        Rewinders(go, bike);
        return bike;
    }

    /// <summary>
    /// The wheel stays on the bike's layer. Its inner circle trigger becomes one of the
    /// GroundTouchTriggers that SetGround reaches.
    /// </summary>
    protected GameObject Wheel(string name, GameObject bike, Vector3 localPosition, out Rigidbody2D body, out GroundTouchTrigger innerTrigger)
    {
        GameObject wheel = Child(name, bike, bike.layer);
        wheel.transform.localPosition = localPosition;
        body = wheel.AddComponent<Rigidbody2D>();
        wheel.AddComponent<CircleCollider2D>().radius = 1;
        GameObject inner = Child(name + "InnerGroundTouchTrigger", wheel, bike.layer);
        inner.AddComponent<CircleCollider2D>().isTrigger = true;
        innerTrigger = inner.AddComponent<GroundTouchTrigger>();
        // A null script gives only transform and rigidbody rewinders.
        Rewinders(wheel, null);
        return wheel;
    }

    /// <summary>
    /// The ragdoll: six limbs, the rider's own joints first, then the joints that pin it to the
    /// bike (second hinge on lower arm and leg, hip and chest distance joints, chest spring).
    /// </summary>
    protected Character AddRider(GameObject go)
    {
        Character rider = go.AddComponent<Character>();
        // Hinge counts per limb: head 1, torso 0, upper arm 1, lower arm 2, upper leg 1, lower leg
        // 2.
        rider.Head = Limb("Head", go, 1, out rider.HeadBody);
        rider.Torso = Limb("Torso", go, 0, out rider.TorsoBody);
        rider.Torso.AddComponent<DistanceJoint2D>();
        rider.Torso.AddComponent<DistanceJoint2D>();
        rider.SpringConnectionJointChest = rider.Torso.AddComponent<SpringJoint2D>();
        rider.UpperArm = Limb("UpperArm", go, 1, out rider.UpperArmBody);
        rider.LowerArm = Limb("LowerArm", go, 2, out rider.LowerArmBody);
        rider.UpperLeg = Limb("UpperLeg", go, 1, out rider.UpperLegBody);
        rider.LowerLeg = Limb("LowerLeg", go, 2, out rider.LowerLegBody);
        // Only the hinge GetComponent returns is stored; on the two-hinge limbs the other hinge is
        // left unassigned here.
        rider.HeadJoint = rider.Head.GetComponent<HingeJoint2D>();
        rider.UpperArmJoint = rider.UpperArm.GetComponent<HingeJoint2D>();
        rider.LowerArmJoint = rider.LowerArm.GetComponent<HingeJoint2D>();
        rider.UpperLegJoint = rider.UpperLeg.GetComponent<HingeJoint2D>();
        rider.LowerLegJoint = rider.LowerLeg.GetComponent<HingeJoint2D>();
        rider.HeadSprites = new[] { NewSprite("Head") };
        // Only the head gets a sprite renderer.
        rider.Head.AddComponent<SpriteRenderer>();
        rider.Head.transform.localPosition = new Vector3(0, 3, 0);
        rider.Torso.transform.localPosition = new Vector3(0, 1.5f, 0);

        // It is a child of the head, so the head's movement carries it.
        GameObject trigger = Child("GameOverTrigger", rider.Head, go.layer);
        trigger.AddComponent<CircleCollider2D>().isTrigger = true;
        rider.GameOverTrigger = RiderGameOverTrigger = trigger.AddComponent<GameOverTrigger>();
        // The rider root has no Rigidbody2D, so it gets only transform and script rewinders; the
        // limbs get none.
        Rewinders(go, rider);
        return rider;
    }

    /// <summary>
    /// Only the exact name "Head" gets a circle collider; every other limb gets a box.
    /// </summary>
    protected GameObject Limb(string name, GameObject rider, int hinges, out Rigidbody2D body)
    {
        GameObject limb = Child(name, rider, rider.layer);
        body = limb.AddComponent<Rigidbody2D>();
        if (name == "Head")
            limb.AddComponent<CircleCollider2D>();
        else
            limb.AddComponent<BoxCollider2D>();
        for (int i = 0; i < hinges; i++)
        {
            limb.AddComponent<HingeJoint2D>();
        }
        return limb;
    }

    /// <summary>
    /// Only the HUD starts shown; every other panel is built hidden.
    /// </summary>
    protected void BuildUi()
    {
        GameObject eventSystemGo = Child("EventSystem", Root);
        EventSystem = eventSystemGo.AddComponent<EventSystem>();
        GameObject canvasGo = Child("Canvas", Root);
        canvasGo.AddComponent<RectTransform>().sizeDelta = new Vector2(1280, 720);
        Canvas = canvasGo.AddComponent<Canvas>();

        Hud = Panel<UiRefsGame>("UiRefsGame", canvasGo, true);
        // One button set per ControlScheme value, in enum order.
        var buttonSets = Enum.GetValues(typeof(ControlScheme));
        Hud.ButtonSets = new UiRefsGame.UiRefsGameButtonSet[buttonSets.Length];
        for (int i = 0; i < buttonSets.Length; i++)
        {
            Hud.ButtonSets[i] = new UiRefsGame.UiRefsGameButtonSet();
            Hud.ButtonSets[i].ControlScheme = (ControlScheme)buttonSets.GetValue(i);
            // The boxed enum value prints its name, e.g. "ButtonSetButtons2".
            GameObject buttonSet = Child("ButtonSet" + buttonSets.GetValue(i), Hud.transform.gameObject);
            // Only the Buttons2 set gets the four on-screen buttons built explicitly.
            if (Hud.ButtonSets[i].ControlScheme == ControlScheme.Buttons2)
            {
                // The on-screen buttons, each holding its background image.
                foreach (string button in new[] { "InGameSpeedBtn", "InGameBrakeBtn", "InGameTiltLeftBtn", "InGameTiltRightBtn" })
                {
                    Image image = Child(button + "BgImg", EventButton(buttonSet, button)).AddComponent<Image>();
                    // The public field must share the name "<button>BgImg". Without it GetField
                    // returns null and SetValue throws.
                    typeof(UiRefsGame.UiRefsGameButtonSet).GetField(button + "BgImg").SetValue(Hud.ButtonSets[i], image);
                }
            }
            // Runs after the BgImg fields are set, so Fill leaves them alone and only adds the
            // set's other references.
            Fill(Hud.ButtonSets[i], buttonSet.transform, true);
        }
        // These containers exist only because Panel's Fill made a child for each Hud field of that
        // name. EventButton adds the named button under each one.
        EventButton(Hud.transform.Find("InGamePauseBtnCtn").gameObject, "InGamePauseBtn");
        EventButton(Hud.transform.Find("InGameRestartBtnCtn").gameObject, "InGameRestartBtn");
        EventButton(Hud.UiRefsGamePauseCtn.transform.Find("RestartBtnCtn").gameObject, "RestartBtn");
        EventButton(Hud.UiRefsGameLevelFinishedCtn.transform.Find("RestartBtnCtn").gameObject, "RestartBtn");
        // Fill added each field's own component type, which is why GetComponent finds the labels
        // here.
        TimeLbl = Hud.transform.Find("TimeLbl").GetComponent<TextMeshProUGUI>();
        BestTimeLbl = Hud.transform.Find("BestTimeLbl").GetComponent<TextMeshProUGUI>();
        StuntTextLbl = Hud.transform.Find("StuntTextLbl").GetComponent<TextMeshProUGUI>();
        StuntCtn = Hud.transform.Find("StuntCtn").gameObject;

        // Its Awake, like every other, waits until Root is activated.
        UiRefsDebug = Panel<UiRefsDebug>("UiRefsDebug", canvasGo, false);
        // Not on the hidden panel itself: GameDebug's Start is what shows the panel.
        GameDebug = Child("GameDebug", Root).AddComponent<GameDebug>();
        GameDebug.uiRefs = UiRefsDebug;
        GameDebug.main = Main;

        Store = Panel<UiRefsStore>("UiRefsStore", canvasGo, false);
        // The bike carousel: three bikes 300 apart.
        ScrollViewStoreBikes bikes = Store.UiRefsStoreBikes.ScrollViewStoreBikes;
        bikes.canvas = Canvas;
        // Adding a RectTransform replaces the plain Transform, so the content can hold
        // RectTransform snap targets.
        bikes.scrollRect.content = Child("Content", bikes.gameObject).AddComponent<RectTransform>();
        bikes.snapTargets = new RectTransform[3];
        for (int i = 0; i < bikes.snapTargets.Length; i++)
        {
            GameObject bike = Child("Bike" + i, bikes.scrollRect.content.gameObject);
            bikes.snapTargets[i] = bike.AddComponent<RectTransform>();
            // The targets sit at x 0, 300 and 600 inside the content.
            bikes.snapTargets[i].localPosition = new Vector3(i * 300, 0, 0);
            bike.AddComponent<CanvasGroup>();
            // Each item is filled as UI, so its ...Btn children get event triggers.
            Fill(bike.AddComponent<UiRefsStoreBikesScrollItem>(), bike.transform, true);
        }
        Voucher = Panel<UiRefsVoucherCtn>("UiRefsVoucherCtn", canvasGo, false);
        Controls = Panel<UiRefsControlsCtn>("UiRefsControlsCtn", canvasGo, false);
        FacebookShare = Panel<UiRefsFacebookShareOverlay>("UiRefsFacebookShareOverlay", canvasGo, false);
        Handposture = Panel<UiRefsHandposture>("UiRefsHandposture", canvasGo, false);
        BugReport = Panel<UiRefsBugReportCtn>("UiRefsBugReportCtn", canvasGo, false);
        ManageAccount = Panel<UiRefsManageAccountOverlay>("UiRefsManageAccountOverlay", canvasGo, false);
        // The second argument is the panel's own back field name, which differs per panel.
        BackButton(Store, "BackBtn");
        BackButton(Voucher, "BackBtn");
        BackButton(Controls, "ControlsBackBtn");
        BackButton(FacebookShare, "BackBtn");
        BackButton(Handposture, "OkBtn");
        BackButton(BugReport, "MainBackBtn");
        BackButton(ManageAccount, "BackBtn");

        // Added last, so its Awake finds every event trigger of the canvas.
        InputUiManager = canvasGo.AddComponent<InputUiManager>();
        // Pointer events are forwarded to Main and to the debug panel.
        InputUiManager.receivers = new[] { Main.gameObject, UiRefsDebug.transform.gameObject };
    }

    /// <summary>
    /// Lays the level along x: boost 20, checkpoint 40, camera offset 60, slow motion 80, sign 85,
    /// obstacle 90, barrel 100, spikes 120, goal 150.
    /// </summary>
    protected void BuildLevelObjects(int bikeLayer)
    {
        GameObject ground = Child("Ground", Root, LayerMask.NameToLayer("Ground"));
        // Centre y -1 and height 2 put the top at y 0, spanning x -500 to 500. The ground stays a
        // trigger, so ground contact comes only from SetGround.
        Ground = Box(ground, 1000, 2);
        ground.transform.position = new Vector3(0, -1, 0);
        GameObject spikes = Child("Spikes", Root, LayerMask.NameToLayer("Spikes"));
        Spikes = Box(spikes, 4, 1);
        spikes.transform.position = new Vector3(120, 0, 0);

        BoostItem = Trigger<ItemInLevel>("BoostItem", new Vector3(20, 2, 0), TriggerInLevel.TriggerKey.Boost, bikeLayer);
        // The boost item's amount, 0.5; CameraOffset below carries both a float and a vector.
        BoostItem.FloatValue = 0.5f;
        BoostItem.ItemSpriteRenderer = BoostItem.gameObject.AddComponent<SpriteRenderer>();
        Checkpoint = Trigger<TriggerInLevel>("Checkpoint", new Vector3(40, 2, 0), TriggerInLevel.TriggerKey.Checkpoint, bikeLayer);
        CameraOffsetTrigger = Trigger<TriggerInLevel>("CameraOffset", new Vector3(60, 2, 0), TriggerInLevel.TriggerKey.CameraOffset, bikeLayer);
        CameraOffsetTrigger.FloatValue = 2f;
        CameraOffsetTrigger.VectorValue = new Vector2(4, 3);

        GameObject obstacleGo = Child("Obstacle", Root);
        obstacleGo.transform.position = new Vector3(90, 10, 0);
        Rigidbody2D obstacleBody = obstacleGo.AddComponent<Rigidbody2D>();
        // A solid 2×2 box with its own body, dropped from height 10.
        Box(obstacleGo, 2, 2).isTrigger = false;
        Obstacle = obstacleGo.AddComponent<ObstacleSquare>();
        Obstacle.RigidBody = obstacleBody;
        Obstacle.Delay = 0.5f;
        // Runs after RigidBody and Delay are set, so Fill keeps them.
        Fill(Obstacle, obstacleGo.transform, false);
        Rewinders(obstacleGo, Obstacle);

        GameObject signGo = Child("TutorialSign", Root);
        signGo.transform.position = new Vector3(85, 5, 0);
        TutorialSign = signGo.AddComponent<InGameTutorialSign>();
        Fill(TutorialSign, signGo.transform, true);

        GameObject areaGo = Child("SlowMotionArea", Root);
        areaGo.transform.position = new Vector3(80, 2, 0);
        SlowMotionArea = areaGo.AddComponent<TriggerAreaInLevel>();
        SlowMotionArea.Key = TriggerAreaInLevel.TriggerKey.SlowMotion;
        SlowMotionArea.FloatValue = 0.5f;
        // These are the objects that receive what the area triggers.
        SlowMotionArea.receiversInLevel = new[] { signGo, obstacleGo };
        // Same mask scheme as Trigger: with the Bike layer at 8 the mask is 1 << 8 = 256.
        SlowMotionArea.triggerLayers = 1 << bikeLayer;
        SlowMotionArea.Trigger2D = Trigger2DChild("Trigger2D", areaGo, SlowMotionArea);
        Rewinders(areaGo, SlowMotionArea);

        GameObject barrelGo = Child("Barrel", Root);
        barrelGo.transform.position = new Vector3(100, 1, 0);
        barrelGo.AddComponent<SpriteRenderer>();
        Barrel = barrelGo.AddComponent<ExplosiveBarrel>();
        // All three barrel triggers forward to the barrel itself. Only the registration trigger
        // gets radius 3.
        Barrel.TriggerType = ExplosiveBarrel.TriggeredBy.Distance;
        Barrel.triggerLayers = 1 << bikeLayer;
        // The barrel's receivers are the bike and the obstacle.
        Barrel.receiversInLevel = new[] { Bike.gameObject, obstacleGo };
        Barrel.RemoteTrigger = Trigger2DChild("RemoteTrigger", barrelGo, Barrel);
        Barrel.RegistrationTrigger = Trigger2DChild("RegistrationTrigger", barrelGo, Barrel);
        Barrel.RegistrationTrigger.GetComponent<CircleCollider2D>().radius = 3;
        Barrel.ExplosionTrigger = Trigger2DChild("ExplosionTrigger", barrelGo, Barrel);
        Barrel.NormalSprite = NewSprite("Barrel");
        Barrel.PressurizedSprite = NewSprite("BarrelPressurized");
        Barrel.ExplodedSprite = NewSprite("BarrelExploded");
        Fill(Barrel, barrelGo.transform, false);
        Rewinders(barrelGo, Barrel);

        GameObject goalGo = Child("Goal", Root);
        goalGo.transform.position = new Vector3(150, 2, 0);
        // A 2×6 trigger box at the goal.
        Box(goalGo, 2, 6);
        Goal = goalGo.AddComponent<GoalBreaker>();
        Goal.goalSpriteRenderer = goalGo.AddComponent<SpriteRenderer>();
        Goal.GoalSprite = NewSprite("Goal");
        Goal.GoalBrokenSprite = NewSprite("GoalBroken");
        // The goal starts with its intact sprite.
        Goal.goalSpriteRenderer.sprite = Goal.GoalSprite;
        // Either the bike layer or the Character layer is matched.
        Goal.breakGoalLayerA = 1 << bikeLayer;
        Goal.breakGoalLayerB = 1 << LayerMask.NameToLayer("Character");
        // The finish trigger is created at world zero under Root. Reparenting with
        // worldPositionStays false keeps local zero, which lands it at the goal's (150, 2). Its
        // empty receiver list is then replaced by Main.
        Main.FinishTrigger = Trigger<TriggerInLevel>("FinishTrigger", Vector3.zero, TriggerInLevel.TriggerKey.Trigger, bikeLayer);
        Main.FinishTrigger.transform.SetParent(goalGo.transform, false);
        Main.FinishTrigger.receiversInLevel = new[] { Main.gameObject };
    }

    /// <summary>
    /// The trigger starts with an empty receiver array, which callers may replace. It has no
    /// Rigidbody2D, so it gets only transform and script rewinders.
    /// </summary>
    protected T Trigger<T>(string name, Vector3 position, TriggerInLevel.TriggerKey key, int bikeLayer) where T : TriggerInLevel
    {
        GameObject go = Child(name, Root);
        go.transform.position = position;
        T trigger = go.AddComponent<T>();
        trigger.Key = key;
        trigger.triggerLayers = 1 << bikeLayer;
        trigger.receiversInLevel = new GameObject[0];
        trigger.Trigger2D = Trigger2DChild("Trigger2D", go, trigger);
        Rewinders(go, trigger);
        return trigger;
    }

    protected Trigger2D Trigger2DChild(string name, GameObject parent, MonoBehaviour receiver)
    {
        GameObject go = Child(name, parent);
        // A circle trigger that reports to the given receiver.
        go.AddComponent<CircleCollider2D>().isTrigger = true;
        Trigger2D trigger = go.AddComponent<Trigger2D>();
        trigger.TriggerReceiver = receiver;
        return trigger;
    }

    /// <summary>
    /// A panel under the canvas with a canvas group, filled like its prefab, hidden unless shown.
    /// </summary>
    protected T Panel<T>(string name, GameObject canvas, bool shown) where T : UiRefs
    {
        GameObject go = Child(name, canvas);
        go.AddComponent<CanvasGroup>();
        T panel = go.AddComponent<T>();
        // Fill runs before hiding, so nested panels are already deactivated by Fill's own rule.
        Fill(panel, go.transform, true);
        // Root is still inactive, so even a shown panel waits for Root's activation to wake.
        go.SetActive(shown);
        return panel;
    }

    /// <summary>
    /// Gives the panel's back button a Button whose onClick hides the panel. The name is made
    /// unique, since Escape finds the button by the name on top of the back stack.
    /// </summary>
    protected void BackButton(UiRefs panel, string field)
    {
        // Transform.Find matches the name among direct children, here the child Fill made for that
        // field.
        Transform button = panel.transform.Find(field);
        button.name = panel.getName() + field;
        // An existing Button is reused; otherwise one is added.
        Button component = button.GetComponent<Button>() ?? button.gameObject.AddComponent<Button>();
        // The lambda captures this panel, so each button hides only its own panel.
        component.onClick.AddListener(() => panel.isShown = false);
    }

    /// <summary>
    /// A child named name with an event trigger, so its pointer down and up reach Main.
    /// </summary>
    protected GameObject EventButton(GameObject parent, string name)
    {
        GameObject button = Child(name, parent);
        button.AddComponent<EventTrigger>();
        return button;
    }

    /// <summary>
    /// Records the object's transform, its body if it has one, and the given script.
    /// </summary>
    protected void Rewinders(GameObject go, MonoBehaviour script)
    {
        go.AddComponent<RewinderForTransform>();
        if (go.GetComponent<Rigidbody2D>() != null)
        {
            go.AddComponent<RewinderForRigidBody2D>().RecordRotation = true;
        }
        if (script != null)
        {
            go.AddComponent<RewinderForScript>().IRewindable = script;
        }
    }

    /// <summary>
    /// Puts the bike's ground triggers on the ground, or takes them off.
    /// </summary>
    public void SetGround(bool on)
    {
        // This covers the body's ground trigger and each wheel's inner trigger.
        foreach (GroundTouchTrigger trigger in Bike.GetComponentsInChildren<GroundTouchTrigger>())
        {
            Contact(trigger.GetComponent<Collider2D>(), Ground, on);
        }
    }

    /// <summary>
    /// Moves the bike and rider into (or out of) the named object: each of their colliders enters
    /// (or leaves) each of its colliders.
    /// </summary>
    public void Touch(string name, bool enter)
    {
        // Every pairing of a bike or rider collider with one of the object's colliders is entered
        // or exited.
        foreach (Collider2D other in Find<Transform>(name).GetComponentsInChildren<Collider2D>())
        {
            foreach (Collider2D own in Bike.GetComponentsInChildren<Collider2D>())
            {
                Contact(own, other, enter);
            }
            foreach (Collider2D own in Rider.GetComponentsInChildren<Collider2D>())
            {
                Contact(own, other, enter);
            }
        }
    }

    protected static void Contact(Collider2D a, Collider2D b, bool enter)
    {
        // Every simulated contact goes through here, to Host.Enter or Host.Exit.
        if (enter)
            Host.Enter(a, b);
        else
            Host.Exit(a, b);
    }

    public static GameObject Child(string name, GameObject parent, int layer = 0)
    {
        GameObject go = new GameObject(name);
        go.layer = layer;
        // worldPositionStays false keeps local position zero, so the child starts at its parent's
        // origin.
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    public static BoxCollider2D Box(GameObject go, float width, float height)
    {
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        // Every box starts as a trigger; the bike body and the obstacle switch theirs back to
        // solid.
        box.isTrigger = true;
        return box;
    }

    public static Sprite NewSprite(string name)
    {
        // A 1×1 rect with no texture; only the name tells these sprites apart.
        Sprite sprite = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// The first active object of the scene with this name, else the last inactive one, as its
    /// component T (a pause and a level-finished panel both hold a RestartBtn).
    /// </summary>
    public T Find<T>(string name) where T : Component
    {
        Transform found = null;
        // The true argument includes inactive objects, such as hidden panels.
        foreach (Transform t in Root.GetComponentsInChildren<Transform>(true))
        {
            // Once an active match is stored, later ones are ignored. An inactive stored match is
            // replaced by any later one. Example: RestartBtn under the hidden pause panel is taken
            // first, then replaced by the one under the shown finished panel.
            if (t.name == name && (found == null || !found.gameObject.activeInHierarchy))
            {
                found = t;
            }
        }
        return found == null ? null : found.GetComponent<T>();
    }

    /// <summary>
    /// Gives each unset serialized reference of target (a public or [SerializeField] field of type
    /// GameObject or a Component) a child object of that field's name, as a loaded prefab holds
    /// them; a component's child gets that component, and the game's own scripts are filled the
    /// same way. Unset arrays
    /// become empty and unset strings "", as Unity deserializes them. UI children get a canvas
    /// group, and those named ...Btn an event trigger. Panels held this way start hidden.
    /// </summary>
    public static void Fill(object target, Transform parent, bool ui)
    {
        // Stops before MonoBehaviour, and DeclaredOnly reads each level's fields once, private
        // base fields included. A plain class target walks up to object.
        for (Type type = target.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // A public field counts unless it is [NonSerialized]; a private one counts only
                // with [SerializeField].
                bool serialized = field.IsPublic ? !field.IsDefined(typeof(NonSerializedAttribute), false) : field.IsDefined(typeof(SerializeField), false);
                // Already-set references are never overwritten, so values set before Fill survive
                // it.
                if (!serialized || field.GetValue(target) != null)
                {
                    continue;
                }
                Type fieldType = field.FieldType;
                if (fieldType == typeof(string))
                {
                    field.SetValue(target, "");
                }
                else if (fieldType.IsArray)
                {
                    field.SetValue(target, Array.CreateInstance(fieldType.GetElementType(), 0));
                }
                else if (fieldType == typeof(GameObject) || (typeof(Component).IsAssignableFrom(fieldType) && !fieldType.IsAbstract))
                {
                    // The child is named after the field and takes the parent's layer.
                    GameObject child = Child(field.Name, parent.gameObject, parent.gameObject.layer);
                    if (ui)
                    {
                        child.AddComponent<CanvasGroup>();
                        if (field.Name.EndsWith("Btn"))
                        {
                            child.AddComponent<EventTrigger>();
                        }
                    }
                    if (fieldType == typeof(GameObject))
                    {
                        field.SetValue(target, child);
                    }
                    else if (fieldType == typeof(Transform))
                    {
                        field.SetValue(target, child.transform);
                    }
                    else
                    {
                        // GetComponent comes first because the child may already carry a component
                        // of that type.
                        Component component = child.GetComponent(fieldType) ?? child.AddComponent(fieldType);
                        field.SetValue(target, component);
                        // Only global-namespace types are recursed into, so library components
                        // such as Image or TextMeshProUGUI stay unfilled.
                        if (string.IsNullOrEmpty(fieldType.Namespace))
                        {
                            Fill(component, child.transform, ui);
                        }
                        // A panel held by another starts hidden; its holder shows it.
                        child.SetActive(!(component is UiRefs));
                    }
                }
            }
        }
    }
}
