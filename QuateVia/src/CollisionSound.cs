/*
 * Plays the assigned clip at the start of every collision; with no clip it does nothing.
 */
using UnityEngine;
using QuateVia.sound;

public class CollisionSound : MonoBehaviour {
	public AudioClip sound;
	
	void OnCollisionEnter(Collision c) {
		if(sound != null) {
			SoundEngine.Instance.Play(sound, 1f, 1f);
		}
	}
}
