/*
 * Pools copies of one GameObject so they can be reused instead of being created and destroyed. An
 * instance counts as free while it is inactive in the hierarchy. NextFree activates the first
 * inactive instance or clones a new one when none is free, and FreeObject resets the instance and
 * deactivates it again. The constructor creates the starting stock, all inactive, and
 * OnObjectRecyclerChanged listeners receive the free and total counts when objects are handed out
 * or freed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ObjectRecycler {

    /// <summary>
    /// available is the number of inactive pooled instances, and total is the whole pool size
    /// including active ones.
    /// </summary>
    public delegate void ObjectRecyclerChangedEventHandler(int available, int total);

    /// <summary>
    /// The object that will be recycled for this recycler
    /// </summary>
    private GameObject objectToRecycle;

    private List<GameObject> objectList;

    public event ObjectRecyclerChangedEventHandler OnObjectRecyclerChanged;

    private void FireRecycleEvent() {
        if (OnObjectRecyclerChanged != null) {
            // The count is taken only when there is a listener, since it walks the whole list.
            int  available = (from item in this.objectList where !item.activeInHierarchy select item).Count();
            OnObjectRecyclerChanged(available, this.objectList.Count);
        }
    }

    public ObjectRecycler(GameObject go, int totalObjectsAtStart) {
        objectList = new List<GameObject>(totalObjectsAtStart);

        // set the object to recycle
        objectToRecycle = go;

        // create the initial set of game objects
        for (int i = 0; i < totalObjectsAtStart; i++) {
            // Create both clones the object and adds it to the list, so the list ends with
            // totalObjectsAtStart entries.
            var newGameObject = Create();
            // all the objects should be inActive with the first go given
            newGameObject.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Gets the next available free instance.
    /// </summary>
    public GameObject NextFree() {
        // Destroyed instances compare equal to null in Unity and are dropped here before
        // activeInHierarchy is read on them.
        ClearDestroyedObjects();

        // find the first game object in the last that is NOT active
        var nextGameObject = (from item in this.objectList where !item.activeInHierarchy select item).FirstOrDefault();

        // all game objects are being used at the moment. create a new instance and added it to the pool
        if (nextGameObject == null) {
            // The pool grows without limit, and Create adds the new instance to the list.
            nextGameObject = this.Create();
        }

        nextGameObject.SetActive(true);
        this.FireRecycleEvent();
        return nextGameObject;
    }

    /// <summary>
    /// Frees the object.
    /// </summary>
    /// <param name="objectToFree"> object to free. </param>
    public void FreeObject(GameObject objectToFree) {
        // let the gameObject deal with itself when being recycled
        objectToFree.BroadcastMessage("OnRecycle", SendMessageOptions.DontRequireReceiver);
        // Detaching from any parent keeps the instance from being destroyed along with a former
        // parent, and its free state then depends only on its own active flag.
        objectToFree.transform.parent = null;
        objectToFree.SetActive(false);
        // Listeners are told once the object is inactive, so the free count they receive includes it.
        this.FireRecycleEvent();

        // Zeroing both velocities keeps a reused instance from carrying on its old motion when it
        // is next activated.
        if (objectToFree.GetComponent<Rigidbody>() != null) {
            objectToFree.GetComponent<Rigidbody>().velocity = Vector3.zero;
            objectToFree.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        }
    }

    public void ClearDestroyedObjects() {
        for (int i = this.objectList.Count - 1; i >= 0; i--) {
            if (this.objectList[i] == null) {
                // Removing from the end keeps the remaining indices valid.
                this.objectList.RemoveAt(i);
            }
        }
    }

    public void ClearInactiveObjects() {
        // Destroys only inactive instances and then empties the whole list, so active instances
        // stay in the scene but are no longer tracked, and the pool starts empty.
        for (int i = 0; i < this.objectList.Count; i++) {
            if (!this.objectList[i].activeInHierarchy) {
                GameObject.Destroy(this.objectList[i]);
            }
        }
        this.objectList.Clear();
    }

    /// <summary>
    /// Creates a new instance of the objectToRecycle item and adds it to the list of item in the pool
    /// </summary>
    private GameObject Create() {
        // Each clone is a fresh copy of objectToRecycle and is added to the pool whatever its
        // active state; callers set that state.
        GameObject newInstance = GameObject.Instantiate(this.objectToRecycle);
        // If the clone carries a RecyclerConnection, its recycler field is pointed at this pool.
        if (newInstance.GetComponent<RecyclerConnection>() != null) {
            newInstance.GetComponent<RecyclerConnection>().recycler = this;
        }
        this.objectList.Add(newInstance);
        return newInstance;
    }
}
