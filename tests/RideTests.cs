/*
 * Rides a bike through a test level built by LevelScene, using held keys, Host frames and
 * simulated trigger contacts, and checks the physics state that follows: wheel motor, velocities,
 * frozen wheels, collider radii and sprites. Several expected values are written as the arithmetic
 * that yields them, so a changed force, impulse or mass shows up in one visible expression. Each
 * test that builds a scene runs one frame before acting, so the scene is awake before any key or
 * contact arrives. Keys added to Host.Keys stay held across frames until they are removed or
 * cleared.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class RideTests
    {
        /// <summary>
        /// Returns the Collider2D on the component's object, the form Host.Enter and Host.Exit
        /// take.
        /// </summary>
        static Collider2D Col(Component c)
        {
            return c.GetComponent<Collider2D>();
        }

        // Job 1: throttle drives the back wheel's motor, a held charge launches, shift boosts, arrows tilt.
        [Fact]
        public void RideFromTheKeyboard()
        {
            Host.Reset();
            LevelScene scene = new LevelScene();
            Bike bike = scene.Bike;
            Host.Frame();
            // Ground contact is set before throttling, because throttle in the air starts no
            // motor.
            scene.SetGround(true);
            Host.Keys.Add(KeyCode.UpArrow);
            Host.Frames(3);
            Assert.True(bike.BackWheelJoint.useMotor);
            // Throttle on the ground is expected to turn the back wheel motor on at speed -4000.
            Assert.Equal(-4000f, bike.BackWheelJoint.motor.motorSpeed);

            // Holding down together with up for fifty frames charges a launch, and the bike must
            // not move forward while it charges.
            Host.Keys.Add(KeyCode.DownArrow);
            Host.Frames(50);
            Assert.Equal(0f, bike.VelocityVector.x);
            Host.Keys.Clear();
            Host.Frames(2);
            // Releasing both keys launches: 2000 × 1 / 3.5 / 20 is about 28.6, checked to one
            // decimal place.
            Assert.Equal(2000f * 1f / 3.5f / 20f, bike.VelocityVector.x, 1);

            // Half a tank of fuel plus shift must burn fuel, raise forward speed and turn on the
            // camera's boost effect within five frames.
            bike.AddBoosterFuel(0.5f);
            float before = bike.VelocityVector.x;
            Host.Keys.Add(KeyCode.LeftShift);
            Host.Frames(5);
            Assert.True(bike.BoosterFuel < 0.5f);
            Assert.True(bike.VelocityVector.x > before);
            Assert.True(scene.Cameraman2D.BoostEffectEnabled);

            Host.Keys.Clear();
            // The left arrow tilts the bike back: angular velocity turns positive and the rider's
            // chest spring anchor moves to x = -3.
            Host.Keys.Add(KeyCode.LeftArrow);
            Host.Frames(2);
            Assert.True(bike.BikeBody.angularVelocity > 0f);
            Assert.Equal(-3f, scene.Rider.SpringConnectionJointChest.connectedAnchor.x);
        }

        // Job 2: flips in the air add fuel and show the stunt on the HUD (a single backflip adds the backflip reward).
        [Fact]
        public void FlipsInTheAirRewardFuelAndShowTheStunt()
        {
            Host.Reset();
            LevelScene scene = new LevelScene();
            Bike bike = scene.Bike;
            Host.Frame();
            // Spinning at 500 with no ground set completes a backflip within thirty frames, which
            // adds one backflip reward and shows its text. Forty-five more frames complete a
            // second flip, which doubles the fuel and renames the stunt, and the HUD mirrors the
            // fuel.
            bike.BikeBody.angularVelocity = 500f;
            Host.Frames(30);
            Assert.Equal(Config.STUNT_REWARD_BACKFLIP_BOOST, bike.BoosterFuel, 4);
            Assert.True(scene.StuntCtn.activeSelf);
            Assert.Equal("Backflip!", scene.StuntTextLbl.text);
            Host.Frames(45);
            Assert.Equal(2 * Config.STUNT_REWARD_BACKFLIP_BOOST, bike.BoosterFuel, 4);
            Assert.Equal("Double backflip!", scene.StuntTextLbl.text);
            Assert.Equal(2 * Config.STUNT_REWARD_BACKFLIP_BOOST, scene.Hud.BoosterFuel, 4);
        }

        // Job 3: a wheel touching spikes is thrown up and pops: high drag, other radius, popped sprite.
        [Fact]
        public void SpikesPopAWheel()
        {
            Host.Reset();
            LevelScene scene = new LevelScene();
            Bike bike = scene.Bike;
            BikeDefaultSprites sprites = bike.GetComponent<BikeDefaultSprites>();
            Host.Frame();
            // When the front wheel's inner trigger enters the spikes, the bike is thrown up at
            // 1200 / 20 = 60 and starts to spin.
            Host.Enter(Col(bike.FrontWheelInnerGroundTouchTrigger), scene.Spikes);
            Host.Frame();
            Assert.Equal(1200f / 20f, bike.VelocityVector.y, 2);
            Assert.True(bike.BikeBody.angularVelocity > 0f);
            // Only the front wheel pops: its angular drag goes to 99, its collider radius to 1.8
            // and its sprite to the popped one, while the back wheel sprite stays unchanged.
            Assert.Equal(99f, bike.FrontWheelBody.angularDrag);
            Assert.Equal(1.8f, bike.FrontWheel.GetComponent<CircleCollider2D>().radius);
            Assert.Equal("FrontWheelPopped", sprites.FrontWheel.sprite.name);
            Assert.Equal("BackWheel", sprites.BackWheel.sprite.name);
        }

        // Job 4: the boost pickup vanishes and fills fuel, the checkpoint is reached, camera offsets apply.
        [Fact]
        public void LevelTriggersFuelCheckpointAndCamera()
        {
            Host.Reset();
            LevelScene scene = new LevelScene();
            Host.Frame();
            // Touching the boost pickup hides it and gives the HUD 0.5 fuel.
            scene.Touch("BoostItem", true);
            Host.Frame();
            Assert.False(scene.BoostItem.gameObject.activeSelf);
            Assert.Equal(0.5f, scene.Hud.BoosterFuel, 4);

            scene.Touch("Checkpoint", true);
            scene.Touch("CameraOffset", true);
            // After ten frames the camera offset from the trigger is (4, 3), and its timer is
            // between 1 and 2.
            Host.Frames(10);
            Assert.Equal(new Vector2(4, 3), scene.Cameraman2D.AdditionalOffset);
            Assert.True(scene.Cameraman2D.AdditionalOffsetTimer < 2f && scene.Cameraman2D.AdditionalOffsetTimer > 1f);
        }

        // The brake's three stages by how long it is held: push back while fast, then lock the back wheel, then both.
        [Fact]
        public void BrakeStages()
        {
            Host.Reset();
            LevelScene scene = new LevelScene();
            Bike bike = scene.Bike;
            Host.Frame();
            scene.SetGround(true);
            Host.Keys.Add(KeyCode.UpArrow);
            Host.Frame();
            Host.Keys.Clear();
            // One throttle frame on the ground comes before braking, and the body is then set to
            // move at 10.
            bike.BikeBody.velocity = new Vector2(10, 0);
            Host.Keys.Add(KeyCode.DownArrow);
            Host.Frames(3);
            // Each braking step removes 1500 / 20 × 0.02 = 1.5, and the expected value takes two
            // such steps: 10 - 3 = 7. The back wheel is not locked yet.
            Assert.Equal(10f - 2 * 1500f / 20f * 0.02f, bike.VelocityVector.x, 3);
            Assert.False(bike.BackWheelBody.freezeRotation);
            // Ten more frames lock the back wheel only and ten after that lock both; releasing the
            // key frees both within two frames.
            Host.Frames(10);
            Assert.True(bike.BackWheelBody.freezeRotation);
            Assert.False(bike.FrontWheelBody.freezeRotation);
            Host.Frames(10);
            Assert.True(bike.BackWheelBody.freezeRotation);
            Assert.True(bike.FrontWheelBody.freezeRotation);
            Host.Keys.Clear();
            Host.Frames(2);
            Assert.False(bike.BackWheelBody.freezeRotation);
            Assert.False(bike.FrontWheelBody.freezeRotation);
        }

        // A short charge (under 0.3 s) gives no launch; throttle in the air starts no motor.
        [Fact]
        public void ShortChargeAndThrottleInTheAir()
        {
            Host.Reset();
            LevelScene scene = new LevelScene();
            Bike bike = scene.Bike;
            Host.Frame();
            // With no ground set, throttle must not turn on the motor.
            Host.Keys.Add(KeyCode.UpArrow);
            Host.Frames(3);
            Assert.False(bike.BackWheelJoint.useMotor);
            scene.SetGround(true);
            // Ten charge frames are expected to be too short to launch, so releasing leaves
            // forward speed at 0.
            Host.Keys.Add(KeyCode.DownArrow);
            Host.Frames(10);
            Host.Keys.Clear();
            Host.Frames(2);
            Assert.Equal(0f, bike.VelocityVector.x);
        }

        [Fact]
        public void InputAsrAttackSustainRelease()
        {
            Host.Reset();
            Host.Frame();
            // Range 0 to 1 with attack 0.5 and release 0.25: one update adds 0.04, a twenty-fifth
            // of the range, so thirty more updates reach 1 and hold it in Sustain.
            InputASR asr = new InputASR(0, 1, 0.5f, 0.25f, false);
            asr.On = true;
            asr.Update();
            Assert.Equal(0.04f, asr.Value, 4);
            Assert.Equal(InputASR.Phases.Attack, asr.Phase);
            for (int i = 0; i < 30; i++)
                asr.Update();
            Assert.Equal(1f, asr.Value);
            Assert.Equal(InputASR.Phases.Sustain, asr.Phase);
            // Release falls twice as fast, 0.08 per update: one step leaves 0.92, and twenty more
            // clamp the value at 0 with the phase Off.
            asr.On = false;
            asr.Update();
            Assert.Equal(0.92f, asr.Value, 4);
            Assert.Equal(InputASR.Phases.Release, asr.Phase);
            for (int i = 0; i < 20; i++)
                asr.Update();
            Assert.Equal(0f, asr.Value);
            Assert.Equal(InputASR.Phases.Off, asr.Phase);

            // With zero attack and release, the value jumps straight to 5 and back to 2. This one
            // is at its top value without On being set.
            InputASR jump = new InputASR(2, 5, 0, 0, true);
            jump.Update();
            Assert.Equal(5f, jump.Value);
            jump.On = false;
            jump.Update();
            Assert.Equal(2f, jump.Value);
        }

        // Touching lasts until the last ground contact leaves; other layers are ignored; HasChanged lasts one step.
        [Fact]
        public void GroundTouchTriggerFollowsItsContacts()
        {
            Host.Reset();
            LevelScene scene = new LevelScene();
            GroundTouchTrigger trigger = scene.Bike.GroundTouchTrigger;
            Host.Frame();
            // The boost pickup's collider does not count as ground and leaves the trigger
            // untouched.
            Host.Enter(Col(trigger), Col(scene.BoostItem.Trigger2D));
            Assert.False(trigger.IsTouching);
            // Two ground contacts arrive; HasChanged is true for the frame after they arrive and
            // false on the next.
            Host.Enter(Col(trigger), scene.Ground);
            Host.Enter(Col(trigger), scene.Spikes);
            Host.Frame();
            Assert.True(trigger.HasChanged);
            Host.Frame();
            Assert.False(trigger.HasChanged);
            // Removing one contact keeps the bike touching, and Other becomes the remaining
            // contact; removing the last contact clears both.
            Host.Exit(Col(trigger), scene.Ground);
            Assert.True(scene.Bike.IsTouchingGround);
            Assert.Same(scene.Spikes, trigger.Other);
            Host.Exit(Col(trigger), scene.Spikes);
            Assert.False(trigger.IsTouching);
            Assert.Null(trigger.Other);
        }

        // Wheelie and frontflip rewards; ground does not pop a wheel; a wheel pops once; Reset mends it.
        [Fact]
        public void WheelieFrontflipAndPoppingOnce()
        {
            Host.Reset();
            LevelScene scene = new LevelScene();
            Bike bike = scene.Bike;
            Collider2D back = Col(bike.BackWheelInnerGroundTouchTrigger);
            Host.Frame();
            // Holding only the back wheel's inner trigger on the ground for forty-five frames
            // earns the wheelie reward. Ground does not pop the wheel, so its radius stays 1.
            Host.Enter(back, scene.Ground);
            Host.Frames(45);
            Assert.Equal(Config.STUNT_REWARD_WHEELY_BOOST, bike.BoosterFuel, 4);
            Assert.Equal("Wheelie!", scene.StuntTextLbl.text);
            Assert.Equal(1f, bike.BackWheel.GetComponent<CircleCollider2D>().radius);
            Host.Exit(back, scene.Ground);
            // A spin of -500 gives a frontflip, whose reward is added to the wheelie reward.
            bike.BikeBody.angularVelocity = -500f;
            Host.Frames(30);
            Assert.Equal(Config.STUNT_REWARD_WHEELY_BOOST + Config.STUNT_REWARD_FRONTFLIP_BOOST, bike.BoosterFuel, 4);
            Assert.Equal("Frontflip!", scene.StuntTextLbl.text);

            // After Reset, the spikes are entered twice, and the wheel is expected to pop only
            // once: the upward speed is 60 and the radius 1.5. A second Reset restores radius 1
            // and the normal sprite.
            bike.Reset();
            Host.Enter(back, scene.Spikes);
            Host.Frame();
            Host.Exit(back, scene.Spikes);
            Host.Enter(back, scene.Spikes);
            Host.Frame();
            Assert.Equal(1200f / 20f, bike.VelocityVector.y, 2);
            Assert.Equal(1.5f, bike.BackWheel.GetComponent<CircleCollider2D>().radius);
            bike.Reset();
            Assert.Equal(1f, bike.BackWheel.GetComponent<CircleCollider2D>().radius);
            Assert.Equal("BackWheel", bike.GetComponent<BikeDefaultSprites>().BackWheel.sprite.name);
        }

        // A level trigger fires only for a receiver on its layers, once; the zoom trigger widens the camera;
        // after game over a pickup still vanishes but adds no fuel.
        [Fact]
        public void TriggerRules()
        {
            Host.Reset();
            LevelScene scene = new LevelScene();
            Bike bike = scene.Bike;
            Host.Frame();
            Collider2D zoom = Col(scene.CameraOffsetTrigger.Trigger2D);
            scene.CameraOffsetTrigger.Key = TriggerInLevel.TriggerKey.CameraZoomOffset;
            // Neither the obstacle's collider nor the front wheel's collider deactivates the zoom
            // trigger; touching it through the scene then hides it.
            Host.Enter(Col(scene.Obstacle), zoom);
            Host.Enter(bike.FrontWheel.GetComponent<Collider2D>(), zoom);
            Assert.True(zoom.gameObject.activeSelf);
            scene.Touch("CameraOffset", true);
            Assert.False(zoom.gameObject.activeSelf);
            // After twenty frames the zoom offset is 4 and the orthographic size exceeds 10.5.
            Host.Frames(20);
            Assert.Equal(4f, scene.Cameraman2D.AdditionalZoomOffset);
            Assert.True(scene.Camera.orthographicSize > 10.5f);

            // The rider's game-over trigger meeting the ground ends the game. A pickup touched
            // after that is still hidden, but the fuel stays at 0.
            Host.Enter(Col(scene.RiderGameOverTrigger), scene.Ground);
            Host.Frame();
            Assert.True(scene.Main.GameOver);
            scene.Touch("BoostItem", true);
            Host.Frame();
            Assert.False(scene.BoostItem.gameObject.activeSelf);
            Assert.Equal(0f, bike.BoosterFuel);
        }
    }
}
