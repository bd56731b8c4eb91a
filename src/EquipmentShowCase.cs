/*
 * Shows one randomly picked equipment prefab and replaces it whenever the accumulated frame time
 * passes time, using Start for the first pick and Update for the rest. MakeObject destroys the
 * current item, spawns the new one, parents and scales it by its slot, and fills both text meshes
 * from its perk.
 */
using UnityEngine;

public class EquipmentShowCase : MonoBehaviour {
	public GameObject[] prefabs;
	public Transform objectPos;
	public Transform objectPosHat;
	public Transform objectPosWeapon;
	public Transform objectPosShield;
	public TextMesh description;
	public TextMesh title;

	float timer;
	public float time = 20;
	GameObject go;

	void Start () {
		// The int overload of Random.Range excludes the maximum, so the index is 0 to Length-1; an
		// empty prefabs array throws.
		MakeObject(prefabs[UnityEngine.Random.Range(0,prefabs.Length)]);
	}
	
	// Update is called once per frame
	void Update () {
		timer += Time.deltaTime;
		if (timer > time){
			MakeObject(prefabs[UnityEngine.Random.Range(0,prefabs.Length)]);
			// Resetting to zero drops any overshoot, so each interval runs slightly past time.
			timer = 0;
		}
	}
	
	void MakeObject(GameObject prefab){
		if (go != null){
			Destroy(go);
		}
		go = Instantiate(prefab,objectPos.position,objectPos.rotation);
		Equipment e = go.GetComponent<Equipment>();
		if (e.slot == Equipment.Slot.Hat)
		{
			go.transform.localScale = Vector3.one * 8;
			go.transform.parent = objectPosHat;
		}else if (e.slot == Equipment.Slot.ShieldHand)
		{
			go.transform.localScale = Vector3.one * 6;
			go.transform.parent = objectPosShield;
		}else if (e.slot == Equipment.Slot.WeaponHand)
		{
			go.transform.localScale = Vector3.one * 12;
			go.transform.parent = objectPosWeapon;
		}else{
			go.transform.localScale = Vector3.one * 9;
			go.transform.parent = objectPos;
		}
		// Assigning parent keeps the world pose, so the local pose is reset to sit on the anchor's
		// origin.
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.layer = LayerMask.NameToLayer("Layer 10");
		// Only direct children get the layer; deeper descendants keep their own.
		for (int i = 0; i < go.transform.childCount; i ++){
			go.transform.GetChild(i).gameObject.layer = LayerMask.NameToLayer("Layer 10");
		}
		

		title.text = e.GetPerk().name;
		description.text = CharacterCreation.FormatString(Perk.GetEffectText(e.GetPerk()) + "\n\n"+e.GetPerk().GetDescription(null),34);
	}

}
