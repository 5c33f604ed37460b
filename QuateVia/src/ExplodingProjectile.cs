/*
 * Turns a projectile into a one-shot effect on its first collision or trigger contact. It spawns
 * the effect as a child, hides the projectile and destroys it once the effect has played; without
 * a prefab it is destroyed at once.
 */
using UnityEngine;
 

[RequireComponent(typeof(Collider))]
public class ExplodingProjectile : MonoBehaviour {
	public GameObject effectPrefab;

	void HandleCollision() {
		if(effectPrefab != null) {
			GameObject effect = Instantiate(effectPrefab);
			effect.transform.parent = transform;
			effect.transform.localPosition = Vector3.zero;
			GetComponent<Renderer>().enabled = false;
			// With the collider off, no further contact reaches HandleCollision and spawns a
			// second effect.
			GetComponent<Collider>().enabled = false;
			gameObject.SetActive(false);
			gameObject.SetActive(true);
			effect.GetComponent<ParticleSystem>().Play();
			
			// Delay plus lifetime, for example 0.2 + 1.5 = 1.7 s; the child effect is destroyed
			// along with the projectile.
			Destroy(this.gameObject, 
				effect.GetComponent<ParticleSystem>().startDelay 
				+ effect.GetComponent<ParticleSystem>().startLifetime);
		} else {
			Destroy(this.gameObject);
		}
	}
	
	void OnCollisionEnter(Collision other) {
		this.HandleCollision();
	}
	
	void OnTriggerEnter(Collider other) {
		this.HandleCollision();
	}
}
