/*
 * Any collider entering this trigger plays the step sound, rate-limited by the last play time.
 */
using UnityEngine;

public class FootStep : MonoBehaviour {
    private float timer;
    private const float minInterval = 0.5f;
    private void OnTriggerEnter(Collider col) {
        // Since timer starts at 0, entries before 0.5 seconds of game time play nothing.
        if (Time.time > timer + minInterval) {
            SoundManager.PlaySound(SoundManager.SoundEffect.Step);
            // Only played steps reset the timer, so skipped entries never extend the silence.
            timer = Time.time;
        }
    }
}
