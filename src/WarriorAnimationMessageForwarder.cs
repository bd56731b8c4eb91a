/*
 * Relays the animation's attack start and end calls to the assigned Warrior.
 */
using UnityEngine;

public class WarriorAnimationMessageForwarder : MonoBehaviour
{
    public Warrior target;

    public void StartAttack()
    {
        target.StartAttack();
    }

    public void EndAttack()
    {
        target.EndAttack();
    }
}
