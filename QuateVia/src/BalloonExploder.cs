/*
 * Plays a pooled particle burst at the balloon's position, colored from the balloon and hides the
 * balloon's renderer; ResetExploder shows it again. The four-slot pool and its default parent are
 * static and shared by every exploder. Empty slots are filled lazily from the prefab of whichever
 * exploder reaches them.
 */
using UnityEngine;

public class BalloonExploder : MonoBehaviour {
	private const string POOL_GROUP_NAME = "Balloon Explosion Pool";
	private const int EXPLOSION_EFFECT_POOL_SIZE = 4;
	
	private static ParticleSystem[] explosionEffectPool;
	private static int explosionEffectPoolIndex;

	public  Transform poolGroup;
	private static Transform defaultPoolGroup = null;
	public  Renderer balloonRenderer;
	public  ParticleSystem explosionEffectPrefab;
	
	void Awake () {
		if(explosionEffectPool == null) {
			explosionEffectPool = new ParticleSystem[EXPLOSION_EFFECT_POOL_SIZE];
		}
		
		if(defaultPoolGroup == null) {
			defaultPoolGroup = new GameObject(POOL_GROUP_NAME).transform;
		}
		
		if(poolGroup == null) {
			poolGroup = defaultPoolGroup;
		}
	}
	
	/// <summary>
	/// Round-robin: after slot 3 the index wraps to 0, so a fifth explosion reuses the first system
	/// and Clear cuts off any burst still running there.
	/// </summary>
	private ParticleSystem GetFromPool() {
		ParticleSystem effect = explosionEffectPool[explosionEffectPoolIndex];
		if(effect == null) {
			effect = Instantiate(explosionEffectPrefab);
			explosionEffectPool[explosionEffectPoolIndex] = effect;
		}
		
		explosionEffectPoolIndex = (explosionEffectPoolIndex + 1) % explosionEffectPool.Length;
		return effect;
	}
	
	public void ResetExploder() {
		balloonRenderer.enabled = true;
	}
	
	public void Explode(Color particleTint) {
		ParticleSystem ps = GetFromPool();
		
		ps.Clear();
		
		// The lookup goes through the parent, so the exploder must have a parent transform.
		RandomMeshColor rmc = transform.parent.GetComponentInChildren<RandomMeshColor>();
		if(rmc != null) {
			Color c = rmc.color32;
			// Darkens each channel to 75%, for example red 1.0 becomes 0.75; this constructor sets
			// alpha to 1.
			c = new Color(c.r * 0.75f, c.g * 0.75f, c.b * 0.75f);
			ps.startColor = c;
		} else {
			ps.startColor = Color.white;
		}
		// The tint multiplies each channel, so a white tint leaves the base color unchanged.
		ps.startColor *= particleTint;
		if(poolGroup != null) {
			ps.transform.parent = poolGroup;
		}
		ps.transform.position = this.transform.position;

		ps.gameObject.SetActive(false);
		ps.transform.position = ps.transform.position;
		ps.gameObject.SetActive(true);
		ps.Play();
		
		balloonRenderer.enabled = false;
	}
}
