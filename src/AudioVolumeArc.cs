using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class AudioVolumeArc : MonoBehaviour
{
    private LineRenderer line;
    private float[] samples = new float[512];
    private float smoothVolume;

    [Header("Shape Settings")]
    public int maxSegments = 50;
    public float radius = 2.0f;

    [Header("Audio Settings")]
    public float sensitivity = 10f;
    public float lerpSpeed = 15f;

    void Start()
    {
        line = GetComponent<LineRenderer>();
        line.useWorldSpace = false;
    }

    void Update()
    {
        // With no manager or a zero bpm, a thin 5% fill is drawn as the no-music default.
        if (AudioManager.Get() == null || AudioManager.Get().bpm == 0)
        {
            DrawVolumeArc(0.05f);
            return;
        }

        // 1. Get the output of the first music source
        AudioManager.Get().audioSourceMusic[0].GetOutputData(samples, 0);

        // 2. Calculate the RMS intensity
        float sum = 0;
        foreach (float s in samples) sum += s * s;

        // Scale the RMS by the sensitivity
        float currentVolume = Mathf.Clamp01(Mathf.Sqrt(sum / samples.Length) * sensitivity);

        // 3. Smooth towards the current volume with a fast lerp
        smoothVolume = Mathf.Lerp(smoothVolume, currentVolume, Time.deltaTime * lerpSpeed);

        DrawVolumeArc(smoothVolume);
    }

    void DrawVolumeArc(float volumePercent)
    {
        line.positionCount = maxSegments;

        AnimationCurve widthCurve = new AnimationCurve();
        float maxWidth = 1f; // This is your "at rest" thickness

        // The Fill (Blue Section)
        widthCurve.AddKey(new Keyframe(0f, maxWidth));

        // An infinite out tangent creates a sharp vertical step
        float split = Mathf.Max(0.01f, volumePercent);
        // The key time never drops below 0.001 so it stays ahead of the key at 0, since two keys
        // at the same time would collide on the curve.
        Keyframe key = new Keyframe(Mathf.Max(0.001f, volumePercent), maxWidth);
        key.weightedMode = WeightedMode.None;
        // An infinite out tangent makes the width hold full thickness until the step down instead
        // of easing toward zero.
        key.outTangent = float.PositiveInfinity;
        widthCurve.AddKey(key);

        // The White Section (The Gap)
        widthCurve.AddKey(new Keyframe(split + 0.0001f, 0f));
        widthCurve.AddKey(new Keyframe(1f, 0f));

        line.widthCurve = widthCurve;

        for (int i = 0; i < maxSegments; i++)
        {
            // Angles run from 0 to PI, so the arc is a half circle; maxSegments must be at least 2
            // or this divides by zero.
            float angle = (i / (float)(maxSegments - 1)) * Mathf.PI;
            line.SetPosition(i, new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, 0));
        }
    }
}
