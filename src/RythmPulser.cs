/*
 * Pulses this object's scale at the music's tempo, one sine cycle per beat read from
 * AudioManager.bpm, and restores the base scale when bpm is 0. At 120 bpm it pulses at 2 Hz with
 * amplitude effectScale*0.1, x and z growing while y shrinks.
 */
using UnityEngine;

public class RythmPulser : MonoBehaviour
{
    public float effectScale = .1f;
    public float baseScale = 1;

    void Update()
    {
        if (AudioManager.Get() != null)
        {
            var bpm = AudioManager.Get().bpm;
            if (bpm > 0)
            {
                var frequency = bpm / 60f;
                var s = Mathf.Sin(Time.time * (frequency * 2) * Mathf.PI) * effectScale * .1f;
                transform.localScale = new Vector3(baseScale + s, baseScale - s, baseScale + s);
            }
            else
            {
                if (transform.localScale != new Vector3(baseScale, baseScale, baseScale))
                {
                    transform.localScale = new Vector3(baseScale, baseScale, baseScale);
                }
            }
        }
    }
}
