/*
 * Reports its assigned key to OnPress listeners with a click, but only when enabled and the key is
 * not None.
 */
using System;
using UnityEngine;

public class KeyboardButton : MonoBehaviour
{
    public KeyCode key;

    public event Action<KeyCode> OnPress;

    public void OnMouseUpAsButtonCustom()
    {
        if (enabled && key != KeyCode.None && OnPress != null) {
            SoundManager.PlaySound(SoundManager.SoundEffect.Click);
            OnPress(key);
        }
    }
}
