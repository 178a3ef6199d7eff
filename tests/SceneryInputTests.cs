/*
 * Drives the scenery, ghost bike, goal, parallax, touch and UI input code by building objects in
 * code, stepping frames through Host and asserting on the state that results. Each test begins
 * with Host.Reset and builds its own LevelScene or bare objects. Part, Pass, Ghost and PressEscape
 * are shared helpers: Part builds a trigger-boxed level object, Pass sends the bike and its
 * exhaust into parts at a chosen speed, Ghost builds a ghost bike, and PressEscape taps Escape.
 * TouchLog records, in order, every touch message and 2D input call that a collider gets, so one
 * assertion can check the whole sequence.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    // A touchable object of a level: records the touch messages and 2D input it gets.
    public class TouchLog : MonoBehaviour, I2dInputReceiver
    {
        /// <summary>
        /// Entries are appended in arrival order, so a test can compare the whole sequence at once
        /// and must clear it between phases.
        /// </summary>
        public List<string> Calls = new List<string>();

        /// <summary>
        /// These handlers are private and nothing in this class calls them; the Down, Stay, Up and
        /// Exit entries the tests expect show that InputController reaches them.
        /// </summary>
        void OnTouchDown(Vector2 point) { Calls.Add("Down"); }
        void OnTouchStay(Vector2 point) { Calls.Add("Stay"); }
        void OnTouchUp(Vector2 point) { Calls.Add("Up"); }
        void OnTouchExit() { Calls.Add("Exit"); }

        public void receiveInput2D(List<TouchData> touchDatas)
        {
            // Only the state of the last touch in the list is logged, so a call that carries two
            // touches adds one entry; the list must hold at least one touch, or indexing Count - 1
            // throws.
            Calls.Add("2D:" + touchDatas[touchDatas.Count - 1].TouchState);
        }
    }

    public class SceneryInputTests
    {
        /// <summary>
        /// Each name is resolved to a layer index once, and tests turn it into a one-bit mask with
        /// 1 &lt;&lt; index before assigning it to a layer field.
        /// </summary>
        static readonly int BikeLayer = LayerMask.NameToLayer("Bike");
        static readonly int ExhaustLayer = LayerMask.NameToLayer("BikeExhaust");

        // A level object under the scene's root with a trigger box, filled as its prefab holds it.
        static T Part<T>(LevelScene scene, string name) where T : MonoBehaviour
        {
            // The trigger box is added before the component, and Fill then wires the part's
            // references from its own transform.
            GameObject go = LevelScene.Child(name, scene.Root);
            LevelScene.Box(go, 2, 4);
            T part = go.AddComponent<T>();
            LevelScene.Fill(part, go.transform, false);
            return part;
        }

        static float Z(Component c)
        {
            // DeltaAngle turns Unity's 0..360 Euler angle into a signed -180..180 value, so a bend
            // that reads 345.6 comes back as -14.4 and the range checks can use negative bounds.
            return Mathf.DeltaAngle(0, c.transform.localEulerAngles.z);
        }

        static void Pass(LevelScene scene, Collider2D exhaust, Vector2 velocity, params Component[] parts)
        {
            // Velocity is set before any enter event, so a part that reads the bike's speed on
            // entry sees this value; tree leaves later expect a startSpeed of 10 from a pass at
            // 10.
            scene.Bike.BikeBody.velocity = velocity;
            foreach (Component part in parts)
            {
                // For every part the bike's body collider enters first and then the exhaust, so
                // parts that listen to either layer are triggered by the same pass.
                Host.Enter(scene.Bike.GetComponent<Collider2D>(), part.GetComponent<Collider2D>());
                Host.Enter(exhaust, part.GetComponent<Collider2D>());
            }
        }

        static GhostBike Ghost()
        {
            GameObject go = new GameObject("GhostBike");
            GhostBike ghost = go.AddComponent<GhostBike>();
            // With no scene around it, the ghost finds its wheels, body, booster and name label
            // under its own transform.
            LevelScene.Fill(ghost, go.transform, false);
            return ghost;
        }

        static void PressEscape()
        {
            // Escape is held for one frame and then released for one frame, so two calls count as
            // two separate presses and not as one held key.
            Host.Keys.Add(KeyCode.Escape);
            Host.Frame();
            Host.Keys.Clear();
            Host.Frame();
        }

        [Fact]
        public void GhostBikeSpinsWheelsShowsNameAlphaAndSprite()
        {
            Host.Reset();
            GhostBike ghost = Ghost();
            GameObject go = ghost.gameObject;
            foreach (string part in new[] { "Bike", "FrontWheel", "BackWheel", "Booster" })
            {
                // Sprite renderers are added to the parts by hand, so the alpha and sprite changes
                // made later have something to act on.
                go.transform.Find(part).gameObject.AddComponent<SpriteRenderer>();
            }
            ghost.GhostSprites = new[] { LevelScene.NewSprite("Ghost1"), LevelScene.NewSprite("Ghost2") };
            ghost.RotateWheels = true;
            ghost.PlayerName = "Ann";
            go.transform.position = new Vector3(1, 0, 0);
            // By the second frame the ghost has moved one unit from the origin; the expected
            // results are a velocity of 4.2, wheels at 345.6 degrees, a shown name label and a
            // hidden booster.
            Host.Frames(2);

            TextMeshProUGUI label = go.transform.Find("PlayerNameLbl").GetComponent<TextMeshProUGUI>();
            SpriteRenderer body = go.transform.Find("Bike").GetComponent<SpriteRenderer>();
            Assert.Equal(4.2f, ghost.VelocityVector.x, 3);
            Assert.Equal(345.6f, go.transform.Find("FrontWheel").localEulerAngles.z, 2);
            Assert.Equal(345.6f, go.transform.Find("BackWheel").localEulerAngles.z, 2);
            Assert.True(label.gameObject.activeSelf);
            Assert.Equal("Ann", label.text);
            Assert.False(go.transform.Find("Booster").gameObject.activeSelf);
            // SetAlpha must reach both the body sprite and the name label, and SetBikeNr(2) must
            // select the second ghost sprite, which is index 1.
            ghost.SetAlpha(0.4f);
            ghost.SetBikeNr(2);
            Assert.Equal(0.4f, body.color.a);
            Assert.Equal(0.4f, label.color.a);
            Assert.Same(ghost.GhostSprites[1], body.sprite);
        }

        [Fact]
        public void GhostBikeSamplesVelocityEveryFifthSecondAndHidesOnlyNullName()
        {
            Host.Reset();
            GhostBike ghost = Ghost();
            GameObject go = ghost.gameObject;
            // An empty name is not treated as a missing name, so the label stays active; only
            // setting the name to null later hides it.
            ghost.PlayerName = "";
            go.transform.position = new Vector3(1, 0, 0);
            Host.Frame();
            go.transform.position = new Vector3(3, 0, 0);
            Host.Frames(5);
            Assert.Equal(4.2f, ghost.VelocityVector.x, 3);
            Assert.True(go.transform.Find("PlayerNameLbl").gameObject.activeSelf);
            ghost.PlayerName = null;
            // With a two-unit jump, the velocity sampled after these extra frames doubles from 4.2
            // to 8.4.
            Host.Frames(7);
            Assert.Equal(8.4f, ghost.VelocityVector.x, 3);
            Assert.False(go.transform.Find("PlayerNameLbl").gameObject.activeSelf);
        }

        [Fact]
        public void GoalBreaksWhenBikePassesAndResetMendsIt()
        {
            Host.Reset();
            LevelScene scene = new LevelScene();
            Host.Frame();
            // Touching the goal with the bike swaps in the broken sprite; Reset must bring back
            // the whole sprite without any frame passing.
            scene.Touch("Goal", true);
            Host.Frame();
            Assert.Same(scene.Goal.GoalBrokenSprite, scene.Goal.goalSpriteRenderer.sprite);
            scene.Goal.Reset();
            Assert.Same(scene.Goal.GoalSprite, scene.Goal.goalSpriteRenderer.sprite);
        }

        [Fact]
        public void GoalBreaksForRiderAloneButNotForOtherLayers()
        {
            Host.Reset();
            LevelScene scene = new LevelScene();
            Host.Frame();
            Collider2D goal = scene.Goal.GetComponent<Collider2D>();
            // Ground contact leaves the goal whole, while the rider's game-over trigger on its own
            // is enough to break it.
            Host.Enter(scene.Ground, goal);
            Assert.Same(scene.Goal.GoalSprite, scene.Goal.goalSpriteRenderer.sprite);
            Host.Enter(scene.RiderGameOverTrigger.GetComponent<Collider2D>(), goal);
            Assert.Same(scene.Goal.GoalBrokenSprite, scene.Goal.goalSpriteRenderer.sprite);
        }

        [Fact]
        public void SceneryBendsSwaysBurnsAndPans()
        {
            Host.Reset();
            LevelScene scene = new LevelScene();
            // The exhaust is a separate child collider on its own layer, which lets parts react to
            // fire and to contact independently.
            Collider2D exhaust = LevelScene.Child("Exhaust", scene.Bike.gameObject, ExhaustLayer).AddComponent<CircleCollider2D>();
            MovingGrass grass = Part<MovingGrass>(scene, "Grass");
            grass.bikeLayer = 1 << BikeLayer;
            grass.bikeExhaustLayer = 1 << ExhaustLayer;
            MovingGrass swayingGrass = Part<MovingGrass>(scene, "SwayingGrass");
            swayingGrass.AutoMove = true;
            swayingGrass.bikeLayer = 1 << BikeLayer;
            MovingTree tree = Part<MovingTree>(scene, "Tree");
            tree.bikeLayer = 1 << BikeLayer;
            tree.AutoMove = true;
            MovingTreeFire treeFire = Part<MovingTreeFire>(scene, "TreeFire");
            treeFire.bikeExhaustLayer = 1 << ExhaustLayer;
            StartParticlesOnTriggerEnter sparks = Part<StartParticlesOnTriggerEnter>(scene, "Sparks");
            // Sparks take a list of masks and start when either the exhaust layer or the bike
            // layer matches.
            sparks.triggeringLayers = new LayerMask[] { 1 << ExhaustLayer, 1 << BikeLayer };
            sparks.particleSystems = new[] { LevelScene.Child("SparksPs", sparks.gameObject).AddComponent<ParticleSystem>() };
            // Before any pass, the tree and the swaying grass have AutoMove set, so they have
            // already turned slightly positive while the plain grass stays at rest.
            Host.Frames(5);
            Assert.InRange(Z(tree), 0.001f, 5f);
            Assert.InRange(Z(swayingGrass), 0.001f, 5f);

            // A push stops the grass's own sway until the push is over.
            Pass(scene, exhaust, new Vector2(10, 0), grass, swayingGrass, tree, treeFire, sparks);
            // At speed 10 both grasses bend between -39 and -81 degrees, the tree bends about -1
            // to -2, and every fire, smoke, leaf and spark system is playing.
            Host.Frames(20);
            Assert.InRange(Z(grass), -81f, -39f);
            Assert.InRange(Z(swayingGrass), -81f, -39f);
            Assert.InRange(Z(tree), -2.01f, -0.99f);
            Assert.True(grass.fireParticles.isPlaying && grass.smokeParticles.isPlaying);
            Assert.True(tree.leafParticles.isPlaying);
            Assert.Equal(10f, tree.leafParticles.startSpeed, 3);
            Assert.True(treeFire.fireParticles.isPlaying);
            Assert.True(sparks.particleSystems[0].isPlaying);
            // After 200 more frames the tree has swung back to within 0.2 degrees of upright and
            // is still there 25 frames later, so it settles and does not keep swinging.
            Host.Frames(200);
            Assert.InRange(Z(tree), -0.2f, 0.2f);
            Host.Frames(25);
            Assert.InRange(Z(tree), -0.2f, 0.2f);

            GameObject parallaxGo = new GameObject("Parallax", typeof(RectTransform));
            ParallaxBackground parallax = parallaxGo.AddComponent<ParallaxBackground>();
            // The three layers get different widths so the test can check that each one pans by
            // its own amount.
            parallax.back = Layer(parallaxGo, 300);
            parallax.middle = Layer(parallaxGo, 200);
            parallax.front = Layer(parallaxGo, 500);
            Host.Frames(30);
            // With Position at 0.52, the wider the layer, the further it shifts: the 200-wide
            // layer moves -2, the 300-wide layer -4 and the 500-wide layer -8.
            Assert.Equal(0.52f, parallax.Position, 3);
            Assert.Equal(-4f, parallax.back.transform.localPosition.x, 2);
            Assert.Equal(-2f, parallax.middle.transform.localPosition.x, 2);
            Assert.Equal(-8f, parallax.front.transform.localPosition.x, 2);
        }

        static GameObject Layer(GameObject parallax, float width)
        {
            GameObject layer = new GameObject("Layer" + width, typeof(RectTransform));
            layer.transform.SetParent(parallax.transform, false);
            ((RectTransform)layer.transform).sizeDelta = new Vector2(width, 100);
            return layer;
        }

        [Fact]
        public void SceneryLimitsSpeedLayersAndPanEnds()
        {
            Host.Reset();
            LevelScene scene = new LevelScene();
            Collider2D exhaust = LevelScene.Child("Exhaust", scene.Bike.gameObject, ExhaustLayer).AddComponent<CircleCollider2D>();
            MovingGrass grass = Part<MovingGrass>(scene, "Grass");
            grass.bikeLayer = 1 << BikeLayer;
            grass.bikeExhaustLayer = 1 << ExhaustLayer;
            MovingTreeFire treeFire = Part<MovingTreeFire>(scene, "TreeFire");
            treeFire.bikeExhaustLayer = 1 << ExhaustLayer;
            StartParticlesOnTriggerEnter sparks = Part<StartParticlesOnTriggerEnter>(scene, "Sparks");
            // Only the Character layer can start the sparks, so neither the bike nor the exhaust
            // entering them should start their particles.
            sparks.triggeringLayers = new LayerMask[] { 1 << LayerMask.NameToLayer("Character") };
            sparks.particleSystems = new[] { LevelScene.Child("SparksPs", sparks.gameObject).AddComponent<ParticleSystem>() };
            Host.Frame();

            // Grass burns below 25 and trees below 30; bending stops at 45; the bike's layer is not in the mask.
            Pass(scene, exhaust, new Vector2(50, 0), grass);
            Pass(scene, exhaust, new Vector2(27, 0), treeFire, sparks);
            // The velocity is still 27 from the pass before, so the exhaust reaches the grass at
            // 27; that is not below the grass limit of 25, so the grass stays unlit while the tree
            // fire, with its limit of 30, burns.
            Host.Enter(exhaust, grass.GetComponent<Collider2D>());
            Host.Frames(10);
            Assert.True(treeFire.fireParticles.isPlaying);
            Assert.False(grass.fireParticles.isPlaying);
            // The pass at 50 was above the bending limit of 45, so the grass stays at exactly
            // zero.
            Assert.Equal(0f, Z(grass));
            Assert.False(sparks.particleSystems[0].isPlaying);

            GameObject parallaxGo = new GameObject("Parallax", typeof(RectTransform));
            ParallaxBackground parallax = parallaxGo.AddComponent<ParallaxBackground>();
            // One object serves as all three layers, so the last assignment made to it sets the
            // asserted position.
            parallax.back = parallax.middle = parallax.front = Layer(parallaxGo, 300);
            Host.Frame();
            parallax.PanDuration = 1;
            // Starting just short of the end with a one-second pan, three frames must leave
            // Position inside 0.99 to 0.99999 and not past 1.
            parallax.Position = 0.995f;
            Host.Frames(3);
            Assert.InRange(parallax.Position, 0.99f, 0.99999f);
            Assert.Equal(-99.98f, parallax.back.transform.localPosition.x, 2);
        }

        [Fact]
        public void InputReachesDragTiltUiReceiversAndDebugOverlay()
        {
            Host.Reset();
            // DEBUG is a static flag and is restored in the finally block, so a failing assert
            // does not leave the overlay on for later tests.
            Config.DEBUG = true;
            try
            {
                SystemInfo.supportsAccelerometer = true;
                LevelScene scene = new LevelScene();
                scene.Main.ControlScheme = ControlScheme.DragToRotate;
                Host.Frame();
                // With DragToRotate, a stationary touch on the left of the screen together with Up
                // must give the bike a positive angular velocity.
                Host.Touches.Add(new Touch { position = new Vector2(100, 360), phase = TouchPhase.Stationary });
                // A tilt of -0.125 is expected to read back as an acceleration input of -0.5.
                Host.Acceleration = new Vector3(-0.125f, 0, 0);
                Host.Keys.Add(KeyCode.UpArrow);
                Host.Frames(4);
                Assert.True(scene.Bike.BikeBody.angularVelocity > 0);
                Assert.Equal(-0.5f, scene.AccelerationInput.Value, 3);

                scene.Hud.Rewind = true;
                Host.Frame();
                GameObject backward = scene.Find<Transform>("BackwardBtn").gameObject;
                // With Rewind on, pressing and releasing BackwardBtn sets Main's rewind mode to
                // Backward.
                Host.PointerDown(backward, new Vector2(5, 5));
                Host.PointerUp(backward, new Vector2(5, 5));
                Assert.Equal(Main.GameRewindMode.Backward, scene.Main.RewindMode);

                Host.Frames(20);
                Assert.True(scene.UiRefsDebug.isShown);
                // After 20 frames the debug overlay is shown and its stats line starts with the
                // frame rate and the active control scheme.
                Assert.StartsWith("fps: 50 ctrl: DragToRotate", scene.Find<TextMeshProUGUI>("StatsLbl").text);
            }
            finally
            {
                Config.DEBUG = false;
            }
        }

        [Fact]
        public void TouchStatesReachCollidersOnTheMaskAndReceivers()
        {
            Host.Reset();
            Camera camera = new GameObject("Camera").AddComponent<Camera>();
            InputController input = new GameObject("Input").AddComponent<InputController>();
            input.Camera = camera;
            // Only layer 4 is in the touch mask, so the pad is hit while it is on layer 4 and
            // stops being hit once it moves to layer 0.
            input.touchInputMask = 1 << 4;
            GameObject pad = new GameObject("Pad");
            pad.layer = 4;
            LevelScene.Box(pad, 2, 2);
            TouchLog log = pad.AddComponent<TouchLog>();
            input.addInputReceiver(log);
            Vector2 center = new Vector2(640, 360);
            // The list is cleared before each touch is added, so every frame holds exactly one
            // touch.
            foreach (Touch touch in new[]
            {
                new Touch { position = center, phase = TouchPhase.Began },
                new Touch { position = center, phase = TouchPhase.Stationary },
                new Touch { position = center, phase = TouchPhase.Ended },
                new Touch { position = center, phase = TouchPhase.Moved },
                new Touch { position = Vector2.zero, phase = TouchPhase.Moved },
                new Touch { position = center, phase = TouchPhase.Canceled },
            })
            {
                Host.Touches.Clear();
                Host.Touches.Add(touch);
                Host.Frame();
            }
            // Off the mask, a new Began still reaches the 2D receiver as Down, but the collider
            // now gets only Exit.
            pad.layer = 0;
            Host.Touches[0] = new Touch { position = center, phase = TouchPhase.Began };
            Host.Frame();
            // Traced step by step: Began, Stationary and Ended over the pad each give a collider
            // message and then its 2D entry. A Moved at the center gives Stay, and a Moved to the
            // corner gives 2D Stay plus Exit. Canceled gives Exit and then 2D Exit, and the Began
            // off the mask gives 2D Down and Exit.
            Assert.Equal(new[] { "Down", "2D:Down", "Stay", "2D:Stay", "Up", "2D:Up", "Stay", "2D:Stay", "2D:Stay", "Exit",
                "Exit", "2D:Exit", "2D:Down", "Exit" }, log.Calls);
            log.Calls.Clear();
            // A second touch at the origin makes two touches, and the log holds one 2D Down and no
            // collider message.
            Host.Touches.Add(new Touch { position = Vector2.zero, phase = TouchPhase.Began });
            Host.Frame();
            Assert.Equal(new[] { "2D:Down" }, log.Calls);
        }

        [Fact]
        public void UiPressGoesFromHitAreaToParentAndSkipsDisabledButtons()
        {
            Host.Reset();
            LevelScene scene = new LevelScene();
            Host.Frame();
            scene.Hud.Rewind = true;
            Host.Frames(2);
            GameObject play = scene.Find<Transform>("PlayBtn").gameObject;
            Host.PointerDown(play, Vector2.zero);
            Host.PointerUp(play, Vector2.zero);
            // Pressing PlayBtn while rewinding clears the rewind mode back to null.
            Assert.Null(scene.Main.RewindMode);

            // Another canvas whose button has a HitArea child with its own event trigger.
            GameObject canvas = new GameObject("Canvas2", typeof(RectTransform));
            // The canvas stays inactive until its buttons and receivers are set, so the manager is
            // only enabled once they exist.
            canvas.SetActive(false);
            LevelScene.Child("ForwardBtn", canvas).AddComponent<EventTrigger>();
            GameObject hitArea = LevelScene.Child("HitArea", canvas.transform.Find("ForwardBtn").gameObject);
            hitArea.AddComponent<EventTrigger>();
            canvas.AddComponent<InputUiManager>().receivers = new[] { scene.Main.gameObject };
            canvas.SetActive(true);
            // The press lands on HitArea, which has its own EventTrigger, but it counts as a press
            // of its parent ForwardBtn and sets Forward.
            Host.PointerDown(hitArea, Vector2.zero);
            Host.PointerUp(hitArea, Vector2.zero);
            Assert.Equal(Main.GameRewindMode.Forward, scene.Main.RewindMode);
        }

        [Fact]
        public void EscapeClosesTheTopPanelThenTheOneBelow()
        {
            Host.Reset();
            LevelScene scene = new LevelScene();
            Host.Frame();
            scene.Voucher.isShown = true;
            // Controls is shown after Voucher, so it is the top panel and the first to close on
            // Escape.
            scene.Controls.isShown = true;
            Host.Frame();
            PressEscape();
            Assert.False(scene.Controls.isShown);
            Assert.True(scene.Voucher.isShown);
            // The second press reaches the Voucher panel only because Controls has already closed.
            PressEscape();
            Assert.False(scene.Voucher.isShown);
        }
    }
}
