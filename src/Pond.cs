/*
 * While a layer-8 collider stays in this trigger, shifts the third material of the parent's
 * renderer 10% toward dirtColor each physics step.
 */
using UnityEngine;

public class Pond : MonoBehaviour
{
    Material material;
    public Color dirtColor;

    void Start()
    {
        material = transform.parent.GetComponent<MeshRenderer>().materials[2];
    }

    void OnTriggerStay(Collider other)
    {
        if (other.gameObject.layer == 8)
        {
            material.color = Color.Lerp(material.color, dirtColor, .1f);
        }
    }
}
