/*
 * Holds a screenshotTaken flag beside a static Instance property that only this class can set.
 */
using UnityEngine;

public class ImagePoster : MonoBehaviour
{

	public static ImagePoster Instance { get; private set; }

	public bool screenshotTaken = false;
}
