/*
 * Lets the player pull a non-kinematic rigidbody with any mouse button. On a press, a raycast of
 * up to 100 units picks the body, and a ConfigurableJoint with spring drives on x and y ties it to
 * a new kinematic helper object placed at the hit point. While the joint exists, each frame moves
 * the helper along the current mouse ray, and the spring pulls the body after it. Releasing any
 * button destroys both the joint and the helper.
 */
using UnityEngine;

using QuateVia.game;

public class MouseDragger2 : MonoBehaviour {

	public float spring = 50f;
	public float damper = 5f;

	ConfigurableJoint joint;
	RaycastHit hit;
	GameObject moveTarget;
	
	// Update is called once per frame
	void Update () {
		Camera cam = FindCamera();

		if (GInput.GetMouseButtonDown(0) || GInput.GetMouseButtonDown(1) || GInput.GetMouseButtonDown(2)) {
			// A press that grabs nothing leaves the held body's hit as it was.
			RaycastHit newHit;
			if (!Physics.Raycast (cam.ScreenPointToRay (GInput.mousePosition), out newHit, 100.0f)) {
				return;
			}

			if (!newHit.rigidbody || newHit.rigidbody.isKinematic) {
				return;
			}
			hit = newHit;

			// Clears the joint and helper from an earlier grab before new ones are created for
			// this hit.
			RemoveConnection();
			
			joint = hit.rigidbody.gameObject.AddComponent<ConfigurableJoint>();
            joint.anchor = Vector3.zero;
            JointDrive drive = new JointDrive();
            drive.positionSpring = spring;
            drive.maximumForce = spring;
            drive.positionDamper = damper;
            joint.xDrive = drive;
            joint.yDrive = drive;

            moveTarget = new GameObject();
            Rigidbody moveTargetBody = moveTarget.AddComponent<Rigidbody>();
            moveTarget.transform.position = hit.point;
            moveTargetBody.isKinematic = true;
            
            joint.connectedBody = moveTargetBody;
        }
        if (GInput.GetMouseButtonUp (0) || GInput.GetMouseButtonUp (1) || GInput.GetMouseButtonUp (2)) {
			RemoveConnection();
		}

        
        if(joint != null)
        {
            Ray ray = cam.ScreenPointToRay (GInput.mousePosition);
            // Keeps the grab depth fixed: the helper stays hit.distance units from the camera
            // along the new ray.
            Vector3 pos = ray.GetPoint(hit.distance);
            
            moveTarget.transform.position = pos;
        }
		
	}

	void RemoveConnection(){
		if (joint != null) {
            Destroy(joint);
            joint = null;
		}
		if (moveTarget != null) {
            Destroy(moveTarget);
            moveTarget = null;
		}
	}
	
	Camera FindCamera() {
		if (GetComponent<Camera>()) {
			return GetComponent<Camera>();
		}
		else {
			return Camera.main;
		}
	}

}
