/*
 * Bundles a skin's id and silver and epic costs with the material and skin data looked up by that
 * id at construction.
 */
using UnityEngine;

public class SkinContainer
{
    public string id = "";
    public int   costSilver = 0;
    public int   costEpic   = 0;

    public CharacterSkin data = null;
    public Material      material = null;

    public SkinContainer(string id, int costSilver, int costEpic)
    {
        this.id = id;
        this.costSilver = costSilver;
        this.costEpic = costEpic;

        // Stays null when no Material exists at that path, and unlike data this is not logged.
        material = Resources.Load("Materials/" + id) as Material;

        data = CharacterSkinManager.GetSkin(id);

        if (data == null && Debug.isDebugBuild)
        {
            Debug.LogError("skin data " + id + " not found");
        }
    }
}
