/*
 * Labels an empty equipment slot as "No <slot>", such as "No Chest", and passes the slot to the
 * callback when the button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class EmptyEquipmentSlotPanel : MonoBehaviour {
    [SerializeField] Text label;
    [SerializeField] Button button;

    Equipment.Slot slot;
    System.Action<Equipment.Slot> callback;

    public void Initialize(Equipment.Slot slot, System.Action<Equipment.Slot> callback) {
        label.text = "No " + slot;
        button.onClick.AddListener(() => callback(slot));
    }
}
