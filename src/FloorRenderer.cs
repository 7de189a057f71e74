/*
 * Each frame copies cleaningAreaTexture into pathTexture through blitMaterial, then writes a
 * blurred copy of pathTexture into blurredTexture. Start clears pathTexture once.
 */
using UnityEngine;

public class FloorRenderer : MonoBehaviour
{
    public RenderTexture cleaningAreaTexture;
    public RenderTexture pathTexture;
    public RenderTexture blurredTexture;

    public Material blitMaterial;
    public Material blurMaterial;
    public int blurIterations = 1;

    void Clear(RenderTexture tex)
    {
        Graphics.SetRenderTarget(tex);
        GL.Clear(true, true, Color.clear);
    }

    /// <summary>
    /// Copies src into dest, then ping-pongs through a temporary texture with pass 0 and pass 1 of
    /// blurMaterial per iteration, leaving the result in dest; zero iterations give a plain copy.
    /// </summary>
    void Blur(RenderTexture src, RenderTexture dest, int iterations)
    {
        Clear(dest);
        Graphics.Blit(src, dest);
        var temp = RenderTexture.GetTemporary(src.descriptor);
        for (int i = 0; i < iterations; ++i)
        {
            Clear(temp);
            Graphics.Blit(dest, temp, blurMaterial, 0);
            Clear(dest);
            Graphics.Blit(temp, dest, blurMaterial, 1);
        }
        RenderTexture.ReleaseTemporary(temp);
    }

    void Start()
    {
        // The previously active target is restored after the clear.
        var prev = RenderTexture.active;

        Clear(pathTexture);

        Graphics.SetRenderTarget(prev);
    }

    void Update()
    {
        Graphics.Blit(cleaningAreaTexture, pathTexture, blitMaterial);
        Blur(pathTexture, blurredTexture, blurIterations);
    }
}
