/*
 * Holds the barrel's spark particle system, which Awake always takes from the child named "Spark
 * Effect", replacing any inspector value.
 */
using UnityEngine;
 

public class Barrel : MonoBehaviour {
	public ParticleSystem sparkEffect;
	
	void Awake() {
		sparkEffect = transform.FindChild("Spark Effect").GetComponent<ParticleSystem>();
	}
}
