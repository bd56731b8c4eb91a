using UnityEngine;


/// <summary>
/// Job manager. A single shared component that lives on its own game object.
/// </summary>

public class JobManager : MonoBehaviour
{
    /// <summary>
    /// A singleton instance of JobManager. Will be created if it doesn't exist already in the scene.
    /// </summary>
    /// <value>The instance.</value>
    private static JobManager instance = null;
    public static JobManager Instance
    {
        get
        {
            if(!instance)
            {
                instance = FindObjectOfType(typeof(JobManager)) as JobManager;
                if(!instance)
                {
                    GameObject jobManager = new GameObject("JobManager");
                    instance = jobManager.AddComponent<JobManager>();
                }
            }
            return instance;
        }
    }

    private void OnApplicationQuit()
    {
        instance = null;
    }
}
