using UnityEngine;

[AddComponentMenu("GenericToolBox/Recycler Connection")]
public class RecyclerConnection : MonoBehaviour {
	public ObjectRecycler recycler;
	
	// Simple method for particle system to recycle the object
	private void Recycle() {
		recycler.FreeObject(gameObject);
	}
}
