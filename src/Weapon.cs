/*
 * Animates up to two colour properties on a weapon's material, each pulsing between two colours at
 * its own speed. Start chooses which property pair the material offers, or disables the component
 * if it has neither. The Pulsate methods arm a channel, Update writes its colour each frame, and
 * the Stop methods reset it.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
    public Collider hitCol;
    public Renderer objectRenderer;
    public WeaponClass weaponClass = WeaponClass.Sword;

    private bool pulsate = false;
    private Color colora;
    private Color colorb;
    private float pulsateSpeed = 1.0f;

    private bool pulsateBg = false;
    private Color coloraBg;
    private Color colorbBg;
    private float pulsateSpeedBg = 1.0f;

    private string col1Property;
    private string col2Property;

    private void Start()
    {
        if (!hitCol)
        {
            hitCol = GetComponent<Collider>();
        }
        gameObject.layer = LayerMask.NameToLayer("CombatCollision");

        // Uses the assigned renderer first, then one on this object, then the first one found in
        // its children.
        if (objectRenderer==  null)
        {
            objectRenderer = GetComponent<Renderer>();
        }
        if (objectRenderer == null)
        {
            objectRenderer = GetComponentInChildren<Renderer>();
        }

        // The ramp pair is preferred, and the plain pair needs both properties present. With
        // neither, disabling halts Update and makes every public method return early.
        if(objectRenderer.material.HasProperty("_ColorRamp1"))
        {
            col1Property = "_ColorRamp1";
            col2Property = "_ColorRamp2";
        } else if(objectRenderer.material.HasProperty("_Color") && objectRenderer.material.HasProperty("_Color1"))
        {
            col1Property = "_Color";
            col2Property = "_Color1";
        } else
        {
            this.enabled = false;
        }
    }

    private void Update()
    {
        if (objectRenderer)
        {
            if (pulsate)
            {
                // Color.Lerp clamps its factor to 0..1, so the colour holds at colora while the
                // sine is negative. At speed 1 a cycle lasts about 6.28 seconds, and half of it
                // sits on colora.
                objectRenderer.material.SetColor(col1Property, Color.Lerp(colora, colorb, Mathf.Sin(Time.time * pulsateSpeed)));
            }

            if (pulsateBg)
            {
                objectRenderer.material.SetColor(col2Property, Color.Lerp(coloraBg, colorbBg, Mathf.Sin(Time.time * pulsateSpeedBg)));
            }
        }
    }

    /// <summary>
    /// Calling this again replaces the colours and speed without a reset.
    /// </summary>
    public void PulsateForeground(float speed, Color colora, Color colorb)
    {
        if (!this.enabled)
        {
            return;
        }

        this.pulsate = true;
        this.colora = colora;
        this.colorb = colorb;

        this.pulsateSpeed = speed;
    }

    public void PulsateBackground(float speed, Color colora, Color colorb)
    {
        if (!this.enabled)
        {
            return;
        }

        this.pulsateBg = true;
        this.coloraBg = colora;
        this.colorbBg = colorb;

        this.pulsateSpeedBg = speed;
    }

    public void StopPulsate()
    {
        if (!this.enabled)
        {
            return;
        }

        // Resets to white only if a pulse was running, so an idle colour is left untouched.
        if (this.pulsate)
        {
            objectRenderer.material.SetColor(col1Property, Color.white);
        }
        this.pulsate = false;
    }

    public void StopPulsateBackground()
    {
        if (!this.enabled)
        {
            return;
        }

        if (this.pulsateBg)
        {
            // The background channel resets to black rather than white.
            objectRenderer.material.SetColor(col2Property, Color.black);
        }

        this.pulsateBg = false;
    }
}
