using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Ragdoll maker.
/// Uses positions & rotations of warrior instance to create ragdoll
/// on opponents death.
/// </summary>
public class RagdollMaker : MonoBehaviour
{
    private Warrior warrior;

    // transforms for all equipment points
    public Transform weaponPosHome;
    public Transform weaponPosCombat;
    public Transform shieldPos;
    public Transform beardPos;
    public Transform headGearPos;
    public Transform chestPos;
    public Transform rightHandPos;
    public Transform leftHandPos;

    private Vector3 strikeForce;
    private Rigidbody[] rigidbodies;
    private Rigidbody forceTarget = null;
    public Vector3 strikeForceMin = new Vector3(-15f, -10f, -55f);
    public Vector3 strikeForceMax = new Vector3(30f, 25f, 2f);
    public int iterationCounter = 0;

    /// <summary>
    /// Init the specified warrior.
    /// </summary>
    /// <param name="warrior">Warrior.</param>
    public void Init(Warrior warrior)
    {
        this.warrior = warrior;
        SetEqPositions();

        // get child ridigbodies
        rigidbodies = GetComponentsInChildren<Rigidbody>();

        // set the ragdolls material to warriors material
        SetMaterial(warrior.mainRenderer.material);

        // for all child rigidbodies
        for (int i = 0; i < rigidbodies.Length; ++i)
        {
            rigidbodies[i].maxDepenetrationVelocity = 1f;
            rigidbodies[i].maxAngularVelocity = 1f;
            // set kinematic true - dont let them move now
            rigidbodies[i].isKinematic = true;
            // you may want some drag as well
            rigidbodies[i].drag = 2.0f;
            // angular drag prevents some shakyness
            rigidbodies[i].angularDrag = 0.5f;

            // find right spine to add the initial strike force on
            if (rigidbodies[i].gameObject.name == "lower_spine")
            {
                forceTarget = rigidbodies[i];
            }
            else
            {
                rigidbodies[i].gameObject.AddComponent<RigidbodySpeedLimiter>();
            }
        }

        strikeForce.x += UnityEngine.Random.Range(strikeForceMin.x, strikeForceMax.x);
        strikeForce.y += UnityEngine.Random.Range(strikeForceMin.y, strikeForceMax.y);
        strikeForce.z += UnityEngine.Random.Range(strikeForceMin.z, strikeForceMax.z);
    }

    public void Ragdoll()
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log("Making ragdoll...");
        }

        // move the ragdoll to the warriors position and rotation
        transform.position = this.warrior.transform.position;
        transform.rotation = this.warrior.transform.rotation;

        // enable ragdoll
        gameObject.SetActive(true);

        // move all equipment
        MoveEquipment();

        // for all child rigidbodies
        for (int i = 0; i < rigidbodies.Length; ++i)
        {
            rigidbodies[i].velocity = Vector3.zero;
            rigidbodies[i].angularVelocity = Vector3.zero;

            // set kinematic to off - let them do the work!
            rigidbodies[i].isKinematic = false;
        }

        if (QualitySettings.GetQualityLevel() >= 2)
            SetRagdoll();

    }

    private void SetEqPositions()
    {
        weaponPosHome = new GameObject("weaponPosHome").transform;
        weaponPosHome.parent = GetChild(transform, warrior.weaponPosHome.name);
        weaponPosHome.localPosition = warrior.weaponPosHome.localPosition;

        weaponPosCombat = new GameObject("weaponPosCombat").transform;
        weaponPosCombat.parent = GetChild(transform, warrior.weaponPosCombat.name);
        weaponPosCombat.localPosition = warrior.weaponPosCombat.localPosition;

        shieldPos = new GameObject("shieldPos").transform;
        shieldPos.parent = GetChild(transform, warrior.shieldPos.name);
        shieldPos.localPosition = warrior.shieldPos.localPosition;

        beardPos = new GameObject("beardPos").transform;
        beardPos.parent = GetChild(transform, warrior.beardPos.name);
        beardPos.localPosition = Vector3.zero;
        beardPos.localRotation = Quaternion.identity;

        headGearPos = new GameObject("headGearPos").transform;
        headGearPos.parent = GetChild(transform, warrior.headGearPos.name);
        headGearPos.localPosition = Vector3.zero;
        headGearPos.localRotation = Quaternion.identity;

        chestPos = new GameObject("chestPos").transform;
        chestPos.parent = GetChild(transform, warrior.chestPos.name);
        chestPos.localPosition = warrior.chestPos.localPosition;
        chestPos.localPosition = Vector3.zero;
        chestPos.localRotation = Quaternion.identity;

        rightHandPos = new GameObject("rightHandPos").transform;
        rightHandPos.parent = GetChild(transform, warrior.rightHandPos.name);
        rightHandPos.localPosition = warrior.rightHandPos.localPosition;
        rightHandPos.localPosition = Vector3.zero;
        rightHandPos.localRotation = Quaternion.identity;

        leftHandPos = new GameObject("leftHandPos").transform;
        leftHandPos.parent = GetChild(transform, warrior.leftHandPos.name);
        leftHandPos.localPosition = warrior.leftHandPos.localPosition;
        leftHandPos.localPosition = Vector3.zero;
        leftHandPos.localRotation = Quaternion.identity;
    }

    private void MoveEquipment()
    {
        // bleed over everything
        MoveChildren(warrior.beardPos, beardPos);
        MoveChildren(warrior.headGearPos, headGearPos);
        MoveChildren(warrior.chestPos, chestPos);
        MoveChildren(warrior.rightHandPos, rightHandPos);
        MoveChildren(warrior.leftHandPos, leftHandPos);
    }

    /// <summary>
    /// Moves all the children from one transform position
    /// to another so we dont loose them on ragdolling
    /// </summary>
    /// <param name="src">Source.</param>
    /// <param name="target">Target.</param>
    private void MoveChildren(Transform src, Transform target)
    {
        if (target == null)
        {
            return;
        }

        Vector3    pos = Vector3.zero;
        Quaternion rot = Quaternion.identity;

        // always take the first child, since reparenting removes it from src
        while (src.childCount > 0)
        {
            Transform child = src.GetChild(0);

            pos = src.GetChild(0).localPosition;
            rot = src.GetChild(0).localRotation;

            child.parent = target;
            child.localPosition = pos;
            child.localRotation = rot;
        }
    }

    /// <summary>
    /// Sets the material.
    /// </summary>
    /// <param name="mat">Mat.</param>
    public void SetMaterial(Material mat)
    {
        SkinnedMeshRenderer renderer = GetComponentInChildren<SkinnedMeshRenderer>();
        if (renderer != null)
        {
            renderer.material = mat;
        }
    }

    private void SetRagdoll()
    {
        CopyTransformsRecurse(warrior.transform, this.transform);

        // make ragdoll flying from received sword impact
        // apply the initial strike force to the spine
        if (forceTarget != null)
        {
            forceTarget.AddForce(transform.forward * strikeForce.z + Vector3.up * strikeForce.y + transform.right * strikeForce.x, ForceMode.Impulse);
            forceTarget.AddTorque(Vector3.up * 2);
        }
    }

    /// <summary>
    /// Gets the child.
    /// </summary>
    /// <returns>The child.</returns>
    /// <param name="target">Target.</param>
    /// <param name="name">Name.</param>
    public Transform GetChild(Transform target, string name)
    {
        Component[] children = target.GetComponentsInChildren(typeof(Transform), true);
        foreach (Transform child in children)
        {
            if (child.gameObject.name == name) return child;
        }

        return null;
    }

    /// <summary>
    /// Copies some of the transforms which are important for ragdoll
    /// creation. We do not copy to many transforms since we have to lower the
    /// bone count a little to conserve memory.
    /// </summary>
    /// <returns>The transforms recurse coroutine.</returns>
    /// <param name="src">Source.</param>
    /// <param name="dst">Dst.</param>
    /// <param name="copiesPerFrame">Copies per frame.</param>
    public IEnumerator CopyTransformsRecurseCoroutine(Transform src, Transform dst, int copiesPerFrame)
    {
        iterationCounter++;
        if (iterationCounter >= copiesPerFrame)
        {
            yield return null;
            iterationCounter = 0;
        }

        dst.position = src.position;
        dst.rotation = src.rotation;

        foreach (Transform child in dst)
        {
            Transform curSrc = src.Find(child.name);
            if (curSrc)
                yield return StartCoroutine(CopyTransformsRecurseCoroutine(curSrc, child, copiesPerFrame));
        }
    }

    /// <summary>
    /// Copies some of the transforms which are important for ragdoll
    /// creation. We do not copy to many transforms since we have to lower the
    /// bone count a little to conserve memory.
    /// </summary>
    /// <param name="src">Source.</param>
    /// <param name="dst">Dst.</param>
    public static void CopyTransformsRecurse(Transform src, Transform dst)
    {
        dst.localPosition = src.localPosition;
        dst.localRotation = src.localRotation;

        foreach (Transform child in dst)
        {
            Transform curSrc = src.Find(child.name);
            if (curSrc)
                CopyTransformsRecurse(curSrc, child);
        }
    }
}
