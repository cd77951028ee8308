/*
 * Acts as a spring-damper suspension: each physics step casts a ray along the body's local down
 * from an offset point and, on a terrain hit, pushes the body along that ray according to how far
 * the hit lies inside suspensionDistance.
 */
using System;
using com.beltelor.TLPLib.Components.Interfaces;
using unity_setting_handles;
using UnityEngine;
using R = UnityEngine.RaycastHit2D;

namespace Assets.Code.Cars {
    public class PullToGroundWithSuspension : MonoBehaviour, IMB_FixedUpdate, IMB_OnDrawGizmosSelected
    {
        [SerializeField] Rigidbody2D rigidbody;
        [SerializeField] Vector2 offset;
        [SerializeField] LayerMask layerMask = Layers.Terrain.mask;
        [SerializeField] float groundCheckDistance = 10;
        [SerializeField] float suspensionDistance = 1;
        [SerializeField] float frequency = 50;
        [SerializeField] float dampingRatio = 20;

        float prevX;
        bool hasPrevX;

	    public void FixedUpdate() {
        
	        Vector3 position = getPosition();
	        Vector2 down = getDirection();

		    R A2 = Physics2D.Raycast(position, down, groundCheckDistance, layerMask);
	        if (A2) {
	            // x is the compression: with suspensionDistance 1 and a hit at 0.6, x is 0.4; with
	            // no previous sample deltaX is 0, so the force is -50 * 0.4 = -20, and applying
	            // down * -20 pushes up by 20.
	            float x = suspensionDistance - A2.distance;

	            float deltaX = x - prevX;
	            // The first contact after a miss has no previous sample, so damping is skipped to
	            // avoid a spike.
	            if (!hasPrevX)
		            deltaX = 0;
	            prevX = x;
	            hasPrevX = true;

	            float fixedDeltaTime = Time.fixedDeltaTime;

	            // Spring formula
	            float force = -frequency * x - dampingRatio * deltaX / fixedDeltaTime;

	            rigidbody.AddForceAtPosition(down * force, position);
	            Debug.DrawRay(position, (Vector3)down * force, Color.blue);
	        } else {
	            // Clearing the flag makes the next contact start without damping.
	            hasPrevX = false;
				Debug.DrawRay(position, (Vector3)down * groundCheckDistance, Color.white);
	        }
	    }

	    private Vector3 getPosition() {
		    return rigidbody.transform.TransformPoint(offset);
	    }

	    private Vector2 getDirection() {
		    // Rotating the z angle by -90 degrees turns the body's right axis into its local down;
		    // the constant converts degrees to radians.
		    float angle = rigidbody.transform.eulerAngles.z - 90;
		    float convert = 0.0174532924F;
		    float rads = convert * angle; // Convert angle to radians
		    Vector2 down = angleToVector2(rads);
		    return down;
	    }

	    private static Vector2 angleToVector2(float angle)
	    {
		    return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
	    }
	    
	    public void OnDrawGizmosSelected()
	    {
		    Vector3 position = getPosition();
		    Vector2 down = getDirection();
		    Debug.DrawRay(position, down, Color.red);
	    }
    }
}
