/*
 * Firing rope between cannon and avatar: Start pins one end to the avatar's right hand, and Yank
 * fires the avatar's "Fire" animator trigger. Each detach method clears one joint's connected body
 * and enables every collider under the rope, including those on inactive children.
 */
using UnityEngine;
 

public class CannonFiringRope : MonoBehaviour {
	[SerializeField]
	private Joint cannonJointToRope;
	
	[SerializeField]
	private Joint ropeJointToAvatar;
	
	[SerializeField]
	private Rigidbody ropePlayerJoint;
	
	public Transform avatar;

	private Animator avatarAnimator;
	/// <summary>
	/// The trigger name is hashed once and shared by all ropes.
	/// </summary>
	private static readonly int AVATAR_FIRING_TRIGGER_ID = Animator.StringToHash("Fire");
	
	void Start() {
		avatarAnimator = avatar.GetComponentInChildren<Animator>();
		
		// Attach the rope to the avatar's right hand
		Transform rightHandTransform = avatar.FindTransformInChildren("RightHand");
		// Parenting and zeroing the local position keep the rope's end on the hand as the avatar
		// animates.
		ropePlayerJoint.transform.parent = rightHandTransform;
		ropePlayerJoint.transform.localPosition = Vector3.zero;
	}
	
	public void DetachFromCannon() {
		cannonJointToRope.connectedBody = null;
		EnableColliders();
	}
	
	public void DetachFromAvatar() {
		ropeJointToAvatar.connectedBody = null;
		// Unlike DetachFromCannon, which keeps its joint with no body, this also removes the joint
		// component.
		Destroy(ropeJointToAvatar);
		
		this.EnableColliders();
	}
	
	private void EnableColliders() {
		Collider[] colliders = GetComponentsInChildren<Collider>(true);
		
		foreach(Collider c in colliders) {
			c.enabled = true;
		}
	}
	
	public void Yank() {
		avatarAnimator.ResetTrigger(AVATAR_FIRING_TRIGGER_ID);
		avatarAnimator.SetTrigger(AVATAR_FIRING_TRIGGER_ID);
	}
}
