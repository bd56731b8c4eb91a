/*
 * Runs one configured action on a set of targets whenever Unity reports a trigger or collision
 * event of the chosen phase. The six physics callbacks each check activationMode and pass the
 * other Collider to DoTriggerActivation. That method first applies the use limit and the cooldown,
 * then records the activation and works out the targets. Targets come from the contacting
 * collider's rigidbody, from the targets array, or fall back to this component. Each target is
 * reduced to its GameObject, and to its Behaviour if it is one, and the action is applied to it;
 * ActivationCount and LastActivationTime are the only state kept between calls.
 */
using System;
using UnityEngine;

/// <summary>
/// This Component allow you to define behaviors when your gameObject enters
/// in contact with another collider, and if a couple of conditions are met.
/// </summary>
[AddComponentMenu("GenericToolBox/GenericTrigger")]
public class GenericTrigger : MonoBehaviour {
    /// <summary>
    /// Allow you to chose between differents kind of action
    /// (see the documentation relative to these behaviors)
    /// </summary>
    public enum Mode { None, SendMessage, BroadcastMessage, Replace, Activate, Deactivate, Enable, Disable, Animate, Destroy };

    /// <summary>
    /// The OnEnter mode will define OnTriggerEnter to be defined, and so on.
    /// </summary>
    public enum OnTriggerMode { OnEnter, OnStay, OnExit };

    /// <summary>
    /// Allow you to chose a type of message to be sent.
    /// Be carefull to define the right things, the message would not be sent if
    /// the parameter does not match.
    /// </summary>
    public enum MessageParameterType { None, Object, String, Integer, Boolean, Float };

    /// <summary>
    /// Choose the parameter to send when sending your message, if any.
    /// </summary>
    public MessageParameterType messageParameter = MessageParameterType.None;

    /// <summary>
    /// Object to sent when using the SendMessage action and the MessageParemter type.
    /// </summary>
    public UnityEngine.Object messageParameterObject = null;

    /// <summary>
    /// String to sent when using the SendMessage action and the MessageParemter type.
    /// </summary>
    public string messageParameterString = "";

    /// <summary>
    /// Integer to sent when using the SendMessage action and the MessageParemter type.
    /// </summary>
    public int messageParameterInt = 0;

    /// <summary>
    /// Float to sent when using the SendMessage action and the MessageParemter type.
    /// </summary>
    public float messageParameterFloat = 0f;

    /// <summary>
    /// Boolean to sent when using the SendMessage action and the MessageParemter type.
    /// </summary>
    public bool messageParameterBool = false;


    /// <summary>
    /// The mode of activation of the Trigger.
    /// Useful if your Collider are defined as Trigger.
    /// </summary>
    public OnTriggerMode activationMode = OnTriggerMode.OnEnter;

    /// <summary>
    /// Cooldown between the call. 0 = no cooldown.
    /// </summary>
    public float cooldown = 0;

    /// <summary>
    /// Use the Collider determines the target. Useful to use the collider inner trigger.
    /// </summary>
    public bool useColliderAsTarget = false;

    /// <summary>
    /// Will be the new prefab to instantiate when the action is Replace.
    /// </summary>
    public GameObject source = null;

    /// <summary>
    /// Set the target of the action, leave empty to use the target of the component.
    /// </summary>
    public UnityEngine.Object[] targets = null;

    /// <summary>
    /// Will define which animation to play when using Animate action and when the object contains an Animation Component.
    /// </summary>
    public string animationName = string.Empty;

    /// <summary>
    /// Define if this gameObject and its children are going to be activated/Deactivated recursively.
    /// </summary>
    public bool isRecursive = true;

    /// <summary>
    /// Define whether the sent message requires a receiver.
    /// </summary>
    public SendMessageOptions messageOption = SendMessageOptions.DontRequireReceiver;

    /// <summary>
    /// Manage the action based on the targets game objects
    /// </summary>
    public Mode action = Mode.SendMessage;
    

    /// <summary>
    /// Name of the message to send (when using SendMessage).
    /// </summary>
    public string messageToSend = "OnTriggerActivation";

    /// <summary>
    /// Define the amount of time this trigger can be used to be activated. Set it to -1 for unlimited use.
    /// </summary>
    public int repeatAmount = -1;

    /// <summary>
    /// Amount of time this trigger has been used to be activated
    /// </summary>
    public int ActivationCount { get; private set; }

    /// <summary>
    /// GameTime of the last activation.
    /// </summary>
    public float LastActivationTime { get; private set; }

    /// <summary>
    /// The function doing the activation of the trigger behavior.
    /// </summary>
    /// <param name="col">The collider which triggered the call.</param>
    private void DoTriggerActivation(Collider col) {
        // Verify if we can still use this trigger
        if (repeatAmount > 0 && ActivationCount >= repeatAmount) {
            // A repeatAmount of zero or any negative value skips this check, so only a positive
            // value limits uses. For example, with 3 the fourth call returns here because
            // ActivationCount is already 3.
            return;
        }

        // Cooldown
        if (cooldown > 0 && ActivationCount > 0 && Time.time < LastActivationTime + cooldown) {
            // Example: with cooldown 2 and the last activation at 5.0 s, a call at 6.5 s returns
            // here because 6.5 < 7.0, and a call at 7.0 s goes on. A blocked call does not update
            // LastActivationTime, so repeated contacts do not lengthen the wait.
            return;
        }

        // The time and count are recorded before any action runs, so an activation counts even if
        // the action then finds nothing to act on.
        LastActivationTime = Time.time;
        ActivationCount++;

        UnityEngine.Object[] targetObjects;

        // Using Collider if option is set
        if (useColliderAsTarget) {
            // Targets the GameObject of the Rigidbody the contacting collider is attached to, or the
            // collider's own GameObject when it has no Rigidbody (a static collider).
            targetObjects = new UnityEngine.Object[] { col.attachedRigidbody != null ? col.attachedRigidbody.gameObject : col.gameObject };
        } else {
            if (targets == null || targets.Length == 0) {
                // With no targets set, this component itself is the target, and the loop below
                // reduces it to its own GameObject.
                targetObjects = new UnityEngine.Object[] { this };
            } else {
                // The array is used as it is, and its entries may be GameObjects or any kind of
                // Component, mixed.
                targetObjects = targets;
            }
        }

        foreach (var curElement in targetObjects) {
            // The as casts set curBehaviour only for Behaviour targets, which Enable and
            // Disable rely on. curGameObject is set directly for GameObject targets and taken from
            // the owning object for any Component.
            Behaviour curBehaviour = curElement as Behaviour;
            GameObject curGameObject = curElement as GameObject;
            if (curGameObject == null && curElement is Component) {
                curGameObject = ((Component)curElement).gameObject;
            }

            // The action is chosen once per activation but applied to each target in array order.
            switch (this.action) {
                case Mode.SendMessage:
                    // The parameter type decides which single field is passed, and the other
                    // message fields are ignored. messageOption decides whether a missing receiver
                    // raises an error.
                    switch (this.messageParameter) {
                        case MessageParameterType.Boolean:
                            curGameObject.SendMessage(this.messageToSend, this.messageParameterBool, this.messageOption);
                            break;
                        case MessageParameterType.Float:
                            curGameObject.SendMessage(this.messageToSend, this.messageParameterFloat, this.messageOption);
                            break;
                        case MessageParameterType.Integer:
                            curGameObject.SendMessage(this.messageToSend, this.messageParameterInt, this.messageOption);
                            break;
                        case MessageParameterType.Object:
                            curGameObject.SendMessage(this.messageToSend, this.messageParameterObject, this.messageOption);
                            break;
                        case MessageParameterType.String:
                            curGameObject.SendMessage(this.messageToSend, this.messageParameterString, this.messageOption);
                            break;
                        case MessageParameterType.None:
                        default:
                            // None, and any value outside the enum, calls SendMessage without a
                            // value.
                            curGameObject.SendMessage(this.messageToSend, this.messageOption);
                            break;
                    }
                    break;
                case Mode.BroadcastMessage:
                    // Same parameter choice as SendMessage, but BroadcastMessage also reaches
                    // every child of the target.
                    switch (this.messageParameter) {
                        case MessageParameterType.Boolean:
                            curGameObject.BroadcastMessage(this.messageToSend, this.messageParameterBool, this.messageOption);
                            break;
                        case MessageParameterType.Float:
                            curGameObject.BroadcastMessage(this.messageToSend, this.messageParameterFloat, this.messageOption);
                            break;
                        case MessageParameterType.Integer:
                            curGameObject.BroadcastMessage(this.messageToSend, this.messageParameterInt, this.messageOption);
                            break;
                        case MessageParameterType.Object:
                            curGameObject.BroadcastMessage(this.messageToSend, this.messageParameterObject, this.messageOption);
                            break;
                        case MessageParameterType.String:
                            curGameObject.BroadcastMessage(this.messageToSend, this.messageParameterString, this.messageOption);
                            break;
                        case MessageParameterType.None:
                        default:
                            curGameObject.BroadcastMessage(this.messageToSend, this.messageOption);
                            break;
                    }
                    break;
                case Mode.Replace:
                    // Without a source prefab the target is left untouched.
                    if (this.source != null) {
                        // The clone of source takes the target's world position and rotation but
                        // is not parented to anything, and then the target is removed.
                        Instantiate<GameObject>(this.source, curGameObject.transform.position, curGameObject.transform.rotation);
                        DestroyObject(curGameObject);
                    }
                    break;
                case Mode.Activate:
                    if (this.isRecursive) {
                        curGameObject.SetActive(true);
                    } else {
                        curGameObject.SetActive(true);
                    }
                    break;
                case Mode.Enable:
                    // Enable and Disable act only on targets that are Behaviours, so GameObject
                    // targets are skipped.
                    if (curBehaviour != null) {
                        curBehaviour.enabled = true;
                    }
                    break;
                case Mode.Disable:
                    if (curBehaviour != null) {
                        curBehaviour.enabled = false;
                    }
                    break;
                case Mode.Animate:
                    // An empty animationName plays the Animation component's default clip; any
                    // other value plays the clip with that name.
                    if (this.animationName == string.Empty) {
                        curGameObject.GetComponent<Animation>().Play();
                    } else {
                        curGameObject.GetComponent<Animation>().Play(this.animationName);
                    }
                    break;
                case Mode.Deactivate:
                    if (this.isRecursive) {
                        curGameObject.SetActive(false);
                    } else {
                        curGameObject.SetActive(false);
                    }
                    break;
                case Mode.Destroy:
                    // Destroy removes the whole GameObject, even when the target entry was a
                    // single Component.
                    Destroy(curGameObject);
                    break;
                default:
                    break;
            }
        }

    }

    /// <summary>
    /// Each handler acts only when activationMode matches its phase, so a component reacts to
    /// enter, stay or exit but never to more than one.
    /// </summary>
    private void OnTriggerEnter(Collider col) {
        if (activationMode == OnTriggerMode.OnEnter) {
            DoTriggerActivation(col);
        }
    }

    private void OnTriggerExit(Collider col) {
        if (activationMode == OnTriggerMode.OnExit) {
            DoTriggerActivation(col);
        }
    }

    private void OnTriggerStay(Collider col) {
        if (activationMode == OnTriggerMode.OnStay) {
            DoTriggerActivation(col);
        }
    }

    /// <summary>
    /// Collision callbacks pass Collision.collider, the other object's collider, so trigger and
    /// collision contacts share one code path.
    /// </summary>
    private void OnCollisionEnter(Collision col) {
        if (activationMode == OnTriggerMode.OnEnter) {
            DoTriggerActivation(col.collider);
        }
    }

    private void OnCollisionExit(Collision col) {
        if (activationMode == OnTriggerMode.OnExit) {
            DoTriggerActivation(col.collider);
        }
    }

    private void OnCollisionStay(Collision col) {
        if (activationMode == OnTriggerMode.OnStay) {
            DoTriggerActivation(col.collider);
        }
    }


}
