/*
 * Arrow that points itself along its path while flying, sticks when it enters a terrain or barrel
 * trigger, and keeps only a few arrows alive through a static ring shared by all instances. Awake
 * registers the arrow in the ring, parents it under a shared "Arrows" object and plays the fire
 * sound. Update turns it each frame, and HandleArrowHit freezes its rigidbody, which ends flight.
 */
using UnityEngine;
using QuateVia;
using QuateVia.sound;
 

public class Arrow : MonoBehaviour {
	private const string WIGGLE_ANIMATION_NAME = "Arrow Wiggle";
	private const int arrowPoolCount = 5;

	private Rigidbody _rigidbody;
	private Vector3 lastPosition;
	public ParticleSystem flamingEffect;

	private static Arrow[] arrowPool = null;
	private static int arrowPoolIndex;

	public AudioClip bowFireSound;	
	public AudioClip arrowHitSound;

	/// <summary>
	/// Flight is read from the kinematic flag, so anything that sets it kinematic (a hit, or
	/// falling below -20) counts as landed.
	/// </summary>
	public bool IsFlying {
		get {
			return !_rigidbody.isKinematic;
		}
	}
	
	void Awake() {
		if(flamingEffect == null) {
			flamingEffect = transform.FindChild("Fire Effect").GetComponent<ParticleSystem>();
		}
		
		lastPosition = transform.position;
		
		if(arrowPool == null) {
			arrowPool = new Arrow[arrowPoolCount];
		}
		
		var arrows = GameObject.Find("Arrows");
		if(arrows == null) {
			arrows = new GameObject("Arrows");
		}
		
		transform.parent = arrows.transform;
		
		// The ring has five slots, so the sixth arrow evicts the first, which is destroyed five
		// seconds later; the index is static and keeps cycling across all arrows.
		if(arrowPool[arrowPoolIndex] != null) {
			Destroy(arrowPool[arrowPoolIndex].gameObject, 5);
		}
		
		arrowPool[arrowPoolIndex] = this;
		arrowPoolIndex = (arrowPoolIndex + 1) % arrowPoolCount;

		_rigidbody = GetComponent<Rigidbody>();
		
		SoundEngine.Instance.Play(bowFireSound, 1f, 1f);
	}

	void OnTriggerEnter(Collider c) {
		if(c.gameObject.name.StartsWith("Terrain") 
		   || c.gameObject.name.Equals("Barrel")) {
			// Skipping arrows that are already stuck keeps a second overlap from replaying the
			// sound and the wiggle.
			if(IsFlying) {
				HandleArrowHit(c);
			}
		}
	}
	
	private void HandleArrowHit(Collider c) {
		_rigidbody.velocity = Vector3.zero;
		_rigidbody.isKinematic = true;
		_rigidbody.useGravity = false;
		
		flamingEffect.Stop();
		
		SoundEngine.Instance.Play(arrowHitSound, 1f, 1f);
		GetComponent<Animation>().Play(WIGGLE_ANIMATION_NAME);
	}
	
	void Update() {
		if(!_rigidbody.isKinematic) {
			Vector3 d = transform.position - lastPosition;
			if(d.magnitude > 0) {
				// The forward axis is set opposite to the frame's displacement; a frame with no
				// movement keeps the old facing.
				transform.forward = -d.normalized;
			}
			lastPosition = transform.position;
			
			// An arrow that falls below y -20 is made kinematic, which stops both this steering
			// and any later hit handling.
			if(transform.position.y < -20) {
				_rigidbody.isKinematic = true;
			}
		}
	}
}
