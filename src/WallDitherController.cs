/*
 * Eases a material's _Opacity float each frame toward 1 when SetVisible(true), or 0.66 when
 * SetVisible(false).
 */
using UnityEngine;

public class WallDitherController : MonoBehaviour
{
    public float fadeSpeed = 10f;
    private Material _mat;
    private float _targetOpacity = 1f;
    private float _currentOpacity = 1f;

    void Start()
    {
        _mat = GetComponent<Renderer>().material;
    }

    public void SetVisible(bool visible)
    {
        _targetOpacity = visible ? 1f : 0.66f; // Target for walls blocking vision
    }

    void Update()
    {
        // At 60 fps with fadeSpeed 10, each frame closes about 17% of the remaining gap.
        _currentOpacity = Mathf.Lerp(_currentOpacity, _targetOpacity, Time.deltaTime * fadeSpeed);
        _mat.SetFloat("_Opacity", _currentOpacity);
    }
}
