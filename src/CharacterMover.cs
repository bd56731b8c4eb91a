/*
 * Walks a CharacterController across the ground plane toward a target point, turning to face it
 * and cross-fading walk, run or idle clips. MoveTo sets the target and starts motion, and Update
 * advances it each frame unless the game is paused. Motion stops within half a unit of the target,
 * measured without height. When the body touches targetCollider during play and no loading is in
 * progress, it stops, clears targetCollider and sends OnPlayerActivate to the touched object.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class CharacterMover : MonoBehaviour
{
    public float speed;

    public bool isMoving;

    public AnimationClip walkAnimation;
    public AnimationClip runAnimation;
    public AnimationClip idleAnimation;

    /// <summary>
    /// Running moves at speed times this factor, so speed 3 runs at 6.
    /// </summary>
    public float runSpeedFactor = 2;

    /// <summary>
    /// Applied once in Start to the walk and run clips only.
    /// </summary>
    public float animSpeed = 1f;

    /// <summary>
    /// Contact with this collider ends movement and fires activation once; it is cleared
    /// afterwards, so it must be set again before another activation.
    /// </summary>
    public Collider targetCollider;

    private Vector3 target;

    private bool run;

    CharacterController controller;

    Transform transformPointer;
    Animation anim;

	void Start () 
    {
        anim = GetComponent<Animation>();

        controller = GetComponent<CharacterController>();

        if (walkAnimation)
            anim[walkAnimation.name].speed = animSpeed;
        if (runAnimation)
            anim[runAnimation.name].speed = animSpeed;

        transformPointer = transform;
	}
	
	void Update () 
    {
        if (!Game.IsPaused)
        {
            if (isMoving)
            {
                // 0.25 is the square of 0.5, so the stop radius is half a unit, and height
                // differences are ignored.
                if (CharacterMover.GetPlanarDistanceSqr(transformPointer.position, target) < 0.25f)
                {
                    Stop();
                }
                else
                {
                    LookAt(target);

                    Vector3 moveVector = Vector3.zero;

                    if (run)
                    {
                        moveVector = transformPointer.forward * speed * runSpeedFactor;

                        // Without a run clip, running plays the walk clip.
                        if (runAnimation)
                        {
                            anim.CrossFade(runAnimation.name);
                        }
                        else if (walkAnimation)
                        {
                            anim.CrossFade(walkAnimation.name);
                        }
                    }
                    else
                    {
                        moveVector = transformPointer.forward * speed;

                        if (walkAnimation)
                        {
                            anim.CrossFade(walkAnimation.name);
                        }
                    }

                    // Gravity is added every frame and any falling speed is added on top, so the
                    // fall speeds up. For example, with velocity.y at -2 the y step is gravity.y
                    // minus 2.
                    moveVector += Physics.gravity;

                    if (controller.velocity.y < 0)
                        moveVector.y += controller.velocity.y;

                    // In the air, upward motion is cancelled so the controller always heads down.
                    if (!controller.isGrounded)
                    {
                        if (moveVector.y > 0)
                            moveVector.y = Physics.gravity.y;

                        if (controller.velocity.y > 0)
                            moveVector -= Vector3.up * controller.velocity.y;
                    }

                    // Move takes a displacement, so the per-second vector is scaled by the frame
                    // time.
                    controller.Move(moveVector * Time.deltaTime);
                }
            }
            else
            {
                // Reapplied each idle frame; cross-fading to a clip that is already playing has no
                // visible effect.
                if (idleAnimation)
                    anim.CrossFade(idleAnimation.name);
            }
        }
    }

    public void MoveTo(Vector3 position)
    {
        MoveTo(position, false);
    }

    public void MoveTo(Vector3 position, bool run)
    {
        target = position;
        this.run = run;

        isMoving = true;
    }

    public void Stop()
    {
        isMoving = false;

        if (idleAnimation)
            anim.CrossFade(idleAnimation.name);
    }

    public static float GetPlanarDistanceSqr(Vector3 pos1, Vector3 pos2)
    {
        // Squared X/Z distance, used so that callers compare against squared thresholds without a
        // square root.
        return Mathf.Pow(pos1.x - pos2.x, 2) + Mathf.Pow(pos1.z - pos2.z, 2);
    }

    public void LookAt(Vector3 pos)
    {
        // Aims at the target at this object's own height so it turns only around the vertical
        // axis.
        transformPointer.LookAt(new Vector3(pos.x, transformPointer.position.y, pos.z));
    }

    /// <summary>
    /// Handles contacts from CharacterController.Move; OnCollisionEnter repeats the same handling
    /// for physics collisions.
    /// </summary>
    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        if (targetCollider && targetCollider == hit.collider && Game.Instance.State == Gamestate.Play)
        {

            if (LoadingScreen.Instance == null || !LoadingScreen.loading)
            {
                isMoving = false;
                // Stopping and then playing idle switches clips at once instead of fading.
                anim.Stop();

                if (idleAnimation)
                    anim.Play(idleAnimation.name);

                targetCollider = null;
                // With a rigidbody attached, the message goes to the rigidbody's object rather
                // than the collider's.
                if (hit.collider.attachedRigidbody)
                    hit.collider.attachedRigidbody.SendMessage("OnPlayerActivate", SendMessageOptions.DontRequireReceiver);
                else
                    hit.collider.SendMessage("OnPlayerActivate", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    void OnCollisionEnter(Collision col)
    {
        if (targetCollider && targetCollider == col.collider && Game.Instance.State == Gamestate.Play)
        {
            if (LoadingScreen.Instance == null || !LoadingScreen.loading)
            {
                isMoving = false;
                anim.Stop();

                if (idleAnimation)
                    anim.Play(idleAnimation.name);

                targetCollider = null;
                if (col.collider.attachedRigidbody)
                    col.collider.attachedRigidbody.SendMessage("OnPlayerActivate", SendMessageOptions.DontRequireReceiver);
                else
                    col.collider.SendMessage("OnPlayerActivate", SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
