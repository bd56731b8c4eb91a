/*
 * Every physics step, scales the attached Rigidbody's linear and angular velocity down to the
 * configured maxima when they are exceeded, keeping their direction.
 */
using UnityEngine;

 /// <summary>
 /// Limits the max velocity and/or angular velocity for a rigidbody.
 /// </summary>
[RequireComponent( typeof( Rigidbody ) )]
public class RigidbodySpeedLimiter : MonoBehaviour
{
    private Rigidbody body;

    public bool limitVelocity = true;
    public float maxVelocity  = 6.0f;

    public bool limitAngularVelocity = true;
    public float maxAngularVelocity  = 2.0f;

    private void Start() 
    {
        body = GetComponent<Rigidbody>();
    }

    private void FixedUpdate() 
    {
        if (limitVelocity)
        {
            // Squared magnitudes avoid a square root; with maxVelocity 6 the threshold is 36.
            if (body.velocity.sqrMagnitude > maxVelocity*maxVelocity)
            {
                // Normalizing then scaling keeps the direction and sets the speed to exactly
                // maxVelocity.
                body.velocity = Vector3.Normalize(body.velocity) * maxVelocity;
            }
        }
        
        if (limitAngularVelocity)
        {
            if (body.angularVelocity.sqrMagnitude > maxAngularVelocity*maxAngularVelocity)
            {
                body.angularVelocity = Vector3.Normalize(body.angularVelocity) * maxAngularVelocity;
            }
        }	
    }
}
