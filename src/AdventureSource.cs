/*
 * Writes the entry point's adventure name onto a text mesh, tilts it and gives it a collider, then
 * starts that adventure on the assigned screen when activated.
 */
using UnityEngine;
public class AdventureSource : MonoBehaviour {
    public AdventureScreen screen;
    public AdventureEntryPoint entryPoint;
    public TextMesh textObject;

    void Start()
    {
        if(textObject != null)
        {
            textObject.text = entryPoint.adventureName;
            textObject.transform.eulerAngles = new Vector3(45.0f, 0, 0);
            // The added 5 by 1 by 0.1 box collider gives the flat text a clickable area.
            BoxCollider bc = textObject.gameObject.AddComponent<BoxCollider>();
            bc.size = new Vector3(5.0f, 1f, 0.1f);
        }
    }

    public void OnPlayerActivate()
    {
        if (GameVersion.ShouldDebug()) Debug.Log(entryPoint.adventureName + " activated");
        // The manager's enabled flag serves as the check that no adventure is running.
        if (Game.Instance.State == Gamestate.Play && !AdventureManager.Instance.enabled)
        {
            AdventureManager.Instance.StartAdventure(entryPoint.id, screen);
        }
    }
}
