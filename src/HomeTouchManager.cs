/*
 * Holds a public GUI camera plus private ray, hit and collider fields.
 */
using UnityEngine;

public class HomeTouchManager : MonoBehaviour
{
	public Camera guiCamera;
	
	private Ray ray;
	private RaycastHit hit;
	private Collider touchCol;
	
	void Update () 
	{
	}
}
