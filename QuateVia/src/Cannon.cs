/*
 * Drives an aimable cannon. Aiming works out the tube pitch with Shooter.ShootingAngle and the
 * carriage yaw from the target direction. GoKitLite tweens turn the tube, carriage and wheels
 * while drag dust plays. Firing is a coroutine that waits for aiming, aims, yanks the rope to
 * start the avatar's animation, then after a quarter second either plays the fail effects or
 * shoots a projectile through the Shooter. The two coroutine handles double as busy flags, so an
 * AimAt or FireAt called while its routine still runs is logged and ignored.
 */
using UnityEngine;
using System.Collections;
using Prime31.GoKitLite;
using QuateVia;
using QuateVia.sound;
 

public class Cannon : MonoBehaviour {
	private const string tubeAngleTweenName = "tube_angle_rotation";
	private const string carriageAngleTweenName = "carriage_angle_rotation";
	

	public AudioClip firingSound;
	public GameObject cannonCarriage;
	public GameObject cannonTube;
	public GameObject wheelRight;
	public GameObject wheelLeft;
	public CannonFiringRope rope;

	public ParticleSystem firingFailParticleEffect;
	public AudioClip firingFailAudioClip;

	private ParticleSystem dragEffectTail;
	private ParticleSystem dragEffectRightWheel;
	private ParticleSystem dragEffectLeftWheel;
	private ParticleSystem dragDustCloud;

	private GameObject carriage;

	private Shooter shooter;

	public bool manualAiming = true;

	/// <summary>
	/// Null while idle; each routine clears its own handle as its final step.
	/// </summary>
	private Coroutine firingRoutine = null;
	private Coroutine aimingRoutine = null;

	public float ShootingVelocity {
		get {
			return shooter.shootingVelocity;
		}
		set {
			shooter.shootingVelocity = value;
		}
	}
	
	public bool IsStillFiring {
		get {
			return firingRoutine != null;
		}
	}
	
	public bool IsStillAiming {
		get {
			return aimingRoutine != null;
		}
	}

	private float _verticalAimingAngle = 0;
	
	/// <summary>
	/// The vertical aiming angle in degrees.
	/// Setting this value causes the cannon to tilt its tube straight away. It does not apply
	/// any easing function nor does it move the cannon carriage.
	/// </summary>
	public float VerticalAimingAngle {
		get {
			return _verticalAimingAngle;
		}
		set {
			// Changes smaller than Epsilon return early, so a repeated tween value does not
			// rewrite the euler angles.
			if(Mathf.Abs(_verticalAimingAngle - value) < Mathf.Epsilon) {
				return;
			}
			
			_verticalAimingAngle = value;
			
			Vector3 tubeAngles = cannonTube.transform.eulerAngles;
			// In Unity a positive x rotation pitches the forward axis down, so the angle is
			// negated to make a positive aiming angle raise the tube; y and z are kept from the
			// current world angles.
			tubeAngles.x = -value;
			cannonTube.transform.eulerAngles = tubeAngles;
		}
	}
	
	void Awake () {
		if(cannonCarriage == null) {
			cannonCarriage = transform.FindChild("Carriage").gameObject;
		}
		
		if(cannonTube == null) {
			cannonTube = cannonCarriage.transform.FindChild("Cannon Tube").gameObject;
		}
		
		if(wheelRight == null) {
			wheelRight = transform.FindChild("Right Wheel").gameObject;
		}
		
		if(wheelLeft == null) {
			wheelLeft = transform.FindChild("Left Wheel").gameObject;
		}

		if(dragEffectTail == null) {
			dragEffectTail = transform.FindChild("Drag Effect Tail").GetComponent<ParticleSystem>();
		}
		
		if(dragEffectRightWheel == null) {
			dragEffectRightWheel = transform.FindChild("Drag Effect Right Wheel").GetComponent<ParticleSystem>();
		}
		
		if(dragEffectLeftWheel == null) {
			dragEffectLeftWheel = transform.FindChild("Drag Effect Left Wheel").GetComponent<ParticleSystem>();
		}
		
		if(dragDustCloud == null) {
			dragDustCloud = dragEffectTail.transform.FindChild("Drag Dust Cloud").GetComponent<ParticleSystem>();
		}
		
		shooter = GetComponentInChildren<Shooter>();
		
		// The yaw tween drives the local rotation of the object returned here, not the cannon's
		// own transform.
		this.carriage = gameObject.Wrap(gameObject.name + " Wrapper");
		wheelLeft.Wrap(null);
		wheelRight.Wrap(null);
	}
	
	IEnumerator InternalAimAt(Vector3 targetPosition) {
		yield return StartCoroutine(AimTowards(targetPosition, 0.5f));
		// The handle is cleared only after AimTowards completes, so IsStillAiming stays true for
		// the whole rotation.
		aimingRoutine = null;
	}
	
	void OnDestroy() {
		if(!Game.Exited) {
			// Tweens are stopped on the shared GoKitLite instance, skipped once Game.Exited is
			// set.
			GoKitLite.instance.stopAllTweens(false);
		}
	}
	
	IEnumerator AimTowards(Vector3 targetPosition, float rotationDuration) {
		Vector3 direction = Vector3.Normalize(targetPosition - cannonTube.transform.position);
		// Estimates the muzzle point along the aim direction: for a relative shooting point of
		// length 2 and a shooter z scale of 0.5, it lies 1 unit from the tube.
		Vector3 shootingPosition = direction * shooter.relativeShootingPoint.magnitude * shooter.transform.lossyScale.z + cannonTube.transform.position;

		float verticalAimingAngle = Shooter.ShootingAngle(
			shootingPosition,
			targetPosition,
			shooter.shootingVelocity,
			shooter.directFire);
		
		// Signed angle between the direction and its projection onto the YZ plane: direction
		// (1,0,1) normalized gives 45°, positive because x > 0.
		float horizontalAimingAngle = Vector3.Angle(direction, new Vector3(0, direction.y, direction.z)) * (direction.x <= 0 ? -1f : 1f);
		float horizontalAimingAngleClamped = Mathf.Clamp(horizontalAimingAngle, -90, 90);

		// An infinite angle skips the tube tween, so the pitch stays as it was while the yaw still
		// turns; the finite result is converted from radians to degrees.
		if(verticalAimingAngle < float.PositiveInfinity 
		   && verticalAimingAngle > float.NegativeInfinity) {
			GoKitLite.instance.propertyTween(
				new FloatTweenProperty(
					this, 
					"VerticalAimingAngle", 
					verticalAimingAngle * Mathf.Rad2Deg, 
					false), 
				rotationDuration
			).setEaseFunction(GoKitLiteEasing.Linear.EaseNone);
		}

		int tweenCarriage = GoKitLite.instance.localRotationTo(
			carriage.transform,
			rotationDuration,
			new Vector3(0, horizontalAimingAngleClamped, 0),
			false
		).setEaseFunction(GoKitLiteEasing.Cubic.EaseInOut).getId();

		// The wheels turn about their x axes by the yaw angle, with opposite signs for left and
		// right.
		int tweenWheelLeft = GoKitLite.instance.localRotationTo(
			wheelLeft.transform,
			rotationDuration,
			new Vector3(horizontalAimingAngleClamped, 0, 0),
			false
		).setEaseFunction(GoKitLiteEasing.Cubic.EaseInOut).getId();

		int tweenWheelRight = GoKitLite.instance.localRotationTo(
			wheelRight.transform,
			rotationDuration,
			new Vector3(-horizontalAimingAngleClamped, 0, 0),
			false
		).setEaseFunction(GoKitLiteEasing.Cubic.EaseInOut).getId();
		
		
		
		dragEffectTail.Play();
		dragEffectRightWheel.Play();
		dragEffectLeftWheel.Play();
		// Only the carriage and wheel tweens are polled; the pitch tween runs for the same
		// duration and is not waited on.
		while (GoKitLite.instance.isTweenActive(tweenCarriage) ||
		       GoKitLite.instance.isTweenActive(tweenWheelLeft) ||
		       GoKitLite.instance.isTweenActive(tweenWheelRight)) {
		       	yield return null;
		}
		
		dragEffectTail.Stop();
		dragEffectRightWheel.Stop();
		dragEffectLeftWheel.Stop();


	}
	
	/// <summary>
	/// Aims the cannon towards the specified target position.
	/// </summary>
	/// <param name='targetPosition'>
	/// Target position in world space.
	/// </param>
	public void AimAt(Vector3 targetPosition) {
		if(this.IsStillAiming) {
			Debug.LogWarning("The cannon is still aiming.");
			return;
		}
		
		aimingRoutine = StartCoroutine(InternalAimAt(targetPosition));
	}
	
	/// <summary>
	/// Aims the cannon at the specified target and then fires it.
	/// If <c>fail</c> is set to <c>true</c>, the cannon will not fire but play the firing fail
	/// particles and sound effects.
	/// </summary>
	/// <param name='target'>
	/// Target position in world space.
	/// </param>
	public void FireAt(Shooter.ShootingArea target, bool fail=false) {
		if(this.IsStillFiring) {
			Debug.LogWarning("The cannon is still firing.");
			return;
		}
		
		
		firingRoutine = StartCoroutine(InternalAimAndFire(target, fail));
	}
	
	public void FireAt(Vector3 targetPosition) {
		// Wraps the point in a ShootingArea whose two other arguments are zero and fires without
		// the fail path.
		Shooter.ShootingArea target = new Shooter.ShootingArea(targetPosition, 0, 0);
		FireAt(target);
	}
	
	IEnumerator InternalAimAndFire(Shooter.ShootingArea target, bool fail) {
		// Wait until current aiming has finished.
		while(IsStillAiming) {
			yield return null;
		}
		
		AimAt(target.Center);
		
		// Wait until aiming is done
		while(IsStillAiming) {
			yield return null;
		}
		
		// Pull the rope, the avatar will play its firing sequence.
		rope.Yank();
		
		// This quarter second separates the rope yank from the shot or fail effect.
		yield return new WaitForSeconds(0.25f);
		
		if(fail) {
			SoundEngine.Instance.Play(firingFailAudioClip, 1f, 1f);
			firingFailParticleEffect.Play();
		} else {
		
			GetComponent<Animation>().Play("Firing Cannon");
			cannonTube.transform.Find("Smoke Ring Effect").GetComponent<ParticleSystem>().Play();
			cannonTube.transform.Find("Fire Effect").GetComponent<ParticleSystem>().Play();
			transform.Find("Dust Puff Effect").GetComponent<ParticleSystem>().Play();
			// Lifetime is set to 2 s on every shot before four tail particles are emitted.
			dragDustCloud.startLifetime = 2f;
			dragEffectTail.Emit(4);
			
			SoundEngine.Instance.Play(firingSound, 1f, 1f);
			
			GameObject projectile = shooter.Shoot(target);
			
			// The projectile is destroyed after three seconds whether or not it hit anything.
			Destroy(projectile, 3f);
			
			
		}
		
		// Reached on both the fail and fire paths, which clears IsStillFiring for the next FireAt.
		firingRoutine = null;
	}
}
