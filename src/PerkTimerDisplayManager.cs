/*
 * Creates one PerkTimerDisplay for each timed perk of one warrior when that perk becomes active,
 * stacking the displays downward. Init runs lazily on the first activation event, using a null
 * cachedTransform as the marker. It selects warrior one or two from Combat, then replays every
 * perk the warrior has through the handler, so perks already active get a display. The handler
 * checks the owner, the condition, whether the perk is active, and whether it already has a
 * display. Entries are only ever added.
 */
using System.Collections.Generic;
using UnityEngine;

public class PerkTimerDisplayManager : MonoBehaviour
{
    public enum WarriorNumber
    {
        WarriorOne,
        WarriorTwo
    }

    [SerializeField] private PerkTimerDisplay displayPrefab;
    [SerializeField] private float yInterval;
    [SerializeField] private WarriorNumber warriorNumber;

    private Transform cachedTransform;
    private Warrior warrior;
    private Dictionary<Perk, PerkTimerDisplay> displays;

    private void Init()
    {
        // cachedTransform is assigned first, so the handler calls made from the loop below do not
        // call Init again.
        cachedTransform = GetComponent<Transform>();
        displays = new Dictionary<Perk, PerkTimerDisplay>();

        if (warriorNumber == WarriorNumber.WarriorOne)
        {
            warrior = Combat.Instance.warriorOne;
        }
        else
        {
            warrior = Combat.Instance.warriorTwo;
        }

        for (int i = 0; i < warrior.characterData.perks.Count; i++)
        {
            Perk perk = Perk.Get(warrior.characterData.perks[i]);
            HandlePerkActivationChanged(perk, warrior);
        }
    }

    void OnEnable()
    {
        Perk.PerkActivationChanged += HandlePerkActivationChanged;
    }

    void OnDisable()
    {
        Perk.PerkActivationChanged -= HandlePerkActivationChanged;
    }

    void HandlePerkActivationChanged(Perk perk, IWarrior perkOwner)
    {
        if (cachedTransform == null)
        {
            Init();
        }

        if (perkOwner == warrior)
        {
            if (perk.condition == Perk.Condition.First15Seconds || perk.condition == Perk.Condition.RandomIntervals)
            {
                // The dictionary key stops a perk that activates repeatedly from getting a second
                // display.
                if (perk.isActive && !displays.ContainsKey(perk))
                {
                    Add(perk);
                }
            }
        }
    }

    private void Add(Perk perk)
    {
        GameObject displayObject = Instantiate(displayPrefab.gameObject);

        displayObject.transform.parent = cachedTransform;
        // Each new display sits one yInterval below the previous one: with yInterval 0.5, the
        // third display is placed 1.0 below the manager.
        displayObject.transform.position = cachedTransform.position - (Vector3.up * yInterval * displays.Count);
        displayObject.transform.localRotation = Quaternion.identity;

        PerkTimerDisplay display = displayObject.GetComponent<PerkTimerDisplay>();
        display.Init(warrior, perk);

        displays.Add(perk, display);
    }
}
