/*
 * Activates one detail object chosen by index from the inspector array; out-of-range indexes are
 * ignored.
 */
using UnityEngine;

public class MapFlyThrough : MonoBehaviour 
{
    public GameObject[] details;

    private GameObject selected = null;
    
    public void SetDetail(int index)
    {
        if(index >= 0 && index < details.Length)
        {
            if (selected)
            {
                selected.SetActive(false);
            }
            selected = details[index];
            selected.SetActive(true);
        }
    }
}
