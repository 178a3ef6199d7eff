/*
 * Builds level objects into the example LevelScene and steps the Host frame loop to check how each
 * one reacts to the bike: slow motion areas, obstacles released by a trigger, chain bridges and
 * roads, explosive barrels, gravity zones, and the rewind states these objects record. The nested
 * Scene subclass adds triggers, trigger areas and gravity zones that listen to the bike's physics
 * layer. The Obstacle and Links helpers build obstacles and jointed chain links in code. Tests
 * touch named triggers, advance frames and assert on bodies, joints, sprites and the global time
 * scale and gravity. Timings count 0.02 s per frame, so a 0.1 s delay is five frames.
 */
using Xunit;
using UnityEngine;

namespace Game.Tests
{
    public class LevelObjectTests
    {
        // The example's scene, with level objects it lacks added the way it builds its own.
        class Scene : LevelScene
        {
            /// <summary>
            /// The layer index is looked up by name; added triggers, areas and zones react only to
            /// this layer, shifted into a one-bit mask where a mask is needed.
            /// </summary>
            static int BikeLayer => LayerMask.NameToLayer("Bike");

            /// <summary>
            /// Places a trigger at the scene origin that fires key on the listed receivers when
            /// something on the bike layer enters.
            /// </summary>
            public TriggerInLevel AddTrigger(string name, TriggerInLevel.TriggerKey key, params GameObject[] receivers)
            {
                TriggerInLevel trigger = Trigger<TriggerInLevel>(name, Vector3.zero, key, BikeLayer);
                trigger.receiversInLevel = receivers;
                return trigger;
            }

            public TriggerAreaInLevel AddArea(string name, params GameObject[] receivers)
            {
                // An area gets its collider on a separate Trigger2D child, which reports back to
                // the area component.
                TriggerAreaInLevel area = Child(name, Root).AddComponent<TriggerAreaInLevel>();
                area.receiversInLevel = receivers;
                area.triggerLayers = 1 << BikeLayer;
                area.Trigger2D = Trigger2DChild("Trigger2D", area.gameObject, area);
                return area;
            }

            public GravityChange AddGravityZone(string name, float angle)
            {
                GameObject go = Child(name, Root);
                // The zone's z rotation sets the direction gravity will point, with 0 degrees
                // giving gravity along +x.
                go.transform.rotation = Quaternion.Euler(0, 0, angle);
                GravityChange zone = go.AddComponent<GravityChange>();
                zone.triggerLayers = 1 << BikeLayer;
                Fill(zone, go.transform, false);
                Trigger2DChild("Trigger2D", go, zone);
                return zone;
            }
        }

        /// <summary>
        /// Builds an obstacle of type T under the scene root; with bodyBelow, the Rigidbody2D sits
        /// on a Body child 1.5 units down instead of on the obstacle itself.
        /// </summary>
        static T Obstacle<T>(Scene scene, string name, bool bodyBelow = false) where T : MonoBehaviour
        {
            GameObject go = LevelScene.Child(name, scene.Root);
            GameObject bodyGo = bodyBelow ? LevelScene.Child("Body", go) : go;
            bodyGo.transform.localPosition += bodyBelow ? new Vector3(0, -1.5f, 0) : Vector3.zero;
            Rigidbody2D body = bodyGo.AddComponent<Rigidbody2D>();
            // Round obstacles get a circle collider, and every other kind gets a solid 2 × 2 box.
            if (typeof(T) == typeof(ObstacleRound))
                go.AddComponent<CircleCollider2D>();
            else
                LevelScene.Box(go, 2, 2).isTrigger = false;
            T obstacle = go.AddComponent<T>();
            // Serialized as the level holds them: released after 0.1 s, off 0.2 s later.
            typeof(T).GetField("RigidBody")?.SetValue(obstacle, body);
            typeof(T).GetField("Delay").SetValue(obstacle, 0.1f);
            typeof(T).GetField("AutoDeactivationTime").SetValue(obstacle, 0.2f);
            LevelScene.Fill(obstacle, go.transform, false);
            return obstacle;
        }

        /// <summary>
        /// Creates count children named name plus index, each with its own Rigidbody2D and
        /// HingeJoint2D, and returns them in index order; the hinges get no connected body here.
        /// </summary>
        static Rigidbody2D[] Links(GameObject parent, string name, int count)
        {
            Rigidbody2D[] links = new Rigidbody2D[count];
            for (int i = 0; i < count; i++)
            {
                GameObject link = LevelScene.Child(name + i, parent);
                links[i] = link.AddComponent<Rigidbody2D>();
                link.AddComponent<HingeJoint2D>();
            }
            return links;
        }

        [Fact]
        public void SlowMotionAreaSlowsTimeWhileInsideAndShowsTheTutorialSign()
        {
            Host.Reset();
            LevelScene scene = new LevelScene();
            Host.Frame();
            GameObject sign = scene.TutorialSign.canvas.gameObject;
            Assert.False(sign.activeSelf);
            Assert.StartsWith(Utils.Localize("useBoostNow"), scene.TutorialSign.TutorialText.text);

            scene.Touch("SlowMotionArea", true);
            Host.Frame();
            // Inside the area the time scale halves; leaving it restores 1 while the tutorial sign
            // stays shown.
            Assert.Equal(0.5f, Time.timeScale);
            Assert.True(sign.activeSelf);

            scene.Touch("SlowMotionArea", false);
            Host.Frame();
            Assert.Equal(1f, Time.timeScale);
            Assert.True(sign.activeSelf);
        }

        [Fact]
        public void TriggerReleasesEachObstacleAfterItsDelayThenDeactivatesIt()
        {
            Host.Reset();
            Scene scene = new Scene();
            ObstacleForce force = Obstacle<ObstacleForce>(scene, "Force");
            force.StartForce = new Vector2(10, 0);
            ObstacleHinge hinge = Obstacle<ObstacleHinge>(scene, "Hinge");
            ObstaclePlatform platform = Obstacle<ObstaclePlatform>(scene, "Platform");
            platform.EndPosition = new Vector3(100, 0, 0);
            platform.Speed = 10;
            ObstaclePlatform physics = Obstacle<ObstaclePlatform>(scene, "PhysicsPlatform", true);
            physics.PhysicsBasedMovement = true;
            physics.EndPosition = new Vector3(1, 0, 0);
            physics.Speed = 10;
            ObstacleRotator rotator = Obstacle<ObstacleRotator>(scene, "Rotator");
            rotator.VanishAfterAutoDeactivation = true;
            ObstacleRound round = Obstacle<ObstacleRound>(scene, "Round");
            ObstacleSquare square = scene.Obstacle;
            square.Delay = 0.1f;
            square.AutoDeactivationTime = 0.2f;
            // One trigger lists all seven obstacles as receivers, so a single entry releases them
            // together.
            scene.AddTrigger("ObstacleTrigger", TriggerInLevel.TriggerKey.Trigger,
                force.gameObject, hinge.gameObject, platform.gameObject, physics.gameObject, rotator.gameObject, round.gameObject, square.gameObject);
            Host.Frame();

            scene.Touch("ObstacleTrigger", true);
            // Three frames, 0.06 s, are still inside the 0.1 s delay, so nothing has been released
            // yet.
            Host.Frames(3);
            Assert.False(force.RigidBody.simulated || hinge.HingeJoint.enabled);
            Assert.Equal(0f, platform.transform.localPosition.x);
            Assert.False(round.RigidBody.simulated);
            Assert.False(square.RigidBody.simulated);

            // Thirteen frames, 0.26 s, are past the delay, so every obstacle is live; the physics
            // platform has already reached its end one unit over, with its Body child still 1.5
            // down, and has come to rest.
            Host.Frames(10);
            Assert.True(force.RigidBody.simulated && force.RigidBody.velocity.x > 0);
            Assert.True(hinge.HingeJoint.enabled && !hinge.RigidBody.isKinematic);
            Assert.True(platform.transform.localPosition.x > 0);
            Assert.Equal(new Vector3(1, -1.5f, 0), physics.RigidBody.transform.localPosition);
            Assert.Equal(Vector2.zero, physics.RigidBody.velocity);
            Assert.Equal(45f, rotator.transform.localEulerAngles.z, 3);
            Assert.True(round.RigidBody.simulated);
            Assert.True(square.RigidBody.simulated);

            // By frame 20 the 0.3 s of delay plus active time is over; one more frame shows that
            // the platform no longer moves, the force and hinge bodies are kinematic, and the
            // rotator, round and square obstacles are hidden.
            Host.Frames(7);
            float platformX = platform.transform.localPosition.x;
            Host.Frame();
            Assert.True(force.RigidBody.isKinematic && hinge.RigidBody.isKinematic);
            Assert.False(hinge.HingeJoint.enabled);
            Assert.Equal(platformX, platform.transform.localPosition.x);
            Assert.False(rotator.gameObject.activeSelf);
            Assert.False(round.gameObject.activeSelf);
            Assert.False(square.gameObject.activeSelf);
        }

        [Fact]
        public void VanishedHingeKeepsRecording_StoppedPlatformRewindsBack_RemovedBodyRewinderIsLeftOut()
        {
            Host.Reset();
            Scene scene = new Scene();
            ObstaclePlatform platform = Obstacle<ObstaclePlatform>(scene, "Platform");
            platform.EndPosition = new Vector3(100, 0, 0);
            // A body rewinder added to the platform ends up with no records at all.
            Rewinder removed = platform.gameObject.AddComponent<RewinderForRigidBody2D>();
            ObstacleHinge hinge = Obstacle<ObstacleHinge>(scene, "Hinge");
            hinge.VanishAfterAutoDeactivation = true;
            // The hinge is recorded through a script rewinder that takes its state from the hinge
            // itself.
            Rewinder rewinder = hinge.gameObject.AddComponent<RewinderForScript>();
            ((RewinderForScript)rewinder).IRewindable = hinge;
            scene.AddTrigger("HingeTrigger", TriggerInLevel.TriggerKey.Trigger, hinge.gameObject, platform.gameObject);
            // The throttle stays held so the level clock runs and records are taken.
            Host.Keys.Add(KeyCode.UpArrow);
            Host.Frame();
            // Captures the platform's state before the trigger, to restore it after the platform
            // has moved.
            object platformBefore = platform.RewindGetState();

            scene.Touch("HingeTrigger", true);
            Host.Frames(25);
            Assert.False(hinge.gameObject.activeSelf);
            // The hinge's rewinder keeps recording after the hinge vanishes: its last record
            // carries the current level time in milliseconds.
            Assert.Equal(Mathf.RoundToInt(scene.Main.LevelTime * 1000f), rewinder.GetLastRecord().TimeInMillisec);
            // Restoring the earliest record brings the hinge's collider back.
            hinge.RewindSetState(rewinder.GetFirstRecord().State);
            Assert.True(hinge.GetComponent<BoxCollider2D>().enabled);
            Assert.Empty(removed.GetAllRecords());
            Assert.True(platform.transform.localPosition.x > 0);
            // The saved state returns the platform to x 0 even after it has moved away.
            platform.RewindSetState(platformBefore);
            Assert.Equal(0f, platform.transform.localPosition.x);
        }

        [Fact]
        public void ChainsSwingInTheirAreaBreakOnTheirTriggerAndFreezeAfterLeaving()
        {
            Host.Reset();
            Scene scene = new Scene();
            RoadChainBridge bridge = LevelScene.Child("Bridge", scene.Root).AddComponent<RoadChainBridge>();
            bridge.ChainBodies = Links(bridge.gameObject, "Link", 5);
            bridge.AutoDeactivationTime = 0.1f;
            RoadOnChain road = LevelScene.Child("Road", scene.Root).AddComponent<RoadOnChain>();
            road.ChainBodiesA = Links(road.gameObject, "A", 3);
            road.ChainBodiesB = Links(road.gameObject, "B", 3);
            road.AutoDeactivationTime = 0.1f;
            scene.AddArea("ChainArea", bridge.gameObject, road.gameObject);
            // The break trigger's VectorValue of (1, 3) selects links: links 1 and 2 lose their
            // hinges while link 3 keeps its own.
            scene.AddTrigger("BreakTrigger", TriggerInLevel.TriggerKey.PedantBridgeBreak, bridge.gameObject).VectorValue = new Vector2(1, 3);
            Host.Frame();
            // Until the bike is in the chain area, the links are not simulated.
            Assert.False(bridge.ChainBodies[2].simulated);
            Assert.False(road.ChainBodiesB[1].simulated);

            scene.Touch("ChainArea", true);
            Host.Frame();
            Assert.True(bridge.ChainBodies[2].simulated);
            Assert.True(road.ChainBodiesB[2].simulated);
            scene.Touch("BreakTrigger", true);
            Assert.False(bridge.ChainBodies[1].GetComponent<HingeJoint2D>().enabled);
            Assert.False(bridge.ChainBodies[2].GetComponent<HingeJoint2D>().enabled);
            Assert.True(bridge.ChainBodies[3].GetComponent<HingeJoint2D>().enabled);

            // Eight frames after leaving, past the 0.1 s deactivation time, bridge link 3 loses
            // its hinge too and the inner links turn kinematic while end links 0 and 4 stay
            // dynamic; the road's inner links turn kinematic in the same way.
            scene.Touch("ChainArea", false);
            Host.Frames(8);
            Assert.False(bridge.ChainBodies[3].GetComponent<HingeJoint2D>().enabled);
            Assert.True(bridge.ChainBodies[1].isKinematic && bridge.ChainBodies[3].isKinematic);
            Assert.False(bridge.ChainBodies[0].isKinematic || bridge.ChainBodies[4].isKinematic);
            Assert.False(road.ChainBodiesB[1].GetComponent<HingeJoint2D>().enabled);
            Assert.True(road.ChainBodiesA[1].isKinematic && road.ChainBodiesB[1].isKinematic && road.ChainBodiesB[2].isKinematic);
            Assert.False(road.ChainBodiesA[0].isKinematic || road.ChainBodiesB[0].isKinematic);
        }

        [Fact]
        public void BarrelExplodesNearTheBikeAndPushesRegisteredReceiversAway()
        {
            Host.Reset();
            LevelScene scene = new LevelScene();
            Host.Frame();
            ExplosiveBarrel barrel = scene.Barrel;
            object beforeExplosion = barrel.RewindGetState();
            SpriteRenderer sprite = barrel.GetComponent<SpriteRenderer>();
            // The bike and the obstacle sit on either side of the barrel, 2 units away each, so
            // the push drives them in opposite directions.
            scene.Bike.transform.position = new Vector3(102, 1.5f, 0);
            scene.Obstacle.transform.position = new Vector3(98, 1, 0);
            Vector2 bikeVelocity = scene.Bike.BikeBody.velocity;

            // Entering the registration trigger pressurizes the barrel; entering the explosion
            // trigger swaps in the exploded sprite, hides it and plays the particles.
            scene.Touch("RegistrationTrigger", true);
            Host.Frame();
            Assert.Same(barrel.PressurizedSprite, sprite.sprite);
            scene.Touch("ExplosionTrigger", true);
            Host.Frame();
            Assert.Same(barrel.ExplodedSprite, sprite.sprite);
            Assert.False(sprite.enabled);
            Assert.True(barrel.ExplosionParticles.isPlaying);
            // Centres of mass 2 from the barrel: 1 - (2 - 0.5) / (3 - 0.5) = 0.4 of the force 500.
            Assert.Equal(200f / 20f, scene.Bike.BikeBody.velocity.x - bikeVelocity.x, 2);
            // The obstacle started at rest, so its whole velocity is the push of 200 to the left.
            Assert.Equal(-200f, scene.Obstacle.RigidBody.velocity.x, 2);

            // Rewound to before the explosion twice, with an explosion between: the record keeps its receivers.
            for (int i = 0; i < 2; i++)
            {
                barrel.RewindSetState(beforeExplosion);
                scene.Obstacle.RigidBody.velocity = Vector2.zero;
                scene.Touch("ExplosionTrigger", true);
                Host.Frame();
            }
            // After the second restore and explosion, the obstacle still gets the same push of
            // 200.
            Assert.Equal(-200f, scene.Obstacle.RigidBody.velocity.x, 2);
        }

        [Fact]
        public void GravityZoneTurnsGravityAlongItselfWhenTheBikeEnters()
        {
            Host.Reset();
            // Global gravity is set explicitly because this test changes it and sets it back at
            // the end for other tests.
            Physics2D.gravity = new Vector2(0, -9.81f);
            Scene scene = new Scene();
            GravityChange zone = scene.AddGravityZone("GravityZone", 135);
            scene.AddGravityZone("FlatZone", 0);
            Host.Frame();

            // The rider's head is not on the bike layer, so its entry leaves gravity unchanged.
            Host.Enter(scene.Rider.Head.GetComponent<Collider2D>(), zone.GetComponentInChildren<Collider2D>());
            Assert.Equal(new Vector2(0, -9.81f), Physics2D.gravity);
            scene.Touch("GravityZone", true);
            // At 135 degrees gravity keeps its 9.81 magnitude: (cos 135°, sin 135°) × 9.81 ≈
            // (-6.94, 6.94).
            Assert.Equal(-9.81f * Mathf.Sqrt(0.5f), Physics2D.gravity.x, 3);
            Assert.Equal(9.81f * Mathf.Sqrt(0.5f), Physics2D.gravity.y, 3);
            Assert.True(zone.ImpulseParticles.isPlaying);
            scene.Touch("FlatZone", true);
            // At 0 degrees the same magnitude lies along +x.
            Assert.Equal(9.81f, Physics2D.gravity.x, 3);
            Assert.Equal(0f, Physics2D.gravity.y, 3);
            Physics2D.gravity = new Vector2(0, -9.81f);
        }

        [Fact]
        public void BarrelModesDecideWhichEntriesSetItOff()
        {
            var cases = new[]
            {
                (ExplosiveBarrel.TriggeredBy.Distance, 2), (ExplosiveBarrel.TriggeredBy.Timer, 3),
                (ExplosiveBarrel.TriggeredBy.DistanceOrTimer, 2), (ExplosiveBarrel.TriggeredBy.DistanceAndTimer, 3),
                (ExplosiveBarrel.TriggeredBy.Remote, 4),
            };
            // Stages: enter registration, enter explosion, wait past the 0.5 s timer, enter remote.
            string[] entries = { "RegistrationTrigger", "ExplosionTrigger", null, "RemoteTrigger" };
            // Each mode runs in a fresh scene; explodedAt holds the first stage, counted from 1,
            // after which the explosion trigger has been deactivated, and stays 0 if the barrel
            // never explodes.
            foreach ((ExplosiveBarrel.TriggeredBy mode, int stage) in cases)
            {
                Host.Reset();
                LevelScene scene = new LevelScene();
                scene.Barrel.TriggerType = mode;
                Host.Frame();
                int explodedAt = 0;
                for (int i = 0; i < entries.Length && explodedAt == 0; i++)
                {
                    if (entries[i] != null)
                        scene.Touch(entries[i], true);
                    // The stage without an entry waits 30 frames, 0.6 s, which is past the 0.5 s
                    // timer; the other stages wait 5 frames.
                    Host.Frames(entries[i] == null ? 30 : 5);
                    explodedAt = scene.Barrel.ExplosionTrigger.gameObject.activeSelf ? 0 : i + 1;
                }
                // The mode appears in both tuples so that a failure names the mode that went
                // wrong.
                Assert.Equal((mode, stage), (mode, explodedAt));
            }
        }

        [Fact]
        public void BarrelPushFallsOffWithDistanceAndSparesReceiversThatLeft()
        {
            // The push falls off linearly between 0.5 and 3 units: 0.25 lies inside the full range
            // and gives 500; 1.75 gives 1 - 1.25 / 2.5 = 0.5, or 250; 3.5 lies beyond the range
            // and gives 0.
            foreach ((float distance, float push) in new[] { (0.25f, 500f), (1.75f, 250f), (3.5f, 0f) })
            {
                Host.Reset();
                LevelScene scene = new LevelScene();
                Host.Frame();
                scene.Obstacle.transform.position = scene.Barrel.transform.position + new Vector3(distance, 0, 0);
                scene.Touch("ExplosionTrigger", true);
                Host.Frame();
                Assert.Equal(push, scene.Obstacle.RigidBody.velocity.x, 2);
            }

            Host.Reset();
            LevelScene left = new LevelScene();
            Host.Frame();
            left.Bike.transform.position = new Vector3(102, 1.5f, 0);
            Vector2 bikeVelocity = left.Bike.BikeBody.velocity;
            left.Touch("RegistrationTrigger", true);
            // The bike enters and leaves the registration trigger before the explosion, so the
            // barrel explodes but the bike's velocity is unchanged.
            left.Touch("RegistrationTrigger", false);
            left.Touch("ExplosionTrigger", true);
            Host.Frame();
            Assert.False(left.Barrel.GetComponent<SpriteRenderer>().enabled);
            Assert.Equal(bikeVelocity.x, left.Bike.BikeBody.velocity.x, 3);
        }

        [Fact]
        public void ObstacleDelayCountsRealTimeButDeactivationCountsGameTime()
        {
            Host.Reset();
            LevelScene scene = new LevelScene();
            ObstacleSquare obstacle = scene.Obstacle;
            obstacle.AutoDeactivationTime = 0.2f;
            Host.Frame();

            // With the time scale at 0.5, the obstacle is still held after 20 frames and released
            // within 30.
            scene.Touch("SlowMotionArea", true);
            Host.Frames(20);
            Assert.Equal(0.5f, Time.timeScale);
            Assert.False(obstacle.RigidBody.simulated);
            Host.Frames(10);
            Assert.True(obstacle.RigidBody.simulated);
            // The 0.2 s deactivation runs on game time, so at half speed it takes twice as many
            // frames: the obstacle is still active 8 frames after release and gone 23 frames after
            // it.
            Host.Frames(8);
            Assert.True(obstacle.gameObject.activeSelf);
            Host.Frames(15);
            Assert.False(obstacle.gameObject.activeSelf);
        }

        [Fact]
        public void TriggerAreaHeedsOnlyItsLayersAndHandlesEnterBeforeExit()
        {
            Host.Reset();
            LevelScene scene = new LevelScene();
            Host.Frame();
            Collider2D area = scene.SlowMotionArea.Trigger2D.GetComponent<Collider2D>();

            // The rider's head is not on the area's layers, so its entry changes nothing.
            Host.Enter(scene.Rider.Head.GetComponent<Collider2D>(), area);
            Host.Frame();
            Assert.Equal(1f, Time.timeScale);
            Assert.False(scene.TutorialSign.canvas.gameObject.activeSelf);

            // The bike enters and exits in the same frame: the exit undoes the slow motion, while
            // the sign shown on entry remains, so the entry was handled first.
            Host.Enter(scene.Bike.GetComponent<BoxCollider2D>(), area);
            Host.Exit(scene.Bike.GetComponent<BoxCollider2D>(), area);
            Host.Frame();
            Assert.Equal(1f, Time.timeScale);
            Assert.True(scene.TutorialSign.canvas.gameObject.activeSelf);
        }
    }
}
