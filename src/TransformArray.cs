/*
 * A scene component that lists transforms in a fixed
 * order, such as the adventure entry point slots of a region (AdventureFactory.CreateEntryPoints).
 */
using UnityEngine;

public class TransformArray : MonoBehaviour {
	public Transform[] array = new Transform[0];
}
