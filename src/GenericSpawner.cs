/*
 * Spawns copies of a prefab, taken from an ObjectRecycler pool or newly instantiated, and places
 * them at a transform. Each spawn raises OnSpawnObject, can push the object with force and torque,
 * and counts against an optional limit. Batch spawning runs as a coroutine, either directly or
 * through a Job. It waits spawnInterval between spawns and raises OnStopSpawning when it ends.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("GenericToolBox/GenericSpawner")]
public class GenericSpawner : MonoBehaviour
{
    public delegate void ObjectSpawnedHandler(GameObject spawnedObject);
    public event ObjectSpawnedHandler OnSpawnObject;
    public event System.Action OnStopSpawning;

    public GameObject objectToSpawn;
	public float spawnInterval;
	public Transform spawnPosition;

	public bool destroyWhenEmpty; // if true, destroys spawner once limit is reached. Wont destroy it before that.

	public bool addForceAtSpawn;
	public int objectsAtStart = 1;  // number of objects to create at start
	public bool useObjectRecycler = true;
	public bool useJobManager = true;

	public Vector3 torqueAmount;

	public bool spawnAtStart;
    public int _spawnCount = 0;
    public int spawnCount {
        get {
            return _spawnCount;
        }
        set {
            // Negative assignments are ignored, so the count never drops below zero.
            if (value >= 0)
                _spawnCount = value;
        }
    }
	/// <summary>
	/// A negative value means no limit.
	/// </summary>
	public int maxAmount = -1;
	public Space forceSpace = Space.Self;
	public Vector3 forceAmount = Vector3.forward;
	public ForceMode forceMode = ForceMode.Impulse;

	public ObjectRecycler recycler = null;

    public Job job { get; private set; }

	// Use this for initialization
	void Start()
	{
	    if (useObjectRecycler)
		    recycler = new ObjectRecycler(objectToSpawn, objectsAtStart);
		
		if (spawnAtStart)
		{
		    // With maxAmount at -1 this passes a negative amount, which keeps spawning every
		    // spawnInterval with no end.
		    SpawnAmount(maxAmount);
		}
	}

	public void Reset()
	{
		spawnCount = 0;
	}
	
	public int GetSpawnsLeft()
	{
		// For example, maxAmount 5 and spawnCount 3 leave 2; with no limit the result is
		// int.MaxValue.
		if (maxAmount >= 0)
			return maxAmount - spawnCount;
		return int.MaxValue;
	}
	
	public GameObject SpawnAt(Transform spawnLocation)
	{
		spawnCount++;

		GameObject go;
		if (useObjectRecycler)
        {
            // The pool is created here when SpawnAt runs before Start has made it.
            if (recycler == null)
            {
                recycler = new ObjectRecycler(objectToSpawn, objectsAtStart);
            }
            go = recycler.NextFree();
			// Links the spawned object back to this pool through a RecyclerConnection, adding one
			// if it is missing.
			RecyclerConnection rc = go.GetComponent<RecyclerConnection>();
			if (rc == null)
			{
				rc = go.AddComponent<RecyclerConnection>();
			}
            rc.recycler = recycler;
		}
		else
		{
			go = Instantiate(objectToSpawn);
		}

		go.transform.position = spawnLocation.position;
		go.transform.rotation = spawnLocation.rotation;

		// Handlers run after placement, so they see the final position and rotation.
		if (OnSpawnObject != null)
		    OnSpawnObject(go);
		
		if (addForceAtSpawn)
		{
			if (go.GetComponent<Rigidbody>())
			{
				if (forceSpace == Space.Self)
				{
					go.GetComponent<Rigidbody>().AddRelativeForce(forceAmount, forceMode);
					go.GetComponent<Rigidbody>().AddRelativeTorque(torqueAmount, forceMode);
				}
				else
				{
					go.GetComponent<Rigidbody>().AddForce(forceAmount, forceMode);
					go.GetComponent<Rigidbody>().AddTorque(torqueAmount, forceMode);
				}
			} else if (GameVersion.ShouldDebug())
			{
				Debug.LogWarning("Trying to add force, but no rigidbody is attached to " + go.name);
			}
		}

		if (destroyWhenEmpty)
		{
			// A maxAmount of 0 or less never triggers this. Destroy(this) removes only this
			// component, not its GameObject.
			if (maxAmount > 0 && spawnCount >= maxAmount)
			{
				if (recycler != null)
					recycler.ClearInactiveObjects();
				Destroy(this);
			}
		}

		return go;
	}
	
	public GameObject Spawn()
	{
		if (spawnPosition != null)
			return SpawnAt(spawnPosition);
		else
			return SpawnAt(transform);
	}
    
	public void SpawnAmount(int amount)
	{
		SpawnAmountAt(amount, spawnPosition == null ? transform : spawnPosition);
	}

	public void SpawnAmountAt(int amount, Transform location)
    {
        if (useJobManager)
        {
            job = Job.Make(SpawnAmountAtCoroutine(amount, location));
            job.Start();
        }
		else
        {
            StartCoroutine(SpawnAmountAtCoroutine(amount, location));
        }
    }
    private IEnumerator SpawnAmountAtCoroutine(int amount, Transform location)
	{
		int spawned = 0;
		// spawned counts this call only, while spawnCount is the lifetime total that maxAmount limits.
		// With amount 3 the loop spawns 3, whatever spawnCount already is, unless maxAmount stops it.
		while (spawned < amount || amount < 0)
		{
			if (maxAmount >= 0 && spawnCount >= maxAmount)
				break;
			if (amount >= 0 && spawned >= amount)
				break;

			SpawnAt(location);
			spawned++;
			// The wait also follows the last spawn, so OnStopSpawning fires one interval after it.
			yield return new WaitForSeconds(spawnInterval);
		}

        if (OnStopSpawning != null)
            OnStopSpawning();
    }
}
