/*
 * Breaks the cannon in one call by detaching the firing rope from the cannon, then playing the
 * falling-apart animation, the breaking sound and the particle effect.
 */
using UnityEngine;
using QuateVia.sound;
 

public class CannonBreaking : MonoBehaviour {
	private const string cannonFallingApartAnimationName = "Cannon Falling Apart";
	
	public CannonFiringRope rope;
	public AudioClip breakingSound;
	public ParticleSystem particleEffect;
	
	public void FallApart() {
		rope.DetachFromCannon();
		
		GetComponent<Animation>().Play(cannonFallingApartAnimationName);
		
		SoundEngine.Instance.Play(breakingSound, 1f, 1f);
		particleEffect.Play();
	}
}
