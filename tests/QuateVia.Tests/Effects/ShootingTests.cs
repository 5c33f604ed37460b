/*
 * Covers the shooting scene's moving parts. These are the cannon's aiming, firing, misfiring and
 * falling apart, and the ShootingAngle ballistics. The tests also cover exploding projectiles,
 * arrows and their ring of five, balloon bursts from a pool of four, the rotating plate's
 * completion handler, and collision sounds. BuildCannon assembles the named hierarchy that Cannon
 * and the Effect lookups read, then runs one frame so start-up code runs. Each test then drives
 * time with EngineHost.Frame or Run and checks state, particle systems, animations and how many
 * sources play a clip.
 */
using System.Linq;
using QuateVia.ingame;
using UnityEngine;
using Xunit;
using static QuateVia.Tests.Effects.FxScene;
using Position = RotatingItem.RotationPosition;

namespace QuateVia.Tests.Effects
{
    public class ShootingTests : EngineTest
    {
        /// <summary>
        /// Two distinct one-second clips, so Playing can tell one sound from the other.
        /// </summary>
        private readonly AudioClip sound = Clip("sound"), other = Clip("other");

        private Cannon BuildCannon()
        {
            // The root's Animation is asserted to play "Firing Cannon" and "Cannon Falling Apart".
            var root = new GameObject("Cannon");
            root.AddComponent<Animation>();
            // Effect paths such as "Carriage/Cannon Tube/Fire Effect" rely on this nesting.
            var tube = Child(Child(root, "Carriage"), "Cannon Tube");
            var shooter = tube.AddComponent<Shooter>();
            // Speed 12 is the same value the aiming test passes to ShootingAngle for its expected
            // tilt.
            shooter.shootingVelocity = 12;
            shooter.projectilePrefab = EngineHost.MakePrefab(new GameObject("Ball"));
            shooter.projectilePrefab.AddComponent<Rigidbody>();
            Add<ParticleSystem>(tube, "Smoke Ring Effect");
            Add<ParticleSystem>(tube, "Fire Effect");
            Add<ParticleSystem>(Add<ParticleSystem>(root, "Drag Effect Tail").gameObject, "Drag Dust Cloud");
            Child(root, "Right Wheel");
            Child(root, "Left Wheel");
            foreach (string name in new[] { "Drag Effect Right Wheel", "Drag Effect Left Wheel", "Dust Puff Effect", "Misfire" })
            {
                Add<ParticleSystem>(root, name);
            }
            // The rope sits outside the cannon hierarchy and is linked only through cannon.rope.
            var ropeObject = new GameObject("Rope");
            var rope = ropeObject.AddComponent<CannonFiringRope>();
            rope.avatar = new GameObject("Avatar").transform;
            // After the first frame, the rope end is reparented under this RightHand, as the
            // firing test checks.
            Child(Add<Animator>(rope.avatar.gameObject, "Body").gameObject, "RightHand");
            // The collider starts disabled; FallApart enables it.
            ropeObject.AddComponent<BoxCollider>().enabled = false;
            var joint = ropeObject.AddComponent<Joint>();
            joint.connectedBody = Add<Rigidbody>(ropeObject, "Rope End");
            // These fields are private, so Set writes them by reflection: the joint and its
            // connected Rope End body.
            Set(rope, "cannonJointToRope", joint);
            Set(rope, "ropePlayerJoint", joint.connectedBody);
            var cannon = root.AddComponent<Cannon>();
            cannon.rope = rope;
            cannon.firingSound = sound;
            cannon.firingFailAudioClip = other;
            // The Misfire child doubles as the fail effect.
            cannon.firingFailParticleEffect = Effect(cannon, "Misfire");
            // Fields such as cannonTube and wheelLeft are not set here and are read only after
            // this frame.
            EngineHost.Frame();
            return cannon;
        }

        private static ParticleSystem Effect(Cannon cannon, string path)
        {
            return cannon.transform.Find(path).GetComponent<ParticleSystem>();
        }

        [Fact]
        public void CannonAimsOnceAtATime()
        {
            Cannon cannon = BuildCannon();
            var target = new Vector3(5, 0, 10);
            // The second AimAt comes while the first is still running. The final yaw of atan2(5,
            // 10), about 26.57°, shows it was ignored.
            cannon.AimAt(target);
            cannon.AimAt(-target);
            EngineHost.Frame();
            // Aiming lasts longer than one frame and less than 0.6 seconds, and the drag tail
            // plays only during it.
            Assert.True(cannon.IsStillAiming && Effect(cannon, "Drag Effect Tail").isPlaying);
            EngineHost.Run(0.6f);
            Assert.False(cannon.IsStillAiming || Effect(cannon, "Drag Effect Tail").isPlaying);
            // The tilt uses the low (direct) arc from the origin at speed 12.
            float yaw = Mathf.Atan2(5, 10) * Mathf.Rad2Deg, tilt = Shooter.ShootingAngle(Vector3.zero, target, 12, true) * Mathf.Rad2Deg;
            Assert.Equal(yaw, cannon.transform.parent.localEulerAngles.y, 0.01);
            Assert.Equal(yaw, cannon.wheelLeft.transform.localEulerAngles.x, 0.01);
            // The tube is tilted upward, which reads back as 360 minus the tilt in the 0–360 euler
            // range.
            Assert.Equal(360 - tilt, cannon.cannonTube.transform.eulerAngles.x, 0.01);
        }

        [Fact]
        public void CannonFiresMisfiresAndFallsApart()
        {
            Cannon cannon = BuildCannon();
            Assert.Equal("RightHand", GameObject.Find("Rope End").transform.parent.name);
            var target = new Vector3(0, 0, 10);
            cannon.FireAt(target);
            EngineHost.Run(0.6f);
            // At 0.6 seconds, only the avatar's Fire parameter is set and the cannon animation has
            // not started.
            Assert.True(GameObject.Find("Body").GetComponent<Animator>().GetBool("Fire") && !cannon.GetComponent<Animation>().isPlaying);
            EngineHost.Run(0.3f);
            // By 0.9 seconds the shot is done: the firing animation runs, the firing sound plays
            // once and the three blast effects play.
            Assert.True(cannon.GetComponent<Animation>().IsPlaying("Firing Cannon") && !cannon.IsStillFiring && Playing(sound) == 1);
            Assert.True(new[] { "Carriage/Cannon Tube/Fire Effect", "Carriage/Cannon Tube/Smoke Ring Effect", "Dust Puff Effect" }.All(e => Effect(cannon, e).isPlaying));
            Assert.Equal(4, Effect(cannon, "Drag Effect Tail").particleCount);
            // The ball lands on the target and is gone three seconds after the shot.
            GameObject ball = GameObject.Find("Ball(Clone)");
            // Steps frame by frame until the ball comes down to ground height.
            while (ball.transform.position.y > 0)
            {
                EngineHost.Frame();
            }
            Assert.True(Vector3.Distance(ball.transform.position, target) < 0.5f);
            EngineHost.Run(2.3f);
            Assert.True(ball == null);

            // A zero-size area with true as the second argument leads to a misfire: the fail
            // effect and clip play, and no ball appears.
            cannon.FireAt(new Shooter.ShootingArea(target, 0, 0), true);
            EngineHost.Run(0.9f);
            Assert.True(cannon.firingFailParticleEffect.isPlaying && Playing(other) == 1 && GameObject.Find("Ball(Clone)") == null);

            // CannonBreaking goes on the same object and reuses its rope, sound and effect.
            var breaking = cannon.gameObject.AddComponent<CannonBreaking>();
            breaking.rope = cannon.rope;
            breaking.breakingSound = sound;
            breaking.particleEffect = cannon.firingFailParticleEffect;
            breaking.FallApart();
            // Falling apart detaches the rope joint, enables the rope collider, and plays the
            // falling animation and the breaking sound once.
            Assert.True(cannon.rope.GetComponent<Joint>().connectedBody == null && cannon.rope.GetComponent<Collider>().enabled);
            Assert.True(cannon.GetComponent<Animation>().IsPlaying("Cannon Falling Apart") && Playing(sound) == 1);
        }

        [Fact]
        public void ShootingAngleReachesTheTargetOrIsInfinite()
        {
            // Ten units apart on the ground (6² + 8² = 10²), with the target one unit below the
            // start.
            Vector3 from = Vector3.up, to = new Vector3(6, 0, 8);
            float direct = Shooter.ShootingAngle(from, to, 12, true), high = Shooter.ShootingAngle(from, to, 12, false);
            // The two solutions sit on either side of 45°: the direct one is below it and the high
            // one above, in radians.
            Assert.True(0 < direct && direct < Mathf.PI / 4 && Mathf.PI / 4 < high && high < Mathf.PI / 2);
            foreach (float angle in new[] { direct, high })
            {
                // Height after 10 units of ground: x tan(a) - g x² / (2 v² cos²(a)), 1 below the start.
                float cos = Mathf.Cos(angle);
                // Here 10 is the ground distance, 100 is 10², and 144 is 12², the speed squared.
                Assert.Equal(-1f, 10 * Mathf.Sin(angle) / cos - Physics.gravity.magnitude * 100 / (2 * 144 * cos * cos), 0.001);
            }
            // At speed 12 the level-ground range is 144 / 9.81 ≈ 14.7, well short of 20, so no
            // angle exists.
            Assert.Equal(float.PositiveInfinity, Shooter.ShootingAngle(from, new Vector3(0, 0, 20), 12, true));
            // Nine units up at speed 12 is out of reach, since the top height is only 144 / (2 ×
            // 9.81) ≈ 7.3.
            Assert.Equal(float.PositiveInfinity, Shooter.ShootingAngle(from, new Vector3(0, 10, 1), 12, false));
        }

        [Fact]
        public void ExplodingProjectileLeavesAfterItsEffect()
        {
            var burst = EngineHost.MakePrefab(new GameObject("Burst")).AddComponent<ParticleSystem>();
            // A 0.5-second delay plus a 1-second lifetime is 1.5 seconds, which falls between the
            // 1.4 and 1.6 second checks below.
            burst.startDelay = 0.5f;
            burst.startLifetime = 1f;
            var shell = new GameObject("Shell");
            shell.AddComponent<MeshRenderer>();
            shell.AddComponent<SphereCollider>();
            shell.AddComponent<ExplodingProjectile>().effectPrefab = burst.gameObject;
            // This projectile has no effect prefab, so it leaves within 1.4 seconds of its
            // trigger.
            var plain = new GameObject("Plain").AddComponent<ExplodingProjectile>();
            EngineHost.Frame();
            // The collision spawns the burst as a child and hides the shell's renderer and
            // collider while the effect runs.
            shell.SendMessage("OnCollisionEnter", new Collision());
            plain.SendMessage("OnTriggerEnter", shell.GetComponent<Collider>());
            Assert.True(shell.transform.Find("Burst(Clone)").GetComponent<ParticleSystem>().isPlaying);
            Assert.False(shell.GetComponent<Renderer>().enabled || shell.GetComponent<Collider>().enabled);
            EngineHost.Run(1.4f);
            Assert.True(plain == null && shell != null);
            EngineHost.Run(0.2f);
            Assert.True(shell == null);
        }

        [Fact]
        public void ArrowsFlyStopOnceInTerrainAndKeepARingOfFive()
        {
            var prefab = new GameObject("Arrow");
            prefab.AddComponent<Rigidbody>();
            prefab.AddComponent<Animation>();
            Add<ParticleSystem>(prefab, "Fire Effect");
            // The sounds are set on the prefab, so every instance carries them.
            EngineHost.MakePrefab(prefab).AddComponent<Arrow>().bowFireSound = sound;
            prefab.GetComponent<Arrow>().arrowHitSound = other;
            var arrow = Object.Instantiate(prefab).GetComponent<Arrow>();
            // Each instance is placed under "Arrows" and plays the bow sound once.
            Assert.True(arrow.transform.parent.name == "Arrows" && Playing(sound) == 1);
            var body = arrow.GetComponent<Rigidbody>();
            body.velocity = new Vector3(0, 5, 10);
            EngineHost.Run(0.2f);
            // After 0.2 seconds of flight, the arrow's forward faces opposite its velocity, with a
            // dot product above 0.999.
            Assert.True(Vector3.Dot(arrow.transform.forward, -body.velocity.normalized) > 0.999f);
            var terrain = new GameObject("Terrain 2").AddComponent<BoxCollider>();
            arrow.SendMessage("OnTriggerEnter", terrain);
            // The repeated trigger from the same terrain plays no second hit sound.
            arrow.SendMessage("OnTriggerEnter", terrain);
            Assert.False(arrow.IsFlying || body.velocity != Vector3.zero);
            Assert.True(Playing(other) == 1 && arrow.GetComponent<Animation>().IsPlaying("Arrow Wiggle"));

            Arrow[] more = Enumerable.Range(0, 5).Select(i => Object.Instantiate(prefab).GetComponent<Arrow>()).ToArray();
            // Five more arrows are spawned. The first arrow still exists at 4.9 seconds and is
            // gone by 5.1 seconds, while the five new ones remain.
            EngineHost.Run(4.9f);
            // Fallen below -20, the new arrows are frozen there.
            Assert.True(arrow != null && !more[0].IsFlying && more[0].transform.position.y > -21);
            EngineHost.Run(0.2f);
            Assert.True(arrow == null && more.All(a => a != null));

            var barrel = new GameObject("Barrel");
            // Adding Barrel picks up the existing "Spark Effect" child as its spark effect.
            Assert.Same(Add<ParticleSystem>(barrel, "Spark Effect"), barrel.AddComponent<Barrel>().sparkEffect);
        }

        [Fact]
        public void BalloonsBurstInTheirColourFromARingOfFour()
        {
            var effect = EngineHost.MakePrefab(new GameObject("Pop")).AddComponent<ParticleSystem>();
            // Five balloons at x = 0 to 4. Each exploder sits under its balloon, with a sibling
            // "Body" renderer.
            var balloons = Enumerable.Range(0, 5).Select(i =>
            {
                var exploder = Add<BalloonExploder>(new GameObject("Balloon"), "Exploder");
                exploder.transform.position = Vector3.right * i;
                exploder.balloonRenderer = Add<MeshRenderer>(exploder.transform.parent.gameObject, "Body");
                exploder.explosionEffectPrefab = effect;
                return exploder;
            }).ToArray();
            var tint = new Color(1, 0.5f, 1);
            // Balloon 0 has no RandomMeshColor, so its burst takes the tint unchanged.
            balloons[0].Explode(tint);
            balloons[1].balloonRenderer.gameObject.AddComponent<RandomMeshColor>().color32 = new Color32(255, 204, 102, 128);
            balloons[1].Explode(tint);
            // The first explosion creates the shared pool object.
            Transform pool = GameObject.Find("Balloon Explosion Pool").transform;
            ParticleSystem[] bursts = pool.GetComponentsInChildren<ParticleSystem>();
            Assert.True(bursts[0].startColor == tint && bursts[1].startColor == new Color(0.75f, 0.3f, 0.3f, 1));
            // The burst moves to the exploder's position (1, 0, 0), and the balloon body is hidden
            // until ResetExploder.
            Assert.True(bursts[1].isPlaying && bursts[1].transform.position == Vector3.right && !balloons[1].balloonRenderer.enabled);
            balloons[1].ResetExploder();
            Assert.True(balloons[1].balloonRenderer.enabled);
            foreach (BalloonExploder balloon in balloons.Skip(2))
            {
                balloon.Explode(Color.white);
            }
            // Five explosions went into four slots, so the fifth reused the oldest slot at x = 0,
            // leaving x = 1 to 4.
            Assert.Equal(new float[] { 1, 2, 3, 4 }, pool.Cast<Transform>().Select(t => t.position.x).OrderBy(x => x));
        }

        [Fact]
        public void PlateTurnsAndCallsItsOneHandlerOnce()
        {
            var go = new GameObject("Item");
            // The components are added while the object is inactive, so plate and trialObject are
            // set before it starts, and it starts HIDDEN.
            go.SetActive(false);
            var item = go.AddComponent<RotatingItem>();
            item.plate = Add<Rigidbody>(go, "Plate").gameObject;
            item.trialObject = go.AddComponent<ShootingTrialObject>();
            go.SetActive(true);
            Assert.Equal(Position.HIDDEN, item.CurrentRotation);
            int calls = 0;
            // The first handler adds 1 only when passed the trial object, and the second adds
            // 1000, so the later total of 1 shows that only the first handler was called, and with
            // the right object.
            item.rotationDoneEvent += o => calls += o == item.trialObject ? 1 : 100;
            item.rotationDoneEvent += o => calls += 1000;
            // The plate starts 30° off, and after the turn its euler angles are all zero.
            item.plate.transform.localRotation = Quaternion.Euler(0, 0, 30);
            item.Rotate(Position.VISIBLE);
            EngineHost.Run(0.45f);
            // The turn takes between 0.45 and 0.55 seconds, and the handler runs only when it
            // ends.
            Assert.True(item.IsRotating && calls == 0);
            EngineHost.Run(0.1f);
            Assert.True(item.CurrentRotation == Position.VISIBLE && calls == 1);
            Assert.Equal(0f, item.plate.transform.localEulerAngles.sqrMagnitude, 3);
            item.Rotate(Position.HIDDEN);
            EngineHost.Run(0.6f);
            // Turning back to HIDDEN calls no handler.
            Assert.True(item.CurrentRotation == Position.HIDDEN && calls == 1);

            var box = new GameObject("Box").AddComponent<CollisionSound>();
            box.sound = sound;
            box.SendMessage("OnCollisionEnter", new Collision());
            box.SendMessage("OnCollisionEnter", new Collision());
            // Each collision starts its own source, so two play at once.
            Assert.Equal(2, Playing(sound));
        }
    }
}
