/*
 * Spins this object at a fixed rate per second around its local axes. It uses unscaled time, so it
 * keeps turning while the time scale is zero.
 */
using UnityEngine;

public class ConstantRotation : MonoBehaviour
{

    [SerializeField]
    private Vector3 rotation;

    private Transform tr;
    private RectTransform rectTr;

    private void Awake()
    {
        rectTr = GetComponent<RectTransform>();
        tr = GetComponent<Transform>();
    }
    private void Update()
    {
        if (rectTr)
        {
            rectTr.Rotate(rotation * Time.unscaledDeltaTime);
        }
        else if (tr)
        {
            tr.Rotate(rotation * Time.unscaledDeltaTime);
        }
    }
}
